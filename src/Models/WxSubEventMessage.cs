/*
 * Subscribe or unsubscribe event; Ticket stays null when the push has none.
 */
namespace TravelWXLib.Models
{
    public class WxSubEventMessage
        : WxEventMessage
    {
        public string Ticket { get; set; }
    }
}
