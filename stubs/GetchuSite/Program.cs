// Stand-in for the shop's web site: serves its search, product pages and images from catalog.tsv
// (id, title, release date, image file names) on a loopback prefix.
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

namespace GetchuSite;

public static class Program
{
    public static void Main(string[] args)
    {
        Start(args[0]);
        Console.WriteLine("Listening on " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(string prefix)
    {
        // The search's keyword comes in EUC-JP.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string[][] catalog = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "catalog.tsv")).Select(line => line.Split('\t')).ToArray();
        byte[] placeholder = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "placeholder.png"));

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
                Serve(await listener.GetContextAsync(), catalog, placeholder);
        });
        return listener;
    }

    private static void Serve(HttpListenerContext context, string[][] catalog, byte[] placeholder)
    {
        HttpListenerRequest request = context.Request;
        NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query, Encoding.GetEncoding("EUC-JP"));
        string[] path = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
        string[] product = catalog.FirstOrDefault(row => row[0] == (path.Length == 3 ? path[1] : query["id"]));
        byte[] body = null;

        if (request.Url.AbsolutePath == "/php/nsearch.phtml")
            body = Page(catalog.Where(row => row[1].Contains(query["search_keyword"] ?? "")).Select(row => $"<a class=\"blueb\" href=\"../soft.phtml?id={row[0]}\">\n  {row[1]}\n</a>"));
        else if (request.Url.AbsolutePath == "/soft.phtml" && product != null)
            body = Page(product[3].Split(' ').Select(image => $"<a class=\"highslide\" href=\"{new Uri(request.Url, $"/img/{product[0]}/{image}").AbsoluteUri}\">{image}</a>").Prepend($"<a title=\"同じ発売日の同ジャンル商品を開く\">{product[2]}</a>"));
        // Images only go to a request with a Referer, as the site refuses hot-links.
        else if (path.Length == 3 && path[0] == "img" && product != null && product[3].Split(' ').Contains(path[2]) && request.Headers["Referer"] != null)
            body = placeholder;

        context.Response.StatusCode = body == null ? 404 : 200;
        context.Response.OutputStream.Write(body ?? Array.Empty<byte>());
        context.Response.Close();
    }

    private static byte[] Page(IEnumerable<string> lines)
    {
        return Encoding.UTF8.GetBytes("<html><body>\n" + string.Join("\n", lines) + "\n</body></html>");
    }
}
