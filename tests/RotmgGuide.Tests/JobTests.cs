/*
 * Drives the player's scene through Game. Each test starts a fresh game, taps labels, runs frames
 * of simulated time and asserts on the rendered lines, where bracketed text is a tappable label.
 * Game.Tap runs one second of frames after a tap, so slides finish before the checks; tests that
 * call Scene.Tap directly look at a screen mid-slide. Labels are reached by their opening text, as
 * "Potion of Attack" reaches "[Potion of Attack (3)]". Purchases, ads and rating go through static
 * events, balances and prefs and through captured console output, which Game.Dispose resets
 * between tests.
 */
using System.Linq;
using Holoville.HOTween;
using Soomla.Store;
using Table;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md (J2 to J4 are in UpdateTests), through the player's scene.
/// </summary>
public class JobTests
{
    [Fact]
    public void J1_StartShowsTheMainMenuWithItsTitleBar()
    {
        using (var game = new Game())
        {
            string[] lines = game.Lines;
            // The title bar renders as left button, title and right button, so every later test
            // finds the screen's title at index 1.
            Assert.Equal(new[] { "[Info]", "ROTMG Guide", "[Search]", "[Price Guide]", "[All Items]" }, lines.Take(5));
            // Index 5 is skipped unchecked; indexes 6 to 8 are the menu's remaining buttons.
            Assert.Equal(new[] { "[Purchase/Restore Full App]", "[Rate App]", "[Settings]" }, lines.Skip(6).Take(3));
        }
    }

    [Fact]
    public void J5_PriceGuideListsValuesUnderTypesAndLocksFullVersionItems()
    {
        using (var game = new Game())
        {
            game.Tap("Price Guide");
            string[] lines = game.Lines;
            Assert.Equal("Price Guide", lines[1]);
            // Each item row is followed by its image line, and the value sits in brackets after
            // the name.
            Assert.Equal(new[] { "[Potion of Attack (3)]", "<image Potion of Attack>", "[Potion of Defense (4)]" }, lines.Skip(3).Take(3));
            // Items that need the full version keep their place under their type heading but are
            // masked.
            Assert.Equal(new[] { "Greater Potions", "[***Full-Version Only Item***]", "[***Full-Version Only Item***]", "Swords", "[Sword of Acclaim (8)]" }, lines.Skip(10).Take(5));
            // Iron Blade shows no value even in the unlocked Weapons list, and it is not listed
            // here.
            Assert.DoesNotContain("Iron Blade", game.Screen);
            // The last line is the category heading pinned for the rows at the top, here the first
            // type.
            Assert.Equal("Stat Potions", lines.Last());

            // Tapping a masked row opens the full-version dialog instead of the item.
            game.Tap("***Full-Version");
            Assert.Contains("The Full Version is required", game.Screen);
        }
    }

    [Fact]
    public void J6_AllItemsListsCategoriesThatNeedTheFullVersion()
    {
        using (var game = new Game())
        {
            game.Tap("All Items");
            // All five categories are listed after the title bar.
            Assert.Equal(new[] { "[Potions]", "[Weapons]", "[Abilities]", "[Armor]", "[Rings]" }, game.Lines.Skip(3));

            game.Tap("Weapons");
            Assert.Contains("The Full Version is required", game.Screen);
            // The locked category opens only a dialog, and the screen stays on All Items.
            Assert.Equal("All Items", game.Lines[1]);
        }
    }

    [Fact]
    public void J7_TappingAnItemOpensItsInfo()
    {
        using (var game = new Game())
        {
            game.Tap("Price Guide");
            game.Tap("Potion of Attack");
            // The info screen is checked whole, with value, type and nicknames joined on one line.
            Assert.Equal(new[] { "[Back]", "Item Info", "Potion of Attack", "<image Potion of Attack>", "Value: 3 Type: Stat Potions Nicknames: Att", "Permanently raises Attack by one." }, game.Lines);
        }
    }

