/*
 * Fetches a version string and a parsed JSON data table from fixed HTTP endpoints. It then
 * downloads every image the table names that is neither bundled under Resources nor already cached
 * in the persistent data folder. DownloadRotmgData chains two coroutines: the parse callback
 * starts DownloadAllMissingPictures, which requests the images one at a time. The caller's
 * callback receives the same data object only after every row has been examined. Awake must run
 * before any download, because it sets the cache folder path.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityUtilities;

public class RotmgDataDownloader : MonoBehaviour
{
    public static readonly string ROTMG_DATA_VERSION_URL = "http://rotmg.zaldavan.com/data-version-number.php";
    public static readonly string ROTMG_DATA_URL = "http://rotmg.zaldavan.com/rotmg-data.php";
    public static readonly string ROTMG_IMAGES_FOLDER_URL = "http://rotmg.zaldavan.com/imgs/";

    /// <summary>
    /// Column positions inside each row of the parsed table, used as rotmgDic[key][column].
    /// </summary>
    private readonly int ROTMG_TABLE_TYPE = 0;
    private readonly int ROTMG_TABLE_CATEGORY = 1;
    private readonly int ROTMG_TABLE_NICKNAMES = 2;
    private readonly int ROTMG_TABLE_ISVALUABLE = 3;
    private readonly int ROTMG_TABLE_VALUE = 4;
    private readonly int ROTMG_TABLE_ISTIERED = 5;
    private readonly int ROTMG_TABLE_TIER = 6;
    private readonly int ROTMG_TABLE_IMAGE = 7;
    private readonly int ROTMG_TABLE_FEEDPOWER = 8;
    private readonly int ROTMG_TABLE_DESCRIPTION = 9;
    private readonly int ROTMG_TABLE_VERSION = 10;

    static RotmgDataDownloader m_Instance;

    public static RotmgDataDownloader Instance
    {
        get { return m_Instance; }
    }

    public string PersistentImagesDir { get; private set; }

    void Awake()
    {
        // Keeps the first instance. A later duplicate destroys only its own component.
        Extensions.SetAsSingleton(this, ref m_Instance);
        PersistentImagesDir = Application.persistentDataPath + "/imgs/";
    }

    public void DownloadLatestRotmgDataVersion(Action<string> downloadFinishedCallback)
    {
        print("Downloading data version...");

        StartCoroutine(DataDownloader.DownloadRawData(ROTMG_DATA_VERSION_URL, downloadFinishedCallback));
    }

    public void DownloadRotmgData(Action<DataDownloader.Data> downloadFinishedCallback)
    {
        print("Downloading data...");

        // The image pass starts only after the JSON has been downloaded and parsed.
        StartCoroutine(DataDownloader.DownloadAndParseJsonData(ROTMG_DATA_URL, (data) =>
        {
            StartCoroutine(DownloadAllMissingPictures(data, downloadFinishedCallback));
        }));
    }

    private IEnumerator DownloadAllMissingPictures(DataDownloader.Data data, Action<DataDownloader.Data> downloadFinishedCallback)
    {
        var rotmgDic = data.ParsedData;

        foreach (var key in rotmgDic.Keys)
        {
            var imageFileName = rotmgDic[key][ROTMG_TABLE_IMAGE];

            // Rows with an empty image column are skipped entirely.
            if (imageFileName != string.Empty)
            {
                string persistentFilePath = Path.Combine(PersistentImagesDir, imageFileName);
                // The cached file name swaps "%20" for "_", so "Big%20Sword.png" is stored as
                // "Big_Sword.png", while the request URL keeps "%20".
                persistentFilePath = persistentFilePath.Replace("%20", "_");

                // Names such as "../x.png" that resolve outside the cache folder are logged and
                // skipped.
                if (!IsInsideImagesDir(persistentFilePath))
                {
                    print("Skipping image outside of images folder: " + imageFileName);
                    continue;
                }

                // "Big%20Sword.png" becomes "Big Sword.png", and everything from the first dot on
                // is cut off, so the bundled asset looked up is "imgs/Big Sword".
                string resourceFileName = imageFileName.Replace("%20", " ").Split('.')[0];

                if (Resources.Load("imgs/" + resourceFileName) == null && !File.Exists(persistentFilePath))
                {
                    if (!Directory.Exists(PersistentImagesDir))
                    {
                        Directory.CreateDirectory(PersistentImagesDir);
                    }

                    print("Downloading " + imageFileName + "...");

                    string url = ROTMG_IMAGES_FOLDER_URL + imageFileName;
                    
                    WWW www = new WWW(url);
                    
                    // Waiting on each request means only one download is in flight at a time.
                    yield return www;
                    
                    // On success FileMode.Create overwrites any existing file. On an error the
                    // message is only logged and the loop moves on to the next row.
                    if (www.error == null)
                    {
                        FileStream fstream = File.Open(persistentFilePath, FileMode.Create);
                        
                        foreach (var sByte in www.bytes)
                            fstream.WriteByte(sByte);
                        
                        fstream.Close();
                    }
                    else
                    {
                        print(www.error);
                    }
                }
            }
        }
        // Called even if some images failed, with the data object it was given.
        downloadFinishedCallback(data);
    }

    private bool IsInsideImagesDir(string path)
    {
        // The base path is normalized to end in exactly one separator, so ".../imgs_old/x" is not
        // accepted as lying inside ".../imgs". The ordinal comparison is also case-sensitive.
        string baseDir = Path.GetFullPath(PersistentImagesDir)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.Ordinal);
    }
}
