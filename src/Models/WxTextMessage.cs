/*
 * Text message that can be written as a passive XML reply or as a JSON body for one recipient.
 * Unlike the other message types, the parameterless and three-argument constructors set MsgId to
 * "1" instead of empty.
 */
using System;
using System.Text;

namespace TravelWXLib.Models
{
    public class WxTextMessage
        : WxBaseMessage
    {
        public string MsgId { get; set; }
        public string Content { get; set; }

        public WxTextMessage() { this.MsgId = "1"; this.Content = string.Empty; }
        public WxTextMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, "1", string.Empty) { }
        public WxTextMessage(string toUser, string fromUser, DateTime createTime, string msgId, string content)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.TEXT)
        {
            this.MsgId = msgId;
            this.Content = content;
        }

        /// <summary>
        /// CreateTime is converted to Unix seconds using the local offset, so a message built with
        /// DateTime.Now or parsed by WxFactory writes the matching seconds value.
        /// </summary>
        public string ToXmlText()
        {
            return string.Format("<xml>\r\n" +
                                        "<ToUserName><![CDATA[{0}]]></ToUserName>\r\n" +
                                        "<FromUserName><![CDATA[{1}]]></FromUserName>\r\n" +
                                        "<CreateTime>{2}</CreateTime>\r\n" +
                                        "<MsgType><![CDATA[text]]></MsgType>\r\n" +
                                        "<Content><![CDATA[{3}]]></Content>\r\n" +
                                        "<MsgId>{4}</MsgId>\r\n" +
                                        "</xml>", 
                                        this.ToUser, this.FromUser, new DateTimeOffset(this.CreateTime).ToUnixTimeSeconds(), this.Content, this.MsgId);
        }

        public string ToJsonText(string toOpenId)
        {
            string text = "{ 'touser':'" + jsonEscape(toOpenId) + "','msgtype':'text','text': {'content':'" + jsonEscape(this.Content) + "'}}";
            return text.Replace('\'', '"');
        }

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
