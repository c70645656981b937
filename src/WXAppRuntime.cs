/*
 * Caches the access token and the jsapi ticket in Redis under per-app keys of the form
 * AppId:{id}:..., and goes to the platform only when a value is missing or a refetch is forced.
 * Each platform call goes through a fresh WxHttpClient. The app id and secret come from the
 * instance's appInfo, which is fixed at construction. The jsapi ticket needs an access token, so
 * callers get one from GetAccessToken first and pass it in, as they also do for the menu, QR code,
 * user info and message calls. getOAuthRedirectUri is static and reads the shared WxAppInfo
 * instead, so it follows the app most recently passed to the constructor.
 */
using System;
using RestSharp;
using System.Web;

using TravelExternals.Redis;
using StackExchange.Redis;
using TravelWXLib.Models;

namespace TravelWXLib
{
    /// <summary>
    /// Caches tokens in Redis and calls the platform API for the app it was made with.
    /// </summary>
    public class WXAppRuntime : IDisposable
    {
        /// <summary>
        /// This is static: getOAuthRedirectUri reads it, and a parameterless instance takes the app
        /// it holds when that instance is made.
        /// </summary>
        public static AppInfoModel WxAppInfo = AppInfoModel.GetInstance();

        /// <summary>
        /// The app this instance works for; its Redis keys and secret come from here.
        /// </summary>
        private readonly AppInfoModel appInfo;

        public WXAppRuntime()
        {
            appInfo = WxAppInfo;
        }

        public WXAppRuntime(AppInfoModel wxAppInfo)
        {
            // Also sets the shared static that getOAuthRedirectUri and later parameterless
            // instances read; instances made before keep their own app.
            WxAppInfo = wxAppInfo;
            appInfo = wxAppInfo;
        }

        #region  --AccessToken--
        public string GetAccessToken(bool forceFetch = false)
        {

            RedisContext rdsContext = RedisContext.GetDefaultContext();
            // For app id wx1 the key is AppId:wx1:token. SaveAccessToken writes the same key, so
            // either method can fill the cache that this one reads.
            string tokenKey = string.Format("AppId:{0}:token", appInfo.AppId);

            string token = rdsContext.Client.StringGet(tokenKey);

            // A missing key reads back as null, so the first call for an app fetches. forceFetch
            // refetches even when a cached token exists.
            if (forceFetch || string.IsNullOrEmpty(token))
            {
                token = FetchAccessToken();

                // An empty result is not cached, so a failed fetch is retried on the next call
                // instead of being served for 110 minutes.
                if (!string.IsNullOrEmpty(token))
                    rdsContext.Client.StringSet(tokenKey, token, TimeSpan.FromMinutes(110.0));
            }
            return token;
        }

        /// <summary>
        /// Always calls the platform and never reads or writes Redis. Returns an empty string when
        /// no result object comes back, and transport errors from the typed request surface as
        /// WxHttpException.
        /// </summary>
        public string FetchAccessToken()
        {
            string token = string.Empty;
            AccessTokenResult result = fetchNextAccessToken();

            if (result != null)
            {
                token = result.access_token;
            }
            return token;
        }

        /// <summary>
        /// Stores a token obtained elsewhere under the key GetAccessToken reads, for expiryMinutes
        /// (default 110). A null or empty token is ignored.
        /// </summary>
        public void SaveAccessToken(string access_token, int expiryMinutes = 110)
        {
            if (!string.IsNullOrEmpty(access_token))
            {
                RedisContext redisContext = new RedisContext();
                string tokenKey = string.Format("AppId:{0}:token", appInfo.AppId);

                redisContext.Client.StringSet(tokenKey, access_token, expiry: TimeSpan.FromMinutes(expiryMinutes));
            }
        }
        #endregion

        #region --JsApi Ticket--
        /// <summary>
        /// Works like SaveAccessToken, but for the AppId:{id}:jsapi_token key that GetJsApiToken
        /// reads.
        /// </summary>
        public void SaveJsApiToken(string jsapi_token, int expiryMinutes = 110)
        {
            if (!string.IsNullOrEmpty(jsapi_token))
            {
                RedisContext redisContext = new RedisContext();
                string tokenKey = string.Format("AppId:{0}:jsapi_token", appInfo.AppId);

                redisContext.Client.StringSet(tokenKey, jsapi_token, expiry: TimeSpan.FromMinutes(expiryMinutes));
            }
        }

        /// <summary>
        /// 获取jsapi_token
        /// </summary>
        /// <param name="access_token"></param>
        /// <param name="forceFetch"></param>
        /// <returns></returns>
        public string GetJsApiToken(string access_token, bool forceFetch = false)
        {
            // Mirrors GetAccessToken. A cached ticket is returned as is; a missing one, or
            // forceFetch, triggers a fetch with the given access_token, and only a non-empty
            // ticket is cached, for 110 minutes.
            RedisContext rdsContext = new RedisContext();
            string tokenKey = string.Format("AppId:{0}:jsapi_token", appInfo.AppId);

            string jsTokenstr = rdsContext.Client.StringGet(tokenKey);

            if (forceFetch || string.IsNullOrEmpty(jsTokenstr))
            {
                jsTokenstr = FetchJsApiToken(access_token);

                if (!string.IsNullOrEmpty(jsTokenstr))
                    rdsContext.Client.StringSet(tokenKey, jsTokenstr, expiry: TimeSpan.FromMinutes(110.0));
            }
            return jsTokenstr;
        }
        public string FetchJsApiToken(string access_token)
        {
            ResponseResult result = fetchNextJsApiToken(access_token);

            // The ticket is the value under the key ticket, taken from WxHttpClient's flat
            // key/value split of the reply body.
            return result.GetCodeValue("ticket");
        }
        
