/*
 * Carries the access token and its expires_in value as strings that default to empty, filled by
 * Execute<AccessTokenResult>.
 */
namespace TravelWXLib.Models
{
    public class AccessTokenResult
    {
        public string access_token { get; set; }
        public string expires_in { get; set; }

        public AccessTokenResult()
        {
            access_token = string.Empty;
            expires_in = string.Empty;
        }
    }
}
