namespace TravelWXLib.Models
{
    /// <summary>
    /// Scan-menu event; ScanType is never filled by the factory.
    /// </summary>
    public class WxScanMenuEventMessage
        : WxEventMessage
    {
        public string EventKey { get; set; }
        public string ScanType { get; set; }
        public string ScanResult { get; set; }
    }
}
