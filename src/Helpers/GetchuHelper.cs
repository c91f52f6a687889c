/*
 * Searches a product site by keyword, scrapes detail pages for a release date and image links, and
 * downloads single images to disk. SearchAsync and DetailAsync share one browsing helper: each
 * opens a page and then queries it with CSS selectors, so the queries read whatever page was
 * opened last and calls must not overlap. DeepSearchAsync feeds ever shorter keywords to
 * SearchAsync, search hits map into detail models, and DownloadAsync fetches an image with the
 * detail page as Referer.
 */
using System.Text;

using AngleSharp.Dom;

using Getchu.Helper.Models;

using NET.Extensions;
using NET.Helper.Browsing;

namespace Getchu.Helper.Helpers;

internal class GetchuHelper : IGetchuHelper
{
    public GetchuHelper(IBrowsingHelper browsingHelper)
    {
        _browsingHelper = browsingHelper;
        // The site's search expects the keyword in EUC-JP; on .NET Core this name resolves only
        // once the code-pages encoding provider is registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        _encoding = Encoding.GetEncoding("EUC-JP");
    }

    public async Task<(string, IEnumerable<GetchuSearchModel>)> DeepSearchAsync(string keyword)
    {
        string[] keywords = keyword.Split(' ');

        // Drops trailing words one at a time and stops at the first keyword with hits; "a b c"
        // tries "a b c", then "a b", then "a". If none hit, both parts of the result come back
        // null.
        for (int i = keywords.Length; i > 0; i--)
        {
            keyword = string.Join(' ', keywords[..i]);

            IEnumerable<GetchuSearchModel> models = await SearchAsync(keyword);
            if (models.Any())
                return (keyword, models);
        }

        return (null, null);
    }

    public async Task<IEnumerable<GetchuDetailModel>> DetailAsync(params GetchuSearchModel[] parameters)
    {
        List<GetchuDetailModel> details = new List<GetchuDetailModel>();

        foreach (GetchuSearchModel parameter in parameters)
        {
            GetchuDetailModel detail = parameter.Map<GetchuSearchModel, GetchuDetailModel>();

            // Entries without a Url are skipped, so fewer details than inputs can come back.
            if (!string.IsNullOrWhiteSpace(detail.Url))
            {
                await _browsingHelper.OpenAsync(detail.Url + "&gc=gc");
                Uri baseUri = new Uri(detail.Url);

                // Null when no such link exists; Year and Month split this text on '/'.
                detail.Date = _browsingHelper["a[title=同じ発売日の同ジャンル商品を開く]"]?.FirstOrDefault()?.InnerHtml;
                detail.Images = _browsingHelper["a.highslide"]?.Select(element => new Uri(baseUri, element.GetAttribute("href")).AbsoluteUri).Where(image => !string.IsNullOrWhiteSpace(image));

                details.Add(detail);
            }
        }

        return details;
    }

    public async Task<long> DownloadAsync(GetchuDownloadModel parameter)
    {
        // Zero covers both missing fields and a failed request.
        if (string.IsNullOrWhiteSpace(parameter.Url) || string.IsNullOrWhiteSpace(parameter.Image) || string.IsNullOrWhiteSpace(parameter.File))
            return 0;

        using HttpClient client = new HttpClient();

        client.DefaultRequestHeaders.Clear();
        // Same suffixed URL that DetailAsync opened for this product.
        client.DefaultRequestHeaders.Add("Referer", parameter.Url + "&gc=gc");

        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, parameter.Image);
        using HttpResponseMessage response = await client.SendAsync(request);
        // An error status writes nothing and returns 0, so no error page ends up in the file.
        if (!response.IsSuccessStatusCode)
            return 0;

        byte[] responseBytes = await response.Content.ReadAsByteArrayAsync();

        await File.WriteAllBytesAsync(parameter.File, responseBytes);

        return responseBytes.Length;
    }

    public async Task<IEnumerable<GetchuSearchModel>> SearchAsync(string keyword)
    {
        if (string.IsNullOrWhiteSpace(keyword))
            return Array.Empty<GetchuSearchModel>();

        // The keyword goes through EncodeHTML with the EUC-JP encoding before it enters the query
        // string.
        keyword = keyword.EncodeHTML(_encoding);

        string url = $"https://www.getchu.com/php/nsearch.phtml?genre=anime_dvd&pagenum=1&search_keyword={keyword}";

        await _browsingHelper.OpenAsync(url);
        Uri baseUri = new Uri(url);

        // Relative hrefs are resolved against the search URL; a null result from the helper
        // becomes an empty sequence.
        return _browsingHelper["a.blueb"]?.Select(element => new GetchuSearchModel() { Title = element.InnerHtml.Trim(), Url = new Uri(baseUri, element.GetAttribute("href")).AbsoluteUri }) ?? Array.Empty<GetchuSearchModel>();
    }

    private readonly Encoding _encoding;

    private IBrowsingHelper _browsingHelper;
}
