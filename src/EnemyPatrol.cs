using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class that defines the data for an individual Enemy move on the path assigned to it
/// </summary>
[System.Serializable]
public class EnemmyPatrolMoveData
{
    public TileController m_sourceTile;     // current tile the enemy is on
    public TileController m_destinationTile;    // the tile the enemy is moving towards to

    public EnemmyPatrolMoveData(TileController source, TileController destination)
    {
        m_sourceTile = source;
        m_destinationTile = destination;
    }
}       //  end of EnemmyPatrolMoveData	class

/// <summary>
/// Class that implements all the functionality and logic to handle and allow Enemies to move and patrol
/// on a predefined path given by the level designer
/// </summary>
public class EnemyPatrol : MonoBehaviour
{
    public SpriteRenderer m_glowSprite;       // the glow object
    public SpriteRenderer m_baseSprite;       // the sprite image object

    protected Transform m_baseTransform;      // the actual transform object
    protected Sequence m_idleSequence;        // the object's DOTween idle sequence of animations
    protected List<EnemmyPatrolMoveData> m_moves;       // list of moves on the path
    protected int m_nCurrentMove;               // current move the enemy is on

    private Transform m_actualTransform;      // cached reference to the transform component
    protected bool m_bLoopable;     // determines whether enemy goes back the same way or not
    protected bool m_bGoBack;       // determines whether enemy is going back to its starting point

    protected TileController m_previouslyVisited;   // reference to the last tile this enemy has visited
    private TileController m_startTile;             // the tile the enemy sits on at the beginning

    protected bool m_bDisable;              // determines if any interaction with this enemy is available
    /// <summary>
    /// Method to initialize the enemy patrol move list and the needed components for the enemy object
    /// </summary>
    /// <param name="moves"></param>
    public virtual void Initialize(List<TileController> moves, TileController startTile)
    {
        // A move list with fewer than two tiles yields no moves, so the m_moves[0] fallback below
        // throws.
        m_baseTransform = m_baseSprite.transform;
        m_startTile = startTile;
        
        m_moves = new List<EnemmyPatrolMoveData>();

        m_actualTransform = GetComponent<Transform>();
        m_actualTransform.position = m_startTile.transform.position;
        // -1 marks "start tile not found"; CreatePatrolPath replaces it with the index of the move
        // leaving the start tile.
        m_nCurrentMove = -1;

        CreatePatrolPath(moves);

        // in case the starting position was not specified in the given move list
        if(m_nCurrentMove == -1)
        {
            m_nCurrentMove = 0;
            m_startTile = m_moves[0].m_sourceTile;
            m_actualTransform.position = m_startTile.transform.position;

            Debug.LogError("Starting Enemey Patrol is not on the trajectory!!!");
        }

        // A route that ends on its first tile is a closed loop, e.g. [A,B,C,A]. It cycles instead
        // of going back and forth.
        m_bLoopable = (moves[0] == moves[moves.Count - 1]);

        // Seeds the crash check in OnMoveTo, which compares the head's destination with the last
        // tile the enemy stood on.
        m_previouslyVisited = m_startTile;
        StartIdleAnim();
    }       // end of Initialize()

    /// <summary>
    /// Function that generates all the moves data based on the given positions path
    /// </summary>
    /// <param name="moves"></param>
    private void CreatePatrolPath(List<TileController> moves)
    {
        for(int i = 0; i < moves.Count - 1; ++i)
        {
            TileController t1, t2;
            Vector2 v2Direction;
            Point2D dir;
            TileConnection c;

            t1 = moves[i];
            t2 = moves[i + 1];

            v2Direction = t2.m_boxCollider.transform.position - t1.m_boxCollider.transform.position;
            dir = Point2D.QuantifyVector(t1.transform.localPosition, t2.transform.localPosition, typeof(Direction));
            c = t1.GetPatrolConnectionForDir(dir);

            // The world distance is divided by the grandparent's x scale to get local length. The
            // 0.05 adds a small overlap so segments meet.
            c.SetSizeHeight(v2Direction.magnitude / transform.parent.parent.localScale.x + 0.05f);
            c.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Point2D.GetVectorAngle(v2Direction)));

