namespace TravelWXLib.Models
{
    /// <summary>
    /// Scan-menu event (scancode_push and scancode_waitmsg), with what was scanned.
    /// </summary>
    public class WxScanMenuEventMessage
        : WxEventMessage
    {
        public string EventKey { get; set; }
        public string ScanType { get; set; }
        public string ScanResult { get; set; }
    }
}
