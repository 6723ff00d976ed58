/*
 * Stores a DTO in a Photon player's custom properties as a serialized string under a key, and
 * reads it back from a player's or a room's properties. Both readers share Deserialize, which
 * returns null when the key is absent.
 */
using Assets.Scripts.Core.Serialization;
using ExitGames.Client.Photon;

namespace PhotonWrapper
{
    /// <summary>
    /// Photon のカスタムプロパティに DTO を JSON 文字列で出し入れする
    /// </summary>
    public static class PhotonExtensions
    {
        public static void SetSerializedProperty<T>(this PhotonPlayer player, string key, T value) where T : class
        {
            player.SetCustomProperties(new Hashtable { { key, DefaultSerializer.Serialize(value) } });
        }

        public static T GetDeserializedProperty<T>(this PhotonPlayer player, string key) where T : class
        {
            return Deserialize<T>(player.customProperties, key);
        }

        public static T GetDeserializedProperty<T>(this RoomInfo room, string key) where T : class
        {
            return Deserialize<T>(room.customProperties, key);
        }

        private static T Deserialize<T>(Hashtable properties, string key) where T : class
        {
            object value;
            // A stored value that is not a string reaches the deserializer as null through the as
            // cast.
            return properties.TryGetValue(key, out value) ? DefaultSerializer.Deserialize<T>(value as string) : null;
        }
    }
}
