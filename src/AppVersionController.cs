/*
 * Keeps a single shared instance that exposes the version string set in the inspector. It can
 * start a download of the latest published version string and open the app's store listing.
 */
using System;
using UnityEngine;

public class AppVersionController : MonoBehaviour
{
    public static AppVersionController Instance { get; private set; }

    public string CurrentAppVersion
    {
        get
        {
            return this.m_AppVersion;
        }
    }

    [SerializeField]
    private string m_AppVersion;

    private readonly string APP_VERSION_URL = "http://rotmg.example/android-app-version-number.php";
    private readonly string APP_STORE_LISTING_URL = "https://play.google.com/store/apps/details?id=com.ZaldaVan.ROTMGGuide";

    private void Awake()
    {
        if (Instance != null)
        {
            // Only the duplicate component is destroyed, not its GameObject, and the first
            // instance stays in Instance.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    public void DownloadLatestAppVersion(Action<string> downloadFinishedCallback)
    {
        print("Downloading app version...");

        // The coroutine runs on this behaviour, so it stops if this object is disabled or
        // destroyed before the callback fires.
        this.StartCoroutine(DataDownloader.DownloadRawData(this.APP_VERSION_URL, downloadFinishedCallback));
    }

    public void OpenListingInAppStore()
    {
        Application.OpenURL(this.APP_STORE_LISTING_URL);
    }
}
