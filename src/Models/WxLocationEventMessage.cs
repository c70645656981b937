namespace TravelWXLib.Models
{
    /// <summary>
    /// Precision is never filled by the factory.
    /// </summary>
    public class WxLocationEventMessage
        : WxEventMessage
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Precision { get; set; }
    }
}
