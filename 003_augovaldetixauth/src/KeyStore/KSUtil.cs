/*
 * Reads the Proxy-Authenticate header of an HTTP response and sorts each comma-separated scheme
 * listed there into basic or digest, or any other scheme.
 */
using System;
using System.Net;

namespace au.gov.aldetix.auth.KeyStore
{
    internal class KSUtil
    {

        private static string[] GetAuthSchemes(WebHeaderCollection headers)
        {
            string[] keys = headers.AllKeys;
            for (int i = 0; i < keys.Length; i++)
            {
                // Header names are matched ignoring case, so "proxy-authenticate" also counts;
                // only the first matching key is used.
                if (String.Compare(keys[i], "Proxy-Authenticate", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return headers[keys[i]].Split(',');
                }
            }
            // A missing header gives an empty array, so the caller's loop runs zero times and
            // needs no null check.
            return new string[0];
        }

        private static bool isBasicOrDigest(string scheme)
        {
            // Tests only the start of the string, ignoring case, so an entry such as "Basic
            // realm=x" counts as basic.
            return
                scheme.StartsWith("basic", StringComparison.OrdinalIgnoreCase) ||
                scheme.StartsWith("digest", StringComparison.OrdinalIgnoreCase);
        }

        public static void ProxyAuthSchemeType(HttpWebResponse r)
        {
            bool basicAvail = false;
            bool unsupportedSchemeFound = false;
            string[] authSchemes = GetAuthSchemes(r.Headers);
            for (int i = 0; i < authSchemes.Length; ++i)
            {
                string s = authSchemes[i];
                if (isBasicOrDigest(s))
                {
                    basicAvail = true;
                }
                else
                {
                    unsupportedSchemeFound = true;
                }
            }
            if (unsupportedSchemeFound)
            {
                return;
            }
        }
    }
}
