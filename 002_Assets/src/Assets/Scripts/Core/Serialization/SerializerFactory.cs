namespace Assets.Scripts.Core.Serialization {
	/// <summary>
	/// Serializer factory.
	/// </summary>
	internal static class SerializerFactory {
		/// <summary>
		/// Create this instance.
		/// </summary>
		internal static ISerializer Create() {
			// Returns a new instance on every call; nothing is cached.
			return new JsonSerializer();
		}
	}
}
