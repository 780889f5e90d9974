/*
 * Debounces search input. Each call restarts a half-second wait and shows a loading box during it,
 * and the latest text reaches the search table only once typing pauses for the whole delay.
 */
using UnityEngine;
using System.Collections;

public class SearchController : MonoBehaviour
{
    private readonly float DELAY_AFTER_TYPING_BEFORE_UPDATING_TABLE = 0.5f;

    [SerializeField]
    GameObject m_LoadingDialogBox;

    bool m_IsSearching;

    void Start()
    {
        m_LoadingDialogBox.SetActive(false);
    }

    public void RefreshSearchTable(string searchText)
    {
        if (m_IsSearching)
        {
            // Stopping a coroutine by string name works only because it was started by the same
            // name.
            StopCoroutine("UpdateSearchTableAfterDelay");
            m_IsSearching = false;
        }

        StartCoroutine("UpdateSearchTableAfterDelay", searchText);
    }

    private IEnumerator UpdateSearchTableAfterDelay(string searchText)
    {
        m_LoadingDialogBox.SetActive(true);
        m_IsSearching = true;

        yield return new WaitForSeconds(DELAY_AFTER_TYPING_BEFORE_UPDATING_TABLE);

        m_LoadingDialogBox.SetActive(false);
        m_IsSearching = false;

        RotmgController.Instance.UpdateSearchTable(searchText);
    }
}
