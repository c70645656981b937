/*
 * Wraps the error that the typed Execute<T> gets from RestSharp, as the inner exception.
 */
using System;

namespace TravelWXLib
{
    public class WxHttpException : Exception
    {
        public WxHttpException(String message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
