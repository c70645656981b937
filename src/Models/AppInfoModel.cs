/*
 * Holds one account's id, secret, AES key and server token, plus the fixed application and
 * corporation names. GetInstance builds a new object from the values written in the code on every
 * call. AccessToken and JsApiToken always start empty, so callers must fill them later.
 */
namespace TravelWXLib.Models
{
    public class AppInfoModel
    {
        public string ServerToken { get; set; }
        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public string AccessToken { get; set; }
        public string EncodingAESKey { get; set; }
        public string JsApiToken { get; set; }
        public static string ApplicationName { get { return _applicationName; } }
        private static readonly string _applicationName = "示例旅游";
        public static string CorporationName { get { return _corporationName; } }
        private static readonly string _corporationName = "示例旅游";

        /// <summary>
        /// The parameterless form leaves AppId, AppSecret and EncodingAESKey empty, but ServerToken
        /// is still set by the main constructor.
        /// </summary>
        public AppInfoModel() : this(string.Empty, string.Empty, string.Empty) { }
        public AppInfoModel(string appId, string secret, string encodingAESKey = "")
        {
            ServerToken = "YOUR_SERVER_TOKEN";//约定token
            AppId = appId;
            AppSecret = secret;
            AccessToken = string.Empty;
            EncodingAESKey = encodingAESKey;
            JsApiToken = string.Empty;
        }

        public static AppInfoModel GetInstance()
        {
            return new AppInfoModel("YOUR_APP_ID", "YOUR_APP_SECRET", "YOUR_ENCODING_AES_KEY");
        }
    }
}
