/*
 * Talks to the update server. CheckVersion posts the current version as JSON, takes the "d" field
 * out of the reply and decodes it from Base64 into UTF-8 text. An empty string means either no
 * update or a failure, because PostData logs every exception through SaveErr and returns an empty
 * string. SaveErr appends timestamped entries to err.txt beside the executable and ignores its own
 * errors.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace 软件更新
{
    public class Post
    {
        public static string Url = "http://files.example";

        public string CheckVersion(string version)
        {
            var result = PostData(string.Format(@"{{ ""version"":""{0}"" }}", version), "PC_Version");
            if (result == "") return "";
            // A reply that is not valid Base64 throws FormatException here, and it propagates to
            // the caller.
            var bytes = Convert.FromBase64String(result);
            return Encoding.UTF8.GetString(bytes);
        }

        public static void SaveErr(string err)
        {
            try
            {
                File.AppendAllText(String.Format("{0}/err.txt", AppDomain.CurrentDomain.BaseDirectory), String.Format("\r\n---{1}---\r\n{0}\r\n", err, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            catch
            {

            }
        }
        private string PostData(string data, string method)
        {
            try
            {
                var req = (HttpWebRequest)HttpWebRequest.Create("http://server.example/HHM.aspx/" + method);

                byte[] sentData = Encoding.UTF8.GetBytes(data);
                req.Headers.Add("NODEWEBKIT", "quatetor");
                req.Method = "POST";
                req.ContentType = "application/json";
                req.ContentLength = sentData.Length;
                // Sends the body at once instead of waiting for a 100-Continue reply.
                req.ServicePoint.Expect100Continue = false;
                req.Timeout = 5000;
                using (var sendStream = req.GetRequestStream())
                {
                    sendStream.Write(sentData, 0, sentData.Length);
                    using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                    {
                        using (var stream = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                        {
                            byte[] buff = null;
                            using (var ms = new MemoryStream())
                            {
                                stream.BaseStream.CopyTo(ms);
                                buff = ms.ToArray();
                            }
                            if (buff.Length == 0) return "";
                            // The greedy capture, with Singleline, takes everything from the first
                            // {"d":" to the last "}, including across line breaks.
                            var r = Regex.Match(
                                       Encoding.UTF8.GetString(buff),
                           "{\"d\":\"(.*)\"}",
                                          RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            if (!r.Success) return "";
                            // Strips every backslash, which undoes JSON escapes such as \/ in the
                            // returned value.
                            return r.Result("$1").Replace("\\", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SaveErr(e.ToString());
                return "";
            }
        }
    }
}
