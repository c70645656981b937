/*
 * Holds the ticket, the lifetime in seconds and the url returned for a QR code request. The
 * constructor starts them at empty or zero, never null.
 */
namespace TravelWXLib.Models
{
    /// <summary>
    /// 获取微信二维码的返回值。
    /// </summary>
    public class QRTicketResult
    {
        /// <summary>
        /// 二维码的ticket，转换URL时，若ticket中有\/这样的斜杠需要转换，否则会因转义异常导致请求不到二维码。
        /// </summary>
        public string ticket { get; set; }
        public int expire_seconds { get; set; }
        public string url { get; set; }

        public QRTicketResult()
        {
            ticket = string.Empty;
            expire_seconds = 0;
            url = string.Empty;
        }
    }
}
