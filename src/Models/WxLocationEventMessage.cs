namespace TravelWXLib.Models
{
    /// <summary>
    /// Location event; the factory fills Latitude, Longitude and Precision.
    /// </summary>
    public class WxLocationEventMessage
        : WxEventMessage
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Precision { get; set; }
    }
}
