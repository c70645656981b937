/*
 * Video message with media and thumbnail ids. It has no serializer of its own, and its
 * constructors leave ThumbMediaId empty, so only WxFactory fills it from the XML.
 */
using System;

namespace TravelWXLib.Models
{
    public class WxVideoMessage
        : WxBaseMessage
    {
        public string MsgId { get; set; }
        public string MediaId { get; set; }
        public string ThumbMediaId { get; set; }

        public WxVideoMessage() { this.MsgId = string.Empty; this.MediaId = string.Empty; this.ThumbMediaId = string.Empty; }
        /// <summary>
        /// Leaves MsgId and MediaId empty, with MsgType set to VIDEO.
        /// </summary>
        public WxVideoMessage(string toUser, string fromUser, DateTime createTime) : this(toUser, fromUser, createTime, string.Empty, string.Empty) { }
        /// <summary>
        /// ThumbMediaId is always cleared.
        /// </summary>
        public WxVideoMessage(string toUser, string fromUser, DateTime createTime, string msgId, string mediaId)
            : base(toUser, fromUser, createTime, WxMsgTypeConst.VIDEO)
        {
            this.MsgId = msgId;
            this.MediaId = mediaId;
            this.ThumbMediaId = string.Empty;
        }     
    }
}
