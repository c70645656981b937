/*
 * Names a few numeric result codes, with 0 meaning success.
 */
namespace TravelWXLib
{
    public enum WXErrCode
    {
        Code_F0000 = -1,

        Code_Success = 0,

        Code_40001 = 40001
    }

}