    [Fact]
    public void J8_SearchUpdatesAfterAPauseInTyping()
    {
        using (var game = new Game())
        {
            game.Tap("Search");
            Assert.Equal("Search Items", game.Lines[1]);
            // Each keystroke restarts the pause. At 0.6 seconds after the first typing but only
            // 0.3 after the last, the search is still pending.
            Scene.Type("SWO");
            game.Run(0.3f);
            Scene.Type("R");
            game.Run(0.3f);
            Assert.Contains("Searching...", game.Screen);
            // The query text itself is removed first, so only result rows could match "Sword".
            Assert.DoesNotContain("Sword", game.Screen.Replace("SWOR", ""));

            game.Run(0.3f);
            // After 0.6 seconds without typing, results appear below the field, matched regardless
            // of case.
            Assert.Equal(new[] { "SWOR", "[Sword of Acclaim (8)]", "[Crystal Sword (4)]" }, game.Lines.Skip(2));

            Scene.Type("");
            game.Run(1f);
            // An empty query clears the results, and the empty field renders no line.
            Assert.Equal(2, game.Lines.Length);

            Scene.Type("zzz");
            game.Run(1f);
            Assert.Equal("No Results Found", game.Lines.Last());
        }
    }

    [Fact]
    public void J9_ScreensSlideOnABackStack()
    {
        using (var game = new Game())
        {
            // Scene.Tap is used so the slide can be watched: at 0.3 seconds the old title still
            // shows and taps on the incoming screen are refused.
            Assert.True(Scene.Tap("Price Guide"));
            game.Run(0.3f);
            Assert.False(Scene.Tap("Potion of Attack"));
            Assert.Equal("ROTMG Guide", game.Lines[1]);
            game.Run(0.3f);
            Assert.Equal("Price Guide", game.Lines[1]);

            game.Tap("Potion of Attack");
            // A swipe goes back one screen on the stack.
            Scene.Swipe();
            game.Run(1f);
            Assert.Equal("Price Guide", game.Lines[1]);

            Assert.True(Scene.Tap("Potion of Attack"));
            // Swiping 0.2 seconds into a slide still returns to the Price Guide with its rows
            // intact.
            game.Run(0.2f);
            Scene.Swipe();
            game.Run(1f);
            Assert.Equal("Price Guide", game.Lines[1]);
            Assert.Contains("[Potion of Attack (3)]", game.Screen);

            // Back from the Price Guide returns to the main menu.
            game.Tap("Back");
            Assert.Equal(new[] { "[Info]", "ROTMG Guide", "[Search]", "[Price Guide]" }, game.Lines.Take(4));
        }
    }

    [Fact]
    public void J10_RowsShowInChunksAsTheTableScrollsAndTheTitlePinsTheCategory()
    {
        using (var game = new Game())
        {
            game.Tap("Price Guide");
            Assert.DoesNotContain("Ring of the Pyramid", game.Screen);

            // After a far scroll the top rows are no longer rendered, the later rows are, and the
            // pinned heading follows the rows now at the top.
            Scene.Scroll(4500f);
            game.Run(0.1f);
            Assert.Contains("[Ring of the Pyramid (4)]", game.Screen);
            Assert.DoesNotContain("Potion of Attack", game.Screen);
            Assert.Equal("Rings", game.Lines.Last());

            // Scrolling back restores the first chunk and its heading.
            Scene.Scroll(-4500f);
            game.Run(0.1f);
            Assert.Contains("[Potion of Attack (3)]", game.Screen);
            Assert.DoesNotContain("Ring of the Pyramid", game.Screen);
            Assert.Equal("Stat Potions", game.Lines.Last());
        }
    }

