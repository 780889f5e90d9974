using UnityEngine;
using Widget;
using Table;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System;

public class RotmgController : MonoBehaviour {
	#region Fields
	public static RotmgController Instance;
	#region Private Const Fields
	/// <summary>
	/// Column indices into each item's string array in RotmgData.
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
	// Data File Constants
	private static readonly string RAW_DATA_FILENAME = "RawData";
	private static readonly string DATA_VERSION_FILENAME = "DataVersion";
	#endregion
	#region Widget Fields
	private Widget.Widget MainMenuWidget;
	private Widget.Widget PriceGuideWidget;
	private Widget.Widget AllItemsWidget;
	private Widget.Widget ItemInfoWidget;
	private Widget.Widget SearchWidget;
	private Widget.Widget SettingsWidget; 
	#endregion
	#region Serialized Fields
	[SerializeField]
	private RectTransform MainMenuTransform;
	[SerializeField]
	private RectTransform PriceGuideTransform;
	[SerializeField]
	private RectTransform AllItemsTransform;
	[SerializeField]
	private RectTransform ItemInfoTransform;
	[SerializeField]
	private RectTransform SearchTransform;
	[SerializeField]
	private RectTransform SettingsTransform;
	[SerializeField]
	private RectTransform BannerAdTransform;
	[SerializeField]
	private GameObject FullVersionRequiredDialogBox;
	[SerializeField]
	private GameObject AppInfoDialogBox;
	[SerializeField]
	private Sprite m_BackButtonSprite;
	[SerializeField]
	private Sprite m_StandardButtonSprite;
	#endregion
	#region Table Fields
	private TableView MainMenuTable;
	private TableView PriceGuideTable;
	private TableView AllItemsTable;
	private TableView SearchTable;
	private TableView SettingsTable;
	#endregion
	#region Other Fields
	private ItemInfoController m_ItemInfoController;
	// File Paths
	private string m_PersistentRawDataPath = "/" + RAW_DATA_FILENAME;
	private string m_PersistentDataVersionPath = "/" + DATA_VERSION_FILENAME;
	// ROTMG Data
	private DataDownloader.Data m_FullRotmgData;
	private Dictionary<string, Widget.Widget> m_OtherDataWidgets = new Dictionary<string, Widget.Widget>();
	private Dictionary<string, RectTransform> m_OtherWidgetTransforms = new Dictionary<string, RectTransform>();
	private Dictionary<string, TableView> m_OtherDataTables = new Dictionary<string, TableView>();
	/// <summary>
	/// Keyed by item name. Each value is a row read with the ROTMG_TABLE_* indices.
	/// </summary>
	private Dictionary<string, string[]> RotmgData = new Dictionary<string, string[]>();
	private Dictionary<string, string[]> PriceGuideData = new Dictionary<string, string[]>();
	/// <summary>
	/// Items grouped by category value. Categories are added in order of first appearance.
	/// </summary>
	private Dictionary<string, Dictionary<string, string[]>> OtherData = new Dictionary<string, Dictionary<string, string[]>>();
	// App and Data Version Info
	private string m_LatestAppVersionAvailable = string.Empty;
	private string m_LocalDataVersion = string.Empty;
	private string m_LatestDataVersionAvailable = string.Empty;
	// Widgets
	private List<Widget.Widget> m_Widgets = new List<Widget.Widget>();
	// Table Height Adjustment For Banner Ad
	private RectTransform m_BlankTableTransform;
	private Rect m_InitialTableRect;
	private float m_InitialTablePositionY;
	private bool m_FullVersionIsUnlocked;
    #endregion
	#endregion
	#region Properties

	RectTransform[] PrimaryWidgetTransforms {
		get { return new RectTransform[] { MainMenuTransform, PriceGuideTransform, AllItemsTransform, ItemInfoTransform, SearchTransform, SettingsTransform }; }
	}

