/*
 * Voice message carrying a media id and a format, serialized only as a JSON body for one recipient
 * that names the media id. The constructors leave MediaFormat empty, and WxFactory fills it from
 * the Format element.
 */
using System;
using System.Text;

namespace TravelWXLib.Models
{
    public class WxVoiceMessage
        : WxBaseMessage
    {
        public string MsgId { get; set; }
        public string MediaId { get; set; }
        public string MediaFormat { get; set; }

        public WxVoiceMessage() { this.MsgId = string.Empty; this.MediaId = string.Empty; this.MediaFormat = string.Empty; }
        /// <summary>
        /// Leaves MsgId and MediaId empty, with MsgType set to VOICE through the base constructor.
        /// </summary>
        public WxVoiceMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, string.Empty, string.Empty) { }
        /// <summary>
        /// MediaFormat is always cleared.
        /// </summary>
        public WxVoiceMessage(string toUser, string fromUser, DateTime createTime, string msgId, string mediaId)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.VOICE)
        {
            this.MsgId = msgId;
            this.MediaId = mediaId;
            this.MediaFormat = string.Empty;
        }


        public string ToJsonText(string toOpenId)
        {
            string text = "{ 'touser':'" + jsonEscape(toOpenId) + "','msgtype':'voice','voice': {'media_id':'" + jsonEscape(this.MediaId) + "'}}";
            return text.Replace('\'', '"');
        }

        /// <summary>
        /// Escapes backslash, double quote, apostrophe and control characters one character at a
        /// time; null or empty input comes back as is.
        /// </summary>
        private static string jsonEscape(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder sb = new StringBuilder(value.Length + 8);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\u0027"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
