// The app's scene, which Unity would load from a scene file, built in code: the objects are made
// under an inactive root, their fields set the way Unity's inspector would, then activated. Beside
// it, the user's input as Unity's event system would pass it on, and the screen as text in the
// renderer's place. The player example and the tests both use it.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Holoville.HOTween;
using Table;
using TitleBar;
using UnityEngine;
using UnityEngine.UI;
using Widget;

public static class Scene
{
    /// <summary>
    /// This is the layout's design size. Sizes scale by Screen.height / 960, so the default
    /// 1920-high screen gives 2 and a 120-pixel title bar.
    /// </summary>
    public static readonly Vector2 VirtualScreenSize = new Vector2(540f, 960f);
    public const string AppVersion = "1.0";
    public const string RateAppUrl = "market://details?id=com.ZaldaVan.ROTMGGuide";
    private const float TitleBarHeight = 60f;

    /// <summary>
    /// Builds the scene and activates it: Awake and OnEnable run now, Start on the first frame.
    /// </summary>
    public static void Load()
    {
        float scale = Screen.height / VirtualScreenSize.y;
        var screenSize = new Vector2(Screen.width, Screen.height);
        GameObject scene = new GameObject("Scene");
        // The root stays inactive until the last line, so no Awake or OnEnable runs before Set has
        // filled the fields it reads.
        scene.SetActive(false);
        // This root is never activated: what hangs under it serves only as templates handed to
        // TableView and DialogBoxController.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject rowPrefab = RowPrefab(prefabs.transform);
        GameObject arrowPrefab = Child(prefabs.transform, "Arrow");
        arrowPrefab.AddComponent<Image>().sprite = Asset<Sprite>("Arrow");

        GameObject canvas = Child(scene.transform, "Canvas", screenSize);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        foreach (Component adjuster in new Component[] { canvas.AddComponent<AdjustFontForScreenSize>(), canvas.AddComponent<AdjustImageForScreenSize>(),
                                                         canvas.AddComponent<AdjustGridLayoutForScreenSize>(), canvas.AddComponent<AdjustHorizontalLayoutForScreenSize>() })
            Set(adjuster, "m_VirtualScreenSize", VirtualScreenSize);

        GameObject titleBar = Child(canvas.transform, "TitleBar");
        ((RectTransform)titleBar.transform).SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, TitleBarHeight * scale);
        HorizontalLayoutGroup titleLayout = titleBar.AddComponent<HorizontalLayoutGroup>();
        titleLayout.padding = new RectOffset(10, 10, 5, 5);
        titleLayout.spacing = 10f;
        Button leftButton = NewButton(titleBar.transform, "Left", string.Empty);
        Label(titleBar.transform, "Title", string.Empty, 30);
        Button rightButton = NewButton(titleBar.transform, "Right", string.Empty);
        TitleBarController titleBarController = titleBar.AddComponent<TitleBarController>();
        Set(titleBarController, "m_TitleBarText", titleBar.transform.FindChild("Title").GetComponent<Text>());
        Set(titleBarController, "m_LeftButton", leftButton);
        Set(titleBarController, "m_RightButton", rightButton);

