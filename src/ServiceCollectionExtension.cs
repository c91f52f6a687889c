/*
 * Registers the browsing helper services and a scoped GetchuHelper for IGetchuHelper, returning
 * the same collection so calls can chain.
 */
using Getchu.Helper.Helpers;
using Microsoft.Extensions.DependencyInjection;
using NET.Helper.Browsing;

namespace Getchu.Helper;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddGetchuHelper(this IServiceCollection services)
    {
        services.AddBrowsingHelper();
        services.AddScoped<IGetchuHelper, GetchuHelper>();
        return services;
    }
}
