/*
 * Turns the XML body of an incoming message into a typed message object. ParseFromXml parses the
 * text once and reads the base fields to learn MsgType, plus the Event element for events. It then
 * hands the same XElement to one parse method per kind; each calls parseBase<T> again to create
 * and fill the subclass before reading its own elements. A required element that is absent makes
 * Element return null, so reading its Value throws; only the Ticket of a subscribe event is
 * optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TravelWXLib.Models
{
    public static class WxFactory
    {
        static List<WxBaseMessage> _queue = new List<WxBaseMessage>();
        public static WxBaseMessage ParseFromXml(string xml)
        {
            if (_queue == null)
                _queue = new List<WxBaseMessage>();
            else if (_queue.Count >= 50)
                _queue = _queue.Where(q => q.CreateTime.AddSeconds(20) > DateTime.Now).ToList();

            // A null or empty body returns null before any parsing, while malformed XML makes
            // XElement.Parse throw.
            if (string.IsNullOrEmpty(xml))
                return null;

            XElement root = XElement.Parse(xml);
            //解析基础参数
            WxBaseMessage baseMsg = parseBase(root);

            //如果是文本消息
            if (baseMsg.MsgType == WxMsgTypeConst.TEXT)
                return parseTextMessage(root);

            //如果是收到链接消息
            if (baseMsg.MsgType == WxMsgTypeConst.LINK)
                return parseLinkMessage(root);

            //如果是图像消息
            if (baseMsg.MsgType == WxMsgTypeConst.IMAGE)
                return parseImageMessage(root);

            //如果是视频消息
            if (baseMsg.MsgType == WxMsgTypeConst.VIDEO)
                return parseVideoMessage(root);

            //如果是音频消息
            if (baseMsg.MsgType == WxMsgTypeConst.VOICE)
                return parseVoiceMessage(root);

            //如果是地理位置消息
            if (baseMsg.MsgType == WxMsgTypeConst.LOCATION)
                return parseLocationMessage(root);

            //如果是事件推送消息
            if (baseMsg.MsgType == WxMsgTypeConst.EVENT)
            {
                // The Event element must be present for EVENT messages, and its name picks the
                // parser; for example, "subscribe" gives SUBSCRIBE and goes to
                // parseSubEventMessage.
                var eventName = root.Element("Event").Value.ToUpper();
                var eventType = eventName.toWxEventConst();
                // An unknown event name gives NOEVENT and lands in the default branch, which
                // returns a plain WxEventMessage with Event set to NOEVENT.
                switch (eventType)
                {
                    // CLICK and VIEW share one parser, and the Event it stores comes from the XML
                    // name, not from the case label.
                    case WxEventConst.CLICK:
                        return parseMenuEventMessage(root);
                    case WxEventConst.VIEW:
                        return parseMenuEventMessage(root);
                    case WxEventConst.LOCATION:
                        return parseLocationEventMessage(root);
                    case WxEventConst.LOCATION_SELECT:
                        return parseLocationEventMessage(root);
                    case WxEventConst.SCAN:
                        return parseScanEventMessage(root);
                    case WxEventConst.SUBSCRIBE:
                        return parseSubEventMessage(root);
                    case WxEventConst.UNSUBSCRIBE:
                        return parseSubEventMessage(root);
                    case WxEventConst.ENTER:
                        return parseEnterEventMessage(root);
                    // Both scan-menu kinds share one parser, which sets each one's own Event value
                    // from the name.
                    case WxEventConst.SCANCODE_PUSH:
                    case WxEventConst.SCANCODE_WAITMSG:
                        return parseScanMenuEventMessage(root);
                    // Events without their own parser keep only the base fields and their Event.
                    default:
                        WxEventMessage evt = parseBase<WxEventMessage>(root);
                        evt.Event = eventType;
                        return evt;
                }
            }
            // Types with no entry in the map, such as shortvideo, are parsed as NODEFINED and end
            // here.
            return parseBase<WxBaseMessage>(root);
        }
        //基础信息解析
        static WxBaseMessage parseBase(XElement xml)
        {
            // Used only by ParseFromXml to learn the message type; the typed parsers then read the
            // base fields again.
            return parseBase<WxBaseMessage>(xml);
        }
        //基础信息解析
        static T parseBase<T>(XElement xml) where T : WxBaseMessage, new()
        {
            // T needs a parameterless constructor. Its defaults stay in place except for the four
            // base fields set below.
            T retVal = new T();

            string toUser = xml.Element("ToUserName").Value;
            string fromUser = xml.Element("FromUserName").Value;
            string createTime = xml.Element("CreateTime").Value;
            // The type is upper-cased before mapping, so "image" becomes "IMAGE" and then
            // WxMsgTypeConst.IMAGE.
            string msgType = xml.Element("MsgType").Value.ToUpper();

            retVal.ToUser = toUser;
            retVal.FromUser = fromUser;
            retVal.MsgType = WxEventConstExtersions.toWxMsgTypeConst(msgType);
            // The receive time is the fallback, kept when CreateTime is empty or not a whole
            // number.
            retVal.CreateTime = DateTime.Now;

            long seconds;
            // The platform sends a Unix time in seconds; it is given in local time, like the
            // fallback.
            if (!string.IsNullOrEmpty(createTime) && long.TryParse(createTime, out seconds))
                retVal.CreateTime = DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;

            return retVal;
        }


        static WxTextMessage parseTextMessage(XElement xml)
        {
            WxTextMessage msg = parseBase<WxTextMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            string content = xml.Element("Content").Value;

            msg.MsgId = msgId;
            msg.Content = content;

            return msg;
        }

        /// <summary>
        /// Title, Description and Url are all required alongside MsgId.
        /// </summary>
        static WxLinkMessage parseLinkMessage(XElement xml)
        {
            WxLinkMessage msg = parseBase<WxLinkMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            string title = xml.Element("Title").Value;
            string desc = xml.Element("Description").Value;
            string url = xml.Element("Url").Value;

            msg.MsgId = msgId;
            msg.Title = title;
            msg.Description = desc;
            msg.Url = url;

            return msg;
        }

        /// <summary>
        /// Only MsgId and PicUrl are read from the XML, so MediaId keeps the empty default from the
        /// constructor.
        /// </summary>
        static WxImageMessage parseImageMessage(XElement xml)
        {
            WxImageMessage msg = parseBase<WxImageMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            string picUrl = xml.Element("PicUrl").Value;

            msg.MsgId = msgId;
            msg.PicUrl = picUrl;

            return msg;
        }

        /// <summary>
        /// The XML Format element is stored in MediaFormat.
        /// </summary>
        static WxVoiceMessage parseVoiceMessage(XElement xml)
        {
            WxVoiceMessage msg = parseBase<WxVoiceMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            string mediaId = xml.Element("MediaId").Value;
            string format = xml.Element("Format").Value;

            msg.MsgId = msgId;
            msg.MediaId = mediaId;
            msg.MediaFormat = format;

            return msg;
        }

        static WxVideoMessage parseVideoMessage(XElement xml)
        {
            WxVideoMessage msg = parseBase<WxVideoMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            string mediaId = xml.Element("MediaId").Value;
            string thumb = xml.Element("ThumbMediaId").Value;

            msg.MsgId = msgId;
            msg.MediaId = mediaId;
            msg.ThumbMediaId = thumb;

            return msg;
        }

        static WxLocationMessage parseLocationMessage(XElement xml)
        {
            WxLocationMessage msg = parseBase<WxLocationMessage>(xml);

            string msgId = xml.Element("MsgId").Value;
            // Latitude and Longitude stay as raw text, and Precision is not read, so it stays
            // null.
            string latitude = xml.Element("Latitude").Value;
            string longitude = xml.Element("Longitude").Value;

            msg.MsgType = WxMsgTypeConst.LOCATION;
            msg.Latitude = latitude;
            msg.Longitude = longitude;

            return msg;
        }

        #region 事件

        static WxSubEventMessage parseSubEventMessage(XElement xml)
        {
            WxSubEventMessage evt = parseBase<WxSubEventMessage>(xml);

            string eventName = xml.Element("Event").Value;

            // The comparison ignores case, and any other name leaves Event at NOEVENT from the
            // WxEventMessage constructor.
            if (eventName.Equals("subscribe", StringComparison.OrdinalIgnoreCase))
            {
                evt.Event = WxEventConst.SUBSCRIBE;
            }
            else if (eventName.Equals("unsubscribe", StringComparison.OrdinalIgnoreCase))
                evt.Event = WxEventConst.UNSUBSCRIBE;

            // Ticket is found with FirstOrDefault, so a push without it leaves Ticket null instead
            // of throwing.
            var ticket = xml.Elements().FirstOrDefault(x => x.Name == "Ticket");
            if (ticket != null)
                evt.Ticket = ticket.Value;

            return evt;
        }
        static WxEnterEventMessage parseEnterEventMessage(XElement xml)
        {
            WxEnterEventMessage evt = parseBase<WxEnterEventMessage>(xml);

            var eventName = xml.Element("Event").Value;
            var msgId = xml.Element("MsgId").Value;

            // Event is fixed to ENTER instead of being taken from the name.
            evt.Event = WxEventConst.ENTER;
            evt.MsgId = msgId;

            return evt;
        }
        static WxMenuEventMessage parseMenuEventMessage(XElement xml)
        {
            WxMenuEventMessage evt = parseBase<WxMenuEventMessage>(xml);

            var eventName = xml.Element("Event").Value;
            string eventKey = xml.Element("EventKey").Value;

            // This overwrites the VIEW default from the menu constructor, so a CLICK push ends up
            // with CLICK.
            evt.Event = eventName.toWxEventConst();
            evt.EventKey = eventKey;

            return evt;
        }

        static WxLocationEventMessage parseLocationEventMessage(XElement xml)
        {
            WxLocationEventMessage evt = parseBase<WxLocationEventMessage>(xml);

            var eventName = xml.Element("Event").Value;

            // Latitude, Longitude and Precision are all required and kept as text.
            evt.Event = eventName.toWxEventConst();
            evt.Latitude = xml.Element("Latitude").Value;
            evt.Longitude = xml.Element("Longitude").Value;
            evt.Precision = xml.Element("Precision").Value;

            return evt;
        }
        static WxScanEventMessage parseScanEventMessage(XElement xml)
        {
            WxScanEventMessage evt = parseBase<WxScanEventMessage>(xml);

            var eventName = xml.Element("Event").Value;
            string eventKey = xml.Element("EventKey").Value;

            evt.Event = eventName.toWxEventConst();
            evt.EventKey = eventKey;
            // Ticket is required here, unlike in parseSubEventMessage.
            evt.Ticket = xml.Element("Ticket").Value;

            return evt;
        }
        /// <summary>
        /// EventKey is read from the top level, and ScanType and ScanResult from inside
        /// ScanCodeInfo.
        /// </summary>
        static WxScanMenuEventMessage parseScanMenuEventMessage(XElement xml)
        {
            WxScanMenuEventMessage evt = parseBase<WxScanMenuEventMessage>(xml);

            var eventName = xml.Element("Event").Value;
            string eventKey = xml.Element("EventKey").Value;

            // ScanCodeInfo, ScanType and ScanResult must all exist, or this throws.
            var scanType = xml.Element("ScanCodeInfo").Element("ScanType").Value;
            var scanResult = xml.Element("ScanCodeInfo").Element("ScanResult").Value;

            evt.Event = eventName.toWxEventConst();
            evt.EventKey = eventKey;
            evt.ScanType = scanType;
            evt.ScanResult = scanResult;

            return evt;
        }
        #endregion
    }
}
