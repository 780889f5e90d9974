// Stand-in for the app's data server: serves the data version, the app version, the item data
// and its images from the files of a data folder, by the request's path whatever its host. It
// answers proxy-form requests too, since the player and the tests reach it as their HTTP proxy.
// Usage: DataServer [PORT] [DATA_FOLDER]; an unknown path answers 404.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class DataServer
{
    public const int DefaultPort = 5180;

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
        string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
        Start(port, dataFolder).WaitForShutdown();
    }

    public static WebApplication Start(int port, string dataFolder)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        WebApplication app = builder.Build();
        string folder = Path.GetFullPath(dataFolder);
        app.MapGet("/data-version-number.php", () => Serve(Path.Combine(folder, "DataVersion.txt")));
        app.MapGet("/android-app-version-number.php", () => Serve(Path.Combine(folder, "AppVersion.txt")));
        app.MapGet("/rotmg-data.php", () => Serve(Path.Combine(folder, "RawData.json")));
        app.MapGet("/imgs/{fileName}", (string fileName) => Serve(Path.Combine(folder, "imgs", fileName)));
        app.Start();
        Console.WriteLine("Data server stand-in on port " + port + ", serving " + folder);
        return app;
    }

    private static IResult Serve(string path)
    {
        return File.Exists(path) ? Results.File(path) : Results.NotFound();
    }
}
