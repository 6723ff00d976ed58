// Stand-in for the custom URL scheme plug-in for Android, which hands the game the parts of the
// URL that launched the app. There is no launching intent here: the host sets that URL with
// LaunchedUrl (null: launched from the home screen), and its parts are read with System.Uri. The
// plug-in's flag argument is accepted and changes nothing.
using System;

public static class CustomUrlSchemeAndroid
{
    public static string LaunchedUrl { get; set; }

    public static string GetLaunchedUrlScheme(bool flag)
    {
        var uri = Launched();
        return uri == null ? null : uri.Scheme;
    }

    public static string GetLaunchedUrlHost(bool flag)
    {
        var uri = Launched();
        return uri == null ? null : uri.Host;
    }

    public static string GetLaunchedUrlPath(bool flag)
    {
        var uri = Launched();
        return uri == null ? null : uri.AbsolutePath;
    }

    public static string GetLaunchedUrlQuery(bool flag)
    {
        var uri = Launched();
        return uri == null ? string.Empty : uri.Query;
    }

    static Uri Launched()
    {
        Uri uri;
        return Uri.TryCreate(LaunchedUrl, UriKind.Absolute, out uri) ? uri : null;
    }
}
