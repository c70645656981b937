/*
 * Image message that can be written back as a passive XML reply or as a JSON body sent to one user
 * by open id. ToXmlText includes only MediaId, while ToJsonText adds PicUrl. Both read the
 * properties at call time, so set them first.
 */
using System;
using System.Text;

namespace TravelWXLib.Models
{
    public class WxImageMessage
        : WxBaseMessage
    {
        public string MsgId { get; set; }
        public string PicUrl { get; set; }
        public string MediaId { get; set; }

        public WxImageMessage() { this.MsgId = string.Empty; this.PicUrl = string.Empty; this.MediaId = string.Empty; }
        /// <summary>
        /// Leaves MsgId, PicUrl and MediaId empty, and MsgType becomes IMAGE through the base
        /// constructor.
        /// </summary>
        public WxImageMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, string.Empty, string.Empty, string.Empty) { }
        public WxImageMessage(string toUser, string fromUser, DateTime createTime, string msgId, string picUrl, string mediaId)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.IMAGE)
        {
            this.MsgId = msgId;
            this.PicUrl = picUrl;
            this.MediaId = mediaId;
        }        

        /// <summary>
        /// new DateTimeOffset uses the local offset for a local or unspecified CreateTime, so a
        /// time parsed by WxFactory turns back into the same seconds value it came from.
        /// </summary>
        public string ToXmlText()
        {
            // CreateTime is written as a Unix time in seconds.
            return string.Format("<xml>\r\n" +
                                        "<ToUserName><![CDATA[{0}]]></ToUserName>\r\n" +
                                        "<FromUserName><![CDATA[{1}]]></FromUserName>\r\n" +
                                        "<CreateTime>{2}</CreateTime>\r\n" +
                                        "<MsgType><![CDATA[image]]></MsgType>\r\n" +
                                        "<Image>\r\n"+
                                        "<MediaId><![CDATA[{3}]]></MediaId>\r\n" +
                                        "</Image>\r\n" +
                                        "</xml>",
                                        this.ToUser, this.FromUser, new DateTimeOffset(this.CreateTime).ToUnixTimeSeconds(), this.MediaId);
        }

        public string ToJsonText(string toOpenId)
        {
            string text = "{ 'touser':'" + jsonEscape(toOpenId) + "','msgtype':'image','image': {'media_id':'" + jsonEscape(this.MediaId) + "','picurl':'" + jsonEscape(this.PicUrl) + "'}}";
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
