/*
 * Posts the request text to the configured send endpoint as UTF-8 XML and returns the whole
 * response body as a string, blocking until it arrives. Endpoint, timeout and proxy come from the
 * store's current AldetixRequester configuration on every call.
 */
using System.IO;
using System.Net;
using System.Text;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Posts each request to the profile's send endpoint and returns the answer at once.
    /// </summary>
    internal class AldetixRequesterHttp : AldetixRequester
    {
        public AldetixRequesterHttp(ISerializableStore store) : base(store) { }

        protected override string Send(string aliasID, string data)
        {
            Cfg.AldetixRequester settings = Store.Config.Current.AldetixRequester;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(settings.sendEndpoint);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // The setting is in seconds and the request wants milliseconds, so 30 becomes 30000.
            request.Timeout = settings.timeoutSeconds * 1000;
            if (settings.proxyEnabled)
            {
                WebProxy proxy = new WebProxy(settings.proxyHost, settings.proxyPort);
                // Proxy credentials are set only when proxy authentication is enabled.
                if (settings.proxyAuthenticationEnabled)
                {
                    proxy.Credentials = new NetworkCredential(settings.proxyAuthenticationUserName, settings.proxyAuthenticationPassword, settings.proxyAuthenticationDomainName);
                }
                request.Proxy = proxy;
            }

            byte[] body = Encoding.UTF8.GetBytes(data);
            // The body must be written and its stream closed before GetResponse sends the request.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // GetResponse throws a WebException for an error status or a timeout, so no error body
            // reaches the caller.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
