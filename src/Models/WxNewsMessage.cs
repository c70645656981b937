/*
 * Defines a news item and a news message holding a list of items, and renders the list either as a
 * passive XML reply or as a JSON body for one recipient. ArticleCount is always the current length
 * of Articles, so both outputs match whatever items were added. Items are written out in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TravelWXLib.Models
{
    public class WxNewsItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string PicUrl { get; set; }
        public string Url { get; set; }

        public WxNewsItem() : this(string.Empty, string.Empty, string.Empty, string.Empty) { }
        public WxNewsItem(string title, string desc, string picUrl, string url)
        {
            this.Title = title;
            this.Description = desc;
            this.PicUrl = picUrl;
            this.Url = url;
        }
    }

    public class WxNewsMessage
        : WxBaseMessage
    {
        /// <summary>
        /// Derived from Articles on each read, so Articles must not be set to null.
        /// </summary>
        public int ArticleCount { get { return this.Articles.Count; } }
        public List<WxNewsItem> Articles { get; set; }

        public WxNewsMessage() { this.Articles = new List<WxNewsItem>(); }
        /// <summary>
        /// Passes a null item, which the next constructor treats as starting with no articles.
        /// </summary>
        public WxNewsMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, null) { }
        public WxNewsMessage(string toUser, string fromUser, DateTime createTime, WxNewsItem item)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.NEWS)
        {
            this.Articles = new List<WxNewsItem>();
            if (item != null)
                this.Articles.Add(item);
        }

        /// <summary>
        /// Writes the header with the count, then one item block per article, then the closing
        /// tags. With no articles, the Articles element is empty and ArticleCount is 0.
        /// </summary>
        public string ToXmlText()
        {
            StringBuilder strb = new StringBuilder(256);
            strb.Append(string.Format("<xml>\r\n" +
                                        "<ToUserName><![CDATA[{0}]]></ToUserName>\r\n" +
                                        "<FromUserName><![CDATA[{1}]]></FromUserName>\r\n" +
                                        "<CreateTime>{2}</CreateTime>\r\n" +
                                        "<MsgType><![CDATA[news]]></MsgType>\r\n" +
                                        "<ArticleCount>{3}</ArticleCount>\r\n<Articles>\r\n",
                                        this.ToUser, this.FromUser, new DateTimeOffset(this.CreateTime).ToUnixTimeSeconds(), this.Articles.Count));

            foreach (WxNewsItem item in this.Articles)
            {
                strb.Append(string.Format("<item>\r\n" +
                                        "<Title><![CDATA[{0}]]></Title> \r\n" +
                                        "<Description><![CDATA[{1}]]></Description>\r\n" +
                                        "<PicUrl><![CDATA[{2}]]></PicUrl>\r\n" +
                                        "<Url><![CDATA[{3}]]></Url>\r\n" +
                                        "</item>",
                                        item.Title, item.Description, item.PicUrl, item.Url));
            }
            strb.Append("</Articles>\r\n</xml>");

            return strb.ToString();
        }

        /// <summary>
        /// A separator that is empty before the first item and a comma after it keeps a trailing
        /// comma out of the array; two items give {...},{...}. Url and PicUrl are URL-decoded
        /// before escaping, so "a%20b" is written as "a b".
        /// </summary>
        public string ToJsonText(string toOpenId)
        {
            StringBuilder strb = new StringBuilder(1024);
            strb.Append("{'touser':'" + jsonEscape(toOpenId) + "','msgtype':'news','news':{ 'articles': [");
            string separator = "";
            foreach (WxNewsItem item in this.Articles)
            {
                strb.Append(separator + "{ 'title':'" + jsonEscape(item.Title) + "', 'description' : '" + jsonEscape(item.Description) + "','url' :  '" + jsonEscape(System.Web.HttpUtility.UrlDecode(item.Url)) + "','picurl':'" + jsonEscape(System.Web.HttpUtility.UrlDecode(item.PicUrl)) + "'}");
                separator = ",";
            }
            strb.Append(" ] }}");
            return strb.Replace('\'', '"').ToString();
        }

        /// <summary>
        /// Escapes backslash, double quote, apostrophe and control characters; null or empty input
        /// is returned as is.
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
