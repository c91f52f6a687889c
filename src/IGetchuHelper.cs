/*
 * Declares the asynchronous operations for searching by keyword, deep searching, fetching details
 * for search results and downloading.
 */
using Getchu.Helper.Models;

namespace Getchu.Helper;

public interface IGetchuHelper
{
    Task<IEnumerable<GetchuSearchModel>> SearchAsync(string keyword);
    /// <summary>
    /// The result pairs a keyword with its search results.
    /// </summary>
    Task<(string Keyword, IEnumerable<GetchuSearchModel> Data)> DeepSearchAsync(string keyword);
    Task<IEnumerable<GetchuDetailModel>> DetailAsync(params GetchuSearchModel[] parameters);
    Task<long> DownloadAsync(GetchuDownloadModel parameter);
}
