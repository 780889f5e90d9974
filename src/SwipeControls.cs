using UnityEngine;
using Widget;

public class SwipeControls : MonoBehaviour
{
    private float SwipeThresholdPercentage = 0.05f;
    private float SwipeThreshold;

    private float lastDeltaTime;

    private WidgetController m_WidgetController;

    void Awake()
    {
        m_WidgetController = GetComponent<WidgetController>();
        // Computed once here from the starting 5%, e.g. 54 px on a 1080-pixel-wide screen.
        SwipeThreshold = Screen.width * SwipeThresholdPercentage;
    }

    void OnGUI()
    {
        GUI.color = Color.black;
        GUI.skin.label.fontSize = 30;
        SwipeThresholdPercentage = GUILayout.HorizontalSlider(SwipeThresholdPercentage, 0, 1, GUILayout.Width(800), GUILayout.Height(400));
        GUILayout.Label(SwipeThresholdPercentage.ToString());
        GUILayout.Label(lastDeltaTime.ToString());
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Runs on every frame that has at least one touch. Return logs and does nothing when
            // the back stack is empty.
            m_WidgetController.Return();

            lastDeltaTime = Time.deltaTime;
        }
    }
}
