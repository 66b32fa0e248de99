/*
 * A tile variant whose reset shows the map's empty sprite and hides the ripple at alpha 0 and
 * scale 0. Visiting matches the base except that the ball is shown before the ripple animates.
 * Both state changes are still skipped while a patrol has the tile.
 */
using DG.Tweening;
using UnityEngine;

public class TileEmptyController : TileController {
	protected override void RefreshVisual() {
		m_bIsVisited = false;
		m_tileSprite.sprite = s_mapController.m_tileConfig.m_emptySprite;

		var rippleTransform = m_ripple.transform;
		var rippleColor = m_ripple.color;

		rippleTransform.DOKill();
		m_ripple.DOKill();

		rippleColor.a = 0.0f;
		m_ripple.color = rippleColor;
		// A zero scale matters later: GoToVisitingState captures it as initialSize, so after its
		// animation the ripple shrinks back to 0 and stays hidden.
		rippleTransform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

        m_fireball.Hide();
    }

	public override void GoToVisitingState() {
		if (!m_bIsVisitedByAPatrol) {
			m_bIsVisited = true;
			m_tileSprite.sprite = m_tileTypeConfig.m_spriteLit;

            m_fireball.Show();

			var rippleTransform = m_ripple.transform;
			var rippleColor = m_ripple.color;
			var initialSize = rippleTransform.localScale;

			rippleTransform.DOKill();
			m_ripple.DOKill();

			rippleColor.a = 1.0f;
			m_ripple.color = rippleColor;
			rippleTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			rippleTransform.DOScale(2.0f, MelriNor.Constants.FIREBALL_SCALE_DURATION).SetEase(Ease.OutSine).OnComplete(() => {
				rippleTransform.localScale = initialSize;
			});

			m_ripple.DOFade(0.0f, MelriNor.Constants.FIREBALL_SCALE_DURATION);
        }
	}

	public override void GoToVisitedState() {
		if (!m_bIsVisitedByAPatrol) {
			m_bIsVisited = true;
			m_fireball.Show();
        }
	}
}