    #endregion
    #region Functions
    #region Monobehaviour Functions
    void Awake () {
		// Create Singleton
		if (Instance == null) { 
			Instance = this; 
		} else {
			// Destroys only this component, not its GameObject, and the rest of Awake still runs.
			Destroy (this);
		}
		m_ItemInfoController = ItemInfoTransform.GetComponent<ItemInfoController> ();
		// Set up file path stuff
		m_PersistentRawDataPath = Application.persistentDataPath + m_PersistentRawDataPath;
		m_PersistentDataVersionPath = Application.persistentDataPath + m_PersistentDataVersionPath;
		// Cache references to Table Component TableViews
		MainMenuTable = MainMenuTransform.GetComponent<TableView> ();
		PriceGuideTable = PriceGuideTransform.GetComponent<TableView> ();
		AllItemsTable = AllItemsTransform.GetComponent<TableView> ();
		SearchTable = SearchTransform.GetComponentInChildren<TableView> ();
		SettingsTable = SettingsTransform.GetComponent<TableView> ();
		// Create a duplicate blank Table Widget for adjusting the size of new Table Widgets
		m_BlankTableTransform = Instantiate (PriceGuideTransform.gameObject).GetComponent<RectTransform> ();
		m_BlankTableTransform.name = "BlankTableWidget";
		m_BlankTableTransform.SetParent (PriceGuideTransform.transform.parent);
	}

	void Start () {
		// Data and Version Fetching
		LoadDataVersionNumber ();
		FetchLatestAppVersionAvailable ();
		FetchLatestDataVersionAvailable ();
		// Only show the InMobi Ad when the Full Version has not been purchased
		if (!RotmgGuideStore.Instance.FullVersionIsUnlocked) { InMobiAdsController.Instance.ShowBannerAd (); }
		// Cache initial measurements of a Widget for sizing calculations later
		m_InitialTableRect = PriceGuideTransform.rect;
		m_InitialTablePositionY = PriceGuideTransform.position.y;
		// Set up Tables for MainMenu, PriceGuide and AllItems
		MainMenuTable.InitializeTableView (CreateMainMenuWidgetEntries ());
		PriceGuideTable.InitializeTableView (null);
		AllItemsTable.InitializeTableView (null);
		SearchTable.InitializeTableView (null);
		SettingsTable.InitializeTableView (CreateSettingsWidgetTableEntries ());
		// Determine whether or not there is persistent data or not
		LoadRotmgData ();
	}
	#endregion
	#region Data Fetching Functions
	#region Rotmg Data
	private void LoadRotmgData () {
		// If the file exists, load that instead, otherwise load the Resource version
		if (File.Exists (m_PersistentRawDataPath)) {
			LoadRotmgDataFromPersistentPath ();
		} else {
			LoadOriginalRotmgDataFromResources ();
		}
	}

	private void LoadRotmgDataFromPersistentPath () {
		string jsonData = File.ReadAllText (m_PersistentRawDataPath);
		ParseRotmgJsonDataAndLoadTables (jsonData);
	}
	
	private void LoadOriginalRotmgDataFromResources () {
		TextAsset data = Resources.Load (RAW_DATA_FILENAME) as TextAsset;
		ParseRotmgJsonDataAndLoadTables (data.text);
		return;
	}
	
	private void ParseRotmgJsonDataAndLoadTables (string jsonData) {
		RotmgData = DataDownloader.ParseJson (jsonData);
		CreateRotmgDataDictionaries ();
		UpdateTables ();
	}
	#endregion
	#region App Version
	private void SetLatestAppVersionAndUpdateTables (string latestAppVersionAvailable) {
		m_LatestAppVersionAvailable = latestAppVersionAvailable;
		// If the Data Version has been fetched then refresh the MainMenuTableView
		// otherwise wait until that function eventually calls it's own refresh
		if (!string.IsNullOrEmpty (m_LatestDataVersionAvailable)) {
			RefreshMainMenuTableContent ();
		}
	}
	#endregion
	#region Data Version
	private void LoadDataVersionNumber () {
		// If the file exists, load that instead, otherwise load the Resource version
		if (File.Exists (m_PersistentDataVersionPath)) {
			LoadDataVersionNumberFromPersistentPath ();
		} else {
			LoadOriginalDataVersionNumberFromResources ();
		}
		return;
	}
	
	private void LoadDataVersionNumberFromPersistentPath () {
		m_LocalDataVersion = File.ReadAllText (m_PersistentDataVersionPath);
	}
	