        #endregion



        #region ==签名相关==

        /// <summary>
        /// 获取签名
        /// </summary>
        /// <returns></returns>
        public string GetSignature()
        {
            RedisContext redisContext = new RedisContext();
            string tokenKey = string.Format("AppId:{0}:signature", appInfo.AppId);

            // Returns whatever SaveSignature last stored for this app, read straight from Redis
            // with no fetch behind it.
            return redisContext.Client.StringGet(tokenKey);
        }

        /// <summary>
        ///保存签名 
        /// </summary>
        /// <param name="signature"></param>
        public void SaveSignature(string signature)
        {
            RedisContext redisContext = new RedisContext();
            string tokenKey = string.Format("AppId:{0}:signature", appInfo.AppId);

            // No expiry is passed, so the signature stays until it is overwritten or removed.
            redisContext.Client.StringSet(tokenKey, signature);
        }
        #endregion


        #region  --wxMenu--
        public ResponseResult PostMenuCreate(string access_token, string menucontext)
        {
            WxHttpClient httpClient = new WxHttpClient();
            // menucontext must already be JSON text. It is sent verbatim, and the reply is
            // deserialized into ResponseResult.
            return httpClient.PostMenuCreate(access_token, menucontext);
        } 
        #endregion

        #region  --QRcode--
        public ResponseResult fetchQRCodeLimitTicket(string access_token, int sceneId)
        {
            WxHttpClient httpClient = new WxHttpClient();
            // Requests a scene QR code with action QR_LIMIT_SCENE, which carries no
            // expire_seconds.
            return httpClient.postQRCodeLimitTicket(access_token, sceneId);
        }


        /// <summary>
        /// 生成临时二维码
        /// </summary>
        /// <param name="access_token"></param>
        /// <param name="sceneId"></param>
        /// <param name="expireSeconds"></param>
        /// <returns></returns>
        public ResponseResult fetchQRCodeTemporaryTicket(string access_token, int sceneId, int expireSeconds = 1800)
        {
            WxHttpClient httpClient = new WxHttpClient();

            // The default of 1800 seconds is 30 minutes; the request uses action QR_SCENE with
            // this lifetime.
            return httpClient.postQRCodeTemporaryTicket(access_token, sceneId, expireSeconds);
        } 
        #endregion


        #region  --OpenId--

        public ResponseResult fetchWeixinUserInfo(string access_token, string openId)
        {
            WxHttpClient httpClient = new WxHttpClient();

            return httpClient.fetchWeixinUserInfo(access_token, openId);
        }

        public string fetchWeixinOpenId(string code)
        {
            string openId = string.Empty;
            using (WxHttpClient httpClient = new WxHttpClient())
            {
                // Exchanges the OAuth code, together with this app's id and secret, at the sns
                // endpoint and keeps only the openid value from the reply.
                openId = httpClient.fetchWeixinOpenId(appInfo.AppId, appInfo.AppSecret, code).GetCodeValue("openid");
            }

            return openId;
        }

        #endregion



        #region  --消息推送--
        /// <summary>
        /// 推送文本消息
        /// </summary>
        /// <param name="access_token"></param>
        /// <param name="openId"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool PostMessage(string access_token, string openId, WxTextMessage text)
        {
            // The message builds its own JSON with openId inside, so the string overload can send
            // it unchanged.
            string jsonText = text.ToJsonText(openId);

            return PostMessage(access_token, openId, jsonText);
        }

        public bool PostMessage(string access_token, string openId, WxNewsMessage message)
        {
            string jsonText = message.ToJsonText(openId);

            return PostMessage(access_token, openId, jsonText);
        }

        public bool PostMessage(string access_token, string openId, string jsonText)
        {
            WxHttpClient httpClient = new WxHttpClient();

            // jsonText is sent unchanged and openId is not added here, so the body must already
            // name the recipient. True only when the platform answers errcode 0.
            return httpClient.postMessage(access_token, openId, jsonText).GetCodeValue("errcode") == "0";
        }

        public bool PostMessage(string access_token, string openId, string jsonText, string templateId)
        {
            WxHttpClient httpClient = new WxHttpClient();

            // Goes to the template send endpoint with only jsonText in the request, so the
            // template id and the recipient must already be inside it. Returns true only for
            // errcode 0.
            return httpClient.postMessage(access_token, templateId, openId, jsonText).GetCodeValue("errcode") == "0";
        }
        #endregion





        #region  --Uri--
        /// <summary>
        /// Oauth2.0 验证Url
        /// </summary>
        /// <returns></returns>
        public static string getOAuthRedirectUri(string uri, string state, string scope ="snsapi_base")
        {
            return string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope={2}&state={3}&connect_redirect=1#wechat_redirect",
            WxAppInfo.AppId, HttpUtility.UrlEncode(uri), scope, state);
        }


        #endregion


        #region  --fetchAccessToken--
        ResponseResult fetchNextJsApiToken(string access_token)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.GET;
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new StringAsJsonSerializer();
            // A GET with the token in the query; the relative path resolves against the cgi-bin
            // base that Execute(request) uses.
            request.Resource = string.Format("ticket/getticket?access_token={0}&type=jsapi", access_token);

            WxHttpClient httpClient = new WxHttpClient();
            return httpClient.Execute(request);
        }

        AccessTokenResult fetchNextAccessToken()
        {
            WxHttpClient httpClient = new WxHttpClient();

            // Uses the typed Execute<T>, so the body is deserialized into AccessTokenResult and a
            // transport error is thrown as WxHttpException.
            return httpClient.GetWXAccessTokenResult(appInfo.AppId, appInfo.AppSecret);
        }
        #endregion



        public void Dispose(bool disposing)
        {


        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
