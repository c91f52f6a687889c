// Stand-in for the NET.Helper package's browsing helper: fetches a page and parses it with AngleSharp.
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Microsoft.Extensions.DependencyInjection;

namespace NET.Helper.Browsing;

public interface IBrowsingHelper
{
    IHtmlCollection<IElement> this[string selector] { get; }
    Task OpenAsync(string url);
}

public class BrowsingHelper : IBrowsingHelper
{
    // Null until a page is open; each call selects from the page opened last.
    public IHtmlCollection<IElement> this[string selector] { get { return _document?.QuerySelectorAll(selector); } }

    public async Task OpenAsync(string url)
    {
        Uri uri = new Uri(url);
        // BROWSING_HOST sends the request to another host, keeping path and query.
        string host = Environment.GetEnvironmentVariable("BROWSING_HOST");
        if (!string.IsNullOrWhiteSpace(host))
            uri = new Uri(new Uri(host), uri.PathAndQuery);

        _document = new HtmlParser().ParseDocument(await _client.GetStringAsync(uri));
    }

    private static readonly HttpClient _client = new HttpClient();

    private IDocument _document;
}

public static class BrowsingServiceCollectionExtension
{
    public static IServiceCollection AddBrowsingHelper(this IServiceCollection services)
    {
        return services.AddScoped<IBrowsingHelper, BrowsingHelper>();
    }
}