	private void LoadOriginalDataVersionNumberFromResources () {
		TextAsset data = Resources.Load (DATA_VERSION_FILENAME) as TextAsset;
		m_LocalDataVersion = data.text;
	}

	private void FetchLatestAppVersionAvailable () {
		AppVersionController.Instance.DownloadLatestAppVersion (SetLatestAppVersionAndUpdateTables);
	}

	private void FetchLatestDataVersionAvailable () {
		RotmgDataDownloader.Instance.DownloadLatestRotmgDataVersion (SetLatestDataVersionAndUpdateTables);
	}
	
	private void SetLatestDataVersionAndUpdateTables (string latestDataVersionAvailable) {
		m_LatestDataVersionAvailable = latestDataVersionAvailable;
		// If the App Version has been fetched then refresh the MainMenuTableView
		// otherwise wait until that function eventually calls it's own refresh
		if (!string.IsNullOrEmpty (m_LatestAppVersionAvailable)) {
			RefreshMainMenuTableContent ();
		}
	}
	#endregion

	/// <summary>
	/// Called from the MainMenuTable, connects to the server to check for an updated
	/// DataVersionNumber. If the Version numbers match the client finishes, otherwise
	/// it attempts to download the updated RawData (+ images). If this download succeeds
	/// it saves the JsonData and the new DataVersionNumber to disk and parses the Json
	/// to update the client.
	/// </summary>
	private void UpdateRotmgData () {
		// Use a Dialog Box to show a progress indication so the user knows the app hasn't frozen or crashed
		DialogBoxController dialogBoxController = DialogBoxController.Instance;
		string[] animationStrings = new string[] { "Downloading...", "Downloading.", "Downloading.." };
		dialogBoxController.OpenDialogBox (new DialogBox.Parameters ("Downloading...", DialogBox.ButtonType.None, true, animatedText: animationStrings, secondsPerFrame: 0.7f));
		// Fetch the LatestRotmgDataVersion and verify that it is different from the LocalDataVersion
		RotmgDataDownloader.Instance.DownloadLatestRotmgDataVersion (HandleLatestRotmgDataVersionThenDownloadRotmgData);
	}
	
	/// <summary>
	/// The data download starts whatever version comes back, so a forced re-download proceeds even
	/// when the versions match.
	/// </summary>
	private void HandleLatestRotmgDataVersionThenDownloadRotmgData (string latestDataVersionAvailable) {
		m_LatestDataVersionAvailable = latestDataVersionAvailable;
		// Then begin the download for the new data
		RotmgDataDownloader.Instance.DownloadRotmgData (SaveRawDataToFileThenUpdateTableViews);
	}
	
	private void SaveRawDataToFileThenUpdateTableViews (DataDownloader.Data data) {
		// If the update failed, close the progress box and bail out - no need to save any data
		if (data.RawData == DataDownloader.CONNECTION_ERROR_STRING) {
			DialogBoxController.Instance.CloseActiveDialogBox ();
			return;
		}
		// Update latest data version number and raw json data
		File.WriteAllText (m_PersistentDataVersionPath, m_LatestDataVersionAvailable);
		File.WriteAllText (m_PersistentRawDataPath, data.RawData);
		// Finally update the local version parsed fetched data (or else it would be fetched again)
		m_LocalDataVersion = m_LatestDataVersionAvailable;
		RotmgData = data.ParsedData;
		CreateRotmgDataDictionaries ();
		UpdateTables ();
		DialogBoxController.Instance.CloseActiveDialogBox ();
	}
	#endregion

