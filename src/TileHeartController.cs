/*
 * A target tile showing a collectable icon over a ring sprite. A reset makes it collectable again
 * and shows the icon. Visiting lights the icon and plays the ignite sound only while the tile is
 * still collectable. Reaching visited clears collectability and hides the icon.
 */
using UnityEngine;
using DG.Tweening;

public class TileHeartController : TileController {

	public SpriteRenderer m_iconSprite;

	bool m_bIsCollectable = false;

	Sequence m_spawnSequence = null;

	public Sprite m_ringOfFire;

	/// <summary>
	/// The tile sprite's scale and alpha are restored, since Explode fades that sprite to 0. The
	/// explode time is always passed as -1.
	/// </summary>
	public override void Initialize(TileTypeConfig config, FireballElement fireball, Point2D pos, int nId, int nExplodeTime = -1) {
		base.Initialize(config, fireball, pos, nId, -1);

		m_tileSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		var tileColor = m_tileSprite.color;
		tileColor.a = 1.0f;
		m_tileSprite.color = tileColor;
	}

	protected override void RefreshVisual() {
		m_bIsCollectable = true;
		m_bIsVisited = false;

		m_fireball.Hide();
		m_iconSprite.transform.localScale = Vector3.one;
		m_iconSprite.gameObject.SetActive(true);
		m_iconSprite.sprite = m_tileTypeConfig.m_sprite;
		m_tileSprite.sprite = m_ringOfFire;

		m_ripple.DOKill();
		m_ripple.transform.DOKill();
		m_ripple.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
	}

	public override void Spawn() {

	}

	public override bool IsTarget() {
		return true;
	}

	public override bool IsCollectable() {
		return m_bIsCollectable;
    }

	/// <summary>
	/// The base returns early while a patrol has the tile, but these two lines still run, so the
	/// heart becomes uncollectable anyway.
	/// </summary>
	public override void GoToVisitedState() {
		base.GoToVisitedState();
		m_bIsCollectable = false;
		m_iconSprite.gameObject.SetActive(false);
	}

	public override void GoToVisitingState() {
		// The lit icon is set before the base's patrol check, so it lights even when the rest of
		// the visit is skipped.
		m_iconSprite.sprite = m_tileTypeConfig.m_spriteLit;
		if (IsCollectable()) {
            Singleton<SoundManager>.Instance.PlayRingIgnitedSound();
		}

		base.GoToVisitingState();
	}
}
