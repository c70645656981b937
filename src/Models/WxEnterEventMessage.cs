/*
 * Enter event that also keeps the MsgId read from the XML.
 */
namespace TravelWXLib.Models
{
    public class WxEnterEventMessage
        : WxEventMessage
    {
        public string MsgId { get; set; }
    }
}