        GameObject content = Child(canvas.transform, "Content", new Vector2(Screen.width, 0f));
        ((RectTransform)content.transform).SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, TitleBarHeight * scale, Screen.height - TitleBarHeight * scale);
        // This is read after the line above, so every widget below fills Content, 1080x1800 in
        // that example.
        Vector2 widgetSize = ((RectTransform)content.transform).sizeDelta;
        GameObject bannerAd = Child(content.transform, "BannerAd", new Vector2(Screen.width, 0f));
        GameObject mainMenu = Table(content.transform, "MainMenu", widgetSize, rowPrefab, arrowPrefab);
        GameObject priceGuide = Table(content.transform, "PriceGuide", widgetSize, rowPrefab, arrowPrefab);
        GameObject allItems = Table(content.transform, "AllItems", widgetSize, rowPrefab, arrowPrefab);
        GameObject settings = Table(content.transform, "Settings", widgetSize, rowPrefab, arrowPrefab);

        GameObject itemInfo = Child(content.transform, "ItemInfo", widgetSize);
        ItemInfoController itemInfoController = itemInfo.AddComponent<ItemInfoController>();
        Set(itemInfoController, "m_ItemNameText", Label(itemInfo.transform, "Name", string.Empty, 36));
        Set(itemInfoController, "m_ItemImage", Child(itemInfo.transform, "Image", new Vector2(200f, 200f)).AddComponent<RawImage>());
        Set(itemInfoController, "m_ItemValueTypeNicknameText", Label(itemInfo.transform, "Info", string.Empty, 24));
        Set(itemInfoController, "m_ItemDescription", Label(itemInfo.transform, "Description", string.Empty, 24));

        GameObject search = Child(content.transform, "Search", widgetSize);
        Label(search.transform, "SearchField", string.Empty, 28);
        // Results is one title-bar height shorter than Search, which leaves room for SearchField.
        Table(search.transform, "Results", new Vector2(widgetSize.x, widgetSize.y - TitleBarHeight * scale), rowPrefab, arrowPrefab);
        GameObject searchLoadingBox = Box(search.transform, "Loading", "Searching...", null);
        Set(search.AddComponent<SearchController>(), "m_LoadingDialogBox", searchLoadingBox);

        // These boxes are made after Content, so they come later in hierarchy order. When one is
        // shown, Tap treats it as drawn over Content's buttons.
        GameObject fullVersionRequiredBox = Box(canvas.transform, "FullVersionRequired", "The Full Version is required to view this content. Purchase it from the Main Menu.", "OK");
        GameObject appInfoBox = Box(canvas.transform, "AppInfo", "ROTMG Guide " + AppVersion + "\nItem values, tiers and descriptions, updated from the server.", "OK");
        GameObject ratePanel = Box(canvas.transform, "RateApp", "Enjoying ROTMG Guide? Please take a moment to rate it!", null);
        fullVersionRequiredBox.SetActive(false);
        appInfoBox.SetActive(false);
        ratePanel.SetActive(false);

        GameObject controllers = Child(scene.transform, "Controllers");
        WidgetController widgetController = controllers.AddComponent<WidgetController>();
        Set(widgetController, "ScreenSwipeInEaseType", EaseType.EaseOutQuad);
        Set(widgetController, "ScreenSwipeOutEaseType", EaseType.EaseInQuad);
        controllers.AddComponent<SwipeControls>();
        DialogBoxController dialogBoxController = controllers.AddComponent<DialogBoxController>();
        Set(dialogBoxController, "CanvasTransform", canvas.transform);
        // There is one template for each button count: none, OK, and OK with Cancel. Their names
        // add the labels, as in DialogBoxOKCancel.
        Set(dialogBoxController, "DialogBoxPrefab", DialogBoxPrefab(prefabs.transform));
        Set(dialogBoxController, "DialogBoxOkayButtonPrefab", DialogBoxPrefab(prefabs.transform, "OK"));
        Set(dialogBoxController, "DialogBoxOkayCancelButtonPrefab", DialogBoxPrefab(prefabs.transform, "OK", "Cancel"));
        RotmgController rotmgController = controllers.AddComponent<RotmgController>();
        Set(rotmgController, "MainMenuTransform", mainMenu.transform);
        Set(rotmgController, "PriceGuideTransform", priceGuide.transform);
        Set(rotmgController, "AllItemsTransform", allItems.transform);
        Set(rotmgController, "ItemInfoTransform", itemInfo.transform);
        Set(rotmgController, "SearchTransform", search.transform);
        Set(rotmgController, "SettingsTransform", settings.transform);
        Set(rotmgController, "BannerAdTransform", bannerAd.transform);
        Set(rotmgController, "FullVersionRequiredDialogBox", fullVersionRequiredBox);
        Set(rotmgController, "AppInfoDialogBox", appInfoBox);
        Set(rotmgController, "m_BackButtonSprite", Asset<Sprite>("BackButton"));
        Set(rotmgController, "m_StandardButtonSprite", Asset<Sprite>("StandardButton"));
        controllers.AddComponent<RotmgDataDownloader>();
        Set(controllers.AddComponent<AppVersionController>(), "m_AppVersion", AppVersion);
        controllers.AddComponent<RotmgGuideStore>();
        Set(controllers.AddComponent<InMobiAdsController>(), "m_AppId", "4028cb8b2c3a0b45012c9f9b0a3f0172");
        controllers.AddComponent<InterstitialAdsController>();
        RateAppController rateAppController = controllers.AddComponent<RateAppController>();
        Set(rateAppController, "m_RateAppUrl", RateAppUrl);
        Set(rateAppController, "m_RateAppPanel", ratePanel);
        Transform rateButtons = ratePanel.transform.FindChild("Buttons");
        // Each button runs its controller method first and then hides the panel, whatever the
        // method did.
        OnClick(NewButton(rateButtons, "Rate", "Rate Now"), rateAppController.RateApp, ratePanel);
        OnClick(NewButton(rateButtons, "Later", "Later"), rateAppController.RateAppLater, ratePanel);
        OnClick(NewButton(rateButtons, "Never", "Never"), rateAppController.NeverRateApp, ratePanel);

        // With every field in place, activating the root runs Awake and OnEnable on everything
        // under it except the boxes switched off above.
        scene.SetActive(true);
    }

    /// <summary>
    /// Taps the first active, interactable button whose label starts with the given text, while
    /// the canvas takes input. A shown box's Background, drawn over what comes before it under the
    /// box's parent, keeps the taps from the buttons there. Returns whether a button was tapped.
    /// </summary>
    public static bool Tap(string label)
    {
        Transform[] roots = Engine.Roots;
        // If any GraphicRaycaster is disabled, nothing is tapped. With no raycaster at all, All
        // gives true and taps go through.
        if (!roots.SelectMany(root => root.GetComponentsInChildren<GraphicRaycaster>()).All(raycaster => raycaster.enabled))
            return false;
        // Hierarchy order stands for draw order: what comes later is drawn over what comes before.
        Transform[] drawn = roots.SelectMany(root => root.GetComponentsInChildren<Transform>()).ToArray();
        // Only the last Background with an Image counts, which is the box drawn on top. Other
        // boxes shown beneath it are not considered.
        Transform background = drawn.LastOrDefault(node => node.name == "Background" && node.GetComponent<Image>() != null);
        // This covers everything under the box's parent, the box itself included.
        Transform[] covered = background == null ? new Transform[0] : background.parent.parent.GetComponentsInChildren<Transform>();
        // A button passes if it comes after the Background or lies outside the covered part. The
        // box's own buttons pass because its Background is made first. With no Background, IndexOf
        // gives -1 for null and every button passes. Labels match by prefix ignoring case, so an
        // empty label takes the first button.
        Button button = drawn.Select(node => node.GetComponent<Button>())
            .Where(b => b != null && b.interactable)
            .Where(b => Array.IndexOf(drawn, b.transform) > Array.IndexOf(drawn, background) || !covered.Contains(b.transform))
            .FirstOrDefault(b => (b.GetComponentInChildren<Text>()?.text ?? string.Empty).StartsWith(label, StringComparison.OrdinalIgnoreCase));
        if (button == null)
            return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// Types into the search field one character at a time, each calling what the field's
    /// value-changed event is wired to; empty text empties the field.
    /// </summary>
    public static void Type(string text)
    {
        SearchController searchController = Find<SearchController>();
        // The field is a plain Text named SearchField and nothing raises its events, so
        // RefreshSearchTable is called here.
        Text field = searchController.transform.FindChild("SearchField").GetComponent<Text>();
        // Text is appended, not replaced: typing ab and then c leaves abc. Only empty text clears
        // the field, with one refresh.
        if (text.Length == 0)
        {
            field.text = string.Empty;
            searchController.RefreshSearchTable(field.text);
        }
        foreach (char character in text)
        {
            field.text += character;
            searchController.RefreshSearchTable(field.text);
        }
    }

    /// <summary>
    /// Drags the rows of the table shown on top by that many pixels; positive moves down the list.
    /// </summary>
    public static void Scroll(float pixels)
    {
        // This takes the last table in hierarchy order that has entries; Last throws when there is
        // none.
        TableView table = Engine.Roots.SelectMany(root => root.GetComponentsInChildren<TableView>()).Last(t => t.Entries.Length > 0);
        // The first child of ScrollView is Rows, as Table makes it.
        Transform rows = table.transform.FindChild("ScrollView").GetChild(0);
        // Unity's y grows upward, so raising the rows by 300 brings rows further down the list
        // into view.
        rows.localPosition += new Vector3(0f, pixels, 0f);
    }

    /// <summary>
    /// A finger put down at a tenth of the screen's width and lifted half a screen further right,
    /// one frame each.
    /// </summary>
    public static void Swipe()
    {
        // At 1080x1920 the finger goes down at (108, 960) and up at (648, 960), 540 pixels to the
        // right.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width * 0.1f, Screen.height / 2f) } };
        Engine.Step(0.02f);
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(Screen.width * 0.6f, Screen.height / 2f) } };
        Engine.Step(0.02f);
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// The screen as text: every active Text in hierarchy order, buttons in brackets, images by
    /// name.
    /// </summary>
    public static string Render()
    {
        var screen = new StringBuilder();
        foreach (Transform root in Engine.Roots)
        {
            foreach (Transform node in root.GetComponentsInChildren<Transform>())
            {
                Text text = node.GetComponent<Text>();
                RawImage image = node.GetComponent<RawImage>();
                // A Text is a button label when its parent holds a Button. Only interactable
                // buttons get brackets, so rows without a callback print plain.
                Button button = node.parent == null ? null : node.parent.GetComponent<Button>();
                // Empty texts are skipped, and line breaks become spaces so each Text takes one
                // line.
                if (text != null && text.text.Length > 0)
                    screen.AppendLine(button != null && button.interactable ? "[" + text.text.Replace('\n', ' ') + "]" : text.text.Replace('\n', ' '));
                if (image != null && image.texture != null)
                    screen.AppendLine("<image " + image.texture.name + ">");
            }
        }
        return screen.ToString();
    }

    public static T Find<T>()
    {
        return Engine.Roots.SelectMany(root => root.GetComponentsInChildren<T>()).FirstOrDefault();
    }

    private static GameObject Child(Transform parent, string name, Vector2 size = default(Vector2))
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        ((RectTransform)child.transform).sizeDelta = size;
        return child;
    }

    private static void Set(object target, string fieldName, object value)
    {
        // Set reaches public and private instance fields only, not properties. A misspelt name
        // makes GetField return null, and then this line throws.
        target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Art is not part of the project: sprites are blank placeholders with a name.
    /// </summary>
    private static T Asset<T>(string name) where T : UnityEngine.Object, new()
    {
        return new T { name = name };
    }

    private static Text Label(Transform parent, string name, string text, int fontSize)
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        label.fontSize = fontSize;
        return label;
    }

    private static Button NewButton(Transform parent, string name, string label)
    {
        GameObject buttonObject = Child(parent, name, new Vector2(100f, 50f));
        buttonObject.AddComponent<Image>().sprite = Asset<Sprite>("StandardButton");
        Label(buttonObject.transform, "Text", label, 24);
        return buttonObject.AddComponent<Button>();
    }

    private static void OnClick(Button button, Action action, GameObject panelToHide)
    {
        button.onClick.AddListener(() =>
        {
            // The action may be null, as for a box's OK button, which only hides the box.
            if (action != null)
                action();
            panelToHide.SetActive(false);
        });
    }

    /// <summary>
    /// A box with a text, and an OK button that hides it when okLabel is given; its Buttons
    /// child lays out buttons in a grid.
    /// </summary>
    private static GameObject Box(Transform parent, string name, string text, string okLabel)
    {
        GameObject box = Child(parent, name, ((RectTransform)parent).sizeDelta);
        // Background is made before Text and Buttons. So while the box is shown, Tap lets the
        // box's own buttons through and blocks earlier buttons under the same parent.
        Child(box.transform, "Background", box.GetComponent<RectTransform>().sizeDelta).AddComponent<Image>();
        Label(box.transform, "Text", text, 28);
        GameObject buttons = Child(box.transform, "Buttons");
        GridLayoutGroup grid = buttons.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(150f, 60f);
        grid.spacing = new Vector2(10f, 10f);
        if (okLabel != null)
            OnClick(NewButton(buttons.transform, okLabel, okLabel), null, box);
        return box;
    }

    private static GameObject Table(Transform parent, string name, Vector2 size, GameObject rowPrefab, GameObject arrowPrefab)
    {
        GameObject table = Child(parent, name, size);
        GameObject scrollView = Child(table.transform, "ScrollView", size);
        scrollView.AddComponent<ScrollRect>();
        Child(scrollView.transform, "Rows", new Vector2(size.x, 0f));
        TableView tableView = table.AddComponent<TableView>();
        Set(tableView, "VirtualScreenSize", VirtualScreenSize);
        Set(tableView, "CategoryRowParams", new RowParameters { Height = 70f, Color = new Color(0.2f, 0.2f, 0.3f), TextColor = Color.white, TextAlignment = TextAnchor.MiddleLeft, TextSize = 28,
                                                                IconLocalPosition = new Vector2(-230f, 0f), IconPixelSize = new Vector2(50f, 50f) });
        Set(tableView, "ItemRowParams", new RowParameters { Height = 90f, Color = Color.white, TextColor = Color.black, TextAlignment = TextAnchor.MiddleLeft, TextSize = 24,
                                                            TextOffset = new Vector2(90f, 0f), IconLocalPosition = new Vector2(-230f, 0f), IconPixelSize = new Vector2(70f, 70f) });
        Set(tableView, "ButtonPrefab", rowPrefab);
        Set(tableView, "ButtonArrowPrefab", arrowPrefab);
        return table;
    }

    /// <summary>
    /// A table row: a button with an image and a child text, its parts cached for TableView. It
    /// takes taps only when TableView gives it a callback.
    /// </summary>
    private static GameObject RowPrefab(Transform prefabs)
    {
        GameObject row = Child(prefabs, "Row");
        Image image = row.AddComponent<Image>();
        Button button = row.AddComponent<Button>();
        // The button stays off until TableView gives it a callback, so Tap skips empty rows and
        // Render prints them without brackets.
        button.interactable = false;
        Text text = Label(row.transform, "Text", string.Empty, 24);
        ButtonCachedReferences cachedReferences = row.AddComponent<ButtonCachedReferences>();
        Set(cachedReferences, "m_RectTransform", row.transform);
        Set(cachedReferences, "m_Button", button);
        Set(cachedReferences, "m_TextObj", text);
        Set(cachedReferences, "m_ImageObj", image);
        return row;
    }

    private static GameObject DialogBoxPrefab(Transform prefabs, params string[] buttonLabels)
    {
        GameObject box = Child(prefabs, "DialogBox" + string.Concat(buttonLabels));
        DialogBox dialogBox = box.AddComponent<DialogBox>();
        Set(dialogBox, "m_BackgroundImage", Child(box.transform, "Background").AddComponent<Image>());
        Set(dialogBox, "m_WindowImage", Child(box.transform, "Window", new Vector2(450f, 300f)).AddComponent<Image>());
        Set(dialogBox, "m_Text", Label(box.transform, "Text", string.Empty, 28));
        if (buttonLabels.Length > 0)
            Set(dialogBox, "m_OkayButton", NewButton(box.transform, "OK", buttonLabels[0]));
        if (buttonLabels.Length > 1)
            Set(dialogBox, "m_CancelButton", NewButton(box.transform, "Cancel", buttonLabels[1]));
        return box;
    }
}
