/*
 * Runs the helper's registration, search, deep search, detail reading, download and derived model
 * properties against the local site from GetchuSite.Program. The static constructor starts that
 * site once and points the browsing helper at it, so page requests built for the public shop reach
 * the loopback server. Each test builds its own helper through Helper. Expected titles, dates and
 * image counts follow from the site's catalog, and expected image bytes follow from its
 * placeholder file.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;

using Getchu.Helper.Models;

namespace Getchu.Helper.Tests;

// Each job runs against the stand-in site, started once in this process.
public class GetchuHelperTests
{
    static GetchuHelperTests()
    {
        // A static constructor runs once, before the first test touches the class, so the listener
        // is started only once for all tests.
        GetchuSite.Program.Start(Site);
        // The browsing helper sends every OpenAsync to this host, keeping the path and query of
        // the shop URL the helper builds.
        Environment.SetEnvironmentVariable("BROWSING_HOST", Site);
    }

    [Fact]
    public async Task BothRegistrationsGiveAHelper()
    {
        // Both registration entry points are checked to make sure each one resolves a working
        // IGetchuHelper.
        foreach (IServiceCollection services in new[] { new ServiceCollection().AddGetchuHelper(), Extensions.ServiceCollectionExtension.AddGetchuHelper(new ServiceCollection()) })
        {
            IGetchuHelper helper = services.BuildServiceProvider().GetRequiredService<IGetchuHelper>();
            // The stand-in would list every title for a blank keyword, so empty means no request.
            Assert.Empty(await helper.SearchAsync(" "));
        }
    }

    [Fact]
    public async Task SearchListsTheTitlesContainingTheKeyword()
    {
        GetchuSearchModel[] hits = (await Helper().SearchAsync("魔法少女")).ToArray();

        Assert.Equal(new[] { "魔法少女 ハート 第1巻", "魔法少女 ハート 第2巻" }, hits.Select(hit => hit.Title));
        // The hit's Url keeps the public shop host even though the search page was fetched from
        // the loopback site.
        Assert.Equal("https://www.getchu.com/soft.phtml?id=1002", hits[1].Url);
    }

    [Fact]
    public async Task DeepSearchDropsTrailingWordsUntilAHit()
    {
        IGetchuHelper helper = Helper();

        (string keyword, IEnumerable<GetchuSearchModel> hits) = await helper.DeepSearchAsync("魔法少女 ハート 第3巻");
        Assert.Equal("魔法少女 ハート", keyword);
        Assert.Equal(2, hits.Count());

        (keyword, hits) = await helper.DeepSearchAsync("月の 海");
        Assert.Null(keyword);
        Assert.Null(hits);
    }

    [Fact]
    public async Task DetailReadsEachPagesDateAndImages()
    {
        IGetchuHelper helper = Helper();
        GetchuDetailModel[] details = (await helper.DetailAsync((await helper.SearchAsync("魔法少女")).ToArray())).ToArray();

        // The date "2010/03/26" splits into "2010年" and "03月", and two images need a one-digit
        // prefix.
        Assert.Equal(("2010/03/26", "2010年", "03月", 1), (details[0].Date, details[0].Year, details[0].Month, details[0].PrefixLength));
        Assert.Equal(new[] { Site + "img/1001/01.png", Site + "img/1001/02.png" }, details[0].Images);
        // Ten images need a two-digit prefix.
        Assert.Equal(("2010/06/25", 10, 2), (details[1].Date, details[1].Images.Count(), details[1].PrefixLength));
        Assert.Empty(await helper.DetailAsync());
    }

    [Fact]
    public async Task DownloadSavesAnImageWithItsReferer()
    {
        IGetchuHelper helper = Helper();
        GetchuDetailModel detail = (await helper.DetailAsync((await helper.SearchAsync("星の海")).ToArray())).Single();
        GetchuDownloadModel download = new GetchuDownloadModel() { Url = detail.Url, Image = detail.Images.Single(), File = Path.GetTempFileName() };

        byte[] served = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "placeholder.png"));
        // The site returns the image only when a Referer header is present, so getting the full
        // placeholder length shows the helper sent one.
        Assert.Equal(served.Length, await helper.DownloadAsync(download));
        Assert.Equal(served, File.ReadAllBytes(download.File));

        // A blank file name saves nothing and returns 0.
        download.File = " ";
        Assert.Equal(0, await helper.DownloadAsync(download));

        // A missing image answers 404: nothing may be saved.
        download.Image = Site + "img/1003/99.png";
        // A fresh GUID path is used instead of GetTempFileName, which creates the file, so
        // File.Exists shows whether the download wrote anything.
        download.File = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Assert.Equal(0, await helper.DownloadAsync(download));
        Assert.False(File.Exists(download.File));
    }

    [Fact]
    public void ModelsDeriveTheirParts()
    {
        // The query's ".png" is ignored and the extension comes from the path, ".jpg". A date
        // without a month gives a null Month.
        GetchuDownloadModel model = new GetchuDownloadModel() { Date = "2010", Image = "http://x/a.jpg?x=1.png" };

        Assert.Equal(("2010年", null, 0, ".jpg"), (model.Year, model.Month, model.PrefixLength, model.ImageExtension));
        GetchuDownloadModel empty = new GetchuDownloadModel();
        Assert.Equal((null, null, null), (empty.Year, empty.Month, empty.ImageExtension));
    }

    private static IGetchuHelper Helper()
    {
        return new ServiceCollection().AddGetchuHelper().BuildServiceProvider().GetRequiredService<IGetchuHelper>();
    }

    /// <summary>
    /// HttpListener prefixes must end with "/", and image URLs from the site are built from this
    /// same base.
    /// </summary>
    private const string Site = "http://127.0.0.1:5081/";
}
