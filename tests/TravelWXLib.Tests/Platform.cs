using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using TravelExternals.Redis;
using TravelWXLib;
using TravelWXLib.Models;
using Xunit;

// WXAppRuntime keeps the app in a static, so tests that switch apps run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TravelWXLib.Tests
{
    /// <summary>
    /// The platform stand-in, started once on a free loopback port before any test, with WX_API_URL
    /// pointing at it; Redis is the real server at REDIS_CONNECTION.
    /// </summary>
    public static class Platform
    {
        public const string Secret = "stub-secret";
        public const string Follower = "oFollower01";
        public static readonly string AppId = "wx" + Guid.NewGuid().ToString("N").Substring(0, 16);
        public static readonly string Prefix = "http://127.0.0.1:" + freePort() + "/";
        public static readonly WxApiStub.WxApiStub Stub = new WxApiStub.WxApiStub(Prefix, AppId, Secret,
            new Dictionary<string, string> { { Follower, "Traveller" } });

        [ModuleInitializer]
        internal static void Start()
        {
            Environment.SetEnvironmentVariable("WX_API_URL", Prefix);
            Stub.Start();
        }

        /// <summary>
        /// Switches the runtime to an app with nothing cached for it yet.
        /// </summary>
        public static WXAppRuntime App(string appId, string secret = Secret)
        {
            foreach (string key in new[] { "token", "jsapi_token", "signature" })
                new RedisContext().Client.KeyDelete(string.Format("AppId:{0}:{1}", appId, key));
            return new WXAppRuntime(new AppInfoModel(appId, secret));
        }

        public static bool Cached(string key)
        {
            return new RedisContext().Client.KeyExists(string.Format("AppId:{0}:{1}", WXAppRuntime.WxAppInfo.AppId, key));
        }

        private static int freePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
