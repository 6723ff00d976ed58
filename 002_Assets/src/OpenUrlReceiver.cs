/*
 * Handles a launch from a custom URL. The HandleOpenUrl coroutine waits until the app has left the
 * Startup scene and, while on TopScene, until TopManager reports its download is done, then reads
 * the launched URL parts from CustomUrlSchemeAndroid. Only URLs whose scheme matches
 * ClientSettings are acted on, and only the "friend-search" host does anything: it stores the path
 * and the parsed query on GlobalObject and loads FriendSearchScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;
using Prime31;
using UniRx;
using UnityEngine;

public class OpenUrlReceiver : SingletonMonoBehaviour<OpenUrlReceiver>
{
    private bool _isPackageInstalledForAndroid;

    public IEnumerator HandleOpenUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }

        // Yielding null re-checks the condition once per frame, while scene loading carries on in
        // between.
        while (Application.loadedLevelName == "Startup")
        {
            yield return null;
        }
        while (Application.loadedLevelName == "TopScene"&& (SingletonMonoBehaviour<TopManager>.Instance == null || !SingletonMonoBehaviour<TopManager>.Instance.IsDownloaded))
        {
            yield return null;
        }

        // Check that GlobalObject exists
        if (SingletonMonoBehaviour<GlobalObject>.Instance == null)
        {
            yield break;
        }

        // イントロだったら抜ける
        if (SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial)
        {
            yield break;
        }

        var scheme = CustomUrlSchemeAndroid.GetLaunchedUrlScheme(true);
        var host = CustomUrlSchemeAndroid.GetLaunchedUrlHost(true);
        var path = CustomUrlSchemeAndroid.GetLaunchedUrlPath(true);
        var query = CustomUrlSchemeAndroid.GetLaunchedUrlQuery(true);

        if (scheme != ClientSettings.GetCustomUrlScheme())
        {
            yield break;
        }
        switch (host)
        {
            case "friend-search":
                // These static values are set before LoadScene is called.
                GlobalObject.IsOpenedFromCustomUrl = true;
                GlobalObject.OpenedFromCustomUrlPath = path;
                GlobalObject.OpenedFromCustomUrlQuery = ParseQueryString(query);
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("FriendSearchScene", 0f, null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Splits a query into name/value pairs, one segment per '&amp;'. A leading '?' is skipped,
    /// segments without '=' are dropped, and a repeated name keeps its last value. For example,
    /// "?a=1&amp;b&amp;c=x=y" gives a=1 and c=x=y.
    /// </summary>
    internal static Dictionary<String, String> ParseQueryString(string query)
    {
        Dictionary<String, String> dictionary = new Dictionary<String, String>();

        var length = query.Length;
        if (length == 0)
        {
            return dictionary;
        }

        int namePos = 0;
        bool first = true;
        while (namePos <= length)
        {
            int valuePos = -1, valueEnd = -1;
            for (var i = namePos; i < length; ++i)
            {
                // Only the first '=' in a segment counts, so any later '=' signs stay inside the
                // value.
                if (valuePos == -1 && query[i] == '=')
                {
                    valuePos = i + 1;
                }
                else if (query[i] == '&')
                {
                    valueEnd = i;
                    break;
                }
            }

            // The scan above treats '?' as an ordinary character; this step only moves the name
            // start past it.
            if (first)
            {
                first = false;
                if (query[namePos] == '?')
                    namePos++; // skip the leading '?'
            }

            string name;
            // A segment with no '=' has no name; its text is taken as the value but is never
            // stored.
            if (valuePos == -1)
            {
                name = null;
                valuePos = namePos;
            }
            else
            {
                name = query.Substring(namePos, valuePos - namePos - 1);
            }

            // With no '&' left, this is the last segment: it runs to the end of the string, and
            // setting namePos to -1 ends the loop.
            if (valueEnd < 0)
            {
                namePos = -1;
                valueEnd = query.Length;
            }
            else
            {
                namePos = valueEnd + 1;
            }

            var value = query.Substring(valuePos, valueEnd - valuePos);

            if (name != null)
            {
                // Indexer assignment lets a repeated name overwrite its earlier value instead of
                // throwing.
                dictionary[name] = value;
            }

            if (namePos == -1)
            {
                break;
            }
        }

        return dictionary;
    }
}
