/*
 * Pulls the "aps" entry out of a notification payload and reshapes it into a string-keyed
 * dictionary through a JSON round trip; it returns false when the entry is absent or the result is
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public static class DictionaryExtensionsForPushNotification
{
    public static bool TryConvertForApns(this Dictionary<string, object> receivedObjects,
        out Dictionary<string, object> converted)
    {
        converted = null;
        object aps;
        if (!receivedObjects.TryGetValue("aps", out aps))
        {
            return false;
        }

        converted =
            JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(aps));
        return converted != null;
    }
}
