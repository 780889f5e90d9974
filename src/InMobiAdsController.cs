/*
 * Wraps the InMobi Android plugin in a single scene-wide instance that initialises it on Awake and
 * attaches to its interstitial and banner callbacks. It exposes show and hide calls for a bottom
 * banner and for interstitials. These calls do nothing until initialisation is done, or while the
 * handlers are detached, which OnDisable does and OnEnable undoes. A failed banner request
 * schedules a retry ten seconds later, and hiding the banner cancels it. Interstitials are shown
 * from the loaded callback, not at the time of the request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InMobiAdsController : MonoBehaviour 
{
	public static InMobiAdsController Instance;

	[SerializeField]
	private string m_AppId;
	private InMobiAdSize m_AdSize;

	private bool m_SubscribedToEvents;

	private Coroutine m_RetryBannerCoroutine;

	[SerializeField]
	private int m_AdRefreshInterval = 45;

	public bool IsInitialized
	{
		get;
		private set;
	}

	public int BannerAdHeight
	{
		get
		{
			// Returns -1 before initialisation and -2 for an unhandled size, so callers must check
			// for negatives. DetermineBannerAdSize only ever picks Banner, so the 50-unit case is
			// the one reached.
			if( IsInitialized == false )
			{
				Debug.LogError( "Ad Controller not initialized yet." );
				return -1;
			}

			switch( m_AdSize )
			{
				case InMobiAdSize.Banner:
					return Mathf.RoundToInt( 50 * m_AdScale );

				case InMobiAdSize.IAB_FULL_BANNER:
					return Mathf.RoundToInt( 60 * m_AdScale );

				case InMobiAdSize.IAB_LEADERBOARD:
					return Mathf.RoundToInt( 90 * m_AdScale );

				default:
					Debug.LogError( m_AdSize + " Ad Size Not Found." );
					return -2;
			}
		}
	}

	private float m_AdScale = 1;

	private void Awake()
	{
		// On a duplicate only this component is destroyed, not its GameObject, and the first
		// instance keeps the static reference.
		if( Instance != null )
		{
			Destroy( this );
			return;
		}

		Instance = this;
		Initialize();
	}

	private void Initialize()
	{
		DetermineBannerAdSize();
		SubscribeToEvents();
		InMobiAndroid.init( m_AppId, CreateAdTargetAudienceDictionary() );
		// This is set last, after the handlers are attached, so OnEnable, which runs after Awake,
		// finds the subscription already made and does not add the handlers a second time.
		IsInitialized = true;
	}

	public void DetermineBannerAdSize()
	{
		int desiredBannerWidth = 160;
		// Both operands are ints, so the quotient is truncated before it is stored as a float: a
		// 1080-wide screen gives 6, halved to 3, which makes the banner height 150.
		m_AdScale = Screen.width / desiredBannerWidth;
	    m_AdScale = m_AdScale / 2;
		m_AdSize = InMobiAdSize.Banner;
	}

	private Dictionary<string,string> CreateAdTargetAudienceDictionary()
	{
		Dictionary<string,string> audienceDict = new Dictionary<string, string>();
        audienceDict.Add("age", "18");
        audienceDict.Add("gender", "GENDER_MALE");
        audienceDict.Add("education", "EDUCATION_HIGHSCHOOLORLESS");
        audienceDict.Add("ethnicity", "ETHNICITY_CAUCASIAN");
        audienceDict.Add("maritalStatus", "MARITAL_STATUS_SINGLE");
        audienceDict.Add("hasChildren", "FALSE");
        audienceDict.Add("sexualOrientation", "SEXUAL_ORIENTATION_STRAIGHT");
        audienceDict.Add("language", "eng");

        return audienceDict;
	}

	private void SubscribeToEvents()
	{
		InMobiAndroidManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
		InMobiAndroidManager.onInterstitialLoadedEvent += onInterstitialLoadedEvent;
		InMobiAndroidManager.onBannerRequestFailedEvent += onBannerRequestFailedEvent;

		m_SubscribedToEvents = true;
	}

	private void UnsubscribeFromEvents()
	{
		InMobiAndroidManager.onInterstitialFailedEvent -= onInterstitialFailedEvent;
		InMobiAndroidManager.onInterstitialLoadedEvent -= onInterstitialLoadedEvent;
		InMobiAndroidManager.onBannerRequestFailedEvent -= onBannerRequestFailedEvent;

		m_SubscribedToEvents = false;
	}

	private void OnEnable()
	{
		if( IsInitialized && m_SubscribedToEvents == false )
		{
			SubscribeToEvents();
		}
	}

	private void OnDisable()
	{
		if( IsInitialized && m_SubscribedToEvents == true )
		{
			UnsubscribeFromEvents();
		}
	}

	public void ShowBannerAd()
	{
		if( IsInitialized == false || m_SubscribedToEvents == false )
			return;

		InMobiAndroid.createBanner( InMobiAdPosition.BOTTOM_CENTER, m_AppId, m_AdSize, m_AdRefreshInterval );
    }

    private void onBannerRequestFailedEvent( IMErrorCode error )
    {
		Debug.Log( "onBannerRequestFailedEvent: " + error );
        // Stops any pending retry first, so repeated failures leave only one coroutine waiting.
        if( m_RetryBannerCoroutine != null )
            StopCoroutine( m_RetryBannerCoroutine );
        m_RetryBannerCoroutine = StartCoroutine( DelayThenTryBannerAd() );
    }

    private IEnumerator DelayThenTryBannerAd()
    {
        yield return new WaitForSeconds( 10 );
        m_RetryBannerCoroutine = null;
        ShowBannerAd();
    }

	public void HideBannerAd()
	{
		if ( IsInitialized == false || m_SubscribedToEvents == false )
			return;

        InMobiAndroid.destroyBanner();
        // Clears the pending retry so it cannot recreate the banner after it has been hidden.
        if( m_RetryBannerCoroutine != null )
        {
            StopCoroutine( m_RetryBannerCoroutine );
            m_RetryBannerCoroutine = null;
        }
    }

    public void ShowInterstitialAd()
	{
		if( IsInitialized == false || m_SubscribedToEvents == false )
			return;

		InMobiAndroid.loadInterstitial( m_AppId );
    }

    private void onInterstitialLoadedEvent()
    {
        InMobiAndroid.showInterstitial();
    }

    private void onInterstitialFailedEvent( IMErrorCode error )
    {
		Debug.Log( "onInterstitialFailedEvent: " + error );
    }
}
