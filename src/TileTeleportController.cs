/*
 * A portal tile that spins its own sprite and its paired portal sprite forever, plays a sound on
 * visit, and looks up its destination by id through the map. Teleporting is allowed only while the
 * tile is unvisited.
 */
using DG.Tweening;
using UnityEngine;

public class TileTeleportController : TileController {
	public SpriteRenderer m_otherPortal;
	public int m_nTargetTileID;

	public override void Initialize(TileTypeConfig config, FireballElement ball, Point2D pos, int nId, int nExplodeTime) {
		base.Initialize(config, ball, pos, nId);
		StartAnim();
    }

	public override void GoToVisitingState() {
		base.GoToVisitingState();
        Singleton<SoundManager>.Instance.PlayTeleportSound();
    }

	protected override void RefreshVisual() {
		base.RefreshVisual();
        m_fireball.Hide();
	}

	private void StartAnim() {
		// Each tween adds a random angle between -20 and 20 degrees every half second with endless
		// incremental loops. Each portal keeps turning at its own fixed speed and direction.
		m_tileSprite.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, Random.Range(-20f, 20f)), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		m_otherPortal.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, Random.Range(-20f, 20f)), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
	}

	public TileController GetTargetTile() {
		return s_mapController.GetTile(m_nTargetTileID);
	}

	public bool CanTeleport() {
		return !m_bIsVisited;
	}
}
