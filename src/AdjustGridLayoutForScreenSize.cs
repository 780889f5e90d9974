/*
 * Scales the cell size and spacing of every child GridLayoutGroup by the screen-to-virtual-size
 * ratio, with a separate factor for each axis. The original values are kept in two dictionaries
 * keyed by the same layouts. Refresh restores them before measuring again, so repeated calls
 * always scale from the originals.
 */
using System.Collections.Generic;
using UnityUtilities;
using UnityEngine;
using UnityEngine.UI;

public class AdjustGridLayoutForScreenSize : MonoBehaviour 
{
	[SerializeField]
	private Vector2 m_VirtualScreenSize;
	private Vector2 m_GridLayoutSizeMultiplier;
	private Dictionary<GridLayoutGroup, Vector2> m_InitialGridLayoutCellSizes = new Dictionary<GridLayoutGroup, Vector2>();
	private Dictionary<GridLayoutGroup, Vector2> m_InitialGridLayoutCellSpacing = new Dictionary<GridLayoutGroup, Vector2>();

	void Start () 
	{
        Refresh();
	}

	public void Refresh()
	{
        ResetModifiedGridLayoutObjectsToInitialSize();

		// The factor is per axis, not uniform: a virtual size of 1080x1920 on a 540x1920 screen
		// gives (0.5, 1), so a 200x100 cell becomes 100x100 before RoundElementsDown.
		m_GridLayoutSizeMultiplier.x = Screen.width / m_VirtualScreenSize.x;
		m_GridLayoutSizeMultiplier.y = Screen.height / m_VirtualScreenSize.y;
        foreach( var gridLayout in GetComponentsInChildren<GridLayoutGroup>() )
        {
            m_InitialGridLayoutCellSizes.Add( gridLayout, gridLayout.cellSize);
            m_InitialGridLayoutCellSpacing.Add( gridLayout, gridLayout.spacing);

            gridLayout.cellSize = Vector2.Scale( gridLayout.cellSize, m_GridLayoutSizeMultiplier ).RoundElementsDown();
            gridLayout.spacing = Vector2.Scale( gridLayout.spacing, m_GridLayoutSizeMultiplier ).RoundElementsDown();
        }
	}

    private void ResetModifiedGridLayoutObjectsToInitialSize()
    {
        foreach( var gridLayout in m_InitialGridLayoutCellSizes.Keys )
        {
            // Layouts destroyed since the last Refresh compare equal to null and are skipped; the
            // Clear calls below then drop them.
            if( gridLayout == null )
            {
                continue;
            }
            
            gridLayout.cellSize = m_InitialGridLayoutCellSizes[ gridLayout ];
            gridLayout.spacing = m_InitialGridLayoutCellSpacing[ gridLayout ];
        }

        m_InitialGridLayoutCellSizes.Clear();
        m_InitialGridLayoutCellSpacing.Clear();
    }
}
