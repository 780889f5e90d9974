/*
 * Shows a text box whose message, optional Okay and Cancel callbacks and optional looping text
 * frames come from a Parameters value handed to Initialize. Initialize must run once after the box
 * is created, because it also hooks up the buttons and starts the animation. Each button runs its
 * callback, if one was given, and then destroys the box through Close, which also stops the frame
 * loop.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour
{
    [SerializeField]
    private Text m_Text;

    [SerializeField]
    private Image m_BackgroundImage;
    [SerializeField]
    private Image m_WindowImage;

    [SerializeField]
    private Button m_OkayButton;
    [SerializeField]
    private Button m_CancelButton;

    bool m_DisablesExternalInteraction;
    ButtonType m_ButtonType;
    Parameters m_Parameters;

    public void Initialize(Parameters parameters)
    {
        // Zeroing sizeDelta makes the rect exactly match its anchors, and zeroing localPosition
        // puts it at the parent's origin, so where the box ends up depends on the prefab's anchor
        // setup.
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        GetComponent<RectTransform>().localPosition = Vector2.zero;

        m_Parameters = parameters;

        m_Text.text = m_Parameters.Text;

        // Both buttons are optional serialized references, and a missing one simply gets no
        // listener.
        if (m_OkayButton != null)
            m_OkayButton.onClick.AddListener(() =>
            {
                // Close runs whether or not a callback was supplied, so either button always
                // dismisses the box.
                if (m_Parameters.OkayPressedCallback != null)
                {
                    m_Parameters.OkayPressedCallback();
                }

                Close();
            });

        if (m_CancelButton != null)
            m_CancelButton.onClick.AddListener(() =>
            {
                if (m_Parameters.CancelPressedCallback != null)
                {
                    m_Parameters.CancelPressedCallback();
                }

                Close();
            });

        // The animation starts only when there is at least one frame. Because a coroutine runs up
        // to its first yield inside StartCoroutine, frame 0 replaces the static Text at once.
        if (m_Parameters.AnimatedText != null && m_Parameters.AnimatedText.Length > 0)
        {
            StartCoroutine(AnimateText());
        }
    }

    public void Close()
    {
        // Destroy takes effect only at the end of the frame, so the loop is stopped first to keep
        // it from writing to the text again in the meantime.
        StopAllCoroutines();
        Destroy(gameObject);
    }

    private IEnumerator AnimateText()
    {
        int textIndex = 0;
        while (true)
        {
            m_Text.text = m_Parameters.AnimatedText[textIndex];
            // The index wraps around with modulo. With 3 frames it runs 0, 1, 2, 0, and so on,
            // until Close or destruction ends the loop.
            textIndex = (textIndex + 1) % m_Parameters.AnimatedText.Length;
            yield return new WaitForSeconds(m_Parameters.SecondsPerFrame);
        }
    }

    public enum ButtonType
    {
        None,
        Ok,
        OkCancel
    }

    /// <summary>
    /// Parameters is a struct, so Initialize keeps its own copy of the fields. Later changes to the
    /// caller's value do not reach the box.
    /// </summary>
    public struct Parameters
    {
        public string Text;

        public ButtonType ButtonType;

        public bool DisableExternalInteraction;

        public Action OkayPressedCallback;
        public Action CancelPressedCallback;

        public string[] AnimatedText;
        public float SecondsPerFrame;

        /// <summary>
        /// By default there are no buttons, no callbacks and no animation, and external interaction
        /// is disabled. A frame lasts 0.7 seconds.
        /// </summary>
        public Parameters(string text, ButtonType buttonType = ButtonType.None, bool disableExternalInteraction = true, 
                            Action okayPressedCallback = null, Action cancelPressedCallback = null, string[] animatedText = null,
                            float secondsPerFrame = 0.7f)
        {
            Text = text;
            ButtonType = buttonType;
            DisableExternalInteraction = disableExternalInteraction;
            OkayPressedCallback = okayPressedCallback;
            CancelPressedCallback = cancelPressedCallback;
            AnimatedText = animatedText;
            SecondsPerFrame = secondsPerFrame;
        }
    }
}
