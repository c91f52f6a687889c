/*
 * Registers the library's services on a dependency injection collection and returns that same
 * collection, so calls can be chained.
 */
using Getchu.Helper.Helpers;
using Microsoft.Extensions.DependencyInjection;
using NET.Helper.Browsing.Extensions;

namespace Getchu.Helper.Extensions;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddGetchuHelper(this IServiceCollection services)
    {
        services.AddBrowsingHelper(false);
        // Scoped lifetime gives one GetchuHelper per scope.
        services.AddScoped<IGetchuHelper, GetchuHelper>();
        return services;
    }
}
