/*
 * Sends and receives Photon custom events whose payload is an object serialized to JSON by
 * DefaultSerializer. When ClientSettings.Instance.UseGzipForPhoton is on, RaiseEvent<T> sends the
 * JSON as GZip-compressed UTF-8 bytes and HandleEvent<T> expects a byte array to decompress. When
 * it is off, the JSON string itself is sent and expected. Each side reads its own setting, so
 * sender and receiver must agree on it; otherwise HandleEvent gets content of the wrong type and
 * returns null.
 */
#pragma warning disable 618
#pragma warning disable 612
using System.IO;
using System.Text;
using Assets.Scripts.Configuration;
using Assets.Scripts.Core.Serialization;
using Ionic.Zlib;
using UnityEngine;

namespace Assets.Scripts.Core.Utility
{
    public static class PhotonUtil
    {
        public static void RaiseEvent(
            byte eventCode,
            bool sendReliable,
            RaiseEventOptions options)
        {
            PhotonNetwork.RaiseEvent(eventCode, null, sendReliable, options);
        }

        public static void RaiseEvent<T>(
            byte eventCode,
            T data,
            bool sendReliable,
            RaiseEventOptions options)
            where T : class
        {
            // A null payload sends an event with no content, which HandleEvent turns back into
            // null.
            if (data == null)
            {
                PhotonUtil.RaiseEvent(eventCode, sendReliable, options);
                return;
            }
            var json = DefaultSerializer.Serialize(data);

            if (!ClientSettings.Instance.UseGzipForPhoton)
            {
                PhotonNetwork.RaiseEvent(eventCode, json, sendReliable, options);
            }
            else
            {
                // ToArray runs after the GZip stream is disposed, which finishes the compressed
                // output; MemoryStream.ToArray still works on a closed stream.
                using (var outputStream = new MemoryStream())
                {
                    using (var gzipStream = new GZipStream(outputStream, CompressionMode.Compress))
                    {
                        using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                        {
                            memoryStream.WriteTo(gzipStream);
                        }
                    }
                    var result = outputStream.ToArray();
                    PhotonNetwork.RaiseEvent(eventCode, result, sendReliable, options);
                }
            }
        }

        public static T HandleEvent<T>(
            this object content)
            where T : class
        {
            if (content == null)
            {
                return null;
            }

            if (!ClientSettings.Instance.UseGzipForPhoton)
            {
                var json = content as string;
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }
                return DefaultSerializer.Deserialize<T>(json);
            }
            else
            {
                // With compression on, a string payload or an empty array yields null rather than
                // an error.
                var data = content as byte[];
                if (data == null || data.Length == 0)
                {
                    return null;
                }
                using (var memoryStream = new MemoryStream(data))
                {
                    using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                    {
                        using (var outStream = new StreamReader(gzipStream, Encoding.UTF8))
                        {
                            return DefaultSerializer.Deserialize<T>(outStream.ReadToEnd());
                        }
                    }
                }
            }
        }
    }
}
