/*
 * Declares the message-type and event enums and converts between them and their upper-case names
 * through two static maps, built once under a lock on the first conversion. Each conversion calls
 * loadMap first, then scans the map's entries in order. Lookups by name ignore case and fall back
 * to NODEFINED or NOEVENT, and the reverse lookup for an event falls back to an empty string.
 * WxFactory uses the name lookups to classify incoming XML.
 */
using System;
using System.Collections.Generic;

namespace TravelWXLib.Models
{    
    public enum WxMsgTypeConst
    {
        NODEFINED, TEXT, IMAGE, NEWS, VIDEO, VOICE, LINK, LOCATION, EVENT
    }

    public enum WxEventConst
    {
        NOEVENT, SUBSCRIBE, UNSUBSCRIBE, ENTER, SCAN, LOCATION, CLICK, VIEW, SCANCODE_PUSH, SCANCODE_WAITMSG, PIC_SYSPHOTO, PIC_PHOTO_OR_ALBUM, PIC_WEIXIN, LOCATION_SELECT, TEMPLATESENDJOBFINISH
    }


    public static class WxEventConstExtersions
    {
        /// <summary>
        /// Both maps stay null until loadMap runs. They are filled together, so checking msgTypeMap
        /// alone tells whether eventMap exists too.
        /// </summary>
        static Dictionary<WxEventConst, string> eventMap = null;
        static Dictionary<WxMsgTypeConst, string> msgTypeMap = null;

        static object _locker = new object();

        /// <summary>
        /// Takes the lock on every call, not just the first, so a second caller waits until both
        /// maps are fully filled. Later calls find msgTypeMap set and do nothing.
        /// </summary>
        static void loadMap()
        {
            lock (_locker)
            {
                if (msgTypeMap == null)
                {
                    msgTypeMap = new Dictionary<WxMsgTypeConst, string>();
                    // NEWS and NODEFINED have no entry, so toWxMsgTypeConst never returns NEWS.
                    msgTypeMap.Add(WxMsgTypeConst.TEXT, "TEXT");
                    msgTypeMap.Add(WxMsgTypeConst.IMAGE, "IMAGE");
                    msgTypeMap.Add(WxMsgTypeConst.VIDEO, "VIDEO");
                    msgTypeMap.Add(WxMsgTypeConst.VOICE, "VOICE");
                    msgTypeMap.Add(WxMsgTypeConst.LINK, "LINK");
                    msgTypeMap.Add(WxMsgTypeConst.LOCATION, "LOCATION");
                    msgTypeMap.Add(WxMsgTypeConst.EVENT, "EVENT");

                    eventMap = new Dictionary<WxEventConst, string>();
                    eventMap.Add(WxEventConst.NOEVENT, "NOEVENT");
                    eventMap.Add(WxEventConst.SUBSCRIBE, "SUBSCRIBE");
                    eventMap.Add(WxEventConst.UNSUBSCRIBE, "UNSUBSCRIBE");
                    eventMap.Add(WxEventConst.ENTER, "ENTER");
                    eventMap.Add(WxEventConst.SCAN, "SCAN");
                    eventMap.Add(WxEventConst.LOCATION, "LOCATION");
                    eventMap.Add(WxEventConst.CLICK, "CLICK");
                    eventMap.Add(WxEventConst.VIEW, "VIEW");

                    eventMap.Add(WxEventConst.SCANCODE_PUSH, "SCANCODE_PUSH");
                    eventMap.Add(WxEventConst.SCANCODE_WAITMSG, "SCANCODE_WAITMSG");
                    eventMap.Add(WxEventConst.PIC_SYSPHOTO, "PIC_SYSPHOTO");
                    eventMap.Add(WxEventConst.PIC_PHOTO_OR_ALBUM, "PIC_PHOTO_OR_ALBUM");
                    eventMap.Add(WxEventConst.PIC_WEIXIN, "PIC_WEIXIN");
                    eventMap.Add(WxEventConst.TEMPLATESENDJOBFINISH, "TEMPLATESENDJOBFINISH");

                    // LOCATION_SELECT has no entry, so its name maps to NOEVENT and toWxEventName
                    // returns an empty string for it: its push carries SendLocationInfo, not the
                    // Latitude that parseLocationEventMessage requires.

                }
            }
        }


        /// <summary>
        /// Scans the entries instead of indexing the dictionary, so an event with no entry yields
        /// an empty string instead of throwing.
        /// </summary>
        public static string toWxEventName(this WxEventConst eventNo)
        {
            loadMap();

            foreach (var kv in eventMap)
                if (kv.Key == eventNo)
                    return kv.Value;

            return string.Empty;
        }

        /// <summary>
        /// For example, "click" and "CLICK" both give CLICK. A null or unknown name matches
        /// nothing, because string.Equals returns false for null, and gives NOEVENT.
        /// </summary>
        public static WxEventConst toWxEventConst(this string wxEventName)
        {
            loadMap();

            foreach (var kv in eventMap)
                if (kv.Value.Equals(wxEventName, StringComparison.OrdinalIgnoreCase))
                    return kv.Key;

            return WxEventConst.NOEVENT;
        }

        public static WxMsgTypeConst toWxMsgTypeConst(this string wxMsgTypeName)
        {
            loadMap();

            foreach (var kv in msgTypeMap)
                if (kv.Value.Equals(wxMsgTypeName, StringComparison.OrdinalIgnoreCase))
                    return kv.Key;

            // Unknown names become NODEFINED, so an unrecognised message is parsed as a base message.
            return WxMsgTypeConst.NODEFINED;
        }
    }
}
