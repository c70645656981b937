/*
 * Sends requests to the platform's HTTP API with RestSharp, building a new RestClient for each
 * call against a base under the root read from WX_API_URL. The typed Execute<T> deserializes the
 * reply into T and throws WxHttpException when RestSharp reports an error. The untyped Execute
 * does not check the error. Instead it turns a JSON object reply into a flat list of key/value
 * pairs via parseCodeArray, writes the URL, the timing, the error and the content to Trace, and
 * returns a ResponseResult. The per-endpoint methods only build a RestRequest and pick one of
 * these two paths.
 */
using System;
using System.Collections.Generic;

using RestSharp;
using System.Diagnostics;

using TravelWXLib.Models;

namespace TravelWXLib
{
    class WxHttpClient : IDisposable
    {
        // The platform API's root comes from the WX_API_URL setting, read once.
        private static String BaseApiUrl = Environment.GetEnvironmentVariable("WX_API_URL") ?? "https://api.weixin.qq.com/";
        private static String BaseBinUrl = BaseApiUrl + "cgi-bin/";
        private static String BaseSnsUrl = BaseApiUrl + "sns/";

        /// <summary>
        /// parseCodeArray strips this double quote from keys and values.
        /// </summary>
        private const string quote = "\"";

        internal WxHttpClient()
        {
        }





        #region  --基础接口方法--
        /// <summary>
        /// Builds a fresh client per call, rooted at the cgi-bin base. The menu and access-token
        /// calls use this path.
        /// </summary>
        internal T Execute<T>(RestRequest request) where T : new()
        {
            var client = new RestClient();
            client.BaseUrl =new Uri(BaseBinUrl);



            IRestResponse<T> response = client.Execute<T>(request);

            if (response.ErrorException != null)
            {
                // ErrorException covers failures that RestSharp reports, not error codes inside
                // the platform's reply body.
                throw new WxHttpException("Error retrieving response.  Check inner details for more info.", response.ErrorException);
            }

            return response.Data;
        }

        internal ResponseResult Execute(RestRequest request)
        {
            // Defaults to the cgi-bin base; the sns call passes BaseSnsUrl through the other
            // overload.
            return Execute(request, BaseBinUrl);
        }

        internal ResponseResult Execute(RestRequest request, string baseUrl)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            var client = new RestClient();
            client.BaseUrl = new Uri(baseUrl);


            IRestResponse response = client.Execute(request);

            ResponseResult result = new ResponseResult();

            // Parsing needs a known positive length and a body starting with {. Otherwise codes is
            // left as the new ResponseResult sets it.
            if (response.ContentLength > 0 && response.Content.StartsWith("{"))
            {
                result.codes = parseCodeArray(response.Content);
            }

            string urlParameter = string.Empty;
            // Rebuilds a query from request.Parameters for the log only; the Resource path and its
            // inline query, such as access_token, are left out. For the sns call it yields
            // ?appid=wx1&secret=***&code=abc&grant_type=authorization_code.
            if (request.Parameters != null && request.Parameters.Count > 0)
            {
                urlParameter = "?";
                foreach (var item in request.Parameters)
                {
                    // The first pair follows the ? directly, and each later pair gets a leading &.
                    if (!urlParameter.EndsWith("?"))
                    {
                        urlParameter += "&";
                    }
                    urlParameter += item.Name + "=" + (item.Name == "secret" ? "***" : item.Value);
                }
            }


            Trace.WriteLine(string.Format("Url={0}\r\n Elapsed={1}, \r\n Error:{2},{3}, \r\nContent={4}",
                baseUrl + urlParameter, sw.ElapsedMilliseconds,
                response.ErrorMessage, response.ErrorException, response.Content));
            sw.Stop();
            return result;
        }
        #endregion


        #region  --Menu--
        internal ResponseResult PostMenuCreate(string access_token,string menuText)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new StringAsJsonSerializer();

            request.Resource = string.Format("menu/create?access_token={0}", access_token);
            // With StringAsJsonSerializer set, AddJsonBody sends menuText verbatim instead of
            // serializing it as a JSON string value.
            request.AddJsonBody(menuText);

