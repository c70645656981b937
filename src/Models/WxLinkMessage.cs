/*
 * Link message with a title, description and url that can be written out as XML using the same
 * element names the factory reads.
 */
using System;

namespace TravelWXLib.Models
{
    public class WxLinkMessage
        : WxBaseMessage
    {
        public string MsgId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }

        public WxLinkMessage() { this.MsgId = string.Empty; this.Title = string.Empty; this.Description = string.Empty; this.Url = string.Empty; }
        /// <summary>
        /// Leaves the four link fields empty, with MsgType set to LINK.
        /// </summary>
        public WxLinkMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, string.Empty, string.Empty, string.Empty, string.Empty) { }
        /// <summary>
        /// The parameter order puts url before description, unlike the property order.
        /// </summary>
        public WxLinkMessage(string toUser, string fromUser, DateTime createTime, string msgId, string title, string url, string description)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.LINK)
        {
            this.MsgId = msgId;
            this.Title = title;
            this.Description = description;
            this.Url = url;
        }

        /// <summary>
        /// The format indices are not in element order: Title is argument 6, Description 3, Url 4
        /// and MsgId 5, so a new field needs the next free index. CreateTime becomes Unix seconds
        /// through the local offset.
        /// </summary>
        public string ToXmlText()
        {
            return string.Format("<xml>\r\n" +
                                        "<ToUserName><![CDATA[{0}]]></ToUserName>\r\n" +
                                        "<FromUserName><![CDATA[{1}]]></FromUserName>\r\n" +
                                        "<CreateTime>{2}</CreateTime>\r\n" +
                                        "<MsgType><![CDATA[link]]></MsgType>\r\n" +
                                        "<Title><![CDATA[{6}]]></Title>\r\n" +
                                        "<Description><![CDATA[{3}]]></Description>\r\n" +
                                        "<Url><![CDATA[{4}]]></Url>\r\n" +
                                        "<MsgId>{5}</MsgId>\r\n" +
                                        "</xml>",
                                        this.ToUser, this.FromUser, new DateTimeOffset(this.CreateTime).ToUnixTimeSeconds(), this.Description, this.Url, this.MsgId, this.Title);
        }
    }
}