            // in case the starting position was specified in the given move list
            if (t1 == m_startTile)
                m_nCurrentMove = i;

            m_moves.Add(new EnemmyPatrolMoveData(t1, t2));
        }
    }       // end of CreatePatrolPath()

    /// <summary>
    /// Function that handles the resetting of Enemy Patrols when Retry of Undo is executed
    /// </summary>
    public virtual void OnReload()
    {
        // Alpha and connections only need restoring after DisableEnemyPatrol faded the enemy and
        // cleared its connections.
        if (m_bDisable)
        {
            m_bDisable = false;

            Color tempCol = m_glowSprite.color;
            tempCol.a = 1;
            m_glowSprite.color = tempCol;

            tempCol = m_baseSprite.color;
            tempCol.a = 1;
            m_baseSprite.color = tempCol;

            // DisableEnemyPatrol killed the idle spin and glow.
            StartIdleAnim();

            // reset all of the tile connections
            for (int i = 0; i < m_moves.Count; ++i)
            {
                TileController t1 = m_moves[i].m_sourceTile;
                TileController t2 = m_moves[i].m_destinationTile;

                Vector2 v2Direction = t2.m_boxCollider.transform.position - t1.m_boxCollider.transform.position;
                Point2D dir = Point2D.QuantifyVector(t1.transform.localPosition, t2.transform.localPosition, typeof(Direction));
                TileConnection c = t1.GetPatrolConnectionForDir(dir);

                c.SetSizeHeight(v2Direction.magnitude / transform.parent.parent.localScale.x + 0.05f);
                c.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Point2D.GetVectorAngle(v2Direction)));
            }
        }

        // reset object to its initial position
        DOTween.Kill(m_actualTransform);
        gameObject.SetActive(true);

        // Recomputed because OnMoveTo moved the index. The rule matches CreatePatrolPath, but
        // there is no fallback if no move starts on the start tile.
        for(int i = 0; i < m_moves.Count; ++i)
        {
            if (m_moves[i].m_sourceTile == m_startTile)
                m_nCurrentMove = i;
        }

        // start from the first position
        m_bGoBack = false;      
        m_actualTransform.DOMove(m_startTile.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
        
        RotateArrows();

        m_previouslyVisited = m_startTile;
    }       // end of OnReload()

    /// <summary>
    /// Function that handles the total logic of an Enemy moving on its path and collisions when fireball collides
    /// with Enemy's way. Returns the type of interaction as eEnemyState
    /// </summary>
    /// <param name="destination"></param>
    /// <param name="source"></param>
    /// <param name="head"></param>
    /// <param name="bConnectionEstablished"></param>
    /// <returns></returns>
    public virtual eEnemyState OnMoveTo(TileController destination, TileController source, Head head, bool bConnectionEstablished = true)
    {
        if (m_bDisable)     // don't check for any interaction with this enemy if it was disabled by shield
            return eEnemyState.eIdle;

        // finish any ongoing actions
        DOTween.Kill(m_actualTransform);

        // determine the next position of the enemy instead of fireball
        TileController tTarget = null;
        // Kept so the arrows are redrawn only on a step that flips direction.
        bool bPrevGoBack = m_bGoBack;

        if (m_bLoopable)        // in case enemy is around looped-path
        {
            // determine the next position of the enemy
            if (bConnectionEstablished)     // in case the source and destination are perceived in correct order
            {
                tTarget = m_moves[m_nCurrentMove].m_destinationTile;
                // Wraps, e.g. with 3 moves index 2 targets C→A's destination A and becomes 0.
                m_nCurrentMove = (++m_nCurrentMove) % m_moves.Count;
            }
            else            // in case the source and destination are perceived from the positions of the other way around
            {
                // Swapped so the crash and collision checks below compare in the enemy's direction
                // of travel.
                TileController temp = destination;
                destination = source;
                source = temp;

                // Wraps backward, e.g. index 0 becomes Count-1 and targets that move's source.
                if (m_nCurrentMove < 1)
                    m_nCurrentMove = m_moves.Count - 1;
                else
                    --m_nCurrentMove;

                tTarget = m_moves[m_nCurrentMove].m_sourceTile;
            }
        }
        else            // in case enemy goes around non-looped path
        {
            if(bConnectionEstablished)      // in case the source and destination are perceived in correct order
            {
                // Open routes go back and forth. With moves A→B, B→C, C→D at index 2 going
                // forward, the target is D and the index steps to 3. It is then pulled back to 2
                // with m_bGoBack set. The next step targets C.
                if(m_bGoBack)       // enemy is back on his original path
                {
                    tTarget = m_moves[m_nCurrentMove].m_sourceTile;
                    --m_nCurrentMove;

                    if (m_nCurrentMove < 0)
                    {
                        m_bGoBack = false;
                        m_nCurrentMove = 0;
                    }
                }
                else                // enemy is on his original path
                {
                    tTarget = m_moves[m_nCurrentMove].m_destinationTile;
                    ++m_nCurrentMove;

                    if(m_nCurrentMove == m_moves.Count)
                    {
                        m_bGoBack = true;
                        --m_nCurrentMove;
                    }
                }
            }
            else                    // in case the source and destination are perceived from the positions of the other way around
            {
                TileController temp = destination;
                destination = source;
                source = temp;

                if (m_bGoBack)      // enemy is back on his original path
                {
                    // Going backward while m_bGoBack is set walks the indices upward, mirroring
                    // the forward branch.
                    ++m_nCurrentMove;

                    if(m_nCurrentMove == m_moves.Count)
                    {
                        m_bGoBack = false;
                        --m_nCurrentMove;
                        tTarget = m_moves[m_nCurrentMove].m_sourceTile;
                    }
                    else
                        tTarget = m_moves[m_nCurrentMove].m_destinationTile;
                }
                else                // enemy is on his original patch
                {
                    --m_nCurrentMove;

                    if(m_nCurrentMove < 0)
                    {
                        m_bGoBack = true;
                        m_nCurrentMove = 0;
                        tTarget = m_moves[m_nCurrentMove].m_destinationTile;
                    }
                    else
                        tTarget = m_moves[m_nCurrentMove].m_sourceTile;
                }
            }
        }

        eEnemyState returnState;
        // The head leaves the tile the enemy moves onto while entering the tile the enemy just
        // left. The enemy stays put and m_previouslyVisited is unchanged, but m_nCurrentMove and
        // m_bGoBack have already stepped.
        if (source == tTarget && destination == m_previouslyVisited)
            returnState = eEnemyState.eCrashed;
        else
        {
            m_actualTransform.DOMove(tTarget.transform.position, MelriNor.Constants.TIP_MOVEMENT_DURATION);
            m_previouslyVisited = tTarget;

            // rotate the arrows on the path ways
            if (bPrevGoBack != m_bGoBack)
                RotateArrows();

            returnState = tTarget == destination ? eEnemyState.eCollision : eEnemyState.eIdle;
        }


        // in case enemy has died because of running into a shield
        if (returnState == eEnemyState.eCrashed)
            if (Singleton<GameplayInfo>.Instance.IsShieldActive())
            {
                DisableEnemyPatrol();
            }

        return returnState;
    }       // end of OnMoveTo()

    /// <summary>
    /// Function that handles the disabling of the Enemy when a fireball has run into an already established enemy shield.
    /// It kills the object becuase of explosion animation
    /// </summary>
    protected virtual void DisableEnemyPatrol()
    {
        // Set first so OnMoveTo ignores this enemy during and after the fade.
        m_bDisable = true;

        KillIdleAnim();
        // Only the glow fade deactivates the object, so both fades must keep the same duration.
        m_glowSprite.DOFade(0, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION).OnComplete(() => { gameObject.SetActive(false); });
        m_baseSprite.DOFade(0, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);

        foreach(var move in m_moves)
        {
            // Both ends are cleared because, depending on direction, the arrow of a move can sit
            // on either tile.
            move.m_destinationTile.ClearPatrolConnection();
            move.m_sourceTile.ClearPatrolConnection();
        }
    } // end of DisableEnemyPatrol()

    #region animation

    /// <summary>
    /// Function that creates the glow animation that occurs all the time when Enemy is standing
    /// </summary>
    protected virtual void StartIdleAnim()
    {
        // Four 2.5 s quarter turns give a 10 s spin. The glow dims to 0.7 over 0–5 s and returns
        // to 1 over 5–10 s, so both tracks loop together.
        m_idleSequence = DOTween.Sequence();

        m_idleSequence.Append(m_baseTransform.DOLocalRotate(new Vector3(0, 0, 90), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        m_idleSequence.Append(m_baseTransform.DOLocalRotate(new Vector3(0, 0, 180), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        m_idleSequence.Append(m_baseTransform.DOLocalRotate(new Vector3(0, 0, 270), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        m_idleSequence.Append(m_baseTransform.DOLocalRotate(new Vector3(0, 0, 355), 2.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));

        m_idleSequence.Insert(0f, m_glowSprite.DOFade(0.7f, 5f));
        m_idleSequence.Insert(5f, m_glowSprite.DOFade(1f, 5f));

        m_idleSequence.SetLoops(-1, LoopType.Restart);
    }       // end of StartIdleAnim()

    /// <summary>
    /// Function that resets the animation data. Animation disappear
    /// </summary>
    protected virtual void KillIdleAnim()
    {
        // Kill(false) leaves rotation and colour where the tween stopped, so they are reset by
        // hand. Color.white also restores full alpha.
        m_idleSequence.Kill(false);

        m_baseTransform.localRotation = Quaternion.Euler(0, 0, 0);
        m_glowSprite.color = Color.white;
    }       // end of KillIdleAnim()

    /// <summary>
    /// Function that handles the rotaion of arrows of each tile connection of an Enemy path
    /// </summary>
    private void RotateArrows()
    {
        // not for looped paths
        if (!m_bLoopable)
        {
            for (int i = 0; i < m_moves.Count; ++i)
            {
                m_moves[i].m_destinationTile.ClearPatrolConnection();
                m_moves[i].m_sourceTile.ClearPatrolConnection();
            }

            // Going back, each arrow sits on the move's destination tile and points toward its
            // source.
            if (m_bGoBack)
            {
                for (int i = 0; i < m_moves.Count; ++i)
                {
                    TileController t1 = m_moves[i].m_sourceTile;
                    TileController t2 = m_moves[i].m_destinationTile;

                    Vector2 v2Direction = t1.m_boxCollider.transform.position - t2.m_boxCollider.transform.position;
                    Point2D dir = Point2D.QuantifyVector(t2.transform.localPosition, t1.transform.localPosition, typeof(Direction));
                    TileConnection c = t2.GetPatrolConnectionForDir(dir);

                    c.SetSizeHeight(v2Direction.magnitude / transform.parent.parent.localScale.x + 0.05f);
                    c.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Point2D.GetVectorAngle(v2Direction)));
                }
            }
            else
            {
                for (int i = 0; i < m_moves.Count; ++i)
                {
                    TileController t1 = m_moves[i].m_sourceTile;
                    TileController t2 = m_moves[i].m_destinationTile;

                    Vector2 v2Direction = t2.m_boxCollider.transform.position - t1.m_boxCollider.transform.position;
                    Point2D dir = Point2D.QuantifyVector(t1.transform.localPosition, t2.transform.localPosition, typeof(Direction));
                    TileConnection c = t1.GetPatrolConnectionForDir(dir);

                    c.SetSizeHeight(v2Direction.magnitude / transform.parent.parent.localScale.x + 0.05f);
                    c.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -Point2D.GetVectorAngle(v2Direction)));
                }
            }
        }
    }       // end of RotateArrows()

    #endregion
}       //  end of EnemyPatrol	class
