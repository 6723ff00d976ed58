using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class PlayerPrefsExtensions
	{
		/// <summary>
		/// クラスを保存
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="value">保存するクラス</param>
		/// <typeparam name="T"></typeparam>
		public static void SetClass<T>(string key, T value) where T : class, new()
		{
			var json = JsonConvert.SerializeObject(value);
			// The whole object is stored as one JSON string under the key, replacing any earlier
			// value.
			PlayerPrefs.SetString(key, json);
		}

		/// <summary>
		/// bool を取得（1 で保存されていれば true）。キーが無ければ defaultValue
		/// </summary>
		public static bool GetBool(string key, bool defaultValue)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
		}

		/// <summary>
		/// クラスを取得
		/// </summary>
		/// <param name="key">キー</param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static T GetClass<T>(string key) where T : class, new()
		{
			// PlayerPrefs returns an empty string for an unknown key, so a key never saved yields
			// null rather than a new T.
			var json = PlayerPrefs.GetString(key);
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			
			try
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch
			{
				// 保存してるクラスの中身が変わった場合復号化に失敗するため、その場合はエラーが起こらない様にクリアして null を返す
				PlayerPrefs.DeleteKey(key);
				return null;
			}
		}
	}
}
