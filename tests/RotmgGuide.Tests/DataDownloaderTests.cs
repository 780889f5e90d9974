/*
 * Reads a JSON fixture copied beside the test assembly and parses it with
 * DataDownloader.ParseJson. It then checks that the resulting map keeps the file's item order and
 * gives every item eleven columns.
 */
using System.IO;
using System.Linq;
using Xunit;

public class DataDownloaderTests
{
    [Fact]
    public void ParseJsonKeepsItemOrderAndElevenColumns()
    {
        string json = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "RawData.json"));

        var items = DataDownloader.ParseJson(json);

        Assert.Equal(new[] { "Potion of Attack", "Potion of Defense", "Potion of Speed" }, items.Keys.Take(3));
        Assert.All(items.Values, columns => Assert.Equal(11, columns.Length));
        Assert.Equal(new[] { "Swords", "Weapons", "SoA", "1", "8", "1", "12", "acclaim.png", "700" }, items["Sword of Acclaim"].Take(9));
    }
}
