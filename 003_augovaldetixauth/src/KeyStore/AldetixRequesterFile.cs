/*
 * Exchanges requests and responses as XML files in the folder configured as sendEndpoint, creating
 * the folder when needed. Send writes the request to the alias followed by "-Request.xml" and
 * returns null, so every response arrives through polling. Receive returns any data it is given;
 * otherwise it reads the first "*-Response.xml" file found, deletes it and returns its text.
 */
using System.IO;

namespace au.gov.aldetix.auth.KeyStore
{
    internal class AldetixRequesterFile : AldetixRequester
    {
        private string REQUEST_TAG = "-Request.xml";
        private string RESPONSE_TAG = "-Response.xml";


        public AldetixRequesterFile(ISerializableStore store) : base(store) { }

        /// <summary>
        /// A relative folder is resolved against the working directory; for example, folder "out"
        /// and alias "abc" give the full path of out/abc-Request.xml.
        /// </summary>
        private static string GetPath(string folder, string key, string tag)
        {
            var path = Path.GetFullPath(folder);
            Directory.CreateDirectory(path);
            return Path.Combine(path, key + tag);
        }

        private string GetResponseFile(string folder)
        {
            var path = Path.GetFullPath(folder);
            Directory.CreateDirectory(path);
            // Only the first match is taken, so one response is handled per poll;
            // Directory.GetFiles promises no particular order.
            var files = Directory.GetFiles(path, "*" + RESPONSE_TAG);
            if (files.Length > 0)
            {
                return files[0];
            }
            return null;
        }

        protected override string Send(string alias, string data)
        {
            var sendDest = Store.Config.Current.AldetixRequester.sendEndpoint;
            var outputPath = GetPath(sendDest, alias, REQUEST_TAG);

            // File.CreateText overwrites any earlier request file for the same alias.
            using (var outFile = File.CreateText(outputPath))
            {
                outFile.Write(data);
                outFile.Close();
            }

            return null;
        }

        protected override string Receive(string data)
        {
            var sendDest = Store.Config.Current.AldetixRequester.sendEndpoint;

            if (!string.IsNullOrEmpty(data)) return data;

            var fileResp = GetResponseFile(sendDest);
            if ((fileResp != null) && File.Exists(fileResp))
            {
                using (var inFile = File.OpenText(fileResp))
                {
                    data = inFile.ReadToEnd();
                    inFile.Close();
                }
                // Deleted after reading so the next poll moves on to another response file.
                File.Delete(fileResp);
            }

            return data;
        }
    }
}
