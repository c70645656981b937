/*
 * Scan event with the key and the ticket, both of which the factory requires.
 */
namespace TravelWXLib.Models
{
    public class WxScanEventMessage
        : WxEventMessage
    {
        public string EventKey { get; set; }
        public string Ticket { get; set; }
    }
}
