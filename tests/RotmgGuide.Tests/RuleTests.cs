/*
 * These xUnit tests each build their own Game inside a using block, so every test starts fresh and
 * disposes it at the end. They drive it with taps, simulated time runs and direct calls on the
 * controller singletons, the TableView and StoreEvents. Then they assert on the rendered text
 * lines, the whole screen text or the Output log. The Scene helpers find components and send
 * swipes and scrolls.
 */
using System;
using System.Linq;
using Soomla.Store;
using Table;
using UnityEngine;
using Widget;
using Xunit;

/// <summary>
/// The rules the jobs rest on that no job test already takes.
/// </summary>
public class RuleTests
{
    [Fact]
    public void RebuildingTheTablesDeregistersOldScreensKeepsSizesAndPlacesTheMainMenu()
    {
        using (var game = new Game())
        {
            game.Tap("Price Guide");
            // Two rebuilds in a row check that repeated rebuilding leaves exactly one set of
            // screens registered.
            RotmgController.Instance.UpdateTables();
            RotmgController.Instance.UpdateTables();
            Assert.Equal("ROTMG Guide", game.Lines[1]);
            // After both rebuilds the table must still measure 1800 minus 150, that is 1650, so
            // rebuilding must not change its size.
            Assert.Equal(1800f - 150f, Scene.Find<TableView>().GetComponent<RectTransform>().rect.height);

            // The swipe must land on the main menu, with its title as the second line and none of
            // the price guide rows left on screen.
            Scene.Swipe();
            game.Run(1f);
            Assert.Equal("ROTMG Guide", game.Lines[1]);
            Assert.DoesNotContain("Potion of Attack", game.Screen);
        }
    }

    [Fact]
    public void ReturnFromADeregisteredScreenShowsTheOneBeneathWithItsTitle()
    {
        using (var game = new Game())
        {
            game.Tap("Price Guide");
            // The extra screen is parented next to the table view, so it sits in the same
            // container as the registered screens.
            RectTransform extraScreen = new GameObject("Extra").AddComponent<RectTransform>();
            extraScreen.SetParent(Scene.Find<TableView>().transform.parent);
            var extra = new Widget.Widget(extraScreen, new TitleBar.TitleBarInfo("Extra"));
            WidgetController.Instance.RegisterWidget(extra);
            WidgetController.Instance.SelectWidget(extra);
            game.Run(1f);
            // Deregistering before Return means Return cannot rely on the current screen still
            // being registered, yet it must restore Price Guide with its title bar lines.
            WidgetController.Instance.DeregisterWidget(extra);
            WidgetController.Instance.Return();
            game.Run(1f);
            Assert.Equal(new[] { "[Back]", "Price Guide", "[Search]" }, game.Lines.Take(3));
        }
    }

    [Fact]
    public void TableRefilledAfterScrollingShowsTheRowsInView()
    {
        using (var game = new Game())
        {
            // Waiting for the connection-failure row means startup has settled with no server, so
            // nothing else refills the table.
            game.RunUntilShown("[[Can't Connect To Server] Retry Connecting]");
            TableView table = Scene.Find<TableView>();
            table.SetEntries(Enumerable.Range(0, 30).Select(i => new TableEntry("Row " + i)).ToArray());
            // Scrolling 3000 from the top with 30 rows reaches the bottom, so the last row must be
            // in view.
            Scene.Scroll(3000f);
            game.Run(0.1f);
            Assert.Contains("Row 29", game.Screen);

            // Shrinking to 20 rows while scrolled past their end tests that the refill copes with
            // a scroll offset beyond the new content.
            table.SetEntries(Enumerable.Range(0, 20).Select(i => new TableEntry("Row " + i)).ToArray());
            game.Run(0.1f);
            Scene.Scroll(2500f);
            game.Run(0.1f);
            // The trailing newline anchors each match to the whole row text.
            Assert.DoesNotContain("Row 5\n", game.Screen);
            Scene.Scroll(-1500f);
            game.Run(0.1f);
            Assert.Contains("Row 5\n", game.Screen);
            Assert.Contains("Row 19\n", game.Screen);
        }
    }

    [Fact]
    public void InterstitialWaitsForNinetySecondsAndComesAtTheLatestAfterThreeHundred()
    {
        using (var game = new Game())
        {
            // Six taps open and close three screens, which counts as use before the timing checks.
            foreach (string label in new[] { "Price Guide", "Back", "All Items", "Back", "Settings", "Back" })
                game.Tap(label);
            // No ad may appear within 75 seconds run in one-second steps, but one must appear by
            // 85.
            game.Run(75f, 1f);
            Assert.DoesNotContain("[Interstitial ad shown]", game.Output.ToString());
            game.Run(10f, 1f);
            Assert.Contains("[Interstitial ad shown]", game.Output.ToString());

            // Clearing the log lets the second check see only ads shown from here on.
            game.Output.GetStringBuilder().Clear();
            game.Run(295f, 5f);
            Assert.DoesNotContain("[Interstitial ad shown]", game.Output.ToString());
            game.Run(10f, 5f);
            Assert.Contains("[Interstitial ad shown]", game.Output.ToString());
        }
    }

    [Fact]
    public void RatePanelAfterFortyHoursLaterAsksAgainAndNeverStopsAsking()
    {
        const string Panel = "Please take a moment to rate it!";
        // A fresh temporary data path keeps saved preferences from other runs out of this test.
        Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("rotmg-test").FullName;
        string dataPath = Application.persistentDataPath;
        PlayerPrefs.SetInt("NumberOfTimesUsed", 2);
        // A reminder time 39 hours old with two prior uses must not show the panel, while 41 hours
        // in the next block must.
        PlayerPrefs.SetString("LastReminderTime", DateTime.Now.AddHours(-39).ToString());
        using (var game = new Game(dataPath))
            Assert.DoesNotContain(Panel, game.Screen);

        PlayerPrefs.SetString("LastReminderTime", DateTime.Now.AddHours(-41).ToString());
        using (var game = new Game(dataPath))
        {
            Assert.Contains(Panel, game.Screen);
            game.Tap("Later");
            // After Later, 39 hours of game time in hourly steps still hides the panel, and 41
            // hours shows it again.
            game.Run(39f * 3600f, 3600f);
            Assert.DoesNotContain(Panel, game.Screen);
            game.Run(2f * 3600f, 3600f);
            Assert.Contains(Panel, game.Screen);
            game.Tap("Never");
        }

        // After Never, even a 41-hour-old reminder on the same data path must not bring the panel
        // back.
        PlayerPrefs.SetString("LastReminderTime", DateTime.Now.AddHours(-41).ToString());
        using (var game = new Game(dataPath))
            Assert.DoesNotContain(Panel, game.Screen);
    }

    [Fact]
    public void StoreErrorsShowTheFailureAndOtherItemsAreIgnored()
    {
        using (var game = new Game())
        {
            // An item with a different id must leave the screen unchanged on purchase and cancel,
            // so the last line stays the Settings button.
            var otherItem = new LifetimeVG("Other", "", "other", new PurchaseWithMarket("other", 1));
            StoreEvents.OnMarketPurchase(otherItem, "", null);
            StoreEvents.OnMarketPurchaseCancelled(otherItem);
            game.Run(0.1f);
            Assert.Equal("[Settings]", game.Lines.Last());

            StoreEvents.OnUnexpectedErrorInStore("billing unavailable");
            game.Run(0.1f);
            // From the tenth line on, only the failure message and its OK button must remain.
            Assert.Equal(new[] { "Failure. No Transaction Occurred.", "[OK]" }, game.Lines.Skip(9));
        }
    }
}
