/*
 * A tile that counts down the player's moves and explodes when the count runs out or when the head
 * steps onto it. The remaining count is shown as one or two digit sprites, and the tile trembles
 * harder as the count nears zero. OnMoved is called for each move or undo. It raises
 * s_onBombExploded, and when a shield is active the bomb fades out and becomes disabled, after
 * which it takes visiting and visited states like a normal tile. Initialize caches the second
 * digit's x position and Start caches the rest position. OnReload uses both to restore the tile's
 * first state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using MelriNor;

public class TileBombController : TileController
{
    public SpriteRenderer m_numberSprite;
    public SpriteRenderer m_number2Sprite;

    public static UnityAction <TileBombController> s_onBombExploded;

    Sequence m_trembleAnim;
    /// <summary>
    /// The count the bomb started with, kept so OnReload can restore it.
    /// </summary>
    int m_nInitialExplodeMoves;
    int m_nExplodeAfterMoves;
    Vector3 m_initialIconPos;

    /// <summary>
    /// The second digit's x position when two digits are shown; a single digit is moved to x 0
    /// instead.
    /// </summary>
    float m_fXSecondNumber;
    bool m_bBombDisabled = false;

    public override void Initialize(TileTypeConfig config, FireballElement fireball, Point2D pos, int nId, int nExplodeTime = -1)
    {
        base.Initialize(config, fireball, pos, nId);
        m_nInitialExplodeMoves = m_nExplodeAfterMoves = nExplodeTime;
        m_fXSecondNumber = m_number2Sprite.transform.localPosition.x;
        RefreshNumber();
    }

    void Start()
    {
        m_initialIconPos = m_transform.localPosition;
    }

    public override void OnReload()
    {
        base.OnReload();

        // DisableBomb may have swapped in the lit sprite. Restore the normal one, and the number
        // that ExplodeWithShield faded out.
        if (m_bBombDisabled)
        {
            m_tileSprite.sprite = m_tileTypeConfig.m_sprite;
            // A zero-length fade sets the number's alpha back to full at once.
            m_numberSprite.DOFade(1.0f, 0.0f);
            m_number2Sprite.DOFade(1.0f, 0.0f);
        }

        m_bBombDisabled = false;
        m_nExplodeAfterMoves = m_nInitialExplodeMoves;
        m_transform.localPosition = m_initialIconPos;
        RefreshNumber();

        if (m_trembleAnim != null)
        {
            m_trembleAnim.Kill();
        }
    }

    void DisableBomb(bool bVisited)
    {
        m_bBombDisabled = true;

        // A bomb defused with the head on it counts as visited even if it was not visited before.
        if (bVisited) {
            m_bIsVisited = true;
        }
        
        if (m_bIsVisited)
        {
            m_fireball.Show();
        }
		else
		{
            m_fireball.Hide();
            // An unvisited defused bomb shows the lit sprite instead of the fireball.
            m_tileSprite.sprite = m_tileTypeConfig.m_spriteLit;
		}
    }

    public override void Explode(Vector3 explosionCenter)
    {
        // The tremble is stopped first so the shake does not keep moving a tile that is fading
        // away.
        if (m_trembleAnim != null)
        {
            m_trembleAnim.Kill();
        }

        base.Explode(explosionCenter);


        // Running tweens on the tile sprite are stopped without completing, so the fade starts
        // from the current alpha.
        m_tileSprite.DOKill(false);
        m_tileSprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo);
        m_numberSprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo);
        m_number2Sprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo);
    }

    public override void Implode()
    {
        base.Implode();

        m_tileSprite.DOKill(false);
        // Fading back in takes 1.2 times the collision explosion duration.
        m_tileSprite.DOFade(1.0f, Constants.COLLISION_EXPLOSIION_DURATION * 1.2f).SetEase(Ease.InExpo);
        m_numberSprite.DOFade(1.0f, Constants.COLLISION_EXPLOSIION_DURATION * 1.2f).SetEase(Ease.InExpo);
        m_number2Sprite.DOFade(1.0f, Constants.COLLISION_EXPLOSIION_DURATION * 1.2f).SetEase(Ease.InExpo);
    }

    protected override void RefreshVisual()
    {
        // The bomb replaces the base visuals with a plain reset of the visited flag and fireball.
        m_bIsVisited = false;
        m_fireball.Hide();
    }

    public override void GoToVisitingState()
    {
        // An armed bomb ignores visiting visuals and only takes them once disabled.
        if (m_bBombDisabled)
        {
            base.GoToVisitingState();
        }
    }

    public override void GoToVisitedState()
    {
        // The visited flag is still recorded while armed, so DisableBomb can later show the
        // fireball.
        m_bIsVisited = true;

        if (m_bBombDisabled)
        {
            base.GoToVisitedState();
        }
    }

    void StartTrembleAnim(int strenght)
    {
        if (m_trembleAnim != null)
        {
            m_trembleAnim.Kill();
        }

        // Shaking restarts from the rest position so offsets from a killed shake do not build up.
        m_transform.localPosition = m_initialIconPos;

        m_trembleAnim = DOTween.Sequence();

        // Strength scales the shake, so from OnMoved a count of 3 gives 0.02 and a count of 0
        // gives 0.08. Four 0.2s shakes with falling randomness plus a 0.05s pause make a 0.85s
        // loop.
        m_trembleAnim.Append(m_transform.DOShakePosition(0.2f, 0.02f * strenght, 20, 90, false, true));
        m_trembleAnim.Append(m_transform.DOShakePosition(0.2f, 0.02f * strenght, 20, 80, false, true));
        m_trembleAnim.Append(m_transform.DOShakePosition(0.2f, 0.02f * strenght, 20, 70, false, true));
        m_trembleAnim.Append(m_transform.DOShakePosition(0.2f, 0.02f * strenght, 20, 60, false, true));
        m_trembleAnim.AppendInterval(0.05f);

        m_trembleAnim.SetLoops(-1);
    }

    void RefreshNumber()
    {
        Vector3 pos2 = m_number2Sprite.transform.localPosition;

        if (m_nExplodeAfterMoves > 9)
        {            
            m_numberSprite.gameObject.SetActive(true);
            // For example, 14 splits into a first digit of 1 and a second digit of 4.
            int nFirstNumber = m_nExplodeAfterMoves / 10;
            m_numberSprite.sprite = TileController.s_mapController.m_tileConfig.m_nNumberSprites[nFirstNumber];
            int nSecondNumber = m_nExplodeAfterMoves - nFirstNumber * 10;
            m_number2Sprite.sprite = TileController.s_mapController.m_tileConfig.m_nNumberSprites[nSecondNumber];
            m_number2Sprite.transform.localPosition = new Vector3(m_fXSecondNumber, pos2.y, pos2.z);
        }
        else
        {
            // A single digit hides the first sprite and centres the second at x 0.
            m_numberSprite.gameObject.SetActive(false);
            m_number2Sprite.sprite = TileController.s_mapController.m_tileConfig.m_nNumberSprites[m_nExplodeAfterMoves];
            m_number2Sprite.transform.localPosition = new Vector3(0, pos2.y, pos2.z);
        }
        
    }

    void ExplodeWithShield(bool bVisited)
    {
        if (m_trembleAnim != null)
        {
            m_trembleAnim.Kill();
        }

        m_tileSprite.DOKill(false);
        m_tileSprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            // The bomb is disabled only after the 0.1s fade-out, so the sprite swap happens while
            // it is invisible, and then it fades back in. The number sprites stay faded until
            // OnReload.
            DisableBomb(bVisited);
            m_tileSprite.DOFade(1.0f, Constants.COLLISION_EXPLOSIION_DURATION).SetEase(Ease.InExpo);
        });
        m_numberSprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo);
        m_number2Sprite.DOFade(0.0f, 0.1f).SetEase(Ease.OutExpo);
    }

    public bool OnMoved(bool bUndo, TileController newHead)
    {
        // A disabled bomb ignores moves and never reports another explosion.
        if (m_bBombDisabled) return false;

        bool bExploded = false;

        if (bUndo) 
        {
            // An undo adds a move back without an upper bound, while a forward move stops the
            // count at 0.
            m_nExplodeAfterMoves++;
        }
        else if (m_nExplodeAfterMoves > 0) 
        {
            m_nExplodeAfterMoves--;
        }

        if (m_nExplodeAfterMoves <= 3)
        {
            // With 3 moves left the strength is 1, rising to 4 at zero.
            StartTrembleAnim(4 - m_nExplodeAfterMoves);
        }
        else if (m_trembleAnim != null)
        {
            // This stops the tremble when an undo lifts the count from 3 to 4.
            m_trembleAnim.Kill();
        }

        // Stepping the head onto the bomb sets it off whatever count is left.
        if (m_nExplodeAfterMoves <= 0 || newHead == this)
        {
            s_onBombExploded.Invoke(this);

            if (Singleton<GameplayInfo>.Instance.IsShieldActive())
            {               
                // Whether the head is on the bomb decides if the defused tile counts as visited.
                ExplodeWithShield(newHead == this);
            }

            bExploded = true;
        }

        RefreshNumber();

        return bExploded;
    }
}
