/*
 * Location message whose coordinates and precision are kept as raw text; the constructor sets
 * MsgType to LOCATION.
 */
namespace TravelWXLib.Models
{
    public class WxLocationMessage
        : WxBaseMessage
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Precision { get; set; }

        public WxLocationMessage() { this.MsgType = WxMsgTypeConst.LOCATION; }
    }
}