    [Fact]
    public void J11_PurchaseFailsUnpaidAndUnlocksWhenPaid()
    {
        using (var game = new Game())
        {
            // Without a frame run, the processing dialog is visible.
            Assert.True(Scene.Tap("Purchase/Restore Full App"));
            Assert.Contains("Processing Transaction...", game.Screen);
            // With no purchase event and a zero balance, the next frame turns it into a failure
            // message.
            game.Run(0.1f);
            Assert.DoesNotContain("Processing Transaction...", game.Screen);
            Assert.Contains("Failure. No Transaction Occurred.", game.Screen);
            game.Tap("OK");

            // A banner failure is raised first, so the 310 seconds below would show a retry if the
            // full version did not stop ads.
            InMobiAndroidManager.onBannerRequestFailedEvent(IMErrorCode.NO_FILL);
            VirtualGoodsStorage.SetBalance(RotmgGuideStoreAssets.FULL_VERSION_LIFETIME_VIRTUALGOOD, 1);
            // Setting the balance and then firing OnMarketPurchase stands for a paid purchase.
            StoreEvents.OnMarketPurchase(RotmgGuideStoreAssets.FULL_VERSION_LIFETIME_VIRTUALGOOD, "", null);
            game.Run(0.1f);
            Assert.Contains("Purchase/Restore Successful. Full Version Unlocked.", game.Screen);
            Assert.EndsWith("[Banner ad removed]", game.Output.ToString().Trim());
            game.Tap("OK");
            game.Output.GetStringBuilder().Clear();
            game.Run(310f, 1f);
            // Nothing is printed in 310 seconds: no banner retry and no interstitial.
            Assert.Equal("", game.Output.ToString());
            Assert.DoesNotContain("Purchase/Restore", game.Screen);
            // The banner's space collapses to zero height once the full version is unlocked.
            Assert.Equal(0f, Scene.Find<TableView>().transform.parent.FindChild("BannerAd").GetComponent<RectTransform>().sizeDelta.y);

            game.Tap("Price Guide");
            Assert.Contains("[Potion of Life (8)]", game.Screen);
            game.Tap("Back");
            game.Tap("All Items");
            game.Tap("Weapons");
            // The unlocked Weapons category opens its own list with a search button, and items
            // without a value show no number.
            Assert.Equal(new[] { "Weapons", "[Search]", "[Sword of Acclaim (8)]", "[Iron Blade]" }, game.Lines.Skip(1).Take(4));
        }
    }

    [Fact]
    public void J12_BannerShortensTheScreensAndIsRetriedAfterAFailure()
    {
        using (var game = new Game())
        {
            Assert.Contains("[Banner ad shown]", game.Output.ToString());
            RectTransform mainMenu = Scene.Find<TableView>().GetComponent<RectTransform>();
            // The banner takes 150 units, and the menu table loses exactly that height from 1800.
            Assert.Equal(150f, ((RectTransform)mainMenu.parent.FindChild("BannerAd")).sizeDelta.y);
            Assert.Equal(1800f - 150f, mainMenu.rect.height);

            game.Output.GetStringBuilder().Clear();
            InMobiAndroidManager.onBannerRequestFailedEvent(IMErrorCode.NO_FILL);
            // After a failure nothing is shown for 9.5 seconds, but a retry shows the banner by
            // about 10.5 seconds.
            game.Run(9.5f);
            Assert.Equal("", game.Output.ToString());
            game.Run(1f);
            Assert.Contains("[Banner ad shown]", game.Output.ToString());
        }
    }

    [Fact]
    public void J13_InterstitialAfterSixScreenChangesOnceNinetySecondsHavePassed()
    {
        using (var game = new Game())
        {
            // More than ninety seconds pass before any screen change.
            game.Run(91f, 1f);
            foreach (string label in new[] { "Price Guide", "Back", "All Items", "Back", "Settings" })
                game.Tap(label);
            // Five screen changes are not enough for an interstitial.
            Assert.DoesNotContain("[Interstitial ad shown]", game.Output.ToString());
            game.Tap("Back");
            // The sixth change shows one.
            Assert.Contains("[Interstitial ad shown]", game.Output.ToString());
        }
    }

    [Fact]
    public void J14_RatePanelOnTheSecondStartAndRatingStopsAsking()
    {
        string dataPath;
        using (var game = new Game())
        {
            dataPath = game.DataPath;
            // The first start never asks for a rating.
            Assert.DoesNotContain("Please take a moment to rate it!", game.Screen);
        }
        // A second start on the same data folder shows the rate panel.
        using (var game = new Game(dataPath))
        {
            Assert.Contains("Please take a moment to rate it!", game.Screen);
            game.Tap("Rate Now");
            Assert.Contains("Opening URL: " + Scene.RateAppUrl, game.Output.ToString());
            Assert.DoesNotContain("Please take a moment to rate it!", game.Screen);
        }
        // PlayerPrefs persist across starts. Even with the last reminder set 41 hours back, the
        // panel stays away once the app was rated.
        PlayerPrefs.SetString("LastReminderTime", System.DateTime.Now.AddHours(-41).ToString());
        using (var game = new Game(dataPath))
        {
            Assert.DoesNotContain("Please take a moment to rate it!", game.Screen);
            game.Tap("Rate App");
            // The menu's Rate App button opens the same URL.
            Assert.Contains("Opening URL: " + Scene.RateAppUrl, game.Output.ToString());
        }
    }

