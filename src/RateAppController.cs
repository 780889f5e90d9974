/*
 * Prompts for an app rating by activating a panel, keeping its state in PlayerPrefs: the user's
 * answer, the last prompt time and a launch count. Start checks these once per launch and either
 * shows the panel now or waits in a coroutine. The public RateApp, RateAppLater and NeverRateApp
 * record the user's answer or restart the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RateAppController : MonoBehaviour 
{
	/// <summary>
	/// Stored in PlayerPrefs as its int value, with NotYet as the default, so the order must
	/// not change.
	/// </summary>
	private enum AppRateStatus
	{
		NotYet,
		Already,
		Never
	}

    public static RateAppController Instance { get; private set; }

	[SerializeField]
	private string m_RateAppUrl;
	[SerializeField]
	private GameObject m_RateAppPanel;

	private AppRateStatus m_AppRateStatus;
	private DateTime m_LastReminderTime;
	private int m_NumberOfTimesUsed;

    private readonly int NUMBER_OF_USES_BEFORE_ASKING_FOR_RATING = 2;
    private readonly float MINIMUM_NUMBER_OF_HOURS_BETWEEN_REMINDERS = 40f;
    private readonly string APP_RATE_STATUS_KEY = "AppRateStatus";
    private readonly string LAST_REMINDER_TIME_KEY = "LastReminderTime";
    private readonly string NUMBER_OF_TIMES_USED_KEY = "NumberOfTimesUsed";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy( this );
        }
    }

    private void Start()
    {
		m_AppRateStatus = (AppRateStatus)PlayerPrefs.GetInt( APP_RATE_STATUS_KEY, (int)AppRateStatus.NotYet );

        // Once the user has rated or declined, nothing further runs, so the launch count stops
        // growing.
        if (m_AppRateStatus != AppRateStatus.NotYet)
            return;

		// The default is the current time, so on a first launch the elapsed time is near zero. An
		// unparsable string leaves DateTime.MinValue, which pushes the elapsed time past the
		// threshold and shows the panel.
		DateTime.TryParse( PlayerPrefs.GetString( LAST_REMINDER_TIME_KEY, System.DateTime.Now.ToString() ), out m_LastReminderTime );
        
		TimeSpan timeLapsedSinceLastReminder = (System.DateTime.Now - m_LastReminderTime);

		m_NumberOfTimesUsed = PlayerPrefs.GetInt( NUMBER_OF_TIMES_USED_KEY, 0 );
		m_NumberOfTimesUsed++;
		PlayerPrefs.SetInt( NUMBER_OF_TIMES_USED_KEY, m_NumberOfTimesUsed );

		// Because this is an equality check, the count alone triggers the panel only on the second
		// launch; after that only the 40-hour gap does.
		if( m_NumberOfTimesUsed == NUMBER_OF_USES_BEFORE_ASKING_FOR_RATING || timeLapsedSinceLastReminder.TotalHours >= MINIMUM_NUMBER_OF_HOURS_BETWEEN_REMINDERS )
		{
			ShowRateAppDialog();
		}
		else
		{
			StartCoroutine( DelayUntilMinimumTimeLapseThenShowDialog() );
		}
    }

	private void ShowRateAppDialog()
	{
		m_LastReminderTime = System.DateTime.Now;
		PlayerPrefs.SetString( LAST_REMINDER_TIME_KEY, m_LastReminderTime.ToString() );

		m_RateAppPanel.SetActive( true );
	}

	private IEnumerator DelayUntilMinimumTimeLapseThenShowDialog()
	{
        // 40 hours is 144000 seconds of scaled game time, counted within this session only.
        yield return new WaitForSeconds( MINIMUM_NUMBER_OF_HOURS_BETWEEN_REMINDERS * 60 * 60 );
        ShowRateAppDialog();
	}

	public void RateApp()
    {
        PlayerPrefs.SetInt( APP_RATE_STATUS_KEY, (int)AppRateStatus.Already );
        Application.OpenURL( m_RateAppUrl );
    }

    public void RateAppLater()
    {
        StartCoroutine( DelayUntilMinimumTimeLapseThenShowDialog() );
    }

    public void NeverRateApp()
    {
        PlayerPrefs.SetInt( APP_RATE_STATUS_KEY, (int)AppRateStatus.Never );
    }
}