	#region MonoBehaviour Functions
	// Fills the Dictionaries needed to update the GUITableViews
	private void CreateRotmgDataDictionaries () {
		PriceGuideData.Clear ();
		OtherData.Clear ();
		// Separate Potions From All-Items
		foreach (string key in RotmgData.Keys) {
			string[] value = RotmgData [key];
			string category = value [ROTMG_TABLE_CATEGORY];
			// JIT Add Dictionaries for each category we encounter
			if (OtherData.ContainsKey (category) == false) {
				OtherData.Add (category, new Dictionary<string, string[]> ());
			}
			// Check for Potions, since they need to be in the Price Guide
			if (value [ROTMG_TABLE_CATEGORY].ToLower () == "potions") {
				// For now add Potions to the all items and price guide
				PriceGuideData.Add (key, value);
				OtherData [category].Add (key, value);
				continue;
			}
		}
		// Make sure to account for Potions when ordering items by category
		// (Otherwise certain things may not show up under this category)
		foreach (string key in RotmgData.Keys) {
			string[] value = RotmgData [key];
			string category = value [ROTMG_TABLE_CATEGORY];
			bool isValuable = value [ROTMG_TABLE_ISVALUABLE] == "1";
			// Check for Potions - We don't want to duplicate them
			if (value [ROTMG_TABLE_CATEGORY].ToLower () == "potions") {
				// Potions were already added in the first pass. Adding them again would throw on
				// the duplicate key.
				continue;
			}
			// Check for Valuables, since they need to be in the Price Guide
			if (isValuable == true) { 
				// Only non-potion items flagged "1" enter the price guide.
				PriceGuideData.Add (key, value); 
			}
			// JIT Add Dictionaries for each category we encounter
			if (OtherData.ContainsKey (category) == false) {
				OtherData.Add (category, new Dictionary<string, string[]> ());
			}
			// Add All data to ALL Dictionaries and sort them later
			OtherData [category].Add (key, value);
		}
	}

	/// <summary>
	/// Update the GUITableViews with the components from the Dictionaries
	/// </summary>
	public void UpdateTables () {
		// Donut show the BannerAd if the Full Version was purchased
		m_FullVersionIsUnlocked = RotmgGuideStore.Instance.FullVersionIsUnlocked;
		if (m_FullVersionIsUnlocked) {
			InMobiAdsController.Instance.HideBannerAd ();
		}
		RefreshWidgetTransformSizes ();
		RefreshMainMenuTableContent ();
		RefreshPriceGuideTableContent ();
		RefreshAllItemsTableContent ();
		RefreshSettingsTableContent ();
		RefreshOtherDataTables ();
		RefreshWidgets ();
	}

