/*
 * Holds client configuration read from the Resources asset at "Configuration/ClientSettings" and
 * exposes its values through static helpers. Every static method reads through Instance, so the
 * asset is loaded on the first call to any of them. The Build...Url helpers append a path to one
 * stored base URL with the UrlCombine extension, and the other helpers return a field unchanged.
 * The public fields are the asset's serialized values, so they are edited in the asset rather than
 * in code.
 */
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Configuration
{
	public class ClientSettings : ScriptableObject
	{
		public string AndroidApiUrl;
		public string IosApiUrl;
		public string NotGamingApiUrl;
		public string AssetBundleUrl;
		public string VideoUrl;
		public string AppVersion;
		public string BundleIdentifier;
		public string Environment;
		public string CustomUrlScheme;
		public string AdSdkUrlScheme;
		public string UnityCloudAppId;
		public bool UseGzipForWww;
		public bool UseGzipForPhoton;
		public bool OverrideLocation;
		public float Latitude;
		public float Longitude;

		/// <summary>
		/// Cached asset; it stays null until Instance loads it, and stays null if no asset is
		/// found.
		/// </summary>
		private static ClientSettings _instance;
		private static readonly object LockObject = new object();

	    public static string BuildAndroidApiUrl(string path)
	    {
	        return Instance.AndroidApiUrl.UrlCombine(path);
	    }

        public static string BuildIosApiUrl(string path)
        {
            return Instance.IosApiUrl.UrlCombine(path);
        }

        public static string BuildWebGLApiUrl(string path)
        {
            return Instance.AndroidApiUrl.UrlCombine(path);
        }

        public static string BuildNotGamingApiUrl(string path)
	    {
	        return Instance.NotGamingApiUrl.UrlCombine(path);
	    }

	    public static string BuildAssetBundleUrl(string path)
	    {
            return Instance.AssetBundleUrl.UrlCombine(path);
	    }

	    public static string BuildVideoUrl(string path)
	    {
	        return Instance.VideoUrl.UrlCombine(path);
	    }

	    public static string GetAppVersion()
	    {
	        return Instance.AppVersion;
	    }

	    public static string GetBundleIdentifier()
	    {
	        return Instance.BundleIdentifier;
	    }

	    public static string GetEnvironment()
	    {
	        return Instance.Environment;
	    }

	    public static string GetCustomUrlScheme()
	    {
	        return Instance.CustomUrlScheme;
	    }

	    public static string GetAdSdkUrlScheme()
	    {
	        return Instance.AdSdkUrlScheme;
	    }

	    public static bool CanUseGzipForWww()
	    {
	        return Instance.UseGzipForWww;
	    }

	    public static bool CanUseGzipForPhoton()
	    {
	        return Instance.UseGzipForPhoton;
	    }

		public static bool IsOverrideLocation()
		{
			return Instance.OverrideLocation;
		}

		public static float GetLatitude()
		{
			return Instance.Latitude;
		}

		public static float GetLongitude()
		{
			return Instance.Longitude;
		}

		public static ClientSettings Instance
		{
			get
			{
				// Double-checked lock: the outer test skips locking once the asset is loaded, and
				// the inner test stops two callers that both passed the outer test from loading it
				// twice. Resources.Load returns null when no asset exists at the path, so every
				// later access retries the load and the helpers above fail when they dereference
				// it.
				if (_instance == null)
				{
					lock (LockObject)
					{
						if (_instance == null)
						{
							_instance = Resources.Load<ClientSettings>("Configuration/ClientSettings");
						}
					}
				}
				return _instance;
			}
		}
	}
}
