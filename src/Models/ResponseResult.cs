/*
 * Carries an error code and message, plus a list of extra key/value pairs that callers look up by
 * key, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace TravelWXLib.Models
{
    public class ResponseResult
    {
        public int ErrCode { get; set; }
        public string ErrMsg { get; set; }

        public List<KeyValuePair<string, string>> codes;

        public ResponseResult()
        {
            codes = new List<KeyValuePair<string, string>>();
        }

        public bool ExistCodeKey(string key)
        {
            return GetCodeValue(key) != null;
        }

        /// <summary>
        /// Scans the list in order, ignoring case, so on duplicate keys the first one wins. Returns
        /// null when nothing matches, so ExistCodeKey also reports false for a key whose stored
        /// value is null.
        /// </summary>
        public string GetCodeValue(string key)
        {
            if (codes == null || codes.Count == 0)
                return null;

            foreach (var kv in codes)
                if (kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;

            return null;
        }
    }
}