            // Takes the typed path, so RestSharp deserializes the reply rather than
            // parseCodeArray, and errors are thrown.
            return Execute<ResponseResult>(request);
        } 

        #endregion

        internal AccessTokenResult GetWXAccessTokenResult(string appId, string secret)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.GET;
            // appid and secret sit inline in the Resource, not as request parameters.
            request.Resource = string.Format("token?grant_type=client_credential&appid={0}&secret={1}", appId, secret);

            return Execute<AccessTokenResult>(request);
        }

        #region  --QrCode--
        internal ResponseResult postQRCodeLimitTicket(string access_token, int sceneId)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.Resource = string.Format("qrcode/create?access_token={0}", access_token);

            WxQrcodeParameter param = new WxQrcodeParameter();
            param.action_name = "QR_LIMIT_SCENE";

            // scene_id is the only scene field set, and there is no expire_seconds, unlike the
            // QR_SCENE request below.
            param.action_info.scene.scene_id = sceneId;

            // No custom serializer is set here, so RestSharp's own JSON serializer turns the
            // WxQrcodeParameter object into the body.
            request.AddJsonBody(param);

            return Execute(request);
        } 



        /// <summary>
        /// 获取门店现场的临时二维码
        /// 30分钟
        /// </summary>
        /// <returns></returns>
        internal ResponseResult postQRCodeTemporaryTicket(string access_token, int sceneId, int expireSeconds)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.Resource = string.Format("qrcode/create?access_token={0}", access_token);

            WxQrcodeParameter param = new WxQrcodeParameter();
            param.action_name = "QR_SCENE";
            // expire_seconds is set only for this QR_SCENE request.
            param.expire_seconds = expireSeconds;
            param.action_info.scene.scene_id = sceneId;

            request.AddJsonBody(param);
            // Same base as the single-argument Execute, which would pick BaseBinUrl anyway.
            return Execute(request, BaseBinUrl);
        }






        #endregion

        #region  --OpenId Oauth--





        internal ResponseResult fetchWeixinUserInfo(string access_token, string openId)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.GET;

            // lang is fixed to zh_CN.
            request.Resource = string.Format("user/info?access_token={0}&openid={1}&lang=zh_CN", access_token, openId);
            return Execute(request);
        }


        internal ResponseResult fetchWeixinOpenId(string appId, string secret, string code)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.GET;
            request.Resource = "oauth2/access_token";
            // Added as parameters, so they go into the GET query and appear in the trace, with the
            // secret masked.
            request.AddParameter("appid", appId);
            request.AddParameter("secret", secret);
            request.AddParameter("code", code);
            request.AddParameter("grant_type", "authorization_code");

            // Uses the sns base rather than cgi-bin.
            return Execute(request, BaseSnsUrl);
        } 
        #endregion





        #region  --微信消息推送--
        internal ResponseResult postMessage(string access_token, string openId, string jsonText)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new StringAsJsonSerializer();


            request.Resource = string.Format("message/custom/send?access_token={0}", access_token);
            // Only jsonText reaches the request; the openId argument is not sent.
            request.AddJsonBody(jsonText);
            return Execute(request);
        }
        internal ResponseResult postMessage(string access_token, string templateId, string openId, string jsonText)
        {
            RestRequest request = new RestRequest();
            request.Method = Method.POST;
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new StringAsJsonSerializer();


            request.Resource = string.Format("message/template/send?access_token={0}", access_token);
            // templateId and openId are not added either, so jsonText alone forms the body sent to
            // template send.
            request.AddJsonBody(jsonText);
            return Execute(request);
        }
        #endregion


        /// <summary>
        /// Splits a flat JSON object into key/value pairs without a JSON parser. For example,
        /// {"errcode":0,"errmsg":"ok"} yields errcode=0 and errmsg=ok, with every value kept as a
        /// string.
        /// </summary>
        private List<KeyValuePair<string, string>> parseCodeArray(string content)
        {
            List<KeyValuePair<string, string>> codes = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrWhiteSpace(content))
            {
                return codes;
            }

            // Trailing whitespace or a newline after } counts as not an object and yields an empty
            // list.
            if (!content.StartsWith("{") || !content.EndsWith("}"))
            {
                return codes;
            }
            // Splitting on every comma flattens nested objects and cuts any value that itself
            // contains a comma. Pieces without a colon are dropped.
            string[] codeArray = content.Split(',');

            foreach (string s in codeArray)
            {
                int pos = s.IndexOf(':');
                if (pos < 0)
                {
                    continue;
                }
                string[] pairs = new string[2] { s.Substring(0, pos), s.Substring(pos + 1) };
                // Quotes and braces are removed, but JSON escapes stay, so a ticket keeps any \/
                // it had.
                pairs[0] = pairs[0].Replace(quote, "").Replace("{", "").Replace("}", "");
                pairs[1] = pairs[1].Replace(quote, "").Replace("{", "").Replace("}", "");

                codes.Add(new KeyValuePair<string, string>(pairs[0], pairs[1]));
            }
            return codes;
        }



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
