/*
 * A clickable board square. It forwards clicks to GameManager, shows the owner's sprite and a
 * highlight tint, and drives its Animator's selected and owner parameters. Owners 0 and 1 are the
 * players, and Int32.MaxValue marks an empty cell.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Animator))]
public class Cell : MonoBehaviour
{
    [HideInInspector]
    public int Index;
    [HideInInspector]
    public Vector2 Location;
    Image m_image;
    int m_owner;
    bool m_selected = false;
    Animator m_animation;

    Color m_hightlightColor = Color.white;

    void Awake()
    {
        m_image = gameObject.GetComponent<Image>();
        m_animation = gameObject.GetComponent<Animator>();
    }

    /// <summary>
    /// Whenever the cell is not selected, its local rotation is reset to zero every frame.
    /// </summary>
    void Update()
    {
        if (m_selected)
        {
        }
        else
        {
            transform.localEulerAngles = Vector3.zero;
        }
    }

    public void OnClick()
    {
        GameManager.instance.SelectCell(this);
    }

    public void SetSelection(bool selected)
    {
        m_selected = selected;
        m_animation.SetBool("selected", m_selected);
    }

    public void SetHighlight(Color? hightlightColor = null)
    {
        m_hightlightColor = hightlightColor ?? Color.white;
        UpdateUI();
    }

    /// <summary>
    /// Owners past the end of playersSprites, such as the empty marker Int32.MaxValue, fall back to
    /// emptySprite. The colour is written only when it changes.
    /// </summary>
    private void UpdateUI()
    {
        if (m_owner < Map.instance.playersSprites.Length)
        {
            m_image.sprite = Map.instance.playersSprites[m_owner];
        }
        else
        {
            m_image.sprite = Map.instance.emptySprite;
        }

        if (m_image.color != m_hightlightColor)
        {
            m_image.color = m_hightlightColor;
        }
    }

    public int owner
    {
        get { return m_owner; }
        set
        {
            m_owner = value;
            m_animation.SetInteger("owner", m_owner);
            UpdateUI();
        }
    }
}

public static class CellExtension
{
    /// <summary>
    /// Chebyshev distance between locations: (0,0) to (2,1) is 2.
    /// </summary>
    public static int Distance(this Cell cell1, Cell cell2)
    {
        int xDistance = (int)System.Math.Abs(cell1.Location.x - cell2.Location.x);
        int yDistance = (int)System.Math.Abs(cell1.Location.y - cell2.Location.y);

        return System.Math.Max(xDistance, yDistance);
    }
}
