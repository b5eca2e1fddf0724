/*
 * Sends an authenticated GET to the game API and reports the outcome as a string.
 * CallGameWebRequestAPI appends apiTarget to the base URL and adds a Basic Authorization header
 * built from the environment account. It logs progress, the status, the server and the whole
 * response body to GameConsole, then returns "Ok!" on success or the exception message on any
 * failure.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.ServiceModel;

using ProjectTower.gamestate;

namespace ProjectTower.gameservices.webService {
    class WebServiceMgr {

        public static string CallGameWebRequestAPI(string apiTarget, string method, WebVariable varObj = null) {

            // The API account is read from the environment at run time, never kept in source.
            string adminUsername = Environment.GetEnvironmentVariable("GAMEAPI_ADMIN_USERNAME");
            string adminPassword = Environment.GetEnvironmentVariable("GAMEAPI_ADMIN_PASSWORD");

            try {
                string url = "https://gameapi.example/api/";
                url = url + apiTarget;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                GameConsole.WriteLine("Request created.");

                // Basic authentication: "username:password" is encoded as ISO-8859-1 bytes, then
                // as Base64.
                string authInfo = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(adminUsername + ":" + adminPassword));
                request.Headers.Add("Authorization", "Basic " + authInfo);
                GameConsole.WriteLine("Header added.");

                request.Method = "GET";

                GameConsole.WriteLine("Getting response...");
                // GetResponse throws a WebException for error status codes, so those reach the
                // catch and come back as its message rather than "Ok!".
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    GameConsole.WriteLine("Got response.");

                    GameConsole.WriteLine(response.StatusCode.ToString());
                    GameConsole.WriteLine(response.Server);

                    using (Stream s = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(s)) {
                        GameConsole.WriteLine(reader.ReadToEnd());
                    }
                }

                return "Ok!";
            } catch (Exception ex) {
                return ex.Message;
            }

        }

    }

    class WebVariable {
        public int id { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }
}
