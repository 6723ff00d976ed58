using Newtonsoft.Json;

namespace Assets.Scripts.Core.Serialization {
	/// <summary>
	/// Json serializer.
	/// </summary>
	internal class JsonSerializer : ISerializer {
		/// <summary>
		/// Serialize the specified value.
		/// </summary>
		public string Serialize<T> (T value) where T : class {
			// A null value serializes to the text "null".
			return JsonConvert.SerializeObject(value);
		}

		/// <summary>
		/// Deserialize the specified value.
		/// </summary>
		public T Deserialize<T> (string value) where T : class {
			// Null input returns null here, because JsonConvert.DeserializeObject throws
			// ArgumentNullException for a null string.
			if (value == null) {
				return null;
			}
			return JsonConvert.DeserializeObject<T>(value);
		}
	}
}
