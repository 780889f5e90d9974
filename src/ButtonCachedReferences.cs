/*
 * Holds a button's RectTransform, Button, Text and Image references, set through serialized
 * fields, and exposes them read-only so row-building code can style a button without searching for
 * its components.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonCachedReferences : MonoBehaviour
{
	[SerializeField] private RectTransform m_RectTransform = null;
	[SerializeField] private Button m_Button = null;
	[SerializeField] private Text m_TextObj = null;
	[SerializeField] private Image m_ImageObj = null;

	public Button Button { get { return m_Button; } }

	public RectTransform ButtonRectTransform { get { return m_RectTransform; } }

	public Text ButtonText { get { return m_TextObj; } }

	public Image ButtonImage { get { return m_ImageObj; } }
}
