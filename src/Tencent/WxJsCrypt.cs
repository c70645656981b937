using System;
using System.Text;
using System.Security.Cryptography;

namespace TravelWXLib.Tencent
{
    /// <summary>
    /// 用于微信网页对接的签名生成
    /// </summary>
    public static class WxJsCrypt
    {
        /// <summary>
        /// JSAPI_Ticket
        /// </summary>
        /// <param name="sTimeStamp"></param>
        /// <param name="jsapiTicket"></param>
        /// <param name="noncestr"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string MergeSortedStrings(string sTimeStamp, string jsapiTicket, string noncestr, string url)
        {
            // Keys appear in ascending order (jsapi_ticket, noncestr, timestamp, url) and values
            // are not encoded. The signature depends on this exact text.
            StringBuilder sb = new StringBuilder(256);
            sb.AppendFormat("jsapi_ticket={0}", jsapiTicket);
            sb.AppendFormat("&noncestr={0}", noncestr);
            sb.AppendFormat("&timestamp={0}", sTimeStamp);
            sb.AppendFormat("&url={0}", url);

            return sb.ToString();
        }

        /// <summary>
        /// The SHA1 signature of rawString, in lower case hex
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        public static string GenarateSha1Sinature(string rawString)
        {
            string result = "";
            try { 
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            
            // Hashed as UTF-8, like the platform; ASCII text gives the same bytes either way.
            byte[] bytes_in = Encoding.UTF8.GetBytes(rawString);
            // The output is 40 lowercase hex characters, and any failure returns an empty string.
            result = BitConverter.ToString(sha1.ComputeHash(bytes_in)).Replace("-", "");

            result = result.ToLower();
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
