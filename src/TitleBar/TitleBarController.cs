/*
 * Draws a title and up to two buttons from a TitleBarInfo. A null button description hides that
 * button; otherwise its text, sprite and click handler are replaced. Awake keeps the first
 * instance and caches each button's child Text and its Image, so SetTitleBar must not run before
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TitleBar
{
    public class TitleBarController : MonoBehaviour
    {
        [SerializeField]
        private Text m_TitleBarText;
        [SerializeField]
        private Button m_LeftButton;
        [SerializeField]
        private Button m_RightButton;

        private Text m_LeftButtonText;
        private Image m_LeftButtonImage;
        private Text m_RightButtonText;
        private Image m_RightButtonImage;

        public static TitleBarController Instance { get; private set; }

        private TitleBarInfo m_CurrentTitleBarInfo;

        void Awake()
        {
            if (Instance != null)
            {
                // A duplicate destroys only this component and caches nothing.
                Destroy(this);
                return;
            }

            Instance = this;

            // GetComponentInChildren also searches the button object itself and returns the first
            // Text it finds.
            m_LeftButtonText = m_LeftButton.GetComponentInChildren<Text>();
            m_RightButtonText = m_RightButton.GetComponentInChildren<Text>();

            m_LeftButtonImage = m_LeftButton.GetComponent<Image>();
            m_RightButtonImage = m_RightButton.GetComponent<Image>();
        }

        public void SetTitleBar(TitleBarInfo titleBarInfo)
        {
            m_CurrentTitleBarInfo = titleBarInfo;

            m_TitleBarText.text = m_CurrentTitleBarInfo.Title;

            if (m_CurrentTitleBarInfo.LeftButton != null)
            {
                m_LeftButton.gameObject.SetActive(true);
                m_LeftButtonText.text = m_CurrentTitleBarInfo.LeftButton.Text;
                m_LeftButtonImage.sprite = m_CurrentTitleBarInfo.LeftButton.Image;

                // Clearing listeners before adding one keeps repeated SetTitleBar calls from
                // stacking handlers. Listeners set in the inspector are persistent and are not
                // removed.
                m_LeftButton.onClick.RemoveAllListeners();
                // With a null callback the button stays visible, but clicking it does nothing.
                if (m_CurrentTitleBarInfo.LeftButton.Callback != null)
                {
                    m_LeftButton.onClick.AddListener(() =>
                    {
                        // The field is read at click time, so the callback that runs is the one
                        // from the most recently set info.
                        m_CurrentTitleBarInfo.LeftButton.Callback();
                    });
                }
            }
            else
            {
                m_LeftButton.gameObject.SetActive(false);
            }

            // Same rules as the left button: null hides the button, and otherwise its text, sprite
            // and single listener are replaced.
            if (m_CurrentTitleBarInfo.RightButton != null)
            {
                m_RightButton.gameObject.SetActive(true);
                m_RightButtonText.text = m_CurrentTitleBarInfo.RightButton.Text;
                m_RightButtonImage.sprite = m_CurrentTitleBarInfo.RightButton.Image;

                m_RightButton.onClick.RemoveAllListeners();
                if (m_CurrentTitleBarInfo.RightButton.Callback != null)
                {
                    m_RightButton.onClick.AddListener(() =>
                    {
                        m_CurrentTitleBarInfo.RightButton.Callback();
                    });
                }
            }
            else
            {
                m_RightButton.gameObject.SetActive(false);
            }
        }
    }
}
