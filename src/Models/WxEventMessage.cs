/*
 * Base for event pushes that adds the Event kind. The parameterless constructor sets it to
 * NOEVENT, and the factory overwrites it after parsing.
 */
using System;

namespace TravelWXLib.Models
{
    public class WxEventMessage
        : WxBaseMessage
    {
        public WxEventConst Event { get; set; }

        public WxEventMessage() { this.Event = WxEventConst.NOEVENT; }
        public WxEventMessage(string toUser, string fromUser, DateTime createTime, WxMsgTypeConst msgType,  WxEventConst eventType) : base(toUser, fromUser, createTime, msgType)
        {
            this.Event = eventType;
        }
    }
}
