/*
 * Base behaviour for one grid tile. It keeps the tile's id, grid position, type config and ball
 * element, and drives sprites and DOTween animations through the unvisited, visiting, visited,
 * win, explode and implode states. Movement queries and taps go to the shared static
 * MapController, which must be assigned before those methods run. Initialize must come first,
 * since it caches the transforms the animations use. Connection objects live in one list, split
 * into patrol and regular by isDogTrajectory; a ready one is reused and a new one is instantiated
 * when needed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class TileController : MonoBehaviour {

	[HideInInspector]
	public int m_nId;

	public SpriteRenderer m_winSprite;
	public ParticleSystem m_emberParticles;

    protected FireballElement m_fireball;
	public Transform m_collider;
	public SpriteRenderer m_ripple;

	public SpriteRenderer m_tileSprite;
	public BoxCollider2D m_boxCollider;

	protected bool m_bIsVisited;
	[HideInInspector]
	public Point2D m_position;

	/// <summary>
	/// Holds both kinds of connection. Entries are only deactivated and reused, never removed, so
	/// the list grows to the peak number in use.
	/// </summary>
	List<TileConnection> m_connectionList = new List<TileConnection>();
	public TileConnection m_connectionPatrolPrefab;
	public TileConnection m_connectionTilePrefab;

	[HideInInspector]
	public TileTypeConfig m_tileTypeConfig;

	public static MapController s_mapController;

	public static Color s_disableColor = new Color(160 / 255.0f, 53 / 255.0f, 53 / 255.0f, 1.0f);

	/// <summary>
	/// RefreshVisual runs here, so config and fireball must be assigned before it; nExplodeTime is
	/// not used.
	/// </summary>
	public virtual void Initialize(TileTypeConfig config, FireballElement fireball, Point2D pos, int nId, int nExplodeTime = -1) {
		m_nId = nId;

		m_tileTypeConfig = config;
		m_position = pos;
        m_fireball = fireball;

		RefreshVisual();

		m_transform = GetComponent<Transform>();
		m_winTransform = m_winSprite.GetComponent<Transform>();
	}

    /// <summary>
    /// The ball is replaced when the shop's ball type differs from the element's exact runtime
    /// type; even a subclass of FireballElement counts as different for eNormal. The new element is
    /// created under m_collider and keeps the old one's shown or hidden state. If the type already
    /// matches, the element is only reinitialized with the shop data.
    /// </summary>
    public void RefreshBallSkin() {
        bool bWasActive = m_fireball.gameObject.activeSelf;
        if (s_mapController.m_shopElement.m_fireballType == eFireballType.eNormal && m_fireball.GetType() != typeof(FireballElement)) {
            Destroy(m_fireball.gameObject);

            m_fireball = s_mapController.m_tileConfig.CreateFireballElement(m_collider, s_mapController.m_shopElement);
            if (bWasActive) {
                m_fireball.Show();
            } else {
                m_fireball.Hide();
            }

        } else if (s_mapController.m_shopElement.m_fireballType == eFireballType.eEyeBall && m_fireball.GetType() != typeof(EyeBall)) {
            Destroy(m_fireball.gameObject);

            m_fireball = s_mapController.m_tileConfig.CreateEyeBallElement(m_collider, s_mapController.m_shopElement);
            if (bWasActive) {
                m_fireball.Show();
            } else {
                m_fireball.Hide();
            }
        } else if (s_mapController.m_shopElement.m_fireballType == eFireballType.eDiscoBall && m_fireball.GetType() != typeof(DiscoBall)) {
            Destroy(m_fireball.gameObject);

            m_fireball = s_mapController.m_tileConfig.CreateDiscoBallElement(m_collider, s_mapController.m_shopElement);
            if (bWasActive) {
                m_fireball.Show();
            } else {
                m_fireball.Hide();
            }
        } else {
            m_fireball.Initialize(s_mapController.m_shopElement);
        }
    }

	/// <summary>
	/// Every connection object is re-enabled first, undoing Explode, and then only the regular ones
	/// are deactivated. The patrol flag is also cleared, so visiting states take effect again.
	/// </summary>
	public virtual void OnReload() {
		m_bIsVisitedByAPatrol = false;
		foreach(TileConnection c in m_connectionList) {
			c.gameObject.SetActive(true);
		}
		DeactivateAllConnections();
		RefreshVisual();
	}

	public virtual void Spawn() {
		
	}

	protected bool m_bIsVisitedByAPatrol = false;

	protected Vector3 m_initialPosition;
	protected Transform m_transform;

	protected Transform m_winTransform;

	/// <summary>
	/// Killing running tweens and resetting the scale lets a repeated win restart from 1. The win
	/// sprite grows to 2.5 while its alpha fades to 0, and the tile then switches to the complete
	/// sprite. The win sprite's alpha is not restored here.
	/// </summary>
	public virtual float StartWinAnim() {
		if (m_emberParticles != null) {
			m_emberParticles.Play();
		}
		m_winTransform.DOKill();
		m_winSprite.DOKill();
		m_winTransform.localScale = Vector3.one;

		m_winTransform.DOScale(2.5f, MelriNor.Constants.TILE_WIN_DURATION).SetEase(Ease.OutSine).OnComplete(() => {
			m_winTransform.localScale = Vector3.one;
		});

		m_winSprite.DOColor(new Color(m_winSprite.color.r, m_winSprite.color.g, m_winSprite.color.b, 0.0f), MelriNor.Constants.TILE_WIN_DURATION).OnComplete(() => {
			m_tileSprite.sprite = s_mapController.m_tileConfig.m_completeSprite;
		});
        m_fireball.Dissapear();
		DeactivateAllConnections();

		return 0.07f;
	}

	protected virtual void RefreshVisual() {
		m_bIsVisited = false;
		m_tileSprite.sprite = m_tileTypeConfig.m_sprite;
        m_fireball.Hide();
	}

	/// <summary>
	/// m_initialPosition is saved for Implode. The move target is an absolute local position, not
	/// an offset: a tile at (1,0,0) with the center at the origin goes to (9,0,0). A tile exactly
	/// on the center normalizes to zero and moves to the parent origin.
	/// </summary>
	public virtual void Explode(Vector3 explosionCenter) {
		m_initialPosition = m_transform.localPosition;
		var direction = m_initialPosition - explosionCenter;
		direction.Normalize();
		direction *= 9.0f;

		m_transform.DOLocalMove(direction, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION).SetEase(Ease.OutExpo);

		m_tileSprite.DOFade(0.0f, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);
		m_ripple.gameObject.SetActive(false);

		foreach (var conn in m_connectionList) {
			conn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// This undoes Explode; without a prior Explode, m_initialPosition is still its default and the
	/// tile moves to the parent origin.
	/// </summary>
	public virtual void Implode() {
		m_ripple.gameObject.SetActive(true);

		DeactivateAllConnections();
		RefreshVisual();
		
		m_transform.DOLocalMove(m_initialPosition, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION).SetEase(Ease.InExpo);
		m_tileSprite.DOFade(1.0f, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);

		m_ripple.DOKill();
		m_ripple.DOFade(1.0f, MelriNor.Constants.COLLISION_EXPLOSIION_DURATION);
	}

	/// <summary>
	/// This is the collider's local width, ignoring transform scale.
	/// </summary>
	public float GetSize() {
		return m_boxCollider.size.x;
	}

	public void RaycastHit(Head head)
	{
		s_mapController.OnCollisionTiggeredMove(m_nId, head);
    }

	/// <summary>
	/// It returns the first regular connection facing that way, whether or not it is ready.
	/// </summary>
	public TileConnection GetConnectionForDir(Point2D direction)
	{
		foreach (TileConnection conn in m_connectionList) {
            if(!conn.isDogTrajectory && conn.m_direction == direction) {
				return conn;
			}
		}
		return null;
	}

	public void ClearPatrolConnection() {
		foreach(var conn in m_connectionList) {
			if(conn.isDogTrajectory) {
				conn.Deactivate();
			}
		}
	}

	/// <summary>
	/// It reuses the first ready patrol connection; otherwise it instantiates one, named from id
	/// and list size, for example "Patrol_3 _ 5" for tile 3 with five connections.
	/// </summary>
	public TileConnection GetPatrolConnectionForDir(Point2D dir)
	{
		TileConnection connectToUse = null;
		foreach (TileConnection conn in m_connectionList) {
			if( conn.isReady && conn.isDogTrajectory) { 
                connectToUse = conn;
				break;
			}
		}

		if (connectToUse == null) {
			connectToUse = Instantiate(m_connectionPatrolPrefab, m_collider);
			connectToUse.name = "Patrol_" + m_nId + " _ " + m_connectionList.Count;
			m_connectionList.Add(connectToUse);
		}

		connectToUse.Initialize(dir);
		return connectToUse;
    }


	/// <summary>
	/// It never instantiates, so it returns null (and logs) when no ready regular connection
	/// exists.
	/// </summary>
	public TileConnection GetEmptyConnectionForDir(Point2D dir) {
		TileConnection connectToUse = null;
		foreach (TileConnection conn in m_connectionList) {
            if (conn.isReady && !conn.m_bIsDogTrajectory ) {
                connectToUse = conn;
				break;
			}
		}

        if (connectToUse == null) {
            Debug.Log("Connection is NULL for " + name + " in dir " + dir);
		} else {
			connectToUse.Initialize(dir);
		}

		return connectToUse;
    }

	public TileController GetTargetTileForDir(Point2D direction) {
		TileController target = null;
		s_mapController.CanMoveFromInDirection(m_position, direction, ref target);

		return target;
	}

	/// <summary>
	/// The scan has no break, so the last ready regular connection is chosen. A regular connection
	/// that is not ready and already faces this direction makes the method return null instead of a
	/// tuple. When the map refuses the move, the tuple holds a null connection and whatever target
	/// the map set.
	/// </summary>
	public MelriNor.Tuple<TileConnection, TileController> GetConnectionIfPossibleToMove(Point2D direction) {
		TileConnection connectToUse = null;

		TileController target = null;
		if (s_mapController.CanMoveFromInDirection(m_position, direction, ref target)) {
			foreach (TileConnection conn in m_connectionList) {
				if (conn.isReady && !conn.m_bIsDogTrajectory) {
					connectToUse = conn;
				} else if (!conn.isDogTrajectory && conn.m_direction == direction) {
					return null;
				}
			}
			if (connectToUse == null) {
				connectToUse = Instantiate(m_connectionTilePrefab, m_collider);
				connectToUse.name = m_nId + " _ " + m_connectionList.Count;
				m_connectionList.Add(connectToUse);
			}
			connectToUse.Initialize(direction);
		}

		return new MelriNor.Tuple<TileConnection, TileController>(connectToUse, target);
	}

	public virtual void GoToUnvisitedState() {
		RefreshVisual();
	}

	/// <summary>
	/// This does nothing while a patrol has the tile. The ripple restarts at alpha 1 and scale 1,
	/// grows to 2 while fading out over FIREBALL_SCALE_DURATION, and then snaps back.
	/// </summary>
	public virtual void GoToVisitingState() {
		if (!m_bIsVisitedByAPatrol) {
			m_bIsVisited = true;

			m_tileSprite.sprite = m_tileTypeConfig.m_spriteLit;

			var rippleTransform = m_ripple.transform;
			var rippleColor = m_ripple.color;
			var initialSize = rippleTransform.localScale;

			rippleTransform.DOKill();
			m_ripple.DOKill();


			rippleColor.a = 1.0f;
			m_ripple.color = rippleColor;
			m_ripple.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// initialSize was read before the reset to 1, so the ripple returns to its earlier
			// scale, not to 1.
			rippleTransform.DOScale(2.0f, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine).OnComplete(() => {
				rippleTransform.localScale = initialSize;
			});

			m_ripple.DOFade(0.0f, MelriNor.Constants.FIREBALL_SCALE_DURATION);

			m_fireball.Show();
		}
	}

	public virtual void GoToVisitedState() {
		if (!m_bIsVisitedByAPatrol) {
			m_bIsVisited = true;

			m_fireball.Show();
		}
	}

	/// <summary>
	/// Patrol connections are skipped; ClearPatrolConnection handles those.
	/// </summary>
	public void DeactivateAllConnections() {
		foreach (var connection in m_connectionList) {
			if(!connection.isDogTrajectory) {
				connection.Deactivate();
			}
		}
	}

	public void OnUserTapped() {
		s_mapController.OnUserTappedTiled(m_nId);
	}

	public virtual bool IsTarget() {
		return false;
	}

	public virtual bool IsCollectable() {
		return false;
	}

	public bool IsVisited() {
		return m_bIsVisited;
	}

	public bool IsSimple() {
		return m_tileTypeConfig.m_eTileType == TileType.Simple;
	}

	public bool IsNone() {
		return m_tileTypeConfig.m_eTileType == TileType.None;
	}

	/// <summary>
	/// While true, the visiting and visited methods change nothing; OnReload sets it back to false.
	/// </summary>
	public void SetVisitedByAPatrol(bool bVisited) {
		m_bIsVisitedByAPatrol = bVisited;
	}
}
