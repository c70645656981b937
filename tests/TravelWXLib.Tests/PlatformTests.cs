using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using TravelWXLib;
using TravelWXLib.Models;
using Xunit;

namespace TravelWXLib.Tests
{
    /// <summary>
    /// Menus, QR codes, follower info, the web login and messages, through WXAppRuntime against the
    /// platform stand-in.
    /// </summary>
    public class PlatformTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this initializer clears the cache once
        /// before each test, not once per class.
        /// </summary>
        private readonly WXAppRuntime runtime = Platform.App(Platform.AppId);

        private JsonElement lastMessage()
        {
            List<string> messages = Platform.Stub.Messages;
            return JsonDocument.Parse(messages[messages.Count - 1]).RootElement;
        }

        [Fact]
        public void MenuReachesPlatformUnchanged()
        {
            // The stored menu is compared with this text character for character, so
            // PostMenuCreate must send the string exactly as given rather than re-serialize it.
            string menu = "{\"button\":[{\"type\":\"click\",\"name\":\"Tours\",\"key\":\"TOURS\"},{\"type\":\"view\",\"name\":\"Book\",\"url\":\"http://travel.example/book\"}]}";

            ResponseResult result = runtime.PostMenuCreate(runtime.GetAccessToken(), menu);

            Assert.Equal(0, result.ErrCode);
            Assert.Equal("ok", result.ErrMsg);
            Assert.Equal(menu, Platform.Stub.Menus[Platform.Stub.Menus.Count - 1]);
            Assert.Equal(40001, runtime.PostMenuCreate("not-issued", menu).ErrCode);
        }

