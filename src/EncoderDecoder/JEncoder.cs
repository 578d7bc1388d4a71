using EncoderDecoder.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;

namespace EncoderDecoder
{
    /// <summary>
    /// Writes requests in the wire form: one JSON object
    /// {"type": request class name, "apiVersion": ..., "body": {...}}, enums as their named strings.
    /// </summary>
    public class JEncoder
    {
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() }
        });

        /// <summary>
        /// The request as the JSON text sent on the socket.
        /// </summary>
        public static string Encode(BaseRequest request)
        {
            JObject message = new JObject();
            message["type"] = request.GetType().Name;
            foreach (JProperty property in JObject.FromObject(request, serializer).Properties())
            {
                message[property.Name] = property.Value;
            }
            return message.ToString(Formatting.None);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, the form of every message timestamp.
        /// </summary>
        public static long ConvertToUnixTime(DateTime date)
        {
            return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}
