/*
 * Adds the chosen image URL, its target file path and an optional size to a detail.
 */
namespace Getchu.Helper.Models;

public class GetchuDownloadModel : GetchuDetailModel
{
    public string Image { get; set; }

    public string ImageExtension
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(Image))
            {
                // Image must be an absolute URL; the query is ignored, so ".../a.jpg?x=1" gives
                // ".jpg".
                Uri uri = new Uri(Image);
                return Path.GetExtension(uri.AbsolutePath);
            }

            return null;
        }
    }

    public string File { get; set; }

    public long? Size { get; set; }
}
