/*
 * Builds and edits a grid level in the Unity scene, and reads it from and writes it to a
 * LevelObject asset. Start fills m_mapTiles column by column, so the tile at (x, y) sits at index
 * x * height + y, which is the index that both Load and Create rely on. Tile clicks arrive through
 * OnTileClicked and are routed by a set of mode flags. They can choose a patrol, place its start
 * or add route points, or, while hint capture is on, select and move heads. Create copies the
 * grid, patrol routes and captured head moves into a fresh LevelObject, which Save writes to disk;
 * SaveDogRoute and SaveHints update only the loaded object in memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class EditorMap : Singleton<EditorMap>
{
    /// <summary>
    /// Folder for saved level assets; Save appends the level name and ".asset", so "p1" becomes
    /// Assets/Resources/Levels/p1.asset.
    /// </summary>
    public const string LEVEL_DIR = @"Assets/Resources/Levels/";
    public TileConfigContainer m_tileConfig;

    /// <summary>
    /// Grid size used by Start to build the tiles; Load overwrites both from the level, so a loaded
    /// level must not hold more tiles than Start created.
    /// </summary>
    public int m_nMapHeight;
    public int m_nMapWidth;

    [HideInInspector] public string m_strLevelName = "p1";

    /// <summary>
    /// Tiles in column-major order, so each tile's list index equals its id and its x * height + y.
    /// </summary>
    private List<EditorTile> m_mapTiles;

    [HideInInspector] public int m_nLevelID;
    [HideInInspector] public LevelObject m_currentLoadedLevel;

    // Enemy setup
    public bool m_bSetDogRoute = false;
    /// <summary>
    /// Set once a patrol is chosen; the next tile click attaches that patrol to the tile.
    /// </summary>
    private bool m_bChooseDogStart = false;
    /// <summary>
    /// True while the next click should pick a patrol; route points are not added while it is set.
    /// </summary>
    private bool m_bChooseDog = false;
    /// <summary>
    /// Holds both normal and packman patrols; their list order is the order of the saved routes.
    /// </summary>
    private List<EditorEnemyPatrol> m_dogHeads;
    /// <summary>
    /// Index into m_dogHeads of the patrol that tile clicks act on.
    /// </summary>
    private int m_nCurrentEnemyPatrol = 0;

    [HideInInspector] public bool m_bHintsCapture;
    /// <summary>
    /// While set, the next click during hint capture picks a head by its tile instead of moving
    /// one.
    /// </summary>
    private bool m_bSelectHead = false;
    /// <summary>
    /// Index into m_editorHeads; it matches head ids because heads get ids 0, 1, 2 in list order.
    /// </summary>
    private int m_nSelectedHead = 0;

	/// <summary>
	/// Toggled by OnSetAnotherDogStart; while set, the next tile click becomes the current patrol's
	/// start point.
	/// </summary>
	private bool m_bSetOtherPatrolStart = false;

    // hints
    List<EditorHead> m_editorHeads = new List<EditorHead>();

	private void Start()
    {
        // The static hooks are set first so every tile created below, and any tile it is swapped
        // for, can call back into this map.
        EditorEnemyPatrol.s_editorMap = this;

        m_mapTiles = new List<EditorTile>();
        m_dogHeads = new List<EditorEnemyPatrol>();

        EditorTile.s_tileConfigContainer = m_tileConfig;
        EditorTile.s_onChangeTile = OnEditorTileChanged;
        EditorTile.s_editorMap = this;

        // Outer loop over x, inner over y: for a 3 by 4 map the tile at (2, 1) gets index 2 * 4 +
        // 1 = 9.
        for (int i = 0; i < m_nMapWidth; i++)
        {
            for (int j = 0; j < m_nMapHeight; j++)
            {
                m_mapTiles.Add(m_tileConfig.CreateEditorTile(m_mapTiles.Count, new Point2D(i, j), transform, m_nMapWidth, m_nMapHeight, TileType.Simple));
            }
        }
    }

    /// <summary>
    /// Static shortcut through the singleton so tiles can look up a type without holding the
    /// container.
    /// </summary>
    public static TileTypeConfig GetTileTypeConfig(int nType)
    {
        return Singleton<EditorMap>.Instance.m_tileConfig.GetTileTypeConfig(nType);
    }

    /// <summary>
    /// Rebuilds m_currentLoadedLevel as a new instance from the scene; only the bomb timer, revive
    /// flag and tutorial text and sprites carry over from the previous object.
    /// </summary>
    private void Create()
    {
        int nTimer = 0;
        bool bShowReviveWindow = false;
        string tutorialText = null;
        Sprite tutorialSprite = null;
        Sprite tutorialSecSprite = null;
        if (m_currentLoadedLevel != null)
        {
            nTimer = m_currentLoadedLevel.m_nBombExplodeTime;
            bShowReviveWindow = m_currentLoadedLevel.m_bShowReviveWindow;
            tutorialText = m_currentLoadedLevel.m_tutorialText;
            tutorialSprite = m_currentLoadedLevel.m_tutorialSprite;
            tutorialSecSprite = m_currentLoadedLevel.m_tutorialSecSprite;
        }

        // The fresh instance replaces the reference, so later edits no longer change the previous
        // level object.
        m_currentLoadedLevel = ScriptableObject.CreateInstance<LevelObject>();
        m_currentLoadedLevel.m_nBombExplodeTime = nTimer;
        m_currentLoadedLevel.m_bShowReviveWindow = bShowReviveWindow;
        m_currentLoadedLevel.m_tutorialText = tutorialText;
        m_currentLoadedLevel.m_tutorialSprite = tutorialSprite;
        m_currentLoadedLevel.m_tutorialSecSprite = tutorialSecSprite;

        m_currentLoadedLevel.m_size = new Point2D(m_nMapWidth, m_nMapHeight);
        m_currentLoadedLevel.m_tiles = new List<SerializedTile>();

        // Tiles are written in grid order, which is the order Load reads them back by index.
        for (int i = 0; i < m_mapTiles.Count; ++i)
        {
            m_currentLoadedLevel.m_tiles.Add(new SerializedTile(m_mapTiles[i].m_tileConfig.m_eTileType, m_mapTiles[i].m_position));
        }

        if (m_currentLoadedLevel.m_dogTrajectory == null)
        {
            m_currentLoadedLevel.m_dogTrajectory = new List<SerializedDog>();
        }

        for (int i = 0; i < m_dogHeads.Count; ++i)
        {
            EditorEnemyPatrol enemyPatrol = m_dogHeads[i];
            if (enemyPatrol != null)
            {
                // An entry is filled only when it is new; an entry already at this index has its
                // route cleared instead.
                if(m_currentLoadedLevel.m_dogTrajectory.Count <= i)
                {
                    m_currentLoadedLevel.m_dogTrajectory.Add(new SerializedDog());
                    m_currentLoadedLevel.m_dogTrajectory[i].m_startTileID = enemyPatrol.GetStartPoint();
                    // The patrol kind is stored as a flag taken from the runtime type, so Load can
                    // recreate the matching patrol.
                    m_currentLoadedLevel.m_dogTrajectory[i].m_bPackman = (enemyPatrol.GetType() == typeof(EditorPackmanEnemyPatrol));

                    for (int j = 0; j < enemyPatrol.m_moves.Count; ++j)
                    {
                        m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory.Add(enemyPatrol.m_moves[j].m_position);
                    }
                }
                else
                {
                    m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory.Clear();
                }
            }
        }

        if(m_currentLoadedLevel.m_hintsData == null)
        {
            m_currentLoadedLevel.m_hintsData = new List<SerializedTipMoveData>();
        }
        else
        {
            for(int i = 0; i < m_currentLoadedLevel.m_hintsData.Count; ++i)
            {
                m_currentLoadedLevel.m_hintsData[i].m_data.Clear();
            }
            m_currentLoadedLevel.m_hintsData.Clear();
        }

        // Hints are saved per head, using the head's list index as its id; each recorded move
        // keeps its source, destination and any teleport tiles as tile ids.
        for(int i = 0; i < m_editorHeads.Count; ++ i)
        {
            EditorHead head = m_editorHeads[i];
            if(head != null)
            {
                SerializedTipMoveData data = new SerializedTipMoveData();
                data.m_nHeadID = i;
                m_currentLoadedLevel.m_hintsData.Add(data);
                m_currentLoadedLevel.m_hintsData[i].m_data = new List<SerializedMoveData>();

                for (int j = 0; j < head.m_moves.Count; ++j)
                {
                    m_currentLoadedLevel.m_hintsData[i].m_data.Add(new SerializedMoveData(head.m_moves[j], head));
                }
            }
        }
    }

    /// <summary>
    /// Swaps a tile in the list for its replacement, keeping both its list index and its place
    /// among the transform's children so ids and scene order stay in step.
    /// </summary>
    private void OnEditorTileChanged(EditorTile replace, EditorTile with)
    {
        for (int i = 0; i < m_mapTiles.Count; i++)
        {
            if (m_mapTiles[i] == replace)
            {
                int nIndexAt = replace.transform.GetSiblingIndex();

                // Unity destroys the object at the end of the frame, so the tile that raised the
                // change can still finish its own call.
                Destroy(replace.gameObject);
                m_mapTiles[i] = with;

                with.transform.SetSiblingIndex(nIndexAt);
            }
        }
    }

    /// <summary>
    /// Applies m_currentLoadedLevel to the scene: takes the size from the level, retypes every
    /// tile, then replaces all patrols with ones rebuilt from the saved routes. The level must be
    /// assigned before calling.
    /// </summary>
    public void Load()
    {
        if (m_currentLoadedLevel == null)
        {
            Debug.LogError("No level specified.");
            return;
        }

        m_nLevelID = m_currentLoadedLevel.m_nId;
        m_strLevelName = m_currentLoadedLevel.name;
        m_nMapHeight = m_currentLoadedLevel.m_size.y;
        m_nMapWidth = m_currentLoadedLevel.m_size.x;

        for (int i = 0; i < m_nMapWidth * m_nMapHeight; i++)
        {
            // Initialize may swap the tile for a special tile class, which replaces m_mapTiles[i]
            // in place; reading by index keeps the loop valid.
            m_mapTiles[i].Initialize(i, m_tileConfig.m_tileConfiguration[(int)m_currentLoadedLevel.m_tiles[i].m_tileType]);
        }

        // Existing patrols are reset and destroyed before the saved ones are created, so patrols
        // never double up.
        foreach (EditorEnemyPatrol patrol in m_dogHeads)
        {
            patrol.OnReset();
            Destroy(patrol.gameObject);
        }
        m_dogHeads.Clear();

        if (m_currentLoadedLevel.m_dogTrajectory != null)
        {
            for (int i = 0; i < m_currentLoadedLevel.m_dogTrajectory.Count; ++i)
            {
                List<EditorTile> enemyMoves = new List<EditorTile>();
                for (int j = 0; j < m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory.Count; ++j)
                {
                    // Route points are stored as grid positions and turned back into tile indices
                    // as x * height + y.
                    enemyMoves.Add(m_mapTiles[m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory[j].x * m_nMapHeight + m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory[j].y]);
                }

                // The start is stored as a tile id and used directly as a list index.
                EditorTile startTile = m_mapTiles[m_currentLoadedLevel.m_dogTrajectory[i].m_startTileID];
                m_dogHeads.Add(m_currentLoadedLevel.m_dogTrajectory[i].m_bPackman ? 
                    m_tileConfig.CreateEditorPackmanPatrol(enemyMoves, transform, startTile) : 
                    m_tileConfig.CreateEditorEnemyPatrol(enemyMoves, transform, startTile));
            }
        }
    }

    /// <summary>
    /// Create runs first, so the asset always reflects the current scene rather than the level last
    /// loaded.
    /// </summary>
    public void Save()
    {
        Create();

        if (m_currentLoadedLevel == null)
        {
            Debug.LogError("No level specified.");
            return;
        }

        m_currentLoadedLevel.m_nId = m_nLevelID;
        m_currentLoadedLevel.name = m_strLevelName;

        string strAssetPath = LEVEL_DIR + m_strLevelName + ".asset";
        // Uses the editor-only AssetDatabase API, so this runs only inside the Unity editor.
        UnityEditor.AssetDatabase.CreateAsset(m_currentLoadedLevel, strAssetPath);
    }

    /// <summary>
    /// Writes the current patrols into the loaded level in memory without touching tiles or hints;
    /// nothing is written to disk here.
    /// </summary>
    public void SaveDogRoute()
    {
        if (m_currentLoadedLevel != null)
        {
            if (m_currentLoadedLevel.m_dogTrajectory == null)
            {
                m_currentLoadedLevel.m_dogTrajectory = new List<SerializedDog>();
            }


            for (int i = 0; i < m_dogHeads.Count; ++i)
            {
                EditorEnemyPatrol enemyPatrol = m_dogHeads[i];
                if (enemyPatrol != null)
                {
                    if (m_currentLoadedLevel.m_dogTrajectory.Count <= i)
                    {
                        m_currentLoadedLevel.m_dogTrajectory.Add(new SerializedDog());
                    }
                    // An existing entry is rewritten with the patrol's current route and start.
                    m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory.Clear();
                    m_currentLoadedLevel.m_dogTrajectory[i].m_bPackman = (enemyPatrol.GetType() == typeof(EditorPackmanEnemyPatrol));
                    m_currentLoadedLevel.m_dogTrajectory[i].m_startTileID = enemyPatrol.GetStartPoint();
                    for (int j = 0; j < enemyPatrol.m_moves.Count; ++j)
                    {
                        m_currentLoadedLevel.m_dogTrajectory[i].m_dogTrajectory.Add(enemyPatrol.m_moves[j].m_position);
                    }
                }
            }
        }
    }

    #region EnemySetup
    /// <summary>
    /// Toggles route mode: turning it off hides all patrols, and turning it on shows them and waits
    /// for a patrol to be chosen.
    /// </summary>
    public void SetDogRoute()
    {
        if(m_bSetDogRoute)
        {
            m_bChooseDog = false;
            m_bSetDogRoute = false;
            
            foreach(EditorEnemyPatrol patrol in m_dogHeads)
            {
                patrol.gameObject.SetActive(false);
            }
        }
        else
        {
            m_bSetDogRoute = true;
            m_bChooseDogStart = false;
            m_bChooseDog = true;

            foreach (EditorEnemyPatrol patrol in m_dogHeads)
            {
                patrol.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Adds a normal patrol at a random tile and enters patrol choosing. Tile colliders are turned
    /// off so the click lands on a patrol, and OnDogSelected turns them back on.
    /// </summary>
    public void CreateNormalPatrol()
    {
        m_bSetDogRoute = true;
        m_bChooseDogStart = false;
        m_bChooseDog = true;

        foreach (EditorTile tile in m_mapTiles)
        {
            tile.SwitchInputAvailability(false);
        }

        // Random.Range with int bounds excludes the upper bound, so the index always falls within
        // the list.
        m_dogHeads.Add(m_tileConfig.CreateEditorEmptyEnemyPatrol(m_mapTiles[UnityEngine.Random.Range(0, m_mapTiles.Count)], transform));
    }

    /// <summary>
    /// Same flow as CreateNormalPatrol, but spawns a packman patrol.
    /// </summary>
    public void CreatePackman()
    {
        m_bSetDogRoute = true;
        m_bChooseDogStart = false;
        m_bChooseDog = true;

        foreach (EditorTile tile in m_mapTiles)
        {
            tile.SwitchInputAvailability(false);
        }

        m_dogHeads.Add(m_tileConfig.CreateEditorPackmanEnemyPatrol(m_mapTiles[UnityEngine.Random.Range(0, m_mapTiles.Count)], transform));
    }

    /// <summary>
    /// Removes the current patrol and falls back to index 0, so later clicks act on the first
    /// remaining patrol.
    /// </summary>
    public void ClearDogRoute()
    {
        if (m_dogHeads.Count > 0)
        {
            m_dogHeads[m_nCurrentEnemyPatrol].OnReset();

            Destroy(m_dogHeads[m_nCurrentEnemyPatrol].gameObject);
            m_dogHeads.RemoveAt(m_nCurrentEnemyPatrol);
            m_nCurrentEnemyPatrol = 0;
        }
    }

    /// <summary>
    /// Ignored unless a patrol is being chosen; records the patrol as current and re-enables tile
    /// input so the next tile click sets its start.
    /// </summary>
    public void OnDogSelected(EditorEnemyPatrol dog)
    {
        if (m_bChooseDog)
        {
            m_bChooseDog = false;
            m_bChooseDogStart = true;
            m_nCurrentEnemyPatrol = m_dogHeads.IndexOf(dog);

            foreach (EditorTile tile in m_mapTiles)
            {
                tile.SwitchInputAvailability(true);
            }
        }
    }

	/// <summary>
	/// A second call before any tile click cancels the mode.
	/// </summary>
	public void OnSetAnotherDogStart()
	{
        m_bSetOtherPatrolStart = !m_bSetOtherPatrolStart;
        if (m_bSetOtherPatrolStart)
        {
            m_bChooseDog = false;
        }
    }

    /// <summary>
    /// Flags are checked in a fixed order: placing a new patrol, then moving an existing start,
    /// then hint capture, and only then adding a route point.
    /// </summary>
    public void OnTileClicked(EditorTile tile)
    {
        if (m_bChooseDogStart)
        {
            m_bChooseDogStart = false;
            m_dogHeads[m_nCurrentEnemyPatrol].AttachTo(tile);
        }
		else if (m_bSetOtherPatrolStart && m_dogHeads.Count > 0)
        {
            m_dogHeads[m_nCurrentEnemyPatrol].SetStartPoint(tile);
            m_bSetOtherPatrolStart = false;
        }
        else
        {
            if (m_bHintsCapture)
            {
                if (m_bSelectHead)
                {
                    foreach (EditorHead head in m_editorHeads)
                    {
                        if (head.m_attachedToTile == tile)
                        {
                            m_bSelectHead = false;
                            m_nSelectedHead = head.m_nId;
                            head.OnHeadSelected();
                        }
                        else
                        {
                            head.OnHeadDeselected();
                        }
                    }
                }
                else
                {
                    // Each move of the selected head advances every patrol by one point, so hints
                    // are captured in step with enemy movement.
                    m_editorHeads[m_nSelectedHead].GoToMovedState(tile);
                    tile.Visit(true);
                    foreach(EditorEnemyPatrol enemyPatrol in m_dogHeads)
                    {
                        enemyPatrol.MoveToNextPatrolPoint();
                    }
                }
            }
            else
            {
                if (!m_bChooseDog && m_dogHeads.Count > 0)
                {
                    // Route points are added only after a patrol has been chosen, and only while
                    // one exists.
                    m_dogHeads[m_nCurrentEnemyPatrol].OnMoveTo(tile);
                }
            }
        }
    }
    #endregion

    #region Hints
    /// <summary>
    /// Toggles hint capture. Each call, whether turning it on or off, links the first two teleport
    /// tiles found to each other and rebuilds the heads from the Start tiles.
    /// </summary>
    public void StartHintCapture()
    {
        m_bHintsCapture = !m_bHintsCapture;

        EditorTeleportTile teleportA = null;
        EditorTeleportTile teleportB = null;
        // The scan stops at the second teleport; with fewer than two, no link is made, and any
        // further teleports keep their old target.
        foreach (EditorTile tile in m_mapTiles)
        {
            if (tile.m_tileConfig.m_eTileType == TileType.Teleport)
            {
                if(teleportA == null)
                {
                    teleportA = (EditorTeleportTile)tile;
                }
                else if(teleportB == null)
                {
                    teleportB = (EditorTeleportTile)tile;
                    break;
                }
            }
        }

        if(teleportA != null && teleportB != null)
        {
            teleportA.m_nTargetTileID = teleportB.m_nId;
            teleportB.m_nTargetTileID = teleportA.m_nId;
        }

        foreach (EditorEnemyPatrol patrol in m_dogHeads)
        {
            // Patrols ignore input while capturing, so clicks reach tiles and heads.
            patrol.ActivateInput(!m_bHintsCapture);
        }

        if (m_bHintsCapture)
        {
            foreach (EditorEnemyPatrol patrol in m_dogHeads)
            {
                patrol.StartPlay();
            }
        }

        // Heads are recreated on every call, which drops any moves recorded on the old ones.
        foreach (EditorHead head in m_editorHeads)
        {
            Destroy(head.gameObject);
        }
        m_editorHeads.Clear();
        int nHeadID = 0;
        for (int i = 0; i < m_mapTiles.Count; i++)
        {
            if (m_mapTiles[i].IsHeadTile())
            {
                // Ids follow tile order, so with Start tiles at indices 4 and 11 the heads get ids
                // 0 and 1.
                m_editorHeads.Add(m_tileConfig.CreateEditorHead(nHeadID++, m_mapTiles[i], transform));
            }
        }

        m_bSelectHead = true;
    }

    /// <summary>
    /// Writes the captured head moves into the loaded level in memory, in the same form Create
    /// uses; Save must still be called to keep them on disk.
    /// </summary>
    public void SaveHints()
    {
        if (m_currentLoadedLevel != null)
        {
            if (m_currentLoadedLevel.m_hintsData == null)
            {
                m_currentLoadedLevel.m_hintsData = new List<SerializedTipMoveData>();
            }
            else
            {
                for (int i = 0; i < m_currentLoadedLevel.m_hintsData.Count; ++i)
                {
                    m_currentLoadedLevel.m_hintsData[i].m_data.Clear();
                }
                m_currentLoadedLevel.m_hintsData.Clear();
            }

            for (int i = 0; i < m_editorHeads.Count; ++i)
            {
                EditorHead head = m_editorHeads[i];
                if (head != null)
                {
                    SerializedTipMoveData data = new SerializedTipMoveData();
                    data.m_nHeadID = i;
                    m_currentLoadedLevel.m_hintsData.Add(data);
                    m_currentLoadedLevel.m_hintsData[i].m_data = new List<SerializedMoveData>();

                    for (int j = 0; j < head.m_moves.Count; ++j)
                    {
                        m_currentLoadedLevel.m_hintsData[i].m_data.Add(new SerializedMoveData(head.m_moves[j], head));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rewinds patrols, heads and visited marks so a capture can be replayed from the start, and
    /// empties the saved hints of the loaded level.
    /// </summary>
    public void ClearHints()
    {
        foreach (EditorEnemyPatrol patrol in m_dogHeads)
        {
            patrol.OnResetMovement();
        }

        foreach (EditorHead head in m_editorHeads)
        {
            head.OnReset();
        }

        foreach (EditorTile tile in m_mapTiles)
        {
            tile.Visit(false);
        }

        // No head is selected before the first capture, or after a new capture has fewer heads.
        if (m_nSelectedHead < m_editorHeads.Count)
            m_editorHeads[m_nSelectedHead].OnHeadDeselected();
        m_bSelectHead = true;

        if (m_currentLoadedLevel != null)
        {
            if (m_currentLoadedLevel.m_hintsData == null)
            {
                m_currentLoadedLevel.m_hintsData = new List<SerializedTipMoveData>();
            }
            else
            {
                m_currentLoadedLevel.m_hintsData.Clear();
            }
        }
    }
    #endregion

    /// <summary>
    /// Indexes the tile list directly, so an id outside the grid makes the list access throw.
    /// </summary>
    public EditorTile GetTile(int nID)
    {
        return m_mapTiles[nID];
    }
}
