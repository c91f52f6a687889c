/*
 * One search hit: the link's trimmed text and its absolute URL.
 */
namespace Getchu.Helper.Models;

public class GetchuSearchModel
{
    public string Title { get; set; }

    public string Url { get; set; }
}
