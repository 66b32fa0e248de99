/*
 * Holds the prefabs, sprites, colours and per-type tile configs that build a level, and
 * instantiates editor tiles, game tiles, heads, enemy patrols and ball elements from them under a
 * given parent. Tiles created from a grid position go through SetupTile, which centres the grid on
 * the parent's origin and shrinks tiles once the map is wider than c_nThresholdMapSize.
 * Replacement editor tiles skip that layout and copy the transform, grid position and name of the
 * tile they stand in for. Every game-tile creator first builds a ball element chosen by the shop
 * element's m_fireballType and parents it to the new tile's m_collider, then initialises the tile
 * and lays it out. Patrols and heads take their local position or scale from a tile.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TileConfigContainer", menuName = "SylaNia/TileConfigContainer")]
public class TileConfigContainer : ScriptableObject
{
    [SerializeField]
    public float m_fDescreaseByUnit;

    public Sprite[] m_nNumberSprites;

    [SerializeField]
    public EditorTile m_editorTile;

    [SerializeField]
    public EditorTile m_editorHeartTile;

    [SerializeField]
    public EditorTeleportTile m_editorTeleportTile;

    /// <summary>
    /// Used twice: as the map width above which tiles start shrinking, and as the default length of
    /// m_tileConfiguration.
    /// </summary>
    private const int c_nThresholdMapSize = 6;

    [SerializeField]
    public TileTypeConfig[] m_tileConfiguration = new TileTypeConfig[c_nThresholdMapSize];

    public HintElement m_hintPrefab;

    [SerializeField]
    public TileController m_gameTile;

    [SerializeField]
    public TileHeartController m_gameHeartTile;

    [SerializeField]
    public TileStartController m_gameStartTile;


    [SerializeField]
    public TileEmptyController m_gameEmptyTile;

    [SerializeField]
    public TileBombController m_gameBombTile;

    [SerializeField]
    public TileTeleportController m_teleportTile;

    [SerializeField]
    public Sprite m_completeSprite;

    [SerializeField]
    public Sprite m_emptySprite;

    [SerializeField]
    public Head m_headPrefab;

    [SerializeField]
    public EditorHead m_editorHeadPrefab;

    [SerializeField]
    public EditorEnemyPatrol m_editorEnemyPatrolPrefab;

    [SerializeField]
    public EditorPackmanEnemyPatrol m_editorPackmanPatrolPrefab;

    [SerializeField]
    public EnemyPatrol m_gameEnemyPatrolPrefab;

    [SerializeField]
    public PackmanEnemyPatrol m_gamePackmanPatrolPrefab;

    [SerializeField]
    public Color m_explodeFireballColor;

    [SerializeField]
    public Color m_explodeIceballColor;

    [SerializeField]
    public FireballElement m_fireballPrefab;

    [SerializeField]
    public EyeBall m_eyeBallPrefab;

    [SerializeField]
    public DiscoBall m_discoBallPrefab;

    public TileTypeConfig GetTileTypeConfig(int nType)
    {
        // Indexes without a bounds check, so an nType outside the array throws
        // IndexOutOfRangeException.
        return m_tileConfiguration[nType];
    }

    /// <summary>
    /// Copies the start tile's localPosition and localScale, which only line the patrol up with the
    /// tile when parent has the same transform as the tile's own parent.
    /// </summary>
    public EditorEnemyPatrol CreateEditorEmptyEnemyPatrol(EditorTile startTile, Transform parent)
    {
        EditorEnemyPatrol editorEnemyPatrol = Instantiate(m_editorEnemyPatrolPrefab, parent);
        editorEnemyPatrol.Initialize(startTile);

        editorEnemyPatrol.transform.localPosition = startTile.transform.localPosition;
        editorEnemyPatrol.transform.localScale = startTile.transform.localScale;
        return editorEnemyPatrol;
    }

    public EditorPackmanEnemyPatrol CreateEditorPackmanEnemyPatrol(EditorTile startTile, Transform parent)
    {
        EditorPackmanEnemyPatrol PackmanPatrol = Instantiate(m_editorPackmanPatrolPrefab, parent);
        PackmanPatrol.Initialize(startTile);

        PackmanPatrol.transform.localPosition = startTile.transform.localPosition;
        PackmanPatrol.transform.localScale = startTile.transform.localScale;
        return PackmanPatrol;
    }

    /// <summary>
    /// Unlike CreateEditorEmptyEnemyPatrol, sets no position or scale here, so the patrol keeps
    /// what the prefab and Initialize give it.
    /// </summary>
    public EditorEnemyPatrol CreateEditorEnemyPatrol(List<EditorTile> dogTrajectory, Transform parent, EditorTile startTil)
    {
        EditorEnemyPatrol editorEnemyPatrol = Instantiate(m_editorEnemyPatrolPrefab, parent);
        editorEnemyPatrol.Initialize(dogTrajectory, startTil);
        return editorEnemyPatrol;
    }

    /// <summary>
    /// Returns the Pac-Man patrol through its EditorEnemyPatrol base type.
    /// </summary>
    public EditorEnemyPatrol CreateEditorPackmanPatrol(List<EditorTile> dogTrajectory, Transform parent, EditorTile startTil)
    {
        EditorPackmanEnemyPatrol PackmanPatrol = Instantiate(m_editorPackmanPatrolPrefab, parent);
        PackmanPatrol.Initialize(dogTrajectory, startTil);
        return PackmanPatrol;
    }

    /// <summary>
    /// Takes scale from the first trajectory tile rather than startTile, so an empty dogTrajectory
    /// throws ArgumentOutOfRangeException; position is not set here.
    /// </summary>
    public EnemyPatrol CreateGameEnemyPatrol(List<TileController> dogTrajectory, TileController startTile, Transform parent)
    {
        EnemyPatrol enemyPatrol = Instantiate(m_gameEnemyPatrolPrefab, parent);
        enemyPatrol.Initialize(dogTrajectory, startTile);
        enemyPatrol.transform.localScale = dogTrajectory[0].transform.localScale;
        return enemyPatrol;
    }

    public PackmanEnemyPatrol CreateGamePackmanEnemyPatrol(List<TileController> dogTrajectory, TileController startTile, Transform parent)
    {
        PackmanEnemyPatrol PackmanPatrol = Instantiate(m_gamePackmanPatrolPrefab, parent);
        PackmanPatrol.Initialize(dogTrajectory, startTile);
        PackmanPatrol.transform.localScale = dogTrajectory[0].transform.localScale;
        return PackmanPatrol;
    }

    /// <summary>
    /// Gives the new tile its id and type config, then SetupTile places, scales and names it from
    /// the grid position and map size.
    /// </summary>
    public EditorTile CreateEditorTile(int nId, Point2D position, Transform parent, int mapSizeX, int mapSizeY, TileType type = TileType.Simple)
    {
        EditorTile editorTile = Instantiate(m_editorTile, parent);
        editorTile.Initialize(nId, m_tileConfiguration[(int)type]);
        SetupTile(editorTile, position, mapSizeX, mapSizeY);
        return editorTile;
    }

    /// <summary>
    /// Defaults to TileType.Target although it instantiates the plain m_editorTile prefab; the
    /// replaced tile is left in place and must be removed by the caller.
    /// </summary>
    public EditorTile CreateEditorTile(int nId,EditorTile replace, TileType type = TileType.Target)
    {
        EditorTile editorTile = Instantiate(m_editorTile, replace.transform.parent);
        editorTile.Initialize(nId, m_tileConfiguration[(int)type]);

        // Copying localPosition, localScale, m_position and name under the same parent lets the
        // new tile occupy the old one's exact slot without rerunning SetupTile.
        editorTile.transform.localPosition = replace.transform.localPosition;
        editorTile.transform.localScale = replace.transform.localScale;
        editorTile.m_position = replace.m_position;
        editorTile.name = replace.name;
        return editorTile;
    }

    public EditorTile CreateEditorTargetTile(int nId, EditorTile replace, TileType type = TileType.Target)
    {
        // Same replacement steps as the overload above, but built from the heart prefab.
        EditorTile editorTile = Instantiate(m_editorHeartTile, replace.transform.parent);
        editorTile.Initialize(nId, m_tileConfiguration[(int)type]);

        editorTile.transform.localPosition = replace.transform.localPosition;
        editorTile.transform.localScale = replace.transform.localScale;
        editorTile.m_position = replace.m_position;
        editorTile.name = replace.name;
        return editorTile;
    }

    public EditorTeleportTile CreateEditorTeleportTile(int nId, EditorTile replace, TileType type = TileType.Teleport)
    {
        // Same replacement steps, built from the teleport prefab and returned as its concrete
        // type.
        EditorTeleportTile editorTile = Instantiate(m_editorTeleportTile, replace.transform.parent);
        editorTile.Initialize(nId, m_tileConfiguration[(int)type]);

        editorTile.transform.localPosition = replace.transform.localPosition;
        editorTile.transform.localScale = replace.transform.localScale;
        editorTile.m_position = replace.m_position;
        editorTile.name = replace.name;
        return editorTile;
    }

    private void SetupTile(EditorTile tile, Point2D position, int mapSizeX, int mapSizeY)
    {
        // Scale depends only on mapSizeX: with m_fDescreaseByUnit 0.05 and mapSizeX 8, 1 - 2 *
        // 0.05 gives 0.9, while any width up to 6 gives 1 or more and is clamped to 1. Nothing
        // bounds the low end, so a wide enough map gives zero or negative scale.
        float fTilesScale = Mathf.Min(1f, 1f - (mapSizeX - c_nThresholdMapSize) * m_fDescreaseByUnit);
        // Spacing between tile centres is 15% larger than the scaled tile size, which leaves a gap
        // between neighbours.
        float fTileStep = tile.GetSize()*fTilesScale*1.15f;
        // Integer division gives the index of the middle column: 2 for width 5 or 4.
        int nOffsetX = (mapSizeX - 1) / 2;
        int nOffsetY = (mapSizeY - 1) / 2;
        // Even sizes need an extra half step to stay symmetric: width 4 gives offset 1, so x 0..3
        // maps to -1.5, -0.5, 0.5, 1.5 steps, while width 5 gives offset 2 and x 0..4 maps to
        // -2..2 steps.
        if (mapSizeX % 2 == 0)
        {
            if (mapSizeY % 2 == 0)
            {
                // Assigning a Vector2 sets localPosition z to 0 for every laid-out tile.
                tile.transform.localPosition = new Vector2((position.x - nOffsetX - 0.5f ) * fTileStep, (position.y - nOffsetY - 0.5f) * fTileStep);
            }
            else
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX - 0.5f) * fTileStep, (position.y - nOffsetY) * fTileStep);
            }
        }
        else
        {
            if (mapSizeY % 2 == 0)
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX) * fTileStep, (position.y - nOffsetY - 0.5f) * fTileStep);
            }
            else
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX) * fTileStep, (position.y - nOffsetY) * fTileStep);
            }
        }
        
        tile.m_position = position;
        tile.transform.localScale = new Vector3(fTilesScale, fTilesScale, fTilesScale);
        // Names the tile after the editor prefab plus its coordinates, for example "(3,2)"
        // appended for position x 3, y 2.
        tile.name = m_editorTile.name + "(" + position.x + "," + position.y + ")";
    }

    /// <summary>
    /// Same layout math as the EditorTile overload, applied to a game tile; it also names the tile
    /// from the m_editorTile prefab's name.
    /// </summary>
    private void SetupTile(TileController tile, Point2D position, int mapSizeX, int mapSizeY)
    {
        float fTilesScale = Mathf.Min(1f, 1f - (mapSizeX - c_nThresholdMapSize) * m_fDescreaseByUnit);
        float fTileStep = tile.GetSize() * fTilesScale * 1.15f;
        int nOffsetX = (mapSizeX - 1) / 2;
        int nOffsetY = (mapSizeY - 1) / 2;
        if (mapSizeX % 2 == 0)
        {

            if (mapSizeY % 2 == 0)
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX - 0.5f) * fTileStep, (position.y - nOffsetY - 0.5f) * fTileStep);
            }
            else
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX - 0.5f) * fTileStep, (position.y - nOffsetY) * fTileStep);
            }
        }
        else
        {
            if (mapSizeY % 2 == 0)
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX) * fTileStep, (position.y - nOffsetY - 0.5f) * fTileStep);
            }
            else
            {
                tile.transform.localPosition = new Vector2((position.x - nOffsetX) * fTileStep, (position.y - nOffsetY) * fTileStep);
            }
        }

        tile.m_position = position;
        tile.transform.localScale = new Vector3(fTilesScale, fTilesScale, fTilesScale);
        tile.name = m_editorTile.name + "(" + position.x + "," + position.y + ")";
    }

    public TileController CreateGameTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY, TileType type)
    {
        // Instantiated before the ball so that the ball can be parented to this tile's m_collider.
        TileController gameTile = Instantiate(m_gameTile, parent);
        FireballElement element = null;

        // Eye and disco types get their own prefabs; any other m_fireballType falls to the default
        // fireball.
        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }

        // Fourth argument is a column-major index x * mapSizeY + y: with mapSizeY 5, position
        // (2,3) gives 13, unique while 0 <= y < mapSizeY. Non-bomb tiles pass -1 as the last
        // argument.
        gameTile.Initialize(m_tileConfiguration[(int)type], element, position, position.x * mapSizeY + position.y, -1);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }

    /// <summary>
    /// Uses the empty-tile prefab but still takes its config from the caller's type.
    /// </summary>
    public TileController CreateEmptyGameTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY, TileType type)
    {
        TileEmptyController gameTile = Instantiate(m_gameEmptyTile, parent);
        FireballElement element = null;

        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }

        gameTile.Initialize(m_tileConfiguration[(int)type], element, position, position.x * mapSizeY + position.y, -1);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }

    /// <summary>
    /// Config type is fixed to Bomb, and nExplodeMovesNo goes in the last Initialize argument where
    /// the other non-teleport tiles pass -1.
    /// </summary>
    public TileController CreateBombGameTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY, int nExplodeMovesNo)
    {
        TileBombController gameTile = Instantiate(m_gameBombTile, parent);
        FireballElement element = null;

        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }


        gameTile.Initialize(m_tileConfiguration[(int)TileType.Bomb], element, position, position.x * mapSizeY + position.y, nExplodeMovesNo);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }

    /// <summary>
    /// Config is fixed to Teleport and, like the bomb tile, it forwards nExplodeMovesNo instead of
    /// -1; it returns the concrete TileTeleportController.
    /// </summary>
    public TileTeleportController CreateTeleportGameTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY, int nExplodeMovesNo)
    {
        TileTeleportController gameTile = Instantiate(m_teleportTile, parent );
        FireballElement element = null;

        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }


        gameTile.Initialize(m_tileConfiguration[(int)TileType.Teleport], element, position, position.x * mapSizeY + position.y, nExplodeMovesNo);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }

    /// <summary>
    /// Type is fixed to Target and the heart prefab is used; otherwise matches CreateGameTile.
    /// </summary>
    public TileController CreateGameTargetTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY)
    {
        TileHeartController gameTile = Instantiate(m_gameHeartTile, parent);
        FireballElement element = null;

        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }


        gameTile.Initialize(m_tileConfiguration[(int)TileType.Target], element, position, position.x * mapSizeY + position.y, -1);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }

    /// <summary>
    /// Type is fixed to Start and the start prefab is used; otherwise matches CreateGameTile.
    /// </summary>
    public TileController CreateGameStartTile(CustomizableShopElement el, Point2D position, Transform parent, int mapSizeX, int mapSizeY)
    {
        TileStartController gameTile = Instantiate(m_gameStartTile, parent);
        FireballElement element = null;

        switch (el.m_fireballType)
        {
            case eFireballType.eEyeBall:
                element = CreateEyeBallElement(gameTile.m_collider, el);
                break;
            case eFireballType.eDiscoBall:
                element = CreateDiscoBallElement(gameTile.m_collider, el);
                break;
            default:
                element = CreateFireballElement(gameTile.m_collider, el);
                break;
        }

        gameTile.Initialize(m_tileConfiguration[(int)TileType.Start], element, position, position.x * mapSizeY + position.y, -1);
        SetupTile(gameTile, position, mapSizeX, mapSizeY);
        return gameTile;
    }


    /// <summary>
    /// Places the head on attachTile by copying its local position and scale, valid when parent
    /// shares the tile parent's space.
    /// </summary>
    public EditorHead CreateEditorHead(int nId, EditorTile attachTile, Transform parent)
    {
        EditorHead editorHead = Instantiate(m_editorHeadPrefab, parent);
        editorHead.Initialize(nId, new Vector2(1, 1), attachTile);

        editorHead.transform.localPosition = attachTile.transform.localPosition;
        editorHead.transform.localScale = attachTile.transform.localScale;
        return editorHead;
    }

    /// <summary>
    /// The refresh, moved and movement-ended callbacks are handed unchanged to Head.Initialize,
    /// which owns when they fire.
    /// </summary>
    public Head CreateHead(int nId, List<MoveData> hints, TileController attachTile, Transform parent, UnityEngine.Events.UnityAction onRefreshLinks
        , UnityEngine.Events.UnityAction<MelriNor.Tuple<bool, bool>, TileController, TileController, Head> onMoved, UnityEngine.Events.UnityAction onMovementEnded)
    {
        Head head = Instantiate(m_headPrefab, parent);
        head.Initialize(nId, hints, attachTile, new Vector2(1, 1), onRefreshLinks, onMoved, onMovementEnded);
        Vector3 spawnPosition = attachTile.transform.localPosition;
        // Tiles laid out by SetupTile sit at z 0, so z -1 keeps the head on the tile's x and y but
        // separated from it in depth.
        spawnPosition.z = -1.0f;
        head.transform.localPosition = spawnPosition;
        head.transform.localScale = attachTile.transform.localScale;
        return head;
    }

    public HintElement CreateHintHead(Transform parent)
    {
        // Returns the hint instance without initialising or positioning it; the caller does that.
        return Instantiate(m_hintPrefab, parent);
    }

    public FireballElement CreateFireballElement(Transform parent, CustomizableShopElement element)
    {
        FireballElement fireball = Instantiate(m_fireballPrefab, parent);
        // Zeroing local position centres the ball on its parent before Initialize applies the shop
        // element.
        fireball.transform.localPosition = new Vector3(0f, 0f, 0f);
        fireball.Initialize(element);
        return fireball;
    }

    public EyeBall CreateEyeBallElement(Transform parent, CustomizableShopElement element)
    {
        EyeBall eyeBall = Instantiate(m_eyeBallPrefab, parent);
        // Same steps as CreateFireballElement using the eye-ball prefab.
        eyeBall.transform.localPosition = new Vector3(0f, 0f, 0f);
        eyeBall.Initialize(element);
        return eyeBall;
    }
    public DiscoBall CreateDiscoBallElement(Transform parent, CustomizableShopElement element)
    {
        // Same steps as CreateFireballElement using the disco-ball prefab.
        DiscoBall discoBall = Instantiate(m_discoBallPrefab, parent);
        discoBall.transform.localPosition = new Vector3(0f, 0f, 0f);
        discoBall.Initialize(element);
        return discoBall;
    }
}
