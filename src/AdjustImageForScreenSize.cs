/*
 * Scales the RectTransform sizeDelta of every Image under this object by one uniform factor taken
 * from the screen and m_VirtualScreenSize. It stores the unscaled sizes so that each Refresh
 * starts again from them instead of compounding the scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityUtilities;

public class AdjustImageForScreenSize : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_VirtualScreenSize;


    private float m_ImageSizeMultiplier;
    private Dictionary<Image, Vector2> m_InitalImageSizes = new Dictionary<Image, Vector2>();

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        ResetModifiedImageObjectsToInitialSize();

        // Taking the smaller ratio keeps proportions and fits both axes: 1440x1920 against
        // 720x1280 gives Min(1.5, 2) = 1.5, so a 100x60 image becomes 150x90 before rounding.
        m_ImageSizeMultiplier = Mathf.Min(Screen.height / m_VirtualScreenSize.y, Screen.width / m_VirtualScreenSize.x);

        foreach (Image image in GetComponentsInChildren<Image>())
        {
            Vector2 sizeDelta = image.GetComponent<RectTransform>().sizeDelta;

            m_InitalImageSizes.Add(image, sizeDelta);

            sizeDelta = (sizeDelta * m_ImageSizeMultiplier).RoundElementsDown();

            image.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }
    }

    private void ResetModifiedImageObjectsToInitialSize()
    {
        foreach (Image image in m_InitalImageSizes.Keys)
        {
            if (image != null)
                image.GetComponent<RectTransform>().sizeDelta = m_InitalImageSizes[image];
        }

        m_InitalImageSizes.Clear();
    }
}
