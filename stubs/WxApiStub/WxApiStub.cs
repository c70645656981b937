// A stand-in for the WeChat platform API (api.weixin.qq.com), for runs and tests on this machine.
// It answers on loopback the calls TravelWXLib makes, in the platform's compact JSON, and checks
// each request against what it issued: access tokens, login codes, and the account's followers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace WxApiStub
{
    public class WxApiStub
    {
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener listener = new HttpListener();
        private readonly string basePath, appId, secret;
        private readonly Dictionary<string, string> followers;
        private readonly HashSet<string> accessTokens = new HashSet<string>();
        // login code -> { openid, scope }, each exchanged once
        private readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>();

        /// <summary>
        /// What the stand-in has been sent: every request counts; menus and messages are kept as
        /// their JSON text, QR codes as ticket -> scene id.
        /// </summary>
        public int Requests;
        public List<string> Menus = new List<string>();
        public List<string> Messages = new List<string>();
        public Dictionary<string, int> QrScenes = new Dictionary<string, int>();

        public WxApiStub(string prefix, string appId, string secret, Dictionary<string, string> followers)
        {
            listener.Prefixes.Add(prefix);
            this.basePath = new Uri(prefix).AbsolutePath;
            this.appId = appId;
            this.secret = secret;
            this.followers = followers;
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> followers = new Dictionary<string, string>();
            for (int i = 3; i < args.Length; i++)
                followers[args[i].Split('=')[0]] = args[i].Substring(args[i].IndexOf('=') + 1);

            new WxApiStub(args[0], args[1], args[2], followers).Start();
            Console.WriteLine("WxApiStub, a stand-in for the WeChat platform API, listens on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }

                Requests++;
                try { handle(ctx); }
                // A body that is not the JSON the call needs gets the platform's format error.
                catch (Exception) { answer(ctx, new { errcode = 47001, errmsg = "data format error" }); }
            }
        }

        private void handle(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            string path = ctx.Request.Url.AbsolutePath.Substring(basePath.Length);
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();

            if (path == "cgi-bin/token")
            {
                // The grant_type parameter is never checked here, while the platform requires
                // grant_type=client_credential on this call.
                if (q["appid"] != appId)
                    answer(ctx, new { errcode = 40013, errmsg = "invalid appid" });
                else if (q["secret"] != secret)
                    answer(ctx, new { errcode = 40125, errmsg = "invalid appsecret" });
                else
                {
                    string token = newId();
                    accessTokens.Add(token);
                    answer(ctx, new { access_token = token, expires_in = 7200 });
                }
                return;
            }

            // Stands in for the follower's consent: the openid parameter names who consents.
            if (path == "connect/oauth2/authorize")
            {
                if (q["appid"] != appId || !followers.ContainsKey(q["openid"] ?? ""))
                {
                    answer(ctx, new { errcode = 40003, errmsg = "invalid openid" });
                    return;
                }
                string code = newId();
                codes[code] = new[] { q["openid"], q["scope"] };
                string uri = q["redirect_uri"];
                ctx.Response.Redirect(uri + (uri.Contains("?") ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(q["state"] ?? ""));
                ctx.Response.Close();
                return;
            }

            if (path == "sns/oauth2/access_token")
            {
                string[] grant;
                if (q["appid"] != appId || q["secret"] != secret)
                    answer(ctx, new { errcode = 40125, errmsg = "invalid appsecret" });
                else if (q["code"] == null || !codes.Remove(q["code"], out grant))
                    answer(ctx, new { errcode = 40029, errmsg = "invalid code" });
                else
                    answer(ctx, new { access_token = newId(), expires_in = 7200, refresh_token = newId(), openid = grant[0], scope = grant[1] });
                return;
            }

            if (!accessTokens.Contains(q["access_token"] ?? ""))
            {
                answer(ctx, new { errcode = 40001, errmsg = "invalid credential" });
                return;
            }

            switch (path)
            {
                case "cgi-bin/ticket/getticket":
                    answer(ctx, new { errcode = 0, errmsg = "ok", ticket = newId(), expires_in = 7200 });
                    break;

                case "cgi-bin/menu/create":
                    // Any non-empty button array is accepted here. The platform also rejects a
                    // menu with more than three top-level buttons.
                    if (JsonNode.Parse(body)["button"] is JsonArray buttons && buttons.Count > 0)
                    {
                        Menus.Add(body);
                        answer(ctx, new { errcode = 0, errmsg = "ok" });
                    }
                    else
                        answer(ctx, new { errcode = 40016, errmsg = "invalid button size" });
                    break;

                case "cgi-bin/qrcode/create":
                    JsonNode qr = JsonNode.Parse(body);
                    string ticket = "gQ" + newId() + "/" + newId();
                    QrScenes[ticket] = (int)qr["action_info"]["scene"]["scene_id"];
                    string url = "http://weixin.qq.com/q/" + newId();
                    if ((string)qr["action_name"] == "QR_LIMIT_SCENE")
                        answer(ctx, new { ticket, url });
                    else
                        answer(ctx, new { ticket, expire_seconds = (int?)qr["expire_seconds"] ?? 60, url });
                    break;

                case "cgi-bin/user/info":
                    string nickname;
                    if (followers.TryGetValue(q["openid"] ?? "", out nickname))
                        answer(ctx, new { subscribe = 1, openid = q["openid"], nickname });
                    else
                        answer(ctx, new { errcode = 40003, errmsg = "invalid openid" });
                    break;

                case "cgi-bin/message/custom/send":
                case "cgi-bin/message/template/send":
                    JsonNode msg = JsonNode.Parse(body);
                    bool template = path.EndsWith("template/send");
                    if (!followers.ContainsKey((string)msg["touser"] ?? ""))
                        answer(ctx, new { errcode = 40003, errmsg = "invalid openid" });
                    else if (template && string.IsNullOrEmpty((string)msg["template_id"]))
                        answer(ctx, new { errcode = 40037, errmsg = "invalid template_id" });
                    else
                    {
                        Messages.Add(body);
                        Console.WriteLine("message: " + body);
                        if (template)
                            answer(ctx, new { errcode = 0, errmsg = "ok", msgid = Random.Shared.NextInt64(1, long.MaxValue) });
                        else
                            answer(ctx, new { errcode = 0, errmsg = "ok" });
                    }
                    break;

                default:
                    answer(ctx, new { errcode = 48001, errmsg = "api unauthorized" });
                    break;
            }
        }

        // Compact JSON with each '/' written as '\/', as the platform writes it.
        private static void answer(HttpListenerContext ctx, object value)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, jsonOptions).Replace("/", "\\/"));
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        private static string newId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
