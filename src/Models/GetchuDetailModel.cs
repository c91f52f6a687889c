/*
 * Adds the scraped release date and image URLs to a search result, with labels derived from them.
 */
namespace Getchu.Helper.Models;

public class GetchuDetailModel : GetchuSearchModel
{
    public string Date { get; set; }

    public IEnumerable<string> Images { get; set; }

    public string Year
    {
        get
        {
            // A Date of "2020/05/15" gives "2020年" here and "05月" in Month.
            string[] parts = Date?.Split('/');
            if (parts == null || parts.Length == 0)
                return null;

            return parts[0] + "年";
        }
    }

    public string Month
    {
        get
        {
            string[] parts = Date?.Split('/');
            if (parts == null || parts.Length <= 1)
                return null;

            return parts[1] + "月";
        }
    }

    /// <summary>
    /// Number of digits in the image count: 12 images give 2, null Images gives 0.
    /// </summary>
    public int PrefixLength { get { return Images?.Count().ToString().Length ?? 0; } }
}
