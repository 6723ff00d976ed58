namespace Assets.Scripts.Core.Serialization {
	/// <summary>
	/// Default serializer facade.
	/// </summary>
	internal static class DefaultSerializer {
		/// <summary>
		/// Serialize the specified value.
		/// </summary>
		internal static string Serialize<T>(T value) where T : class {
			// Each call gets a new serializer from the factory; the serializer holds no state, so
			// nothing is kept between calls.
			return SerializerFactory.Create().Serialize<T>(value);
		}

		/// <summary>
		/// Deserialize the specified json.
		/// </summary>
		internal static T Deserialize<T>(string json) where T : class {
			return SerializerFactory.Create().Deserialize<T>(json);
		}
	}
}
