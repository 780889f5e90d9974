/*
 * Keeps one scene-wide controller that shows at most one dialog box at a time. OpenDialogBox
 * instantiates the prefab for the requested button layout, parents it under the canvas and
 * initializes it. CloseActiveDialogBox closes it and clears the slot so that a later call can open
 * another.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogBoxController : MonoBehaviour
{
	[SerializeField] private Transform CanvasTransform;
	[SerializeField] private GameObject DialogBoxPrefab;
	[SerializeField] private GameObject DialogBoxOkayButtonPrefab;
	[SerializeField] private GameObject DialogBoxOkayCancelButtonPrefab;

	private DialogBox m_ActiveDialogBox;

	public static DialogBoxController Instance { get; private set; }

	/// <summary>
	/// The first controller to wake becomes Instance; any later one destroys only this component
	/// and leaves its GameObject in place.
	/// </summary>
	void Awake ()
	{
		if(Instance == null)
			Instance = this;
		else
			Destroy(this);
	}

	public void OpenDialogBox (DialogBox.Parameters parameters)
	{
		if(m_ActiveDialogBox != null)
			return;

		if(parameters.ButtonType == DialogBox.ButtonType.None)
			m_ActiveDialogBox = Instantiate(DialogBoxPrefab).GetComponent<DialogBox>();
		else if(parameters.ButtonType == DialogBox.ButtonType.Ok)
			m_ActiveDialogBox = Instantiate(DialogBoxOkayButtonPrefab).GetComponent<DialogBox>();
		else if(parameters.ButtonType == DialogBox.ButtonType.OkCancel)
			m_ActiveDialogBox = Instantiate(DialogBoxOkayCancelButtonPrefab).GetComponent<DialogBox>();

		m_ActiveDialogBox.transform.SetParent(CanvasTransform);
		m_ActiveDialogBox.Initialize(parameters);
	}

	public void CloseActiveDialogBox ()
	{
		if(m_ActiveDialogBox == null)
			return;

		m_ActiveDialogBox.Close();
		m_ActiveDialogBox = null;
	}
}
