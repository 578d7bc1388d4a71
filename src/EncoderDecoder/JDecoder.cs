using EncoderDecoder.Notifications;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace EncoderDecoder
{
    /// <summary>
    /// Reads notifications in the wire form: one JSON object
    /// {"type": notification class name, "apiVersion": ..., "body": {...}}. A transcript entry
    /// carries "type": "message" or "pagePush".
    /// </summary>
    public class JDecoder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new TranscriptEventConverter() }
        });

        /// <summary>
        /// The notification the text holds, or null when its type is not a known notification.
        /// Malformed JSON throws.
        /// </summary>
        public static IBaseNotification Decode(string json)
        {
            JObject message = JObject.Parse(json);
            string typeName = (string)message["type"];
            Type type = typeof(IBaseNotification).Assembly.GetType(typeof(IBaseNotification).Namespace + "." + typeName);
            if (type == null || !typeof(IBaseNotification).IsAssignableFrom(type))
            {
                log.Error("Received a message of unknown type " + typeName);
                return null;
            }
            return (IBaseNotification)message.ToObject(type, serializer);
        }

        /// <summary>
        /// The local time of day of a timestamp (milliseconds since 1970-01-01 UTC), HH:mm:ss.
        /// </summary>
        public static string ConvertFromUnixTime(long time)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("HH:mm:ss");
        }

        /// <summary>
        /// The local date and time of a timestamp, yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public static string ConvertFromUnixTimeWithDate(long time)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Makes each transcript entry the class its "type" names.
        /// </summary>
        private class TranscriptEventConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(AgentJoinRoomNotification.TranscriptEvent);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                JObject entry = JObject.Load(reader);
                AgentJoinRoomNotification.TranscriptEvent transcriptEvent;
                if ((string)entry["type"] == "pagePush")
                {
                    transcriptEvent = new AgentJoinRoomNotification.TranscriptPagePush();
                }
                else
                {
                    transcriptEvent = new AgentJoinRoomNotification.TranscriptMessage();
                }
                serializer.Populate(entry.CreateReader(), transcriptEvent);
                return transcriptEvent;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
