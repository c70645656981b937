/*
 * Base for the message classes. It holds the two user names, the message type and the creation
 * time. The defaults are empty names, the current local time and TEXT.
 */
using System;

namespace TravelWXLib.Models
{
    public class WxBaseMessage
    {
        public string ToUser { get; set; }
        public string FromUser { get; set; }
        public WxMsgTypeConst MsgType { get; set; }
        public DateTime CreateTime { get; set; }

        public WxBaseMessage() : this(string.Empty, string.Empty, DateTime.Now, WxMsgTypeConst.TEXT) { }
        public WxBaseMessage(string toUser, string fromUser, DateTime createTime, WxMsgTypeConst msgType)
        {
            ToUser = toUser;
            FromUser = fromUser;
            CreateTime = createTime;
            MsgType = msgType;
        }

        public override string ToString()
        {
            return string.Format("From: {0}, To: {1}, MsgType: {2}, CreateTime: {3}.", FromUser, ToUser, MsgType, CreateTime);
        }
    }
}
