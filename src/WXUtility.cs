using System;
using System.Web;

namespace TravelWXLib
{
    public static class WXUtility
    {
        public static string TicketEncode(string ticket)
        {
            // "\/" is replaced before "/", because the other order would leave "\%2f". For
            // example, a\/b/c becomes a%2fb%2fc.
            return ticket.Replace("\\/", "%2f").Replace("/", "%2f");
        }

        public static string TicketDecode(string ticket)
        {
            // Restores the JSON-escaped form "\/", not a plain "/".
            return ticket.Replace("%2f", "\\/");
        }

        public static string getShowQrcodeUrl(string ticket)
        {
            string url = string.Format("https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket={0}", WXUtility.TicketEncode(ticket));
            return url;
        }

        public static string UrlDecode(string url)
        {
            // The escaped slash becomes "/" before decoding.
            string retUrl = HttpUtility.UrlDecode(url.Replace("\\/", "/"));
            return retUrl;
        }

        public static string UrlEncode(string url)
        {
            string retUrl = HttpUtility.UrlEncode(url);
            return retUrl;
        }
    }
}