        [Fact]
        public void QrCodeTicketsCarrySceneAndShowUrlEncodesSlashes()
        {
            string token = runtime.GetAccessToken();

            ResponseResult temporary = runtime.fetchQRCodeTemporaryTicket(token, 123, 600);
            string ticket = temporary.GetCodeValue("ticket");
            Assert.Equal("600", temporary.GetCodeValue("expire_seconds"));
            Assert.Equal(123, Platform.Stub.QrScenes[ticket.Replace("\\/", "/")]);
            Assert.Equal("https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + ticket.Replace("\\/", "%2f"), WXUtility.getShowQrcodeUrl(ticket));
            // Traced on a fixed ticket: '+' becomes %2b, the escaped '\/' becomes %2f and each '='
            // becomes %3d, all with lowercase hex.
            Assert.Equal("https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=gQH%2b8A%2fbc%3d%3d", WXUtility.getShowQrcodeUrl("gQH+8A\\/bc=="));
            Assert.Equal("gQH+8A\\/bc==", WXUtility.TicketDecode(WXUtility.TicketEncode("gQH+8A\\/bc==")));

            ResponseResult limit = runtime.fetchQRCodeLimitTicket(token, 7);
            Assert.Equal(7, Platform.Stub.QrScenes[limit.GetCodeValue("ticket").Replace("\\/", "/")]);
            Assert.False(limit.ExistCodeKey("expire_seconds"));
            Assert.StartsWith("http://weixin.qq.com/q/", WXUtility.UrlDecode(limit.GetCodeValue("url")));
            Assert.Equal("http://travel.example/a b", WXUtility.UrlDecode(WXUtility.UrlEncode("http://travel.example/a b")));
        }

        [Fact]
        public void FollowerInfoComesBackAndUnknownOpenIdGivesErrCode()
        {
            string token = runtime.GetAccessToken();

            Assert.Equal("Traveller", runtime.fetchWeixinUserInfo(token, Platform.Follower).GetCodeValue("nickname"));
            // An error reply is read through the same GetCodeValue, so the error code comes back
            // as the string "40003".
            Assert.Equal("40003", runtime.fetchWeixinUserInfo(token, "oNobody").GetCodeValue("errcode"));
        }

        [Fact]
        public async Task WebLoginCodeIsExchangedOnceForOpenId()
        {
            // getOAuthRedirectUri is static, so the app id it writes comes from the runtime built
            // for this test instance.
            string loginUri = WXAppRuntime.getOAuthRedirectUri("http://travel.example/login?from=menu", "tour42", "snsapi_userinfo");
            Uri login = new Uri(loginUri);
            Assert.Equal(Platform.AppId, HttpUtility.ParseQueryString(login.Query)["appid"]);
            // The redirect uri is form-encoded, so its own '?', '=' and slashes are escaped, and
            // it is followed by '&', so it is not the last query parameter.
            Assert.Contains("redirect_uri=" + HttpUtility.UrlEncode("http://travel.example/login?from=menu") + "&", loginUri);
            Assert.Equal("snsapi_userinfo", HttpUtility.ParseQueryString(login.Query)["scope"]);

            // The follower consents at the stand-in's authorize page, which redirects with a code.
            string consent = Platform.Prefix + login.PathAndQuery.TrimStart('/') + "&openid=" + Platform.Follower;
            using HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            Uri redirect = (await browser.GetAsync(consent)).Headers.Location;
            var query = HttpUtility.ParseQueryString(redirect.Query);
            Assert.Equal("tour42", query["state"]);

            Assert.Equal(Platform.Follower, runtime.fetchWeixinOpenId(query["code"]));
            Assert.True(string.IsNullOrEmpty(runtime.fetchWeixinOpenId(query["code"])));
        }

        [Fact]
        public void CustomerServiceMessagesReachPlatformEscaped()
        {
            string token = runtime.GetAccessToken();

            // A quote, a newline and an apostrophe must survive as valid JSON, since lastMessage
            // parses the body before reading the content back.
            Assert.True(runtime.PostMessage(token, Platform.Follower, new WxTextMessage { Content = "Say \"hi\"\nto Li's group" }));
            Assert.Equal(Platform.Follower, lastMessage().GetProperty("touser").GetString());
            Assert.Equal("Say \"hi\"\nto Li's group", lastMessage().GetProperty("text").GetProperty("content").GetString());
            Assert.False(runtime.PostMessage(token, "oNobody", new WxTextMessage { Content = "Hello" }));

            WxNewsMessage news = new WxNewsMessage();
            news.Articles.Add(new WxNewsItem("Lake tour", "Two days", "http://travel.example/lake.jpg", "http://travel.example/lake"));
            news.Articles.Add(new WxNewsItem("City walk", "One day", "http://travel.example/city.jpg", "http%3A%2F%2Ftravel.example%2Fcity"));
            runtime.PostMessage(token, Platform.Follower, news);
            JsonElement articles = lastMessage().GetProperty("news").GetProperty("articles");
            Assert.Equal(2, articles.GetArrayLength());
            Assert.Equal("City walk", articles[1].GetProperty("title").GetString());
            Assert.Equal("http://travel.example/city", articles[1].GetProperty("url").GetString());

            // The same PostMessage also accepts JSON text that the message built itself for this
            // openid.
            runtime.PostMessage(token, Platform.Follower, new WxImageMessage { MediaId = "media-1" }.ToJsonText(Platform.Follower));
            Assert.Equal("media-1", lastMessage().GetProperty("image").GetProperty("media_id").GetString());
            runtime.PostMessage(token, Platform.Follower, new WxVoiceMessage { MediaId = "media-2" }.ToJsonText(Platform.Follower));
            Assert.Equal("media-2", lastMessage().GetProperty("voice").GetProperty("media_id").GetString());
        }

        [Fact]
        public void TemplateMessageReachesPlatformWithColours()
        {
            WxTemplateMessage message = new WxTemplateMessage("", "", DateTime.Now) { TemplateId = "tpl-booking", Url = "http://travel.example/order/9" };
            message.Data.Add("first", "Booked");
            message.Data.Add("keyword1", "Lake tour");
            message.Data.Add("remark", "See you");

            string token = runtime.GetAccessToken();
            Assert.False(runtime.PostMessage(token, "oNobody", message.ToJsonText("oNobody"), message.TemplateId));
            Assert.True(runtime.PostMessage(token, Platform.Follower, message.ToJsonText(Platform.Follower), message.TemplateId));

            JsonElement sent = lastMessage();
            Assert.Equal(Platform.Follower, sent.GetProperty("touser").GetString());
            Assert.Equal("tpl-booking", sent.GetProperty("template_id").GetString());
            Assert.Equal("http://travel.example/order/9", sent.GetProperty("url").GetString());
            JsonElement data = sent.GetProperty("data");
            Assert.Equal("Booked", data.GetProperty("first").GetProperty("value").GetString());
            // The colours are not set by the test, so the library picks them by key: darkblue for
            // first, #173177 for keyword1 and darkgray for remark.
            Assert.Equal("darkblue", data.GetProperty("first").GetProperty("color").GetString());
            Assert.Equal("#173177", data.GetProperty("keyword1").GetProperty("color").GetString());
            Assert.Equal("darkgray", data.GetProperty("remark").GetProperty("color").GetString());
        }
    }
}
