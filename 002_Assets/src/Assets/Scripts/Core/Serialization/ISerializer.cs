/*
 * Contract for turning reference-type objects into strings and back.
 */
namespace Assets.Scripts.Core.Serialization {
	/// <summary>
	/// Serializer.
	/// </summary>
	internal interface ISerializer {
		string Serialize<T>(T value) where T : class;

		T Deserialize<T>(string value) where T : class;
	}
}
