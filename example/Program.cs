using System;
using TravelWXLib;
using TravelWXLib.Models;

namespace TravelWXLib.Example
{
    /// <summary>
    /// Calls the library as a back end does: with WX_API_URL and REDIS_CONNECTION set, run
    ///   dotnet run --project example -- appid secret sceneId openid
    /// It gets the access token, makes a temporary QR code for the scene and sends the openid a
    /// text message.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: dotnet run --project example -- appid secret sceneId openid");
                return 2;
            }

            WXAppRuntime runtime = new WXAppRuntime(new AppInfoModel(args[0], args[1]));

            // Served from Redis when cached, else fetched from the platform and cached.
            string token = runtime.GetAccessToken();
            Console.WriteLine("access token: " + token);
            if (string.IsNullOrEmpty(token))
                return 1;

            ResponseResult qrcode = runtime.fetchQRCodeTemporaryTicket(token, int.Parse(args[2]));
            string ticket = qrcode.GetCodeValue("ticket");
            Console.WriteLine("QR code ticket: " + ticket + ", expires in " + qrcode.GetCodeValue("expire_seconds") + " s");
            Console.WriteLine("show URL: " + WXUtility.getShowQrcodeUrl(ticket));

            WxTextMessage text = new WxTextMessage { Content = "Welcome aboard! Scan the code at the desk to check in." };
            Console.WriteLine("text message sent: " + runtime.PostMessage(token, args[3], text));
            return 0;
        }
    }
}
