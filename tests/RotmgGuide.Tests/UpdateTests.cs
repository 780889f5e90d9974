/*
 * These tests run the update check, the data download, the forced re-download and a failed
 * download. Each one starts DataServer on a port from Game.FreePort and points a Game at it
 * through serverPort. DataServer serves a folder of files. The assertions read the screen text,
 * the Output log and the files the game writes under its DataPath. Using blocks dispose each
 * server and game, so no port or data folder is shared between tests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Xunit;

/// <summary>
/// J2 to J4: the update jobs, against the data server stand-in started on a free loopback port.
/// </summary>
public class UpdateTests
{
    /// <summary>
    /// The folder copied beside the test binaries, which holds at least DataVersion.txt and
    /// RawData.json, is served to the game.
    /// </summary>
    static readonly string ServerData = Path.Combine(AppContext.BaseDirectory, "data");

    [Fact]
    public void J2_UpdateRowChecksRetriesAndFindsADataUpdate()
    {
        int port = Game.FreePort();
        // A listener that accepts but never answers keeps the update request pending, so the
        // checking row is still visible after one second.
        var silentServer = new TcpListener(IPAddress.Loopback, port);
        silentServer.Start();
        using (var game = new Game(serverPort: port))
        {
            game.Run(1f);
            Assert.Contains("Checking For Updates...", game.Screen);

            // Stopping the listener makes the pending request fail, which brings up the retry row.
            silentServer.Stop();
            game.RunUntilShown("[[Can't Connect To Server] Retry Connecting]");

            // A real server on the same port lets the retry tap succeed and find the data update.
            using (WebApplication server = DataServer.Start(port, ServerData))
            {
                game.Tap("[Can't Connect");
                game.RunUntilShown("[New Data Update Found!]");
            }
        }
    }

    [Fact]
    public void J2_NewAppVersionOpensTheStoreListing()
    {
        string data = Directory.CreateTempSubdirectory("rotmg-server").FullName;
        // Only the app version file changes, and the data version is copied unchanged, so this
        // check reports an app update.
        File.WriteAllText(Path.Combine(data, "AppVersion.txt"), "1.1");
        File.Copy(Path.Combine(ServerData, "DataVersion.txt"), Path.Combine(data, "DataVersion.txt"));
        int port = Game.FreePort();
        using (WebApplication server = DataServer.Start(port, data))
        using (var game = new Game(serverPort: port))
        {
            game.RunUntilShown("[New App Update Found!]");
            game.Tap("New App Update Found!");
            Assert.Contains("Opening URL: https://play.google.com/store/apps/details?id=com.ZaldaVan.ROTMGGuide", game.Output.ToString());
        }
    }

    [Fact]
    public void J3_DownloadSavesDataAndMissingImagesAndRebuildsTheTables()
    {
        int port = Game.FreePort();
        string dataPath;
        using (WebApplication server = DataServer.Start(port, ServerData))
        using (var game = new Game(serverPort: port))
        {
            dataPath = game.DataPath;
            game.RunUntilShown("[New Data Update Found!]");
            // Scene.Tap returns whether the label was found, so this also fails if the update row
            // is missing.
            Assert.True(Scene.Tap("New Data Update Found!"));
            Assert.Contains("Downloading...", game.Screen);
            // After 0.8 seconds the progress text must have changed from three dots to one, which
            // shows that it animates.
            game.Run(0.8f, 0.8f);
            Assert.Contains("Downloading.", game.Screen);

            game.RunUntilShown("No New Updates");
            Assert.DoesNotContain("Downloading", game.Screen);
            // The saved version and raw data must match the served files exactly. Only some images
            // are fetched, so one listed image is checked to be absent.
            Assert.Equal("2", File.ReadAllText(Path.Combine(dataPath, "DataVersion")));
            Assert.Equal(File.ReadAllText(Path.Combine(ServerData, "RawData.json")), File.ReadAllText(Path.Combine(dataPath, "RawData")));
            Assert.True(File.Exists(Path.Combine(dataPath, "imgs", "Sword_of_Splendor.png")));
            Assert.True(File.Exists(Path.Combine(dataPath, "imgs", "defense.png")));
            Assert.False(File.Exists(Path.Combine(dataPath, "imgs", "Potion_of_Attack.png")));
            game.Tap("Price Guide");
            Assert.Contains("[Sword of Splendor (12)]\n<image Sword_of_Splendor>", game.Screen);
        }
        // A second game on the same data path with no server must load the saved data. Later
        // dismisses the panel shown at startup.
        using (var game = new Game(dataPath))
        {
            game.Tap("Later");
            game.Tap("Price Guide");
            Assert.Contains("[Sword of Splendor (12)]", game.Screen);
        }
    }

    [Fact]
    public void J4_ForceRedownloadDeletesAndDownloadsAgainAfterConfirmation()
    {
        int port = Game.FreePort();
        using (WebApplication server = DataServer.Start(port, ServerData))
        using (var game = new Game(serverPort: port))
        {
            string savedData = Path.Combine(game.DataPath, "RawData");
            string savedImage = Path.Combine(game.DataPath, "imgs", "Sword_of_Splendor.png");
            game.RunUntilShown("[New Data Update Found!]");
            game.Tap("New Data Update Found!");
            game.RunUntilShown("No New Updates");

            game.Tap("Settings");
            game.Tap("Force Re-Download All Data");
            Assert.Contains("Are you sure?", game.Screen);
            game.Tap("Cancel");
            Assert.True(File.Exists(savedData) && File.Exists(savedImage));

            game.Tap("Force Re-Download All Data");
            // OK must delete the saved data and images at once, before any further frames run.
            Assert.True(Scene.Tap("OK"));
            Assert.False(File.Exists(savedData) || File.Exists(savedImage));
            // The re-download must then restore both files and the version before the main menu
            // comes back.
            game.RunUntilShown("[Price Guide]");
            Assert.True(File.Exists(savedData) && File.Exists(savedImage));
            Assert.Equal("2", File.ReadAllText(Path.Combine(game.DataPath, "DataVersion")));
        }
    }

    [Fact]
    public void FailedDownloadSavesNothingAndClosesTheProgressBox()
    {
        int port = Game.FreePort();
        WebApplication server = DataServer.Start(port, ServerData);
        using (var game = new Game(serverPort: port))
        {
            game.RunUntilShown("[New Data Update Found!]");
            ((IDisposable)server).Dispose();
            Assert.True(Scene.Tap("New Data Update Found!"));
            // Two hundred short game steps with real five-millisecond sleeps give the failing
            // request wall-clock time to finish while frames keep running.
            for (int i = 0; i < 200; i++)
            {
                game.Run(0.02f, 0.02f);
                System.Threading.Thread.Sleep(5);
            }
            // A failed download must write neither the version nor the data file, and it must
            // close the progress text.
            Assert.False(File.Exists(Path.Combine(game.DataPath, "DataVersion")));
            Assert.False(File.Exists(Path.Combine(game.DataPath, "RawData")));
            Assert.DoesNotContain("Downloading", game.Screen);
        }
    }
}
