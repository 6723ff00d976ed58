// Stands in for the game server's signature of its answers: an answer file beside which a file
// "<answer file>.dto" names the shared result type (an IApiResultDto of BurstSharedDto) goes out
// with the X-RESPONSETOKEN header that the client checks, made as the server makes it with the
// shared AuthLogic: the device GUID of the request's Authorization header, the request URL and
// the result read from the answer's Data.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Burst.Shared;
using Burst.Shared.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class ResponseSigner
    {
        /// <summary>The header line signing the answer, or "" for an answer without a ".dto" file.</summary>
        public static string Header(string file, byte[] body, string[] requestLines, int port, string path)
        {
            var dtoFile = file + ".dto";
            if (!File.Exists(dtoFile)) return "";
            var type = typeof(IApiResultDto).Assembly.GetType(File.ReadAllText(dtoFile).Trim(), true);
            var data = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(body))["Data"];
            var dto = (IApiResultDto)JsonConvert.DeserializeObject(data.ToString(), type);
            var url = new Uri("http://127.0.0.1:" + port + path).AbsoluteUri;
            return "X-RESPONSETOKEN: " + AuthLogic.CreateResponseToken(DeviceGuid(requestLines), url, dto) + "\r\n";
        }

        /// <summary>The GUID of "Authorization: Basic base64(guid:password)", or null.</summary>
        private static string DeviceGuid(string[] requestLines)
        {
            const string prefix = "Authorization: Basic ";
            var line = requestLines.FirstOrDefault(x => x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            if (line == null) return null;
            var pair = Encoding.ASCII.GetString(Convert.FromBase64String(line.Substring(prefix.Length).Trim()));
            return pair.Split(':')[0];
        }
    }
}
