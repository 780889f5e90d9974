using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the app: the player's scene on a 1080x1920 screen, with a fresh data folder
/// unless one is given, the data server reached at the given port (by default a closed one).
/// Output printed by the stand-ins is captured.
/// </summary>
sealed class Game : IDisposable
{
    public readonly string DataPath;
    public readonly StringWriter Output = new StringWriter();
    private readonly TextWriter m_Console = Console.Out;

    public Game(string dataPath = null, int serverPort = 0)
    {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("rotmg-test").FullName;
        Application.persistentDataPath = DataPath;
        Time.time = 0f;
        UnityEngine.Screen.width = 1080;
        UnityEngine.Screen.height = 1920;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + (serverPort == 0 ? FreePort() : serverPort));
        Console.SetOut(Output);
        Scene.Load();
        Run(0.1f);
    }

    public string Screen { get { return Scene.Render(); } }

    public string[] Lines { get { return Screen.Split('\n', StringSplitOptions.RemoveEmptyEntries); } }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Run(float seconds, float frame = 0.1f)
    {
        for (float time = 0f; time < seconds; time += frame)
            Engine.Step(frame);
    }

    /// <summary>
    /// Taps, then lets a screen slide in.
    /// </summary>
    public void Tap(string label)
    {
        Assert.True(Scene.Tap(label), "Nothing to tap: " + label + "\n" + Screen);
        Run(1f);
    }

    /// <summary>
    /// Runs frames until the screen shows the text; a download takes real time.
    /// </summary>
    public void RunUntilShown(string text)
    {
        for (int i = 0; i < 500 && !Screen.Contains(text); i++)
        {
            Engine.Step(0.02f);
            Thread.Sleep(5);
        }
        Assert.Contains(text, Screen);
    }

    public void Dispose()
    {
        Engine.UnloadScene();
        StoreEvents.OnMarketPurchase = null;
        StoreEvents.OnMarketPurchaseCancelled = null;
        StoreEvents.OnUnexpectedErrorInStore = null;
        VirtualGoodsStorage.SetBalance(RotmgGuideStoreAssets.FULL_VERSION_LIFETIME_VIRTUALGOOD, 0);
        Console.SetOut(m_Console);
    }
}