	private void RefreshWidgetTransformSizes () {
		// Put the tables back to their original height and position
		foreach (RectTransform widgetTransform in PrimaryWidgetTransforms) {
			// Undo any earlier resize first, so repeated UpdateTables calls never shrink a widget
			// twice. For example, current height 900 against an initial 1000 gives heightDelta
			// -100, and sizeDelta.y grows by 100.
			float heightDelta = widgetTransform.rect.height - m_InitialTableRect.height;
			widgetTransform.sizeDelta = new Vector2 (widgetTransform.sizeDelta.x, widgetTransform.sizeDelta.y - heightDelta);
			widgetTransform.position = new Vector2 (widgetTransform.position.x, m_InitialTablePositionY);
			// Adjust the Widget height for the banner ad, if needed
			if (!m_FullVersionIsUnlocked) {
				AdjustWidgetSizeForBannerAd (widgetTransform);
			}
		}
		if (m_FullVersionIsUnlocked) {
			BannerAdTransform.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Top, 0, 0);
		} else {
			// The top strip is sized to the ad height while ads show, and collapsed to 0 once the
			// full version is unlocked.
			BannerAdTransform.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Top, 0, InMobiAdsController.Instance.BannerAdHeight);
		}
	}
	
	// Check to see if we should resize the widget height to fit the banner ad 
	// (needed since InMobi's Banner Ad cannot be overlaid on top of Unity  GUI Elements)
	private void AdjustWidgetSizeForBannerAd (RectTransform widgetRectTransform) {
		float bannerAdHeight = InMobiAdsController.Instance.BannerAdHeight;
		float widgetRectTransformHeight = widgetRectTransform.rect.height;
		// The widget is pinned below the ad strip and shortened by the same amount. For example,
		// height 1000 with a 100 ad becomes inset 100 and height 900. This relies on the height
		// having just been reset to the initial value.
		widgetRectTransform.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Top, bannerAdHeight, widgetRectTransformHeight - bannerAdHeight);
	}
	
	private void RefreshMainMenuTableContent () {
		TableEntry[] tableEntries = CreateMainMenuWidgetEntries ();
		MainMenuTable.SetEntries (tableEntries);
	}
	
	private void RefreshPriceGuideTableContent () {
		TableEntry[] tableEntries = CreateRotmgTableEntriesArray (PriceGuideData);
		PriceGuideTable.SetEntries (tableEntries);
	}
	
	private void RefreshAllItemsTableContent () {
		TableEntry[] tableEntries = CreateAllItemsTableEntries ();
		AllItemsTable.SetEntries (tableEntries);
	}
	
	private TableEntry[] CreateAllItemsTableEntries () {
		List<TableEntry> tableEntryList = new List<TableEntry> ();
		foreach (string category in OtherData.Keys) {
			// Make sure we load this in a local variable
			string localCategory = category;
			Action widgetAction = null;
			if (m_FullVersionIsUnlocked) {
				widgetAction = () => GoToCategoryTable (localCategory);
			} else {
				widgetAction = () => FullVersionRequiredDialogBox.SetActive (true);
			}
			tableEntryList.Add (new TableEntry (category, false, null, true, widgetAction));
		}
		return tableEntryList.ToArray ();
	}

	private void RefreshOtherDataTables () {
		// Old category clones are destroyed before new ones are made. Otherwise the Add calls
		// below would throw on a category that already exists.
		ClearOtherDataTables ();
		foreach (string category in OtherData.Keys) {
			// Create the Container Object and initialize the Scroll View
			Dictionary<string, string[]> categoryData = OtherData [category];
			// Each category table is cloned from the blank copy and given PriceGuideTransform's
			// current size and position, so it matches the primary tables after the banner resize.
			RectTransform tableTransform = Instantiate (m_BlankTableTransform.gameObject).GetComponent<RectTransform> ();
			tableTransform.name = category + " Table";
			tableTransform.SetParent (m_BlankTableTransform.parent);
			tableTransform.localScale = Vector3.one;
			tableTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, PriceGuideTransform.rect.width);
			tableTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, PriceGuideTransform.rect.height);
			tableTransform.position = PriceGuideTransform.position;
			m_OtherWidgetTransforms.Add (category, tableTransform);
			// Update the Table View
			TableView tableView = tableTransform.GetComponent<TableView> ();
			TableEntry[] tableEntries = CreateRotmgTableEntriesArray (categoryData);
			tableView.InitializeTableView (tableEntries);
			m_OtherDataTables.Add (category, tableView);
		}
		return;
	}
	
	private void ClearOtherDataTables () {
		m_OtherDataTables.Clear ();
		foreach (string key in m_OtherWidgetTransforms.Keys) {
			Destroy (m_OtherWidgetTransforms [key].gameObject);
		}
		m_OtherWidgetTransforms.Clear ();
	}
	#endregion

	#region Widget Management
	private void GoToCategoryTable (string category) {
		WidgetController.Instance.SelectWidget (m_OtherDataWidgets [category]);
	}

	// Create the Tables within the Widget framework
	private void RefreshWidgets () {
		// Earlier widgets are deregistered before new ones are built, so the widget controller
		// never holds stale instances.
		foreach (Widget.Widget widget in m_Widgets) {
			WidgetController.Instance.DeregisterWidget (widget);
		}
		m_Widgets.Clear ();
		TitleBar.ButtonInfo infoButtonInfo = new TitleBar.ButtonInfo ("Info", m_StandardButtonSprite, () => AppInfoDialogBox.SetActive (true));
		TitleBar.ButtonInfo searchButtonInfo = new TitleBar.ButtonInfo ("Search", m_StandardButtonSprite, GoToSearch);
		TitleBar.ButtonInfo backButtonInfo = new TitleBar.ButtonInfo ("Back", m_BackButtonSprite, () => WidgetController.Instance.Return ());
		MainMenuWidget = new Widget.Widget (MainMenuTransform, new TitleBar.TitleBarInfo ("ROTMG Guide", infoButtonInfo, searchButtonInfo));
		PriceGuideWidget = new Widget.Widget (PriceGuideTransform, new TitleBar.TitleBarInfo ("Price Guide", backButtonInfo, searchButtonInfo));
		AllItemsWidget = new Widget.Widget (AllItemsTransform, new TitleBar.TitleBarInfo ("All Items", backButtonInfo, searchButtonInfo));
		ItemInfoWidget = new Widget.Widget (ItemInfoTransform, new TitleBar.TitleBarInfo ("Item Info", backButtonInfo));
		SearchWidget = new Widget.Widget (SearchTransform, new TitleBar.TitleBarInfo ("Search Items", backButtonInfo));
		SettingsWidget = new Widget.Widget (SettingsTransform, new TitleBar.TitleBarInfo ("Settings", backButtonInfo));
		m_Widgets.Add (MainMenuWidget);
		m_Widgets.Add (PriceGuideWidget);
		m_Widgets.Add (AllItemsWidget);
		m_Widgets.Add (ItemInfoWidget);
		m_Widgets.Add (SearchWidget);
		m_Widgets.Add (SettingsWidget);
		// Handle the Other Dictionaries
		m_OtherDataWidgets.Clear ();
		// Category widgets are built from the transforms created in RefreshOtherDataTables, so
		// that method must run first.
		foreach (string key in m_OtherWidgetTransforms.Keys) {
			Widget.Widget newWidget = new Widget.Widget (m_OtherWidgetTransforms [key], new TitleBar.TitleBarInfo (key, backButtonInfo, searchButtonInfo));
			m_OtherDataWidgets.Add (key, newWidget);
			m_Widgets.Add (newWidget);
		}
		WidgetController.Instance.RegisterWidgets (m_Widgets.ToArray ());
		// Every table rebuild, including after a data download, returns the view to the main menu.
		WidgetController.Instance.SelectWidget (MainMenuWidget);
	}
	
	/// <summary>
	/// Called from CreateRotmgTableEntriesArray when creating a button, when clicked, 
	/// it will update the ItemInfoTable and go to this widget
	/// </summary>
	/// <param name="itemName">Item name.</param>
	/// <param name="itemImage">Item image.</param>
	private void GoToItemInfo (string itemName, Texture itemImage) {
		// The item name must be a key in RotmgData. Entries are only built from its keys or their
		// subsets.
		string itemValue = RotmgData [itemName] [ROTMG_TABLE_VALUE];
		string itemTier = RotmgData [itemName] [ROTMG_TABLE_TIER];
		string itemType = RotmgData [itemName] [ROTMG_TABLE_TYPE];
		string itemNicknames = RotmgData [itemName] [ROTMG_TABLE_NICKNAMES];
		string itemDescription = RotmgData [itemName] [ROTMG_TABLE_DESCRIPTION];
		m_ItemInfoController.SetItemInfo (itemName, itemImage, itemValue, itemTier, itemType, itemNicknames, itemDescription);
		WidgetController.Instance.SelectWidget (ItemInfoWidget);
	}
	
	/// <summary>
	/// Called from RefreshWidgets when creating the Search Button, it 
	/// will go to the Widget containing Search.
	/// </summary>
	public void GoToSearch () {
		WidgetController.Instance.SelectWidget (SearchWidget);
    }
    #endregion

    #region TableView Entries
    #region MainMenu
    private TableEntry[] CreateMainMenuWidgetEntries () {
		List<TableEntry> tableEntryList = new List<TableEntry> ();
		tableEntryList.Add (new TableEntry ("Price Guide", false, null, true, () => WidgetController.Instance.SelectWidget (PriceGuideWidget)));
		tableEntryList.Add (new TableEntry (string.Empty, true, null, false, null));
		tableEntryList.Add (new TableEntry ("All Items", false, null, true, () => WidgetController.Instance.SelectWidget (AllItemsWidget)));
		tableEntryList.Add (new TableEntry (string.Empty, true, null, false, null));
		tableEntryList.Add (CreateUpdateDataTableEntry ());
		tableEntryList.Add (new TableEntry (string.Empty, true, null, false, null));
		// The purchase/restore row is shown only while the full version is locked.
		if (!m_FullVersionIsUnlocked) {
			tableEntryList.Add (new TableEntry ("Purchase/Restore Full App", false, null, true, () => RotmgGuideStore.Instance.AttemptFullVersionPurchase ()));
		}
		tableEntryList.Add (new TableEntry ("Rate App", false, null, true, () => RateAppController.Instance.RateApp ()));
		tableEntryList.Add (new TableEntry (string.Empty, true, null, false, null));
		tableEntryList.Add (new TableEntry ("Settings", false, null, true, () => WidgetController.Instance.SelectWidget (SettingsWidget)));
		return tableEntryList.ToArray ();
	}

	private TableEntry CreateUpdateDataTableEntry () {
		string stringToDisplay = string.Empty;
		Action buttonAction = null;
		bool interactable = false;
		// Display a message indicating whether or not
		if (string.IsNullOrEmpty (m_LatestAppVersionAvailable) || string.IsNullOrEmpty (m_LatestDataVersionAvailable)) {
			stringToDisplay = "Checking For Updates...";
		} else if (AppVersionController.Instance.CurrentAppVersion == m_LatestAppVersionAvailable && m_LocalDataVersion == m_LatestDataVersionAvailable) {
			// Check if there is an update available for the data
			stringToDisplay = "No New Updates";
		} else if (m_LatestAppVersionAvailable == DataDownloader.CONNECTION_ERROR_STRING || 
		           m_LatestDataVersionAvailable == DataDownloader.CONNECTION_ERROR_STRING) {
			// Someone was unable to connect to the server, let the user know / allow them to try again
			stringToDisplay = "[Can't Connect To Server] Retry Connecting";
			// The retry re-requests both versions. The two callbacks then rebuild this entry.
			buttonAction = () => { 
				FetchLatestAppVersionAvailable (); 
				FetchLatestDataVersionAvailable ();
			};
			interactable = true;
		} else if (AppVersionController.Instance.CurrentAppVersion != m_LatestAppVersionAvailable) {
			// Check if there is an app update available - if so, let the user know and provide commands to update it
			stringToDisplay = "New App Update Found!";
			buttonAction = AppVersionController.Instance.OpenListingInAppStore; 
			interactable = true;
		} else if (m_LocalDataVersion != m_LatestDataVersionAvailable) {
			// Check if there is a data update available - if so, let the user know and provide commands to update it
			stringToDisplay = "New Data Update Found!";
			buttonAction = UpdateRotmgData;
			interactable = true;
		}
		return new TableEntry (stringToDisplay, false, null, interactable, buttonAction); 
	}
	#endregion
	#region Settings
	private void RefreshSettingsTableContent () {
		TableEntry[] tableEntries = CreateSettingsWidgetTableEntries ();
		SettingsTable.SetEntries (tableEntries);
	}

	private TableEntry[] CreateSettingsWidgetTableEntries () {
		List<TableEntry> tableEntryList = new List<TableEntry> ();
		string confirmForceRedownloadString = "This will clear all downloaded content and attempt to re-download all data again. Are you sure?";
		DialogBox.Parameters forceRedownloadDialog = new DialogBox.Parameters (confirmForceRedownloadString, DialogBox.ButtonType.OkCancel, true, ForceRedownloadAllData);
		Action showConfirmDialogAction = () => DialogBoxController.Instance.OpenDialogBox (forceRedownloadDialog);
		tableEntryList.Add (new TableEntry ("Force Re-Download All Data", false, null, true, showConfirmDialogAction));
		return tableEntryList.ToArray ();
	}

	private void ForceRedownloadAllData () {
		// Files are removed first, then UpdateRotmgData always downloads. The in-memory version is
		// replaced once the download succeeds.
		DeleteAllDownloadedContent ();
		UpdateRotmgData ();
	}

	private void DeleteAllDownloadedContent () {
		if (File.Exists(m_PersistentDataVersionPath)) {
			File.Delete (m_PersistentDataVersionPath);
		}
		if (File.Exists(m_PersistentRawDataPath)) {
			File.Delete (m_PersistentRawDataPath);
		}
		// Removes the downloaded image folder recursively. Images then fall back to Resources or
		// show no texture until they are downloaded again.
		if (Directory.Exists (RotmgDataDownloader.Instance.PersistentImagesDir)) {
			Directory.Delete (RotmgDataDownloader.Instance.PersistentImagesDir, true);
		}
	}
	#endregion
	#region Search
	public void UpdateSearchTable (string searchText) {
		// If there is no search text, don't bother showing any results (don't show them all)
		if (searchText == string.Empty) {
			SearchTable.Clear ();
			return;
		}
		Dictionary<string, string[]> searchResults = new Dictionary<string, string[]> ();
		// The match is a case-insensitive substring test on item names. Results go straight
		// through without type headers.
		string searchTextToLower = searchText.ToLower ();
		// Iterate over the Rotmg Data Dictionary to see if we can find anything that resembles the names
		foreach (string itemName in RotmgData.Keys) {
			string itemNameToLower = itemName.ToLower ();
			if (itemNameToLower.Contains (searchTextToLower)) {
				searchResults.Add (itemName, RotmgData [itemName]);
			}
		}
		TableEntry[] tableEntries = CreateRotmgTableEntriesArray (searchResults, false);
		SearchTable.SetEntries (tableEntries);
	}
	#endregion

	private static string CleanupTextForLabels (string text) {
		// Underscores in labels are shown as spaces.
		return text.Replace ("_", " ");
	}
	
	// creates widgets from dictionaries here since all the widgets are based on buttons, etc
	private TableEntry[] CreateRotmgTableEntriesArray (Dictionary<string, string[]> data, bool createCategories = true) {
		List<TableEntry> tableEntries = new List<TableEntry> ();
		string currentItemType = string.Empty;
		string imagesDirectory = Application.persistentDataPath + "/imgs/";
		bool fullVersionIsUnlocked = m_FullVersionIsUnlocked;
		// One locked entry instance is reused for every locked item in this table.
		TableEntry lockedItemEntry = new TableEntry ("***Full-Version Only Item***", false, null, false, () => FullVersionRequiredDialogBox.SetActive (true));
		// Iterate over the Dictionary to make the GUITableViews
		foreach (string itemName in data.Keys) {
			// If this is a category-specific-table, then generate a label for the table
			if (createCategories == true) {
				// A type header is emitted whenever an item's type differs from the previous
				// item's. Items of one type therefore share a header only when they are adjacent
				// in the dictionary's enumeration.
				if (data [itemName] [ROTMG_TABLE_TYPE] != currentItemType) {
					currentItemType = data [itemName] [ROTMG_TABLE_TYPE];
					tableEntries.Add (new TableEntry (currentItemType, true, null, false, null));
				}
			} 
			// If the item is locked, show the locked version - otherwise show the normal version
			if (!fullVersionIsUnlocked && data [itemName] [ROTMG_TABLE_ISVALUABLE] == "0") {
				tableEntries.Add (lockedItemEntry);
			} else {
				string itemImage = data [itemName] [ROTMG_TABLE_IMAGE];
				string itemValue = data [itemName] [ROTMG_TABLE_VALUE];
				string labelName = itemName;
				if (itemValue != string.Empty) { 
					labelName += "\n(" + data [itemName] [ROTMG_TABLE_VALUE] + ")"; 
				}
				Texture texture = null;
				if (itemImage != string.Empty) {
					// Clean up the string first and check if there is a texture resource for this
					string itemImageName = itemImage.Replace ("%20", " ").Split (new char[] { '.' }) [0];
					texture = Resources.Load ("imgs/" + itemImageName) as Texture;
					if (texture == null) {
						// Otherwise load this from the SDCard
						string itemPath = Path.Combine (imagesDirectory, itemImage);
						// Files on disk use underscores instead, so the same image is looked up as
						// ".../imgs/Health_Potion.png".
						itemPath = itemPath.Replace ("%20", "_");
						if (File.Exists (itemPath)) {
							// Load this texture
							WWW loadTextureWWW = new WWW ("file://" + itemPath);
							// Spins until the local file load finishes, so the texture exists
							// before the entry is built.
							while (!loadTextureWWW.isDone)
								continue;
							if (loadTextureWWW.error == null) {
								texture = loadTextureWWW.texture;
							} else {
								print (loadTextureWWW.error);
							}
							loadTextureWWW.Dispose ();
						}
					}
				}
				// A per-iteration copy gives each click handler its own item name, rather than the
				// loop variable.
				string localItemName = itemName;
				tableEntries.Add (new TableEntry (labelName, false, texture, true, () => GoToItemInfo (localItemName, texture)));
			}
		}
		// If no search results were found, let the user know
		if (tableEntries.Count == 0) {
			tableEntries.Add (new TableEntry ("No Results Found", false, null, false, null));
		}
		return tableEntries.ToArray ();
	}
	#endregion
	#endregion
}
