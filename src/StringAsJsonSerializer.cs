/*
 * Lets RestSharp send a body that is already JSON text. Serialize returns the object's ToString
 * unchanged, so a string passed to AddJsonBody goes out verbatim with content type text/json.
 */
using System;

using RestSharp.Serializers;


namespace TravelWXLib
{
   public class StringAsJsonSerializer : ISerializer
    {
        /// <summary>
        /// The setter discards any assigned value, so the content type stays text/json.
        /// </summary>
        public string ContentType { get { return "text/json"; } set { } }
        public string DateFormat { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Namespace { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string RootElement { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public string Serialize(object obj)
        {
            return obj.ToString();
        }
    }

}
