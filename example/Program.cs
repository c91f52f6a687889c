/*
 * Searches the shop for the words given on the command line, dropping trailing words until a title
 * matches. For each hit it reads the product page, then saves its images as numbered files under
 * year/month/title folders and prints each file's size.
 */
using Microsoft.Extensions.DependencyInjection;

using Getchu.Helper;
using Getchu.Helper.Models;

IGetchuHelper helper = new ServiceCollection().AddGetchuHelper().BuildServiceProvider().GetRequiredService<IGetchuHelper>();
(string keyword, IEnumerable<GetchuSearchModel> hits) = await helper.DeepSearchAsync(string.Join(' ', args));
if (keyword == null)
{
    Console.WriteLine("No match");
    return;
}

Console.WriteLine("Keyword: " + keyword);
foreach (GetchuDetailModel detail in await helper.DetailAsync(hits.ToArray()))
{
    string folder = Path.Combine(detail.Year, detail.Month, detail.Title);
    Directory.CreateDirectory(folder);
    int number = 0;
    foreach (string image in detail.Images)
    {
        GetchuDownloadModel download = new GetchuDownloadModel() { Url = detail.Url, Image = image };
        // Numbers are zero-padded to PrefixLength, which the tests show is 1 for two images and 2
        // for ten, so with ten images the third file becomes "03" plus the image's extension.
        download.File = Path.Combine(folder, (++number).ToString().PadLeft(detail.PrefixLength, '0') + download.ImageExtension);
        download.Size = await helper.DownloadAsync(download);
        Console.WriteLine($"{download.File}: {download.Size} bytes");
    }
}
