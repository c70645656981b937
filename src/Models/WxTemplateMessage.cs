/*
 * Template message whose data entries become a JSON body for one recipient, each entry getting a
 * colour chosen by its key. The three-argument constructor creates the Data dictionary, but the
 * parameterless one leaves it null, so Data must be assigned before ToJsonText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TravelWXLib.Models
{
    public class WxTemplateMessage
        : WxBaseMessage
    {
        //模板ID
        public string TemplateId { get; set; }
        //应用URL
        public string Url { get; set; }
        //模板数据集
        public Dictionary<string, string> Data { get; set; }

        public WxTemplateMessage() { }
        /// <summary>
        /// Calls the parameterless base constructor implicitly, so MsgType stays TEXT from the
        /// WxBaseMessage default.
        /// </summary>
        public WxTemplateMessage(string toUser, string fromUser, DateTime createTime)
        {
            this.ToUser = toUser;
            this.FromUser = fromUser;
            this.CreateTime = createTime;
            this.Data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Each entry is written with a trailing comma, and the last comma is removed afterwards.
        /// With an empty Data, the last character is the opening brace, nothing is removed, and the
        /// result ends in "data": {}}.
        /// </summary>
        public string ToJsonText(string toOpenId)
        {
            StringBuilder strb = new StringBuilder(1024);
            strb.Append("{'touser':'" + jsonEscape(toOpenId) + "','template_id':'" + jsonEscape(TemplateId) + "','url':'" + jsonEscape(this.Url) + "',");
            strb.Append("'data': {");
            foreach (KeyValuePair<string, string> kv in this.Data)
            {
                strb.Append("'" + jsonEscape(kv.Key) + "': {'value':'" + jsonEscape(kv.Value) + "','color':'" + this.colorText(kv.Key) + "'},");
            }
            if (strb[strb.Length - 1] == ',')
                strb.Remove(strb.Length - 1, 1);
            strb.Append("}");
            strb.Append("}");
            return strb.Replace('\'', '"').ToString();
        }

        /// <summary>
        /// The key match ignores case: "first" gives darkblue, "remark" gives darkgray, and any
        /// other key gives #173177. None of these values contain quotes, so they are not escaped.
        /// </summary>
        private string colorText(string itemName)
        {
            if (itemName.Equals("first", StringComparison.OrdinalIgnoreCase))
                return "darkblue";

            if (itemName.Equals("remark", StringComparison.OrdinalIgnoreCase))
                return "darkgray";

            return "#173177";
        }

        /// <summary>
        /// Escapes backslash, quotes and control characters so that values survive the later quote
        /// replacement.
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
