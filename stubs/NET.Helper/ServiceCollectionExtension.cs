// Stand-in for the NET.Helper package's second form of the browsing helper's registration.
using Microsoft.Extensions.DependencyInjection;

namespace NET.Helper.Browsing.Extensions;

public static class ServiceCollectionExtension
{
    // The stand-in has no use for the flag: it registers the same browsing helper.
    public static IServiceCollection AddBrowsingHelper(this IServiceCollection services, bool flag)
    {
        return BrowsingServiceCollectionExtension.AddBrowsingHelper(services);
    }
}
