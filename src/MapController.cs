/*
 * Builds and runs one level's board. Initialize reads the current level from GameplayInfo, creates
 * one tile per cell, links the first two teleports, builds the player head with its solution moves
 * and any enemy patrols, and creates the hint marker. During play, head callbacks return here:
 * OnHeadMoved resolves enemies, the bomb and the win count, while Spawn and OnMovementEnded drive
 * the HintService. Lookups by grid position use the list index x * height + y, and lookups by tile
 * ID treat the list index as that ID. EndLevel destroys what Initialize built, so Initialize must
 * run again before another level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

using MelriNor;

public class MapController : Singleton<MapController>
{
    public TileConfigContainer m_tileConfig;

    public Background m_backgroundController;

    public int m_nMapHeight;
    public int m_nMapWidth;

    public CollisionExplosionController m_collisionController;

    [HideInInspector]
    public List<Head> m_heads;
    [HideInInspector]
    public List<EnemyPatrol> m_dogHeads;

    // ---------  Prep ---------------
    List<TileController> m_mapTiles;

    [HideInInspector]
    public int m_nLevelID = 0;

    // ------ Controller events -------
    private UnityAction m_onLevelFinished;
    /// <summary>
    /// The bool is true when a bomb explosion caused the failure and false for an enemy crash.
    /// </summary>
    private UnityAction<GameObject, bool> m_onLevelFailed;

    // ------    Level data    -----
    private int m_nTargetHearts;

    [HideInInspector]
    public HintService m_hintService;
    private HintElement m_hint;

    private Transform m_transform;

    /// <summary>
    /// List index of the bomb tile, or -1 when the level has none.
    /// </summary>
    private int m_nBombID;

    // Source of truth
    private GameplayInfo m_info;
    [HideInInspector]
    public CustomizableShopElement m_shopElement;

    private void Awake()
    {
        m_hintService = new HintService();
    }

    public void Initialize(UnityAction onLvlFinished, UnityAction<GameObject, bool> onLvlFailed, UnityAction onReloadLvl)
    {
        // -------------  Utils prep--------------
        m_transform = GetComponent<Transform>();
        m_backgroundController.Initialize();

        // ---------- Listen to Customization
        m_info = GameplayInfo.Instance;

        m_shopElement = m_info.GetCurrentBallSkin();
        // Unregistering first keeps a repeated Initialize from subscribing the handler twice.
        m_info.UnRegisterBallSkinChanged(OnCurrentSkinChanged);
        m_info.RegisterBallSkinChanged(OnCurrentSkinChanged);

        // ------  Level finish events  --------
        m_onLevelFailed = onLvlFailed;
        m_onLevelFinished = onLvlFinished;

        // ---------------------------------------
        TileController.s_mapController = this;
        TileBombController.s_onBombExploded = OnBombExploded;

        // ------ Prep map and matrix ------
        m_mapTiles = new List<TileController>();

        LevelObject levelObject = m_info.GetCurrentLevelObject();

        // Hints Service
        m_hintService.Initialize(levelObject.m_bHasHintsEnabled, this);

        m_nLevelID = levelObject.m_nId;
        m_nMapHeight = levelObject.m_size.y; m_nMapWidth = levelObject.m_size.x;

        // ------- map info creation ----------
        m_nTargetHearts = 0;

        TileType currentType;
        TileController headController = null;

        m_nBombID = -1;

        TileTeleportController firstTele = null;
        TileTeleportController secondTele = null;
        // Each branch appends exactly one tile, so level tile i becomes list index i.
        for (int i = 0; i < m_nMapWidth * m_nMapHeight; i++)
        {
            currentType = levelObject.m_tiles[i].m_tileType;
            if (currentType == TileType.Target)
            {
                m_mapTiles.Add(m_tileConfig.CreateGameTargetTile(m_shopElement, levelObject.m_tiles[i].m_position,
                    transform, m_nMapWidth, m_nMapHeight));
                m_nTargetHearts++;
            }
            else if (currentType == TileType.Start)
            {
                // Kept so the head can be built on this tile after the loop.
                headController = m_tileConfig.CreateGameStartTile(m_shopElement, levelObject.m_tiles[i].m_position,
                   transform, m_nMapWidth, m_nMapHeight); // Head is inside
                m_mapTiles.Add(headController);
            }
            else if (currentType == TileType.Simple)
            {
                m_mapTiles.Add(m_tileConfig.CreateEmptyGameTile(m_shopElement, levelObject.m_tiles[i].m_position,
                  transform, m_nMapWidth, m_nMapHeight, currentType));
            }
            else if (currentType == TileType.Bomb)
            {
                // The count before the Add is the index the bomb tile will take.
                m_nBombID = m_mapTiles.Count;

                m_mapTiles.Add(
                    m_tileConfig.CreateBombGameTile(m_shopElement, levelObject.m_tiles[i].m_position, transform, m_nMapWidth,
                    m_nMapHeight, levelObject.m_nBombExplodeTime));
            }
            else if (currentType == TileType.Teleport)
            {
                TileTeleportController newTeleport = m_tileConfig.CreateTeleportGameTile(m_shopElement, levelObject.m_tiles[i].m_position, transform, m_nMapWidth,
                    m_nMapHeight, levelObject.m_nBombExplodeTime);

                // Only the first two teleports are recorded and linked to each other after the
                // loop.
                if (firstTele == null)
                {
                    firstTele = newTeleport;
                }
                else if (secondTele == null)
                {
                    secondTele = newTeleport;
                }
                m_mapTiles.Add(newTeleport);
            }
            else
            {
                m_mapTiles.Add(m_tileConfig.CreateGameTile(m_shopElement, levelObject.m_tiles[i].m_position, transform,
                    m_nMapWidth, m_nMapHeight, currentType));
            }
            // None cells still take a slot, hidden, so later indices stay aligned.
            if (currentType == TileType.None)
            {
                m_mapTiles[m_mapTiles.Count - 1].gameObject.SetActive(false);
            }
        }

        if (firstTele != null && secondTele != null)
        {
            firstTele.m_nTargetTileID = secondTele.m_nId;
            secondTele.m_nTargetTileID = firstTele.m_nId;
        }

        // ------------ Heads preparation -------------
        m_heads = new List<Head>();
        List<MoveData> finalMoves = new List<MoveData>();

        // Find
        for (int nSerializedData = 0; nSerializedData < levelObject.m_hintsData.Count; nSerializedData++)
        {
            SerializedTipMoveData serializedData = levelObject.m_hintsData[nSerializedData];

            if (serializedData.m_nHeadID == 0)
            {
                for (int nMove = 0; nMove < serializedData.m_data.Count; nMove++)
                {
                    SerializedMoveData moveData = serializedData.m_data[nMove];
                    MoveData newMove = new MoveData();

                    newMove.m_bUndo = moveData.m_bUndo;
                    newMove.m_destination = m_mapTiles[moveData.m_nDestination];
                    newMove.m_source = m_mapTiles[moveData.m_nSource];
                    newMove.m_direction = moveData.m_direction;
                    newMove.m_headPosition = moveData.m_headPosition;

                    finalMoves.Add(newMove);
                }
                break;
            }
        }

        // The head reports back through OnRefreshLinks, OnHeadMoved and OnMovementEnded.
        m_heads.Add(m_tileConfig.CreateHead(0, finalMoves,
         headController, transform, OnRefreshLinks, new UnityAction<MelriNor.Tuple<bool, bool>, TileController, TileController, Head>(OnHeadMoved), OnMovementEnded));
        m_heads[m_heads.Count - 1].RefreshVisual(m_shopElement);

        // ------ Dog Patrol init ------------
        m_dogHeads = new List<EnemyPatrol>();
        if (levelObject.m_dogTrajectory != null)
        {
            for (int nDogIndex = 0; nDogIndex < levelObject.m_dogTrajectory.Count; nDogIndex++)
            {
                List<TileController> tileTrajectory = new List<TileController>();

                for (int nDogMove = 0; nDogMove < levelObject.m_dogTrajectory[nDogIndex].m_dogTrajectory.Count; nDogMove++)
                {
                    // Trajectory points are grid coordinates turned into list indices, e.g. with
                    // height 5 the point (2,3) gives 2*5+3 = 13.
                    tileTrajectory.Add(
                        m_mapTiles[
                            levelObject.m_dogTrajectory[nDogIndex].m_dogTrajectory[nDogMove].x * m_nMapHeight + levelObject.m_dogTrajectory[nDogIndex].m_dogTrajectory[nDogMove].y
                            ]
                        );
                }

                // A start ID of 0 or below falls back to the first trajectory tile, so tile 0
                // cannot be picked as an explicit start.
                TileController startTile = levelObject.m_dogTrajectory[nDogIndex].m_startTileID > 0 ?
                    m_mapTiles[levelObject.m_dogTrajectory[nDogIndex].m_startTileID] : tileTrajectory[0]; // Default the first of the patrol

                m_dogHeads.Add(levelObject.m_dogTrajectory[nDogIndex].m_bPackman ?
                    m_tileConfig.CreateGamePackmanEnemyPatrol(tileTrajectory, startTile, transform) :
                    m_tileConfig.CreateGameEnemyPatrol(tileTrajectory, startTile, transform));
            }
        }

        // --------- Hint Head -------
        m_hint = m_tileConfig.CreateHintHead(transform);
    }
    private void OnDestroy()
    {
        GameplayInfo info = GameplayInfo.Instance;
        // The GameplayInfo instance can be null at this point, hence the check before
        // unsubscribing.
        if (info != null)
        {
            info.UnRegisterBallSkinChanged(OnCurrentSkinChanged);
        }
    }

    /// <summary>
    /// A ball skin change refreshes every tile and head, a theme change only reloads the background
    /// choices, and other types do nothing.
    /// </summary>
    public void OnCurrentSkinChanged(CustomizableShopElement el)
    {
        switch (el.m_eType)
        {
            case eCustomizableType.eBalls:
                m_shopElement = el;
                foreach (TileController tile in m_mapTiles)
                {
                    tile.RefreshBallSkin();
                }
                foreach (Head head in m_heads)
                {
                    head.RefreshVisual(el);
                }
                break;
            case eCustomizableType.eTheme:
                m_backgroundController.PopulateAvailableBackgrounds();
                break;
        }
    }

    /// <summary>
    /// Leaves m_mapTiles and m_heads null, so methods that iterate them need a new Initialize
    /// first.
    /// </summary>
    public void EndLevel()
    {
        PauseHintAnimation();
        gameObject.SetActive(true); // Very important for the animation

        // Walking backwards lets RemoveAt shrink the list without skipping entries.
        for (int i = m_mapTiles.Count - 1; i >= 0; i--)
        {
            Destroy(m_mapTiles[i].gameObject);
            m_mapTiles.RemoveAt(i);
        }

        // Reset tiles processed
        m_mapTiles = null;

        foreach (Head head in m_heads)
        {
            Destroy(head.gameObject);
        }
        m_heads.Clear();

        foreach (EnemyPatrol dog in m_dogHeads)
        {
            Destroy(dog.gameObject);
        }
        m_dogHeads.Clear();

        // Destroy hint head
        Destroy(m_hint.gameObject);
        m_heads = null;
    }

    /// <summary>
    /// Resets tiles, heads and patrols in place without rebuilding the board.
    /// </summary>
    public void OnReload()
    {
        foreach(TileController tile in m_mapTiles)
        {
            tile.OnReload();
        }
        foreach(Head head in m_heads)
        {
            head.OnReload();
        }
        foreach(EnemyPatrol dog in m_dogHeads)
        {
            dog.OnReload();
        }
    }

    public void Spawn()
    {
        SoundManager.Instance.PlayRingAppearSound();
        foreach (Head head in m_heads)
        {
            head.Spawn();
        }
        foreach (TileController tile in m_mapTiles)
        {
            tile.Spawn();
        }
        // Scheduling here lets an enabled hint appear before the first move.
        if (m_hintService.m_bEnabled)
        {
            m_hintService.ScheduleHintExtraction();
            HandleHints();
        }
    }

    public void EnableInput(bool bEnable)
    {
        foreach (Head head in m_heads)
        {
            head.EnableInput(bEnable);
        }
    }

    /// <summary>
    /// Reports whether the neighbour one step away exists and is not a None tile, writing it to
    /// nextTile only on success. Example: width 4, height 3, start (1,2), direction (0,1) gives y
    /// 3, outside the grid, so false; direction (1,0) gives index 2*3+2 = 8.
    /// </summary>
    public bool CanMoveFromInDirection(Point2D nStartPos, Point2D inDir, ref TileController nextTile)
    {
        int nX = nStartPos.x + inDir.x;
        int nY = nStartPos.y + inDir.y;

        if (nX < 0 || nX >= m_nMapWidth ||
            nY < 0 || nY >= m_nMapHeight)
        {
            return false;
        }
        int i = (nStartPos.x + inDir.x) * m_nMapHeight + (nStartPos.y + inDir.y);

        // The grid bounds are checked first, so an oversized step that lands outside the grid
        // returns false instead of throwing.
        if (Mathf.Abs(inDir.x) > 1 || Mathf.Abs(inDir.y) > 1)
        {
            throw new Exception("Cannot go faster than 1");
        }

        // The range check guards against a tile list shorter than width times height.
        if (i >= 0 && i < m_mapTiles.Count && !m_mapTiles[i].IsNone())
        {
            nextTile = m_mapTiles[i];

            return true;
        }

        return false;
    }

    // ------------- Links ------------- 
    public void OnCollisionTiggeredMove(int nTargetTileId, Head head)
    {
        Point2D moveDir = Point2D.QuantifyVector(head.m_attachedToTile.transform.position,
            m_mapTiles[nTargetTileId].transform.position, typeof(Direction));
        TileController target = m_mapTiles[nTargetTileId];

        head.GoToMovedState(target, moveDir, false);
    }

    /// <summary>
    /// Every tile's connections are cleared before the heads relink from their played moves, so
    /// only links from current moves remain.
    /// </summary>
    public void OnRefreshLinks()
    {
        foreach(TileController currentLink in m_mapTiles)
        {
            currentLink.DeactivateAllConnections();
        }

        foreach(Head head in m_heads)
        {
            head.OnLinkActualMoves();
        }
    }

    // ------------- Tap to undo -------------
    public void OnUserTappedTiled(int nTileID)
    {
        TileController tile = m_mapTiles[nTileID];

        foreach (Head head in m_heads)
        {
            StartCoroutine(head.ChainUndo(tile));
        }
    }

    private void OnMovementEnded()
    {
        // Called when a head's movement ends; a new hint is computed only while hints are enabled.
        if (m_hintService.m_bEnabled)
        {
            m_hintService.ScheduleHintExtraction();
            HandleHints();
        }
    }

    // ------------- Winning - animation -------------
    public IEnumerator AnimateWin()
    {
        SoundManager.Instance.PlayFireSound();
        foreach (Head head in m_heads)
        {
            foreach (MoveData move in head.m_actualMoves)
            {
                if (move.m_source.IsVisited())
                {
                    yield return new WaitForSeconds(move.m_source.StartWinAnim());
                }
                if (move.m_preTeleport != null)
                {
                    yield return new WaitForSeconds(move.m_preTeleport.StartWinAnim());
                }
            }

            yield return new WaitForSeconds(head.m_moves[head.m_moves.Count - 1].m_destination.StartWinAnim());

            head.gameObject.SetActive(false);
        }
    }

    // -------------- Losing - boom ---------
    public IEnumerator Explode(GameObject explosionCenter)
    {
        bool bExplosionWithShield = m_info.IsShieldActive();
        Vector3 centerExplosion = explosionCenter.transform.localPosition;

        // Initialize transform sizes
        m_collisionController.Initialize(centerExplosion,
            m_info.IsShieldActive() ? m_tileConfig.m_explodeIceballColor : m_tileConfig.m_explodeFireballColor);
        m_collisionController.StartExplosion(bExplosionWithShield);

        yield return new WaitForSeconds(0.2f);
        if (!bExplosionWithShield)
        {
            foreach (TileController tile in m_mapTiles)
            {
                tile.Explode(centerExplosion);
            }

            foreach (Head head in m_heads)
            {
                head.Explode();
            }
        }

        m_transform.DOShakePosition(Constants.COLLISION_EXPLOSIION_DURATION, 0.1f, 10, 90.0f, false, true);
    }

    public void Implode()
    {
        if (!m_info.IsShieldActive())
        {
            foreach (TileController tile in m_mapTiles)
            {
                tile.Implode();
            }
        }
    }

    /// <summary>
    /// Order matters: enemies are resolved first, then the bomb, which can end processing, then the
    /// win count unless an enemy crashed or reached a target. bUndo.second skips enemy resolution
    /// entirely, and bUndo.first marks an undo that is passed inverted to each patrol.
    /// </summary>
    public void OnHeadMoved(MelriNor.Tuple<bool, bool> bUndo, TileController newHead, TileController previousHead, Head head)
    {
        // FIRST, resolve the enemies queue with the user head
        // If someone gets target, should not destroy the bomb
        bool bResolvedEnemy = false;
        if (!bUndo.second)
        {
            foreach (EnemyPatrol dogHead in m_dogHeads)
            {
                eEnemyState resultState = dogHead.OnMoveTo(newHead, previousHead, head, !bUndo.first);

                if (resultState == eEnemyState.eCrashed)
                {
                    bResolvedEnemy = true;
                    // Failure is reported for each patrol that crashes; with a shield active,
                    // input stays enabled.
                    m_onLevelFailed(head.gameObject, false);

                    if (!m_info.IsShieldActive())
                    {
                        EnableInput(false);
                    }
                }
                else if (resultState == eEnemyState.eOnATarget)
                {
                    bResolvedEnemy = true;
                }
            }

        }

        if (m_nBombID != -1)
        {
            // A true result from the bomb ends processing here, skipping the win check and the
            // undo sound.
            if (((TileBombController)m_mapTiles[m_nBombID]).OnMoved(bUndo.first, newHead))
            {
                return;
            }
        }

        if (bResolvedEnemy) { return; }

        int nWinChecked = 0;
        foreach (TileController child in m_mapTiles)
        {
            if (child.IsTarget())
            {
                // The tile just entered counts as a target before it is marked visited if it is
                // collectable; && binds tighter than ||.
                if (child.IsVisited() || newHead.IsCollectable() && child == newHead)
                {
                    nWinChecked++;
                    // Example: with 3 targets the win fires on the third counted tile, and the
                    // break stops further counting.
                    if (nWinChecked == m_nTargetHearts)
                    {
                        if (m_info.GetCurrentLevelObject().m_bIsTutorial)
                        {
                            WindowManager.HideWindow<TutorialWindow>();
                        }

                        // Level done
                        EnableInput(false);

                        m_onLevelFinished();

                        m_hintService.Disable();
                        PauseHintAnimation();
                        break;
                    }
                }
            }
        }

        if (bUndo.first)
        {
            SoundManager.Instance.PlayReverseTile();
        }
    }

    // ------------ Shield Path Completion --- 
    public bool VerifyShieldEndOfLevel()
    {
        // WIn check
        int nWinChecked = 0;
        foreach (TileController child in m_mapTiles)
        {
            if (child.IsTarget() && child.IsVisited())
            {
                nWinChecked++;
                if (nWinChecked == m_nTargetHearts)
                {
                    Debug.Log("ENDED GAME!!!!");
                    if (m_info.GetCurrentLevelObject().m_bIsTutorial)
                    {
                        WindowManager.HideWindow<TutorialWindow>();
                    }
                    // Level done
                    EnableInput(false);

                    m_onLevelFinished();

                    PauseHintAnimation();
                    m_hintService.Disable();

                    return true;
                }
            }
        }

        return false;
    }

    // - Win check - Bomb
    private void OnBombExploded(TileBombController bomb)
    {
        if (!m_info.IsShieldActive())
        {
            foreach (Head head in m_heads)
            {
                head.EnableInput(false);
            }
        }
        SoundManager.Instance.PlayBombSound();
        m_onLevelFailed(bomb.gameObject, true);
    }

    // --------- Hints -------------
    public void OnEnableDisableHints()
    {
        if (m_hintService.m_bEnabled)
        {
            m_hintService.ScheduleHintExtraction();
            HandleHints();
        }
        else
        {
            PauseHintAnimation();
        }
    }
    private void HandleHints()
    {
        if (m_hintService.ReadyToProvide)
        {
            AnimateHint(m_hintService.GetHint());
        }
    }

    /// <summary>
    /// A move hint starts the marker at the head and slides it toward the target tile, while an
    /// undo hint places it on the tile with the depth animation; null does nothing.
    /// </summary>
    public void AnimateHint(HintData hintData)
    {
        if (hintData != null)
        {
            if (!hintData.m_bSimpleUndo)
            {
                m_hint.Initialize(m_heads[hintData.m_nHeadID].transform.position);
                m_hint.AnimateSideways(m_mapTiles[hintData.m_nTargetTileID].transform);
            }
            else
            {
                m_hint.Initialize(m_mapTiles[hintData.m_nTargetTileID].transform.position);
                m_hint.AnimateDepthways();
            }
        }
    }

    public void PauseHintAnimation()
    {
        m_hint.Deactivate();
    }

    // ------------- Utils ---------
    public TileController GetTile(int nID)
    {
        // IDs are list indices, so an out-of-range ID throws.
        return m_mapTiles[nID];
    }

}
