/*
 * Level select button that shows a display number and either a current or a completed sprite;
 * unlocked buttons report their level id through the shared static s_onLevelPressed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelElement : ButtonOnPressCallParent
{
    public Sprite m_completedSprite;
    public Sprite m_currentSprite;
    public Text m_levelID;

    private int m_nID;

    public static UnityAction<int> s_onLevelPressed;

    /// <summary>
    /// A locked level gets no click handler and no interaction, and it shows the completed sprite
    /// unless it is current.
    /// </summary>
    public void Initialize(int nID, string strDisplayNo, bool bCurent, bool bLocked)
    {
        m_nID = nID;
        if (m_levelID != null) 
        {
            m_levelID.text = strDisplayNo;
        }

        if(bLocked)
        {
            base.Initialize(null);
            DisableInteraction();
        }
        else
        {
            base.Initialize(OnLevelElementClicked);
        }

        if(bCurent)
        {
            m_button.image.sprite = m_currentSprite;
        }
        else
        {
            m_button.image.sprite = m_completedSprite;
        }
    }

    private void OnLevelElementClicked()
    {   
        // Passes the id given to Initialize, not the display text.
        s_onLevelPressed(m_nID);        
    }
}
