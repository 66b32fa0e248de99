/*
 * Caches its SpriteRenderer, Transform, starting local position and sprite width on Awake, so
 * those values must exist before SliceInHalf or SetSizeHeight run. Callers set a direction, halve
 * or restore the sprite's width, or collapse it via Deactivate.
 */
using UnityEngine;

public class TileConnection : MonoBehaviour
{
    public SpriteRenderer m_spriteRenderer { get; private set; }
    public Transform m_transform { get; private set; }

    public Point2D m_direction { get; private set; }

    public SpriteRenderer m_additionalSprite;

    protected void Awake()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_transform = GetComponent<Transform>();
        m_position = m_transform.localPosition;
        m_fInitialSizeX = m_spriteRenderer.size.x;
    }

    public void Initialize(Point2D direction)
    {
        m_direction = direction;
    }

    public bool isReady
    {
        get
        {
            // True both before Initialize sets a direction and after Deactivate clears it.
            return m_direction == Point2D.zero;
        }
    }

    public bool m_bIsDogTrajectory;

    public bool isDogTrajectory
    {
        get
        {
            return m_bIsDogTrajectory;
        }
    }

    /// <summary>
    /// This connection's width and position as it woke, which SliceInHalf slices from.
    /// </summary>
    float m_fInitialSizeX;
    Vector3 m_position;

    public void SliceInHalf(bool bSlice)
    {
        // With an initial width of 2, slicing gives width 1 and a 0.5 shift, from the
        // quarter-width offset below.
        m_spriteRenderer.size = new Vector2(bSlice ? m_fInitialSizeX * 0.5f : m_fInitialSizeX, m_spriteRenderer.size.y);
        if (bSlice)
        {
            // A rounded z rotation of 90 or 270 turns the sprite's width onto the y axis, so the
            // shift goes along y; any other angle shifts along x.
            if (Mathf.RoundToInt(m_transform.localRotation.eulerAngles.z) % 180 == 90)
            {
                m_transform.localPosition = new Vector3(m_position.x, m_position.y + m_fInitialSizeX*0.25f, m_position.z);
            }
            else
            {
                m_transform.localPosition = new Vector3(m_position.x + m_fInitialSizeX * 0.25f, m_position.y, m_position.z);  
            }
        }
        else
        {
            // Unslicing restores the position cached in Awake, undoing the earlier shift.
            m_transform.localPosition = m_position;
        }
    }

    public void Deactivate()
    {
        m_direction = Point2D.zero;
        
        // Collapses height on both the main and any additional sprite, leaving widths unchanged.
        SetSizeHeight(0);
    }

    public void SetSizeHeight(float fY)
    {
        m_spriteRenderer.size = new Vector2(m_spriteRenderer.size.x, fY);
        if (m_additionalSprite != null)
        {
            m_additionalSprite.size = new Vector2(m_additionalSprite.size.x, fY);
        }
    }

}
