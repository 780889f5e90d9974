/*
 * Scales the padding and spacing of every HorizontalLayoutGroup under this object by the ratio of
 * the real screen to m_VirtualScreenSize. It remembers each group's unscaled values so that a
 * later Refresh restores them before scaling again. Start runs Refresh once, and any later call
 * works from the stored originals instead of compounding the scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AdjustHorizontalLayoutForScreenSize : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_VirtualScreenSize;


    /// <summary>
    /// Holds one scale per axis, x from width and y from height, so horizontal and vertical padding
    /// can scale differently.
    /// </summary>
    private Vector2 m_LayoutSizeMultiplier;

    private Dictionary<HorizontalLayoutGroup, RectOffset> m_InitalLayoutPadding = new Dictionary<HorizontalLayoutGroup, RectOffset>();
    private Dictionary<HorizontalLayoutGroup, float> m_InitialLayoutCellSpacing = new Dictionary<HorizontalLayoutGroup, float>();


    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Restoring and clearing first keeps the scaling based on the original values, and it
        // stops Add from throwing on groups that are already stored.
        ResetModifiedLayoutObjectsToInitialSize();

        

        // Example: a 1080 px wide screen with a virtual width of 720 gives x = 1.5, so left
        // padding 10 becomes 15 and spacing 7 becomes Floor(10.5) = 10.
        m_LayoutSizeMultiplier.x = Screen.width / m_VirtualScreenSize.x;
        m_LayoutSizeMultiplier.y = Screen.height / m_VirtualScreenSize.y;

        foreach (HorizontalLayoutGroup hlg in GetComponentsInChildren<HorizontalLayoutGroup>())
        {
            m_InitalLayoutPadding.Add(hlg, new RectOffset(hlg.padding.left, hlg.padding.right, hlg.padding.top, hlg.padding.bottom));
            hlg.padding.top = Mathf.FloorToInt(hlg.padding.top * m_LayoutSizeMultiplier.y);
            hlg.padding.bottom = Mathf.FloorToInt(hlg.padding.bottom * m_LayoutSizeMultiplier.y);
            hlg.padding.left = Mathf.FloorToInt(hlg.padding.left * m_LayoutSizeMultiplier.x);
            hlg.padding.right = Mathf.FloorToInt(hlg.padding.right * m_LayoutSizeMultiplier.x);
            
            m_InitialLayoutCellSpacing.Add(hlg, hlg.spacing);
            // Spacing uses only the x multiplier because this group lays its children out
            // horizontally.
            hlg.spacing = Mathf.Floor(hlg.spacing * m_LayoutSizeMultiplier.x);
        }
    }

    

    private void ResetModifiedLayoutObjectsToInitialSize()
    {
        foreach (HorizontalLayoutGroup hlg in m_InitialLayoutCellSpacing.Keys)
        {
            if (hlg != null)
            {
                hlg.spacing = m_InitialLayoutCellSpacing[hlg];
                hlg.padding = m_InitalLayoutPadding[hlg];
            }
        }

        m_InitalLayoutPadding.Clear();
        m_InitialLayoutCellSpacing.Clear();
    }
}
