/*
 * Scales every child Text's font size by how the screen compares with a virtual design size. Each
 * Refresh first restores the stored original sizes, so repeated calls scale from the originals and
 * do not compound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdjustFontForScreenSize : MonoBehaviour 
{
	[SerializeField]
	private Vector2 m_VirtualScreenSize;
	private Vector2 m_ScreenSizeMultiplier;
	private float m_FontSizeMultiplier;
    private Dictionary<Text, int> m_InitialFontSizes = new Dictionary<Text, int>();

	void Start () 
	{
        Refresh();

	}

    public void Refresh()
    {
		ResetModifiedTextObjectsToInitialSize();

        // Uses the smaller axis ratio so the text fits both ways: a virtual size of 1080x1920 on a
        // 540x960 screen gives 0.5, which turns size 30 into 15.
        m_FontSizeMultiplier = Mathf.Min( Screen.height / m_VirtualScreenSize.y, Screen.width / m_VirtualScreenSize.x );
        foreach( var text in GetComponentsInChildren<Text>() )
        {
            m_InitialFontSizes.Add( text, text.fontSize );

            text.fontSize = Mathf.FloorToInt( text.fontSize * m_FontSizeMultiplier );
        }
    }

	private void ResetModifiedTextObjectsToInitialSize()
	{
        foreach( var text in m_InitialFontSizes.Keys )
        {
            if( text == null )
            {
                continue;
            }

            text.fontSize = m_InitialFontSizes[ text ];
        }

        m_InitialFontSizes.Clear();
	}
}
