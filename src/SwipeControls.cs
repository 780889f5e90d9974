using UnityEngine;
using Widget;

public class SwipeControls : MonoBehaviour
{
    private float SwipeThresholdPercentage = 0.05f;
    private float SwipeThreshold;

    private float lastDeltaTime;
    private float m_TouchStartX;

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
            // A touch that ends more than SwipeThreshold right of where it began goes back once.
            // Return logs and does nothing when the back stack is empty.
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
                m_TouchStartX = touch.position.x;
            else if (touch.phase == TouchPhase.Ended && touch.position.x - m_TouchStartX > SwipeThreshold)
                m_WidgetController.Return();

            lastDeltaTime = Time.deltaTime;
        }
    }
}