    [Fact]
    public void J15_InfoButtonOpensTheAppInfoBox()
    {
        using (var game = new Game())
        {
            game.Tap("Info");
            Assert.Contains("ROTMG Guide 1.0", game.Screen);
            game.Tap("OK");
            Assert.DoesNotContain("ROTMG Guide 1.0", game.Screen);
        }
    }

    [Fact]
    public void J16_SizesAreScaledFromTheVirtualScreenTheSameOnEveryRefresh()
    {
        string dataPath;
        // The first start is thrown away so this one is a second start, whose rate panel supplies
        // the Buttons grid found below.
        using (var firstStart = new Game())
            dataPath = firstStart.DataPath;
        using (var game = new Game(dataPath))
        {
            Text title = Scene.Find<TitleBar.TitleBarController>().transform.FindChild("Title").GetComponent<Text>();
            RectTransform leftButton = (RectTransform)title.transform.parent.FindChild("Left");
            HorizontalLayoutGroup titleLayout = title.transform.parent.GetComponent<HorizontalLayoutGroup>();
            GridLayoutGroup rateButtons = Scene.Find<GridLayoutGroup>();
            Assert.Equal("Buttons", rateButtons.transform.name);
            // Refreshing twice must give equal sizes, so scaling starts from fixed base values
            // rather than from the previous result.
            for (int refresh = 0; refresh < 2; refresh++)
            {
                Scene.Find<AdjustFontForScreenSize>().Refresh();
                Scene.Find<AdjustImageForScreenSize>().Refresh();
                Scene.Find<AdjustHorizontalLayoutForScreenSize>().Refresh();
                Scene.Find<AdjustGridLayoutForScreenSize>().Refresh();
                Assert.Equal(60, title.fontSize);
                Assert.Equal("(200, 100)", leftButton.sizeDelta.ToString());
                Assert.Equal(new[] { 20, 20, 10, 10 }, new[] { titleLayout.padding.left, titleLayout.padding.right, titleLayout.padding.top, titleLayout.padding.bottom });
                Assert.Equal(20f, titleLayout.spacing);
                Assert.Equal("(300, 120)", rateButtons.cellSize.ToString());
                Assert.Equal("(20, 20)", rateButtons.spacing.ToString());
            }
        }
    }

    [Fact]
    public void J17_DialogBoxesOneAtATimeCallBackThenClose()
    {
        using (var game = new Game())
        {
            int okPressed = 0;
            DialogBoxController.Instance.OpenDialogBox(new DialogBox.Parameters("First", DialogBox.ButtonType.OkCancel, true, () => okPressed++));
            // Opened while First is active, Second is dropped rather than queued.
            DialogBoxController.Instance.OpenDialogBox(new DialogBox.Parameters("Second", DialogBox.ButtonType.Ok));
            Assert.Equal(new[] { "First", "[OK]", "[Cancel]" }, game.Lines.Skip(9));
            // The open dialog blocks taps on the menu below.
            Assert.False(Scene.Tap("Settings"));
            game.Tap("OK");
            Assert.Equal(1, okPressed);
            // After OK runs the callback once, no dialog remains, so Second never appeared.
            Assert.Equal("[Settings]", game.Lines.Last());

            // With 0.5 seconds per frame, the text reads Wait at 0 seconds, Wait. at 0.5, Wait..
            // at 1.0 and back to Wait at 1.5.
            DialogBoxController.Instance.OpenDialogBox(new DialogBox.Parameters("Wait", animatedText: new[] { "Wait", "Wait.", "Wait.." }, secondsPerFrame: 0.5f));
            game.Run(0.5f, 0.25f);
            Assert.Equal("Wait.", game.Lines.Last());
            game.Run(1f, 0.25f);
            Assert.Equal("Wait", game.Lines.Last());
            // Closing from code removes the dialog just as a button would.
            DialogBoxController.Instance.CloseActiveDialogBox();
            game.Run(0.1f);
            Assert.Equal("[Settings]", game.Lines.Last());
        }
    }
}
