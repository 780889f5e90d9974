/*
 * Shows interstitial ads on two triggers: a timer of m_MaxSecondsBetweenAds, and every
 * m_NumWidgetChangesBetweenAds-th widget change. A change that comes too soon after the last ad is
 * deferred until m_MinSecondsBetweenAds has passed. Showing an ad resets the change count and the
 * time, cancels pending delayed ads and restarts the max timer. Each path first checks the
 * full-version flag and removes this component once it is set.
 */
using Widget;
using System.Collections;
using UnityEngine;

public class InterstitialAdsController : MonoBehaviour
{
    [SerializeField]
    private int m_NumWidgetChangesBetweenAds = 6;

    [SerializeField]
    private int m_MinSecondsBetweenAds = 90;
    
    [SerializeField]
    private int m_MaxSecondsBetweenAds = 300;

    private int m_WidgetChangeCount;
    /// <summary>
    /// Starts at zero, so before the first ad the minimum gap is measured from game start.
    /// </summary>
    private float m_TimeOfLastAdDisplayed;

    private void Start()
    {
        if (this.DestroyIfFullVersionUnlocked())
        {
            return;
        }

        WidgetController.Instance.WidgetChangedEvent += this.WidgetChangedHandler;
        this.StartCoroutine(this.DelayThenDisplayAd(this.m_MaxSecondsBetweenAds));
    }

    private void OnDestroy()
    {
        // Also runs when Start destroyed this component before subscribing, and removing a handler
        // that was never added leaves the event unchanged.
        WidgetController.Instance.WidgetChangedEvent -= this.WidgetChangedHandler;
    }

    private IEnumerator DelayThenDisplayAd(float delayInSeconds)
    {
        yield return new WaitForSeconds(delayInSeconds);

        if (this.DestroyIfFullVersionUnlocked())
        {
            yield break;
        }

        this.ShowAd();
    }

    private bool DestroyIfFullVersionUnlocked()
    {
        if (RotmgGuideStore.Instance.FullVersionIsUnlocked)
        {
            Destroy(this);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void ShowAd()
    {
        Debug.Log("Show Fullscreen Ad.");
        InMobiAdsController.Instance.ShowInterstitialAd();
        this.ResetCountersAndTimers();
    }

    private void ResetCountersAndTimers()
    {
        this.m_WidgetChangeCount = 0;
        this.m_TimeOfLastAdDisplayed = Time.time;
        // Stopping all coroutines cancels any deferred or max-time ad still waiting, so only the
        // fresh timer remains.
        this.StopAllCoroutines();

        this.StartCoroutine(this.DelayThenDisplayAd(this.m_MaxSecondsBetweenAds));
    }

    private void WidgetChangedHandler()
    {
        this.m_WidgetChangeCount++;

        // Example with 6 and 90: a sixth change 40 s after an ad defers the ad by 50 s, while a
        // sixth change at 100 s shows it at once.
        if (this.m_WidgetChangeCount % this.m_NumWidgetChangesBetweenAds == 0)
        {
            if (this.DestroyIfFullVersionUnlocked())
            {
                return;
            }

            float timeSinceLastAd = Time.time - this.m_TimeOfLastAdDisplayed;

            if (timeSinceLastAd < this.m_MinSecondsBetweenAds)
            {
                float timeUntilNextAd = this.m_MinSecondsBetweenAds - timeSinceLastAd;

                this.m_WidgetChangeCount = 0; // this prevents ad from showing every click, after min time has expired, until a new ad has been shown.

                this.StartCoroutine(this.DelayThenDisplayAd(timeUntilNextAd));
            }
            else
            {
                this.ShowAd();
            }
        }
    }
}
