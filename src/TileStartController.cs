/*
 * A start tile whose ball stays hidden until Spawn shows it after BUBBLY_SPAWN_DURATION, using a
 * coroutine. Its reset leaves the ball alone and zeroes the ripple, so OnReload and
 * GoToUnvisitedState hide the ball explicitly.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class TileStartController : TileController {
	IEnumerator m_spawn;

	public override void Initialize(TileTypeConfig config, FireballElement fireball, Point2D pos, int nId, int nExplodeTime = -1) {
		base.Initialize(config, fireball, pos, nId, nExplodeTime);
        m_fireball.Hide();
	}

	public override void OnReload() {
		base.OnReload();

        m_fireball.Hide();
	}

	/// <summary>
	/// Stopping a pending coroutine means repeated calls restart the delay rather than showing the
	/// ball twice.
	/// </summary>
	public override void Spawn() {
		if (m_spawn != null) StopCoroutine(m_spawn);

		m_spawn = ShowFireball();
		StartCoroutine(m_spawn);
	}

	private IEnumerator ShowFireball() {
		yield return new WaitForSeconds(MelriNor.Constants.BUBBLY_SPAWN_DURATION);
		m_fireball.Show();
		m_spawn = null;
	}

	protected override void RefreshVisual() {
		m_bIsVisited = false;
		m_tileSprite.sprite = m_tileTypeConfig.m_sprite;

		m_ripple.DOKill();
		m_ripple.transform.DOKill();
		m_ripple.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
	}

	public override void GoToUnvisitedState() {
		RefreshVisual();
        m_fireball.Hide();
	}
}
