/*
 * Controls one piece that sits on a grid tile and is dragged by swipe input. The swipe
 * controller's start, move and end events drive a private eState machine that stretches a trail
 * toward a neighbouring tile, refuses blocked directions, or walks back along the last move. While
 * a drag is active, Update hit-tests at the input collider and passes the first newly touched tile
 * other than the current one to that tile's RaycastHit. GoToMovedState is the public entry that
 * commits a step, backtrack, undo or teleport, records MoveData and sets tile visit states.
 * ChainUndo, InvalidateMovesFrom and OnLinkActualMoves work backward over that same history.
 */
using DG.Tweening;
using MelriNor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Head : MonoBehaviour
{
    /// <summary>
    /// Step history used for the backtrack checks, trail layout and ChainUndo. InvalidateMovesFrom
    /// removes entries here without touching m_actualMoves, so the two lists can differ.
    /// </summary>
    [HideInInspector]
    public List<MoveData> m_moves = new List<MoveData>();
    /// <summary>
    /// Filled and popped alongside m_moves in GoToMovedState, trimmed on its own in ChainUndo.
    /// OnReload clears both, and this list's count decides whether reload tweens the head back to
    /// its start.
    /// </summary>
    [HideInInspector]
    public List<MoveData> m_actualMoves = new List<MoveData>();
    /// <summary>
    /// Product of the parent and grandparent local scales, set lazily by FetchScale on the first
    /// drag and zero until then. It turns the inner head's local offset into world units and
    /// normalises trail lengths in OnLinkActualMoves.
    /// </summary>
    [HideInInspector]
    public Vector2 m_scale { get; set; }
    /// <summary>
    /// Tile the head belongs to. It is the origin for direction quantisation and neighbour lookups;
    /// after a teleport it is the exit tile.
    /// </summary>
    [HideInInspector]
    public TileController m_attachedToTile;
    /// <summary>
    /// Set when eMoving_Undo starts, to the tile the backtrack leads to. Trail length is measured
    /// from its collider while undoing.
    /// </summary>
    [HideInInspector]
    public TileController m_previousTile;
	[HideInInspector]
    public Transform m_transform;
    public SpriteRenderer m_glow;
    public SpriteRenderer m_baseBall;
	public SpriteRenderer m_eyeLid;
	public Transform m_actualHeadTransform;
    public Transform m_inputCollider;
    public HeadSwipeController m_swipeController;

    [HideInInspector]
    public int m_nId;

    /// <summary>
    /// Last tile Update reported or passed over, so a tile under the collider for several frames is
    /// handled only once.
    /// </summary>
    private TileController m_previouslyHitTile;
    /// <summary>
    /// True from OnInputStarted until input ends or a teleport or undo finishes. It gates Update's
    /// hit test and OnInputEnded's snap.
    /// </summary>
    private bool m_bIsHeadMoving;
    /// <summary>
    /// Quantised direction of the drag in progress, Point2D.zero when idle. Each new quantised
    /// direction is compared with it to choose between continuing and switching.
    /// </summary>
    private Point2D m_currentDirection;
    /// <summary>
    /// Connection being stretched during a drag. It is null when no drag is running and after a
    /// denial.
    /// </summary>
    private TileConnection m_currentTrail;

    /// <summary>
    /// Per-axis spacing passed to Initialize. GetMovementVector scales the unit direction by it, so
    /// a drag reaches at most this far.
    /// </summary>
    private Vector2 m_offsetVector;

    /// <summary>
    /// One tuple instance whose Initialize result goes with every m_onMoved call. The shown calls
    /// pass (true, false) for backtracks and undos and (false, false) for forward steps.
    /// </summary>
    private MelriNor.Tuple<bool, bool> m_undoArgument = new MelriNor.Tuple<bool, bool>(false, false);

    private TileController m_startTile;

    [HideInInspector]
    public List<MoveData> m_hints;

    public UnityAction m_onMovementEnded;
    public UnityAction m_onRefreshLinks;
    /// <summary>
    /// Arguments are the flags, the move's destination tile, its source tile and this head, in that
    /// order in every call here.
    /// </summary>
    public UnityAction<MelriNor.Tuple<bool, bool>, TileController, TileController, Head> m_onMoved;

	/// <summary>
	/// Looping blink built by RefreshVisual for the eEyeBall type; StartIdleAnimation restarts it.
	/// </summary>
	private Sequence m_eyeSequence;
	private bool m_bCanRotate;
	private Sequence m_spawnSequence;

    /// <summary>
    /// Set to eSpawning only by OnReload, and Spawn puts it back to eIdle at once, so input is
    /// accepted during the spawn animation.
    /// </summary>
    private eState m_eState;
    /// <summary>
    /// Shared DOMove target. Its z is forced to -1 before every move so the head keeps one depth
    /// whatever the tile's z.
    /// </summary>
    private Vector3 m_moveVector = default(Vector3);


	/// <summary>
	/// Wires the swipe events to this head and stores the callbacks. It zeroes m_scale so
	/// FetchScale computes it on the first drag, then hides the head at once. Spawn must be called
	/// before the head shows, because FadeOut leaves the input collider at zero scale and both
	/// renderers at zero alpha.
	/// </summary>
	public void Initialize(int nHeadID, List<MoveData> hints, TileController attachTo, Vector2 offset, UnityAction onRefreshLinks, UnityAction<MelriNor.Tuple<bool, bool>, TileController, TileController, Head> onMoved, UnityAction onMovementEnded)
    {
        m_nId = nHeadID;
        m_onMoved = onMoved;
        m_onRefreshLinks = onRefreshLinks;
        m_startTile = m_attachedToTile = attachTo;
        m_onMovementEnded = onMovementEnded;
        m_offsetVector = offset;
        m_swipeController.m_onSwipeStart += OnInputStarted;
        m_swipeController.m_onSwipe += OnInputMoving;
        m_swipeController.m_onSwipeEnded += OnInputEnded;

        m_transform = GetComponent<Transform>();
        m_transform.localScale = Vector3.one * 0.9f;
        m_scale = Vector2.zero;

        FadeOut(0f, Ease.Unset, true);
        m_hints = hints;
        m_eState = eState.eIdle;
    }

	/// <summary>
	/// Applies a shop skin. Rotations are reset first so a spin from the previous skin does not
	/// carry over. Idle spin restarts at once unless spawning; in that case Spawn's closing
	/// callback starts it.
	/// </summary>
	public void RefreshVisual(CustomizableShopElement el)
	{
		m_baseBall.sprite = el.m_shopElementIcon;
		m_glow.sprite = el.m_shopElementGlow;
		m_bCanRotate = el.m_bHasInGameRotation;
		// Killing the base ball's tweens before resetting rotation stops a running spin from
		// overwriting the reset on its next update.
		m_baseBall.transform.DOKill();
		m_baseBall.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		m_glow.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		if (m_bCanRotate && m_eState != eState.eSpawning)
		{
			StartIdleAnimation();
		}



		var scalable = m_baseBall.transform;

		// A blink killed mid-close would leave the ball squashed on Y, so scale is restored
		// whenever an old sequence existed.
		if (m_eyeSequence != null)
		{
			m_eyeSequence.Kill();
			scalable.localScale = new Vector3(1f, 1f, 1f);
		}

		// For eEyeBall, one cycle is a BLINK_WAIT pause, a close to zero Y scale, a hold of
		// BUBBLY_DURATION and a reopen. SetLoops(-1) repeats it with no end.
		switch (el.m_fireballType)
		{
			case eFireballType.eEyeBall:
				
				m_eyeLid.gameObject.SetActive(true);
				m_eyeSequence = DOTween.Sequence();
				m_eyeSequence.AppendInterval(Constants.BLINK_WAIT);
				m_eyeSequence.Append(scalable.DOScaleY(0f, Constants.BLINK_TRANSITION));
				m_eyeSequence.AppendInterval(Constants.BUBBLY_DURATION); 
				m_eyeSequence.Append(scalable.DOScaleY(1f, Constants.BLINK_TRANSITION));

				m_eyeSequence.SetLoops(-1);
				break;

			default:
				m_eyeLid.gameObject.SetActive(false);
				break;
		}	
	}
    /// <summary>
    /// Stops movement tweens, parks the head on its start tile and deactivates it. OnReload
    /// reactivates it.
    /// </summary>
    public void Explode()
    {
        m_transform.DOKill();
        EndIdleAnimation();
        m_transform.position = m_startTile.transform.position;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the head to a clean, hidden, pre-spawn state.
    /// </summary>
    public void OnReload()
    {
        gameObject.SetActive(true);

        if (m_currentTrail != null)
        {
            // The trail being dragged is hidden, because the move that would own it is never
            // recorded.
            m_currentTrail.Deactivate();
        }
        m_currentTrail = null;
        m_transform.DOKill();
        EndIdleAnimation();
        {
            m_bIsHeadMoving = false;
            // The head is sent back to m_startTile only when m_actualMoves has entries. When that
            // list is empty, m_attachedToTile is left as it is.
            if (m_actualMoves.Count >= 1)
            {
                m_attachedToTile = m_startTile;
                m_moveVector = m_attachedToTile.transform.position;
                m_moveVector.z = -1f;
                m_transform.DOMove(m_moveVector, Constants.TIP_MOVEMENT_DURATION);
            }
            m_moves.Clear();
            m_actualMoves.Clear();
        }
        FadeOut(0f, Ease.Unset, true);

        m_eState = eState.eSpawning;
    }

    /// <summary>
    /// Disabling first ends any drag; OnInputEnded never reads its argument. Its eIdle is then
    /// overwritten with eDisableInput, which blocks OnInputStarted and ChainUndo. Enabling always
    /// sets eIdle.
    /// </summary>
    public void EnableInput(bool bEnable)
    {
        if (!bEnable)
        {
            OnInputEnded(Vector2.one);
        }
        m_eState = bEnable ? eState.eIdle : eState.eDisableInput;
    }

    /// <summary>
    /// Only an idle head starts a drag. FetchScale must run here because OnInputMoving uses m_scale
    /// for every head placement.
    /// </summary>
    private void OnInputStarted()
    {
        switch(m_eState)
        {
            case eState.eIdle:
                EndIdleAnimation();
                FetchScale();
                m_bIsHeadMoving = true;
                m_eState = eState.eStartedMoving;
                break;
        }
    }

    /// <summary>
    /// pDir is the quantised direction from the tile's collider centre to the pointer. Each state
    /// first checks for a backtrack: the pointer aims at the source of the last move, which ended
    /// on this tile.
    /// </summary>
    private void OnInputMoving(Vector2 pos)
    {
        Vector2 vAttachPos = m_attachedToTile.m_boxCollider.transform.position;
        Point2D pDir = Point2D.QuantifyVector(vAttachPos, pos, typeof(Direction));
        switch (m_eState)
        {
            // Reached after GoToMovedState commits a step mid-drag, so the drag carries on from
            // the new tile.
            case eState.eMoved:
                RefreshLinks();
                if (m_moves.Count > 0)
                {
                    MoveData p_lLastMove = m_moves[m_moves.Count - 1];
                    TileController p_lTargetTile = m_attachedToTile.GetTargetTileForDir(pDir);
                    // With tiles one unit apart: last move A→B going Right, head on B, pointer
                    // left of B. pDir is Left, its opposite is Right and B's Left neighbour is A,
                    // so undo mode reuses the connection on A facing Right.
                    if (p_lTargetTile != null && (p_lLastMove.m_direction == (pDir.Opposite()) && p_lLastMove.m_destination == m_attachedToTile && p_lLastMove.m_source == p_lTargetTile))
                    {
                        m_currentTrail = p_lTargetTile.GetConnectionForDir(pDir.Opposite());
                        if (m_currentTrail == null)
                        {
                            m_currentTrail = p_lTargetTile.GetEmptyConnectionForDir(pDir.Opposite());
                        }
                        if (m_currentTrail == null)
                        {
                            throw new System.Exception("There is no connection established between " + p_lTargetTile.name + " in dir " + pDir.Opposite().ToString());
                        }

                        m_eState = eState.eMoving_Undo;
                        m_previousTile = p_lTargetTile;
                        m_currentDirection = pDir;

                        break;
                    }
                }
                // DenyMovement acts only when pDir equals m_currentDirection; otherwise the state
                // stays eMoved and the next event tries again.
                MelriNor.Tuple<TileConnection, TileController> p_lTuple = GetConnectionIfPossibleToMove(pDir);
                if (p_lTuple == null || p_lTuple.first == null)
                {
                    DenyMovement(pDir);
                }
                else
                {
                    m_currentTrail = p_lTuple.first;
                    m_eState = eState.eMoving;
                    m_currentDirection = pDir;
                }
                break;
            // First move event of a drag, or the next one after leaving a denied direction.
            case eState.eStartedMoving:
                if (m_moves.Count > 0)
                {
                    MoveData p_lLastMove = m_moves[m_moves.Count - 1];
                    TileController p_lTargetTile = m_attachedToTile.GetTargetTileForDir(pDir);
                    if (p_lLastMove.m_direction == (pDir.Opposite()) && p_lLastMove.m_destination == m_attachedToTile && p_lLastMove.m_source == p_lTargetTile)
                    {
                        m_currentTrail = p_lTargetTile.GetConnectionForDir(pDir.Opposite());
                        if (m_currentTrail == null)
                        {
                            m_currentTrail = p_lTargetTile.GetEmptyConnectionForDir(pDir.Opposite());
                        }
                        if (m_currentTrail == null)
                        {
                            throw new System.Exception("There is no connection established between " + p_lTargetTile.name + " in dir " + pDir.Opposite().ToString());
                        }

                        m_eState = eState.eMoving_Undo;
                        m_previousTile = p_lTargetTile;
                        m_currentDirection = pDir;

                        break;
                    }
                }
                MelriNor.Tuple<TileConnection, TileController> p_lTupleStart = GetConnectionIfPossibleToMove(pDir);
                // m_currentTrail is null at a fresh drag and after a denial, so a connection is
                // taken only then. If a trail is still set, the state stays eStartedMoving.
                if (m_currentTrail == null)
                {
                    if (p_lTupleStart == null)
                    {
                        DenyMovement(pDir);
                    }
                    else
                    {
                        m_currentTrail = p_lTupleStart.first;
                        if (m_currentTrail == null)
                        {
                            DenyMovement(pDir);
                        }
                        else
                        {
                            m_eState = eState.eMoving;
                            m_currentDirection = pDir;
                        }
                    }
                }
                
                break;
            case eState.eMoving:
            case eState.eMoving_Undo:
                // With m_offsetVector (1,1), direction Right and the pointer at (0.6, 0.3) from
                // the tile, the projection is (0.6, 0). The head heads there and the trail is 0.6
                // long.
                if (m_currentDirection == pDir)
                {
                    Vector2 pMovementVector = GetMovementVector(pos, vAttachPos, pDir);

                    m_transform.DOKill();
                    // The inner head's local offset, scaled to world units, is subtracted so the
                    // visible inner head lands on the target point rather than the root.
                    m_moveVector = vAttachPos + pMovementVector - new Vector2(m_actualHeadTransform.localPosition.x * m_scale.x, m_actualHeadTransform.localPosition.y * m_scale.y);
                    m_moveVector.z = -1f;
                    m_transform.DOMove(m_moveVector, Constants.TIP_MOVEMENT_DURATION);

                    // When undoing, length and angle are measured again from the tile being
                    // returned to. Example: with A one unit left of B and the pointer 0.3 left of
                    // B, the pointer is 0.7 right of A, so the trail shrinks to 0.7 as the head
                    // nears A.
                    if (m_eState == eState.eMoving_Undo)
                    {
                        vAttachPos = m_previousTile.m_boxCollider.transform.position;
                        pDir = Point2D.QuantifyVector(vAttachPos, pos, typeof(Direction));
                        pMovementVector = GetMovementVector(pos, vAttachPos, pDir);
                    }

                    // The clamp keeps the stretched trail within one unit of height.
                    m_currentTrail.SetSizeHeight(Mathf.Clamp(pMovementVector.magnitude, 0f, 1f));
                    m_currentTrail.transform.rotation = Quaternion.Euler(0f, 0f, -Point2D.GetVectorAngle(pMovementVector));
                }
                else
                {
                    // The pointer swung to another direction: backtrack is checked first, then
                    // RefreshLinks runs before a new forward connection is taken.
                    if (m_moves.Count > 0)
                    {
                        MoveData p_lLastMove = m_moves[m_moves.Count - 1];
                        TileController p_lTargetTile = m_attachedToTile.GetTargetTileForDir(pDir);
                        if (p_lTargetTile != null && (p_lLastMove.m_direction == (pDir.Opposite()) && p_lLastMove.m_destination == m_attachedToTile && p_lLastMove.m_source == p_lTargetTile))
                        {
                            m_currentTrail = p_lTargetTile.GetConnectionForDir(pDir.Opposite());
                            if (m_currentTrail == null)
                            {
                                m_currentTrail = p_lTargetTile.GetEmptyConnectionForDir(pDir.Opposite());
                            }
                            if (m_currentTrail == null)
                            {
                                throw new System.Exception("There is no connection established between " + p_lTargetTile.name + " in dir " + pDir.Opposite().ToString());
                            }

                            m_eState = eState.eMoving_Undo;
                            m_previousTile = p_lTargetTile;
                            m_currentDirection = pDir;

                            break;
                        }
                    }
                    RefreshLinks();
                    MelriNor.Tuple<TileConnection, TileController> p_lTupleMove = GetConnectionIfPossibleToMove(pDir);
                    if (p_lTupleMove == null || p_lTupleMove.first == null)
                    {
                        DenyMovement(pDir);
                    }
                    else
                    {
                        m_currentTrail = p_lTupleMove.first;
                        m_currentDirection = pDir;
                        m_eState = eState.eMoving;
                    }
                }
                break;
            // While denied, the head moves only a tenth of the projected pointer distance. Leaving
            // the denied direction goes back to eStartedMoving to try again.
            case eState.eDenyMovement:
                Vector2 pDenyMovementVector = GetMovementVector(pos, vAttachPos, pDir);

                m_transform.DOKill();
                m_moveVector = vAttachPos + pDenyMovementVector * 0.1f - new Vector2(m_actualHeadTransform.localPosition.x * m_scale.x, m_actualHeadTransform.localPosition.y * m_scale.y);
                m_moveVector.z = -1f;
                m_transform.DOMove(m_moveVector, Constants.TIP_MOVEMENT_DURATION);

                if (m_currentDirection != pDir)
                {
                    m_eState = eState.eStartedMoving;
                }

                break;
        }
    }

    /// <summary>
    /// Returns null, which callers treat as a denial, when dir would go back along any recorded
    /// move that landed on this tile from a visited source. The last move is matched earlier by
    /// callers, so this blocks only older moves onto this tile. Otherwise the tile decides.
    /// </summary>
    private MelriNor.Tuple<TileConnection, TileController> GetConnectionIfPossibleToMove(Point2D dir)
    {
        foreach (MoveData move in m_moves)
        {
            if (dir == move.m_direction.Opposite() && move.m_destination == m_attachedToTile && move.m_source.IsVisited())
            {
                return null;
            }
        }

        return m_attachedToTile.GetConnectionIfPossibleToMove(dir);
    }

    /// <summary>
    /// Acts only while a drag is active. The head snaps to m_attachedToTile, which may be a tile
    /// committed during this drag.
    /// </summary>
    private void OnInputEnded(Vector2 pos)
    {
        if (m_bIsHeadMoving) // only if I was dealing with swipes
        {
            
            SnapEndMovement();
            m_eState = eState.eIdle;
            m_currentDirection = Point2D.zero;
            RefreshLinks();
            m_currentTrail = null;
            m_bIsHeadMoving = false;

            StartIdleAnimation();
        }
    }

	/// <summary>
	/// The glow turns 1 degree per TIP_ROTATE_DURATION, and incremental loops keep adding to the
	/// angle. A rotating skin also turns 5 degrees every 0.5 s, which is 10 degrees per second.
	/// Killing the input collider's tweens stops any leftover spawn punch.
	/// </summary>
	private void StartIdleAnimation()
	{
		m_inputCollider.DOKill();

		m_glow.transform.DOKill();
		m_glow.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		m_glow.transform.DOLocalRotate(new Vector3(0f, 0f, 1f), Constants.TIP_ROTATE_DURATION, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);

		if (m_bCanRotate)
		{
			m_baseBall.transform.DOKill();
			m_baseBall.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			m_baseBall.transform.DOLocalRotate(new Vector3(0f, 0f, 5f), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}


		if (m_eyeSequence != null)
		{
			m_eyeSequence.Restart();
		}
	}

    /// <summary>
    /// Only the inner head's tweens are stopped and its scale reset; the glow and base-ball spin
    /// keep running.
    /// </summary>
    private void EndIdleAnimation()
    {
        m_actualHeadTransform.DOKill();
        m_actualHeadTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// With BUBBLY_SPAWN_DURATION of 1, the collider scales from 0 to 1 and the glow fades in
    /// during 0–0.2 (inserted at time 0). The base ball fades in over the same span, a punch scale
    /// runs from 0.2 to 1.0, and then idle animation starts.
    /// </summary>
    public void Spawn()
    {
		m_eState = eState.eIdle;
        m_spawnSequence = DOTween.Sequence();
        var inputTransform = m_inputCollider.transform;
        inputTransform.DOKill();
        inputTransform.localScale = new Vector3(0f, 0f, 0f);

		m_spawnSequence.Append(m_baseBall.DOFade(1f, Constants.BUBBLY_SPAWN_DURATION * 0.2f).SetEase(Ease.Linear));
        m_spawnSequence.Append(inputTransform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), Constants.BUBBLY_SPAWN_DURATION * 0.8f, 10, 1f));
        m_spawnSequence.Insert(0f, inputTransform.DOScale(1f, Constants.BUBBLY_SPAWN_DURATION * 0.2f));
        m_spawnSequence.Insert(0f, m_glow.DOFade(1f, Constants.BUBBLY_SPAWN_DURATION * 0.2f).SetEase(Ease.Linear));
        m_spawnSequence.AppendCallback(StartIdleAnimation);
        m_spawnSequence.SetLoops(1);
    }

	/// <summary>
	/// The input collider is collapsed at once in both branches. The instant branch gives the glow
	/// the base ball's colour at zero alpha, not just its own colour faded.
	/// </summary>
	private void FadeOut(float duration, Ease ease, bool instantenous = false)
	{
		var colliderTransform = m_inputCollider.transform;
		colliderTransform.DOKill();
		colliderTransform.localScale = new Vector3(0f, 0f, 0f);
		m_baseBall.DOKill();
		m_glow.DOKill();
		if (instantenous)
		{
			Color color = m_baseBall.color;
			color.a = 0f;
			m_baseBall.color = color;
			m_glow.color = color;
		}
		else
		{
			m_baseBall.DOFade(0f, duration).SetEase(ease);
			m_glow.DOFade(0f, duration).SetEase(ease);
		}
	}

    /// <summary>
    /// Cached once nonzero; a zero product is computed again on every drag. It needs two ancestor
    /// transforms. Example: grandparent 0.5 and parent 0.8 give 0.4.
    /// </summary>
    private void FetchScale()
    {
        if (m_scale == Vector2.zero)
        {
            m_scale = new Vector2(transform.parent.parent.localScale.x * transform.parent.localScale.x, transform.parent.parent.localScale.y * transform.parent.localScale.y);
        }
    }

    private void OnMovemmentEnded()
    {
        m_onMovementEnded();
    }

    /// <summary>
    /// m_onMovementEnded fires only if this tween completes; a later DOKill on the transform
    /// cancels it. The zero-length fade restores the base ball's alpha after a teleport fade.
    /// </summary>
    private void SnapEndMovement()
    {
        m_transform.DOKill();
        m_moveVector = m_attachedToTile.transform.position;
        m_moveVector.z = -1f;
        m_transform.DOMove(m_moveVector, Constants.TIP_MOVEMENT_DURATION).OnComplete(OnMovemmentEnded);
		m_baseBall.DOFade(1f, 0f);
	}

    /// <summary>
    /// Projects the pointer offset onto the direction scaled by m_offsetVector: length times the
    /// cosine of the angle between them. ClampMagnitude only shortens, so a pointer two units out
    /// still yields a vector of at most the offset's length.
    /// </summary>
    private Vector2 GetMovementVector(Vector2 pos, Vector2 tilePosition, Point2D direction)
    {
        Vector2 vector = pos - tilePosition;
        Vector2 directionVector = new Vector2(direction.x * m_offsetVector.x, direction.y * m_offsetVector.y);

        float magnitude = vector.magnitude;
        float angle = Vector2.Angle(vector, directionVector);
        float finalMagnitude = magnitude * Mathf.Cos(angle * Mathf.Deg2Rad);
        return Vector2.ClampMagnitude(directionVector, finalMagnitude);
    }

    /// <summary>
    /// Three paths: a forward step into a teleport, a forward step or backtrack, and an undo driven
    /// by ChainUndo. Only the exact TileTeleportController type counts as a teleport.
    /// </summary>
    public void GoToMovedState(TileController moveTo, Point2D dir, bool undo) 
    {
        TileController previous = m_attachedToTile;
        m_attachedToTile = moveTo;
        if (!undo)
        {
            if (m_attachedToTile.GetType() == typeof(TileTeleportController) && ((TileTeleportController)m_attachedToTile).CanTeleport())
            {
                TileTeleportController preTeleportTile = ((TileTeleportController)m_attachedToTile);
                TileTeleportController postTeleport = (TileTeleportController)preTeleportTile.GetTargetTile();

                // The move ends at the entrance, while m_headPosition holds the exit's position
                // and both teleport tiles are kept for ChainUndo.
                MoveData move = new MoveData();
                move.m_source = previous;
                move.m_destination = m_attachedToTile;
                move.m_direction = dir;
                move.m_headPosition = postTeleport.m_position;
                move.m_preTeleport = preTeleportTile;
                move.m_destinationTeleport = postTeleport;
                m_actualMoves.Add(move);
                m_moves.Add(move);
                m_onMoved(m_undoArgument.Initialize(false, false), m_attachedToTile, move.m_source, this);
                m_attachedToTile.GoToVisitedState();
                previous.GoToVisitedState();
                m_attachedToTile = postTeleport;
                
				// When the glow fade-out finishes, the head jumps to the exit and the exit becomes
				// the visiting tile. Both renderers fade back in after one more
				// TIP_TELEPORT_DURATION.
				m_glow.DOFade(0f, Constants.TIP_TELEPORT_DURATION).OnComplete(()=> {
					SnapEndMovement();
					m_transform.position = m_attachedToTile.transform.position;
					m_attachedToTile.GoToVisitingState();
				});
                m_baseBall.DOFade(0f, Constants.TIP_TELEPORT_DURATION);
                m_glow.DOFade(1f, Constants.TIP_TELEPORT_DURATION).SetDelay(Constants.TIP_TELEPORT_DURATION);
                m_baseBall.DOFade(1f, Constants.TIP_TELEPORT_DURATION).SetDelay(Constants.TIP_TELEPORT_DURATION);
                // A teleport ends the drag at once rather than going to eMoved.
                m_eState = eState.eIdle;
                m_currentDirection = Point2D.zero;
                m_bIsHeadMoving = false;
                m_currentTrail = null;

                SoundManager.Instance.PlayMoveSound();
            }
            else
            {
                bool isLegit = true;
                MoveData lastMove = null;
                if (m_moves.Count > 0)
                {
                    lastMove = m_moves[m_moves.Count - 1];
                }

                // Example: after A→B going Right, a step Left from B back to A matches, so that
                // move is popped instead of a new one being added.
                if (lastMove != null && lastMove.m_direction == (dir.Opposite()) && lastMove.m_destination == previous && lastMove.m_source == m_attachedToTile)
                {
                    m_moves.Remove(lastMove);
                    m_actualMoves.Remove(lastMove);
                    // The tile left is marked visited only if some remaining move still touches
                    // it.
                    CheckUndoVisitingFor(previous);
                    m_attachedToTile.GoToVisitingState();
                    m_onMoved(m_undoArgument.Initialize(true, false), lastMove.m_destination, lastMove.m_source, this);
                    isLegit = false;
                }
                // Both the backtrack and the new-step cases end in eMoved, so further move events
                // continue from m_attachedToTile.
                m_eState = eState.eMoved;
                m_currentDirection = dir;
                if (isLegit)
                {
                    MoveData move = new MoveData();
                    move.m_source = previous;
                    move.m_destination = m_attachedToTile;
                    move.m_direction = dir;
                    move.m_headPosition = m_attachedToTile.m_position;
                    m_moves.Add(move);
                    m_actualMoves.Add(move);
                    m_onMoved(m_undoArgument.Initialize(false, false), m_attachedToTile, move.m_source, this);

                    SoundManager.Instance.PlayMoveSound();
                    m_attachedToTile.GoToVisitingState();
                    previous.GoToVisitedState();
                }
            }
        }
        else // if undoing
        {
            // The direction of the move being undone (dir is its opposite); the trail on that side
            // of the returned-to tile is hidden, also when the tile left is a teleport's exit.
            Point2D pDir = dir.Opposite();
            m_eState = eState.eIdle;
            m_currentDirection = Point2D.zero;
            m_bIsHeadMoving = false;
            SnapEndMovement();
            TileConnection currentTrail = m_attachedToTile.GetConnectionForDir(pDir);
            if (currentTrail != null)
            {
                currentTrail.Deactivate();
            }
            // Must run after ChainUndo has removed the move, so the move being undone no longer
            // keeps the tile visited.
            CheckUndoVisitingFor(previous);
        }

    }

    /// <summary>
    /// Marks the tile visited if any remaining m_moves entry has it as source or destination, and
    /// unvisited otherwise.
    /// </summary>
    private void CheckUndoVisitingFor(TileController tile)
    {
        foreach (MoveData m in m_moves)
        {
            if (m.m_destination == tile || m.m_source == tile)
            {
                tile.GoToVisitedState();
                return;
            }
        }
        tile.GoToUnvisitedState(); 
    }

    /// <summary>
    /// Ignored unless direction equals m_currentDirection. The snap and the eDenyMovement state
    /// then hold the head until the pointer changes direction.
    /// </summary>
    public void DenyMovement(Point2D direction)
    {
        if (m_currentDirection == direction)
        {
            SnapEndMovement();
            RefreshLinks();
            m_currentTrail = null;
            m_eState = eState.eDenyMovement;
        }
    }

    private void Update()
    {
        if (m_bIsHeadMoving)
        {
            // A zero-direction RaycastAll is a point query: it returns every collider at the input
            // collider's position.
            RaycastHit2D[] pHits = Physics2D.RaycastAll(m_inputCollider.position, Vector2.zero);
            foreach (RaycastHit2D hit in pHits)
            {
                if (hit.collider != null)
                {
                    TileController p_lOther = hit.collider.GetComponentInParent<TileController>();
                    if (p_lOther != null)
                    {
                        // Meeting the tile already handled ends the whole scan for this frame,
                        // other hits included.
                        if (m_previouslyHitTile == p_lOther)
                        {
                            return;
                        }
                        m_previouslyHitTile = p_lOther;
                        // The attached tile is remembered but not reported, and the scan goes on.
                        // Any other tile gets RaycastHit once.
                        if (p_lOther.m_nId != m_attachedToTile.m_nId)
                        {
                            p_lOther.RaycastHit(this);
                            return;
                        }
                    }
                }
            }

        }
    }

    private void RefreshLinks()
    {
        m_onRefreshLinks();
    }

    /// <summary>
    /// Lays an empty connection on each move's source tile, facing the move direction, and skips
    /// moves whose source has none. Length is the world distance between collider centres over
    /// m_scale.x plus 0.05. Example: 0.4 apart at scale 0.4 gives 1.05.
    /// </summary>
    public void OnLinkActualMoves()
    {
        foreach (MoveData m in m_moves)
        {
            Vector2 distance = m.m_destination.m_boxCollider.transform.position - m.m_source.m_boxCollider.transform.position;
            TileConnection trail = m.m_source.GetEmptyConnectionForDir(m.m_direction);
            if (trail != null)
            {
                trail.SetSizeHeight((distance.magnitude / m_scale.x) + 0.05f);
                trail.transform.rotation = Quaternion.Euler(0f, 0f, -Point2D.GetVectorAngle(distance));
            }
        }
    }

    /// <summary>
    /// Coroutine that rewinds moves until the head is back on endTile. It does nothing when input
    /// is disabled or endTile is neither the source nor the teleport entrance of any move in
    /// m_moves.
    /// </summary>
    public IEnumerator ChainUndo(TileController endTile)
    {
        if (m_eState == eState.eDisableInput)
        {
            yield break;
        }

        bool bActionGranted = false;
        for (int i = (m_moves.Count - 1); i >= 0; i--)
        {
            if (m_moves[i].m_source == endTile || m_moves[i].m_preTeleport == endTile)
            {
                bActionGranted = true;
                break;
            }
        }

        if (bActionGranted)
        {
            // m_actualMoves is popped from the end through the first matching move, inclusive, or
            // emptied if none matches.
            for (int i = (m_actualMoves.Count - 1); i >= 0; i--)
            {
                MoveData move = m_actualMoves[i];
                m_actualMoves.RemoveAt(i);
                if (move.m_preTeleport == endTile || move.m_source == endTile)
                {
                    break;
                }
            }

            for (int i = (m_moves.Count - 1); i >= 0; i--)
            {
                MoveData move = m_moves[i];
                m_moves.RemoveAt(i);

                // With moves A→B, B→C and C→D, ChainUndo(B) undoes C→D (head to C, then waits) and
                // then B→C (head to B, stops), leaving A→B. The wait happens only between steps.
                GoToMovedState(move.m_source, move.m_direction.Opposite(), true);
                if (move.m_preTeleport != null)
                {
                    // The undo path's visit check covers only the exit tile, so a teleport's
                    // entrance is cleared here.
                    move.m_preTeleport.GoToUnvisitedState();
                }

                m_onMoved(m_undoArgument.Initialize(true, false), move.m_destination, move.m_source, this);

                if (move.m_preTeleport == endTile || move.m_source == endTile)
                {
                    break;
                }

                yield return new WaitForSeconds(MelriNor.Constants.TIP_UNDO_DURATION);
            }
        }
    }

    /// <summary>
    /// Removes every m_moves entry touching tile, walking backward so RemoveAt does not skip
    /// entries. m_actualMoves is left unchanged.
    /// </summary>
    public void InvalidateMovesFrom(TileController tile)
    {
        for (int i = (m_moves.Count - 1); i >= 0; i--)
        {
            MoveData m = m_moves[i];
            if (m.m_destination == tile || m.m_source == tile)
            {
                m_moves.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// eMoved follows a step committed mid-drag, eMoving_Undo stretches back along the last move,
    /// and eDisableInput blocks OnInputStarted and ChainUndo.
    /// </summary>
    private enum eState
    {
        eIdle,
        eSpawning,
        eStartedMoving,
        eMoving,
        eDenyMovement,
        eMoved,
        eMoving_Undo,
        eDisableInput
    }
}
