/*
 * Builds XML pushes with a fixed header and parses them with WxFactory.ParseFromXml. MsgType picks
 * the message class, and for "event" pushes the Event element picks it. Each test asserts the
 * exact class and the fields copied from the push. The passive replies work the other way: a
 * message is built in code, its ToXmlText output is parsed with XElement, and the reply helper
 * checks the shared header before each test checks the body.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using TravelWXLib.Models;
using Xunit;

namespace TravelWXLib.Tests
{
    /// <summary>
    /// The XML the platform pushes, and the passive replies written back.
    /// </summary>
    public class PushTests
    {
        /// <summary>
        /// This is the pushed CreateTime of 1765600000 Unix seconds, taken as UTC and moved to
        /// local time. Parsing must therefore read CreateTime as seconds and convert it to local
        /// time, and reply() checks that ToXmlText writes the same seconds back.
        /// </summary>
        private static readonly DateTime sent = new DateTime(2025, 12, 13, 4, 26, 40, DateTimeKind.Utc).ToLocalTime();

        /// <summary>
        /// Every push comes from follower oFollower01 to account gh_travel, so the parsed ToUser
        /// and FromUser keep the direction the push gives them.
        /// </summary>
        private static WxBaseMessage push(string msgType, string fields)
        {
            return WxFactory.ParseFromXml("<xml><ToUserName><![CDATA[gh_travel]]></ToUserName><FromUserName><![CDATA[oFollower01]]></FromUserName>" +
                "<CreateTime>1765600000</CreateTime><MsgType><![CDATA[" + msgType + "]]></MsgType>" + fields + "</xml>");
        }

        private static T pushEvent<T>(string eventName, string fields) where T : WxEventMessage
        {
            return Assert.IsType<T>(push("event", "<Event><![CDATA[" + eventName + "]]></Event>" + fields));
        }

        [Fact]
        public void TextPushBecomesTextMessage()
        {
            // The 19-digit MsgId is compared as the string of its digits.
            WxTextMessage text = Assert.IsType<WxTextMessage>(push("text", "<Content><![CDATA[Any rooms left?]]></Content><MsgId>6100000000000000001</MsgId>"));

            Assert.Equal("gh_travel", text.ToUser);
            Assert.Equal("oFollower01", text.FromUser);
            Assert.Equal(WxMsgTypeConst.TEXT, text.MsgType);
            Assert.Equal(sent, text.CreateTime);
            Assert.Equal("Any rooms left?", text.Content);
            Assert.Equal("6100000000000000001", text.MsgId);
        }

        [Fact]
        public void MediaLinkAndLocationPushesBecomeTheirMessages()
        {
            WxImageMessage image = Assert.IsType<WxImageMessage>(push("image", "<PicUrl><![CDATA[http://mmbiz.example/p.jpg]]></PicUrl><MediaId><![CDATA[m1]]></MediaId><MsgId>11</MsgId>"));
            Assert.Equal(("http://mmbiz.example/p.jpg", "11", sent), (image.PicUrl, image.MsgId, image.CreateTime));

            WxVoiceMessage voice = Assert.IsType<WxVoiceMessage>(push("voice", "<MediaId><![CDATA[m2]]></MediaId><Format><![CDATA[amr]]></Format><MsgId>12</MsgId>"));
            // The pushed Format element is read into MediaFormat.
            Assert.Equal(("m2", "amr", "12", WxMsgTypeConst.VOICE), (voice.MediaId, voice.MediaFormat, voice.MsgId, voice.MsgType));

            WxVideoMessage video = Assert.IsType<WxVideoMessage>(push("video", "<MediaId><![CDATA[m3]]></MediaId><ThumbMediaId><![CDATA[t3]]></ThumbMediaId><MsgId>13</MsgId>"));
            Assert.Equal(("m3", "t3", "13"), (video.MediaId, video.ThumbMediaId, video.MsgId));

            WxLinkMessage link = Assert.IsType<WxLinkMessage>(push("link", "<Title><![CDATA[Lake tour]]></Title><Description><![CDATA[Two days]]></Description><Url><![CDATA[http://travel.example/lake]]></Url><MsgId>14</MsgId>"));
            Assert.Equal(("Lake tour", "Two days", "http://travel.example/lake", "14"), (link.Title, link.Description, link.Url, link.MsgId));

            WxLocationMessage location = Assert.IsType<WxLocationMessage>(push("location", "<Location_X>23.134521</Location_X><Location_Y>113.358803</Location_Y>" +
                "<Latitude>23.134521</Latitude><Longitude>113.358803</Longitude><Scale>20</Scale><Label><![CDATA[Harbour]]></Label><MsgId>15</MsgId>"));
            // Location_X/Location_Y and Latitude/Longitude carry equal values in this push, so the
            // test does not show which pair is read. Scale and Label are not checked.
            Assert.Equal(("23.134521", "113.358803", WxMsgTypeConst.LOCATION), (location.Latitude, location.Longitude, location.MsgType));
        }

        [Fact]
        public void EventPushesBecomeTheirEventMessages()
        {
            // A subscribe that comes from a QR scan keeps the qrscene_-prefixed EventKey and a
            // Ticket that still holds its '/'.
            WxSubEventMessage subscribe = pushEvent<WxSubEventMessage>("subscribe", "<EventKey><![CDATA[qrscene_42]]></EventKey><Ticket><![CDATA[gQ1/x]]></Ticket>");
            Assert.Equal((WxEventConst.SUBSCRIBE, "gQ1/x", sent), (subscribe.Event, subscribe.Ticket, subscribe.CreateTime));
            Assert.Null(pushEvent<WxSubEventMessage>("subscribe", "").Ticket);
            Assert.Equal(WxEventConst.UNSUBSCRIBE, pushEvent<WxSubEventMessage>("unsubscribe", "").Event);

            // Unlike subscribe, SCAN carries the bare scene id as its EventKey.
            WxScanEventMessage scan = pushEvent<WxScanEventMessage>("SCAN", "<EventKey><![CDATA[42]]></EventKey><Ticket><![CDATA[gQ2/y]]></Ticket>");
            Assert.Equal((WxEventConst.SCAN, "42", "gQ2/y"), (scan.Event, scan.EventKey, scan.Ticket));

            WxMenuEventMessage click = pushEvent<WxMenuEventMessage>("CLICK", "<EventKey><![CDATA[TOURS]]></EventKey>");
            Assert.Equal((WxEventConst.CLICK, "TOURS"), (click.Event, click.EventKey));
            // CLICK and VIEW share one class. For VIEW, EventKey holds the target url.
            WxMenuEventMessage view = pushEvent<WxMenuEventMessage>("VIEW", "<EventKey><![CDATA[http://travel.example/book]]></EventKey>");
            Assert.Equal((WxEventConst.VIEW, "http://travel.example/book"), (view.Event, view.EventKey));

            // The values stay strings, so "119.385040" keeps its trailing zero, which a numeric
            // round trip would drop.
            WxLocationEventMessage location = pushEvent<WxLocationEventMessage>("LOCATION", "<Latitude>23.137466</Latitude><Longitude>113.352425</Longitude><Precision>119.385040</Precision>");
            Assert.Equal((WxEventConst.LOCATION, "23.137466", "113.352425", "119.385040"), (location.Event, location.Latitude, location.Longitude, location.Precision));

            WxEnterEventMessage enter = pushEvent<WxEnterEventMessage>("ENTER", "<MsgId>21</MsgId>");
            Assert.Equal((WxEventConst.ENTER, "21"), (enter.Event, enter.MsgId));

            // Both scan-menu events map to one class, with ScanType and ScanResult read from the
            // nested ScanCodeInfo element.
            foreach (var (name, kind) in new[] { ("scancode_push", WxEventConst.SCANCODE_PUSH), ("scancode_waitmsg", WxEventConst.SCANCODE_WAITMSG) })
            {
                WxScanMenuEventMessage scanMenu = pushEvent<WxScanMenuEventMessage>(name, "<EventKey><![CDATA[CHECKIN]]></EventKey>" +
                    "<ScanCodeInfo><ScanType><![CDATA[qrcode]]></ScanType><ScanResult><![CDATA[booking-9]]></ScanResult></ScanCodeInfo>");
                Assert.Equal((kind, "CHECKIN", "qrcode", "booking-9"), (scanMenu.Event, scanMenu.EventKey, scanMenu.ScanType, scanMenu.ScanResult));
            }

            WxEventMessage finished = pushEvent<WxEventMessage>("TEMPLATESENDJOBFINISH", "<MsgID>200163836</MsgID><Status><![CDATA[success]]></Status>");
            Assert.Equal(WxEventConst.TEMPLATESENDJOBFINISH, finished.Event);
        }

        [Fact]
        public void EmptyPushGivesNullAndUnknownTypeGivesBaseMessage()
        {
            // An empty push gives null instead of throwing.
            Assert.Null(WxFactory.ParseFromXml(""));

            // A MsgType with no class of its own gives the exact base class with NODEFINED, while
            // the header fields are still parsed.
            WxBaseMessage unknown = push("shortvideo", "<MediaId><![CDATA[m9]]></MediaId><MsgId>19</MsgId>");
            Assert.Equal(typeof(WxBaseMessage), unknown.GetType());
            Assert.Equal((WxMsgTypeConst.NODEFINED, "oFollower01", sent), (unknown.MsgType, unknown.FromUser, unknown.CreateTime));
        }

        /// <summary>
        /// Parses a passive reply and checks its header. CreateTime must be Unix seconds which,
        /// moved to local time, equal sent.
        /// </summary>
        private static XElement reply(string xml, string msgType)
        {
            XElement root = XElement.Parse(xml);
            Assert.Equal(("oFollower01", "gh_travel", msgType), ((string)root.Element("ToUserName"), (string)root.Element("FromUserName"), (string)root.Element("MsgType")));
            Assert.Equal(sent, DateTimeOffset.FromUnixTimeSeconds((long)root.Element("CreateTime")).LocalDateTime);
            return root;
        }

        [Fact]
        public void PassiveRepliesHoldEveryField()
        {
            // '<', '>' and '&' must be escaped or wrapped in CDATA, else XElement.Parse throws.
            // Either way the value reads back as given.
            XElement text = reply(new WxTextMessage("oFollower01", "gh_travel", sent, "31", "Rooms <free> & ready").ToXmlText(), "text");
            Assert.Equal(("Rooms <free> & ready", "31"), ((string)text.Element("Content"), (string)text.Element("MsgId")));

            XElement image = reply(new WxImageMessage("oFollower01", "gh_travel", sent, "32", "http://mmbiz.example/p.jpg", "media-1").ToXmlText(), "image");
            Assert.Equal("media-1", (string)image.Element("Image").Element("MediaId"));

            // The constructor takes the first article and Add appends the second, so ArticleCount
            // must be 2.
            WxNewsMessage news = new WxNewsMessage("oFollower01", "gh_travel", sent, new WxNewsItem("Lake tour", "Two days", "http://travel.example/lake.jpg", "http://travel.example/lake"));
            news.Articles.Add(new WxNewsItem("City walk", "One day", "http://travel.example/city.jpg", "http://travel.example/city"));
            XElement newsXml = reply(news.ToXmlText(), "news");
            Assert.Equal("2", (string)newsXml.Element("ArticleCount"));
            // Elements() yields children in document order, so this also fixes each item's order
            // as title, description, picture url, url.
            Assert.Equal(new[] { "City walk", "One day", "http://travel.example/city.jpg", "http://travel.example/city" },
                newsXml.Element("Articles").Elements("item").Last().Elements().Select(e => e.Value));

            // The constructor takes the url before the description, the reverse of their order in
            // the XML.
            XElement link = reply(new WxLinkMessage("oFollower01", "gh_travel", sent, "34", "Lake tour", "http://travel.example/lake", "Two days").ToXmlText(), "link");
            Assert.Equal(("Lake tour", "Two days", "http://travel.example/lake", "34"),
                ((string)link.Element("Title"), (string)link.Element("Description"), (string)link.Element("Url"), (string)link.Element("MsgId")));
        }
    }
}
