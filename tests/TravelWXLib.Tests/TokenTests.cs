using System;
using TravelWXLib;
using TravelWXLib.Models;
using TravelWXLib.Tencent;
using Xunit;

namespace TravelWXLib.Tests
{
    /// <summary>
    /// The access token, the JS-API ticket and the JS-SDK signature, kept in Redis.
    /// </summary>
    public class TokenTests
    {
        [Fact]
        public void SavedAccessTokenIsServedFromCachePerApp()
        {
            string appA = "wxA" + Guid.NewGuid().ToString("N"), appB = "wxB" + Guid.NewGuid().ToString("N");
            WXAppRuntime runtimeA = Platform.App(appA), runtimeB = Platform.App(appB);
            runtimeA.SaveAccessToken("token-of-a");
            runtimeB.SaveAccessToken("token-of-b");
            int requests = Platform.Stub.Requests;

            Assert.Equal("token-of-a", runtimeA.GetAccessToken());
            Assert.Equal("token-of-b", new WXAppRuntime(new AppInfoModel(appB, Platform.Secret)).GetAccessToken());
            Assert.Equal(requests, Platform.Stub.Requests);
        }

        [Fact]
        public void AccessTokenIsFetchedCachedAndRefetchedOnForce()
        {
            WXAppRuntime runtime = Platform.App(Platform.AppId);
            string token = runtime.GetAccessToken();
            int requests = Platform.Stub.Requests;

            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(token, runtime.GetAccessToken());
            Assert.Equal(requests, Platform.Stub.Requests);
            string fresh = runtime.GetAccessToken(forceFetch: true);
            Assert.NotEqual(token, fresh);
            Assert.Equal(fresh, runtime.GetAccessToken());
        }

        [Fact]
        public void WrongSecretGivesEmptyTokenAndCachesNothing()
        {
            WXAppRuntime runtime = Platform.App(Platform.AppId, "wrong-secret");

            Assert.Equal("", runtime.GetAccessToken());
            Assert.False(Platform.Cached("token"));
        }

        [Fact]
        public void JsApiTicketIsFetchedAndCached()
        {
            WXAppRuntime runtime = Platform.App(Platform.AppId);
            string ticket = runtime.GetJsApiToken(runtime.GetAccessToken());
            int requests = Platform.Stub.Requests;

            Assert.False(string.IsNullOrEmpty(ticket));
            // With a ticket cached, the access token argument is not used, so "any" still returns
            // it without a request.
            Assert.Equal(ticket, runtime.GetJsApiToken("any"));
            Assert.Equal(requests, Platform.Stub.Requests);

            runtime.SaveJsApiToken("saved-ticket");
            Assert.Equal("saved-ticket", runtime.GetJsApiToken("any"));
        }

        [Fact]
        public void UnissuedAccessTokenGivesNoJsApiTicket()
        {
            WXAppRuntime runtime = Platform.App(Platform.AppId);

            Assert.True(string.IsNullOrEmpty(runtime.GetJsApiToken("not-issued")));
            Assert.False(Platform.Cached("jsapi_token"));
        }

        [Fact]
        public void JsSdkSignatureMatchesPlatformExample()
        {
            string raw = WxJsCrypt.MergeSortedStrings("1414587457", "sM4AOVdWfPE4DxkXGEs8VMCPGGVi4C3VM0P37wVUCFvkVAy_90u5h9nbSlYy3-Sl-HhTdfl2fzFy1AOcHKP7qg", "Wm3WZYTPz0wzccnW", "http://mp.weixin.qq.com?params=value");

            // The four values are sorted and merged, then hashed with SHA-1, which gives 40
            // lowercase hex digits.
            Assert.Equal("0f9de62fce790f9a083d5c99e95740ceb90c27ed", WxJsCrypt.GenarateSha1Sinature(raw));
        }

        [Fact]
        public void SignatureIsSavedPerApp()
        {
            WXAppRuntime runtime = Platform.App("wxS" + Guid.NewGuid().ToString("N"));
            // Nothing saved for a fresh app id gives null, not an empty string.
            Assert.Null(runtime.GetSignature());

            runtime.SaveSignature("0f9de62fce790f9a083d5c99e95740ceb90c27ed");
            Assert.Equal("0f9de62fce790f9a083d5c99e95740ceb90c27ed", runtime.GetSignature());
        }

        [Fact]
        public void DictionarySortOrdersByCharCodeWithPrefixFirst()
        {
            string[] keys = { "url", "noncestr", "Timestamp", "jsapi_ticket", "url_a", "_x" };
            Array.Sort(keys, new DictionarySort());

            // Ordering is by character code: 'T' (84) comes before '_' (95), which comes before
            // lowercase letters, and "url" comes before "url_a" because a prefix sorts first.
            Assert.Equal(new[] { "Timestamp", "_x", "jsapi_ticket", "noncestr", "url", "url_a" }, keys);
        }
    }
}
