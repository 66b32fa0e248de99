/*
 * A single grid cell of the level editor: it holds its type config, id and grid position, draws
 * itself from the config, and keeps a pool of connection markers. Clicks come in through
 * OnChangeType; in route or hint mode they go to EditorMap.OnTileClicked, and otherwise they cycle
 * the tile's type. Tiles whose type needs a special class are replaced through s_onChangeTile,
 * which EditorMap handles by swapping the list entry and destroying this object.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EditorTile : MonoBehaviour
{
    public SpriteRenderer    m_tileSprite;
    public SpriteRenderer    m_iconSprite;
    public BoxCollider2D     m_boxCollider;
    public Point2D           m_position;

    [HideInInspector] public TileTypeConfig m_tileConfig;

    /// <summary>
    /// Set by EditorMap.Start; these static hooks are shared by all tiles.
    /// </summary>
    public static EditorMap s_editorMap;
    public static TileConfigContainer s_tileConfigContainer;
    public static UnityAction<EditorTile, EditorTile> s_onChangeTile;

    public TileConnection m_connectionPatrolPrefab;
    public TileConnection m_connectionBallPrefab;

    /// <summary>
    /// Cleared by every base RefreshVisual; set during hint capture and read by teleport tiles.
    /// </summary>
    protected bool m_bIsVisited = false;
    public int m_nId;

    List<TileConnection> m_connectionList = new List<TileConnection>();

    public virtual void Initialize(int nId, TileTypeConfig config)
    {
        m_nId = nId;
        m_tileConfig = config;
        RefreshVisual();
    }

    /// <summary>
    /// Type values wrap within six: forward goes from 5 to 0, backward turns 0 into 6 before
    /// stepping down to 5, and 3 goes back to 2.
    /// </summary>
    public virtual void OnChangeType(bool bFwd = true)
    {
        // While routes or hints are being edited, a click is a selection, so the type does not
        // change.
        if (s_editorMap.m_bSetDogRoute || s_editorMap.m_bHintsCapture)
        {
            s_editorMap.OnTileClicked(this);
        }
        else
        {
            int nConfig = (int)m_tileConfig.m_eTileType;
            if (bFwd)
            {
                nConfig = ++nConfig % 6;
            }
            else
            {
                if (nConfig <= 0)
                    nConfig = 6;

                nConfig = --nConfig % 6;
            }

            m_tileConfig = EditorMap.GetTileTypeConfig(nConfig);
            RefreshVisual();
        }
    }

    public void Visit(bool bVisit)
    {
        m_bIsVisited = bVisit;
    }

    /// <summary>
    /// Target and Teleport hand this tile to s_onChangeTile so it is replaced by a dedicated tile
    /// class, and this object is destroyed.
    /// </summary>
    public virtual void RefreshVisual()
    {
        m_bIsVisited = false;
        m_iconSprite.sprite = m_tileConfig.m_sprite;

        switch (m_tileConfig.m_eTileType)
        {
            case TileType.Target:
                m_tileSprite.gameObject.SetActive(false);

                s_onChangeTile(this, s_tileConfigContainer.CreateEditorTargetTile(m_nId, this, TileType.Target));
                break;
            case TileType.Teleport:
                m_tileSprite.gameObject.SetActive(false);

                s_onChangeTile(this, s_tileConfigContainer.CreateEditorTeleportTile(m_nId, this, TileType.Teleport));
                break;
            case TileType.Start:
                m_iconSprite.gameObject.SetActive(false);
                m_tileSprite.gameObject.SetActive(true);
                m_tileSprite.color = Color.white;
                break;
            case TileType.None:
                m_iconSprite.gameObject.SetActive(false);
                m_tileSprite.gameObject.SetActive(false);
                m_tileSprite.color = new Color(1f, 1f, 1f, 0f);
                break;
            default:
                m_tileSprite.gameObject.SetActive(false);
                m_iconSprite.gameObject.SetActive(true);
                break;
        }
    }

    public float GetSize()
    {
        return m_boxCollider.size.x;
    }

    /// <summary>
    /// Deactivates pending connections, those not yet ready, that point in the given direction;
    /// bForCat picks the non-patrol kind, otherwise the patrol kind.
    /// </summary>
    public void ResetConnectionInDir(bool bForCat, Point2D direction)
    {
        foreach(TileConnection connection in m_connectionList)
        {
            if((bForCat && !connection.isDogTrajectory) ||
                (!bForCat && connection.isDogTrajectory))
            {
                if (!connection.isReady && connection.m_direction == direction)
                {
                    connection.Deactivate();
                }
            }
        }
    }

    /// <summary>
    /// Reuses the last ready connection of the asked kind and instantiates only when none is: the
    /// ball prefab for bCat, the patrol prefab otherwise.
    /// </summary>
    public TileConnection GetConnectionInDir(Point2D direction, bool bCat = false)
    {
        // The loop keeps the last match, so when several free connections exist, the newest one is
        // reused.
        TileConnection availableConnection = null;
        foreach (TileConnection connection in m_connectionList)
        {
            if (connection.isReady && connection.isDogTrajectory != bCat)
            {
                availableConnection = connection;
            }
        }

        if (availableConnection == null)
        {
            if (bCat)
            {
                // New connections are parented to the collider's transform and kept in the list
                // for later reuse.
                availableConnection = GameObject.Instantiate<TileConnection>(m_connectionBallPrefab, m_boxCollider.transform);
            }
            else
            {
                availableConnection = GameObject.Instantiate<TileConnection>(m_connectionPatrolPrefab, m_boxCollider.transform);
            }
            m_connectionList.Add(availableConnection);
        }

        availableConnection.Initialize(direction);
        return availableConnection;
    }

    public void DeactivateConnections()
    {
        foreach (TileConnection connection in m_connectionList)
        {
            connection.Deactivate();
        }
    }

    /// <summary>
    /// Start tiles are where heads are placed when hint capture begins.
    /// </summary>
    public bool IsHeadTile()
    {
        return m_tileConfig.m_eTileType == TileType.Start;
    }

    /// <summary>
    /// Turning off the collider stops this tile from taking clicks, so a patrol on top of it
    /// receives them.
    /// </summary>
    public void SwitchInputAvailability(bool bEnabled)
    {
        m_boxCollider.enabled = bEnabled;
    }
}
