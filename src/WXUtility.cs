using System;
using System.Web;

namespace TravelWXLib
{
    public static class WXUtility
    {
        public static string TicketEncode(string ticket)
        {
            // The JSON-escaped "\/" becomes "/" before the whole ticket is URL-encoded, so a\/b+c=
            // becomes a%2fb%2bc%3d.
            return UrlEncode(ticket.Replace("\\/", "/"));
        }

        public static string TicketDecode(string ticket)
        {
            // Restores the JSON-escaped form "\/", not a plain "/", and unescapes the rest.
            return Uri.UnescapeDataString(ticket.Replace("%2f", "\\/"));
        }

        public static string getShowQrcodeUrl(string ticket)
        {
            return string.Format("https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket={0}", TicketEncode(ticket));
        }

        public static string UrlDecode(string url)
        {
            // The escaped slash becomes "/" before decoding.
            return HttpUtility.UrlDecode(url.Replace("\\/", "/"));
        }

        public static string UrlEncode(string url)
        {
            return HttpUtility.UrlEncode(url);
        }
    }
}
