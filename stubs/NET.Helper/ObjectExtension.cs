// Stand-in for the NET.Helper package's extensions that Getchu.Helper calls.
using System.Reflection;
using System.Text;
using System.Web;

namespace NET.Extensions;

public static class ObjectExtension
{
    // Copies each property into the destination's writable property of the same name.
    public static TDestination Map<TSource, TDestination>(this TSource source) where TDestination : new()
    {
        TDestination destination = new TDestination();
        foreach (PropertyInfo property in typeof(TSource).GetProperties())
        {
            PropertyInfo target = typeof(TDestination).GetProperty(property.Name);
            if (target?.CanWrite == true)
                target.SetValue(destination, property.GetValue(source));
        }

        return destination;
    }

    public static string EncodeHTML(this string value, Encoding encoding)
    {
        return HttpUtility.UrlEncode(value, encoding);
    }
}
