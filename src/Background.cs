/*
 * Shows one background sprite from a list built from the player's chosen theme, and scales the
 * renderer up on screens wider than the reference width. Initialize acts only once; it builds the
 * list and shows entry 0, or, if the ID was already set by an earlier PopulateAvailableBackgrounds
 * call, moves to the next entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class Background : MonoBehaviour 
{
    public SpriteRenderer m_background;
    public GameParameters m_gameParams;
    public ParticleSystem m_backgroundFX;
    public Vector2 m_referenceResolution;

    private List<Sprite> m_availableBackgrounds = new List<Sprite>();

    private int m_nBackgroundID = -1;


    private bool m_bIsInitialized = false;

    public void Initialize()
    {
        if (!m_bIsInitialized)
        {
            m_bIsInitialized = true;
            Vector3 vScale = m_background.transform.localScale;
            // Screen.width is an int, converted to float by the division. For example, 1440 over
            // 1080 gives 1.33, so x grows by a third and y is set to the new x. Ratios of 1 or
            // less leave the scale alone.
            float fScreenToReferenceRatio = Screen.width / m_referenceResolution.x;
            if (fScreenToReferenceRatio > 1.0f)
            {
                vScale.x = vScale.x * fScreenToReferenceRatio;
                vScale.y = vScale.x; //keep aspect ratio 
            }

            Debug.Log("Screen.width / m_referenceResolution.x " + (Screen.width + " " + m_referenceResolution.x));

            m_background.transform.localScale = vScale;

            if (m_nBackgroundID == -1)
            {
                PopulateAvailableBackgrounds();

                // Overrides the last index chosen by PopulateAvailableBackgrounds, so play starts
                // on the first entry.
                m_nBackgroundID = 0;

                m_background.sprite = m_availableBackgrounds[m_nBackgroundID];
                if (!m_backgroundFX.isPlaying)
                    m_backgroundFX.Play();
            }
            else
            {
                OnStartNewLevel();
            }
        }

    }

    public void PopulateAvailableBackgrounds()
    {
        m_availableBackgrounds.Clear();
        
        PlayerSave save = Singleton<GameplayInfo>.Instance.m_save;
        CustomizableShopElement theme = m_gameParams.m_customizableElements[save.m_nCurrentTheme];
        // A default current theme pulls in every default theme; any other theme becomes the only
        // entry.
        if (theme.m_bIsDefault)
        {
            for (int i = 0; i < m_gameParams.m_customizableElements.Count; i++)
            {
                theme = m_gameParams.m_customizableElements[i];
                if (theme.m_eType == eCustomizableType.eTheme && theme.m_bIsDefault)
                {
                    m_availableBackgrounds.Add(m_gameParams.m_customizableElements[i].m_shopElementIcon);
                }
            }
        }
        else
            m_availableBackgrounds.Add(theme.m_shopElementIcon);

        m_nBackgroundID = m_availableBackgrounds.Count - 1;

        m_background.sprite = m_availableBackgrounds[m_nBackgroundID];
    }

    void OnStartNewLevel()
    {
        // Wraps round: with three entries, ID 2 goes to 0.
        m_nBackgroundID = (m_nBackgroundID + 1) % m_availableBackgrounds.Count;
        m_background.sprite = m_availableBackgrounds[m_nBackgroundID];
        if (!m_backgroundFX.isPlaying)
            m_backgroundFX.Play();
    }
}
