/*
 * Starts the program once through start.sh on a free loopback port with its own run folder and
 * waits until it answers; Dispose stops it and deletes that folder. As an xUnit class fixture, one
 * host serves each test class that uses it. All requests share one CookieContainer, so any cookie
 * the program sets carries from call to call. Call posts a JSON body to a page method; in the
 * answer, JSON objects come back as Dictionary<string, object> and arrays as object[].
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Tests
{
    /// <summary>
    /// Starts the program as the README does (start.sh, on a free port and its own folder) and
    /// calls the pages' methods as the browser does.
    /// </summary>
    public class WebHost : IDisposable
    {
        private readonly Process process;
        public readonly string RunDir;
        public readonly string BaseUrl;
        public readonly CookieContainer Cookies = new CookieContainer();
        /// <summary>
        /// MaxJsonLength is raised because the serialiser throws on JSON longer than its default
        /// limit.
        /// </summary>
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public WebHost()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; the listener is stopped again so that the
            // program can bind that port.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            RunDir = Path.Combine(Path.GetTempPath(), "minenoweb" + port);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = root, UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = port.ToString();
            // Lies 500 away, and goes downwards near the top of the range so it stays below 65536:
            // 40000 gives 40500, 65200 gives 64700.
            start.EnvironmentVariables["FASTCGI_PORT"] = (port < 65000 ? port + 500 : port - 500).ToString();
            start.EnvironmentVariables["NO_BUILD"] = "1";
            start.EnvironmentVariables["RUN_DIR"] = RunDir;
            // Without this variable, the program's USB listing reads /sys/bus/usb/devices.
            start.EnvironmentVariables.Remove("SYSFS_USB_DEVICES");
            process = Process.Start(start);
            // Polls every 500 ms for up to 90 s; a refused connection or an error status throws
            // WebException, which here only means the program is not ready yet.
            DateTime end = DateTime.Now.AddSeconds(90);
            while (true)
            {
                try
                {
                    if (Get("IOSelector.aspx") == HttpStatusCode.OK) break;
                }
                catch (WebException)
                {
                }
                if (DateTime.Now > end) throw new TimeoutException("The program did not start.");
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            // TERM goes to the bash process running start.sh; the host waits up to 10 s for it
            // before deleting the run folder and all it holds.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(10000);
            Directory.Delete(RunDir, true);
        }

        public HttpWebRequest Request(string path)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.CookieContainer = Cookies;
            request.Timeout = 60000;
            return request;
        }

        public HttpStatusCode Get(string path)
        {
            // HttpWebRequest throws WebException on error statuses, so this returns only for
            // successful responses.
            using (HttpWebResponse response = (HttpWebResponse)Request(path).GetResponse())
            {
                return response.StatusCode;
            }
        }

        public string Send(HttpWebRequest request, string contentType, string body)
        {
            request.Method = "POST";
            request.ContentType = contentType;
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Calls a page method and returns its answer ("d"), deserialised.</summary>
        public object Call(string pageMethod, object arguments = null)
        {
            // With no arguments the body is {}, an empty JSON object.
            string answer = Send(Request(pageMethod), "application/json; charset=utf-8", json.Serialize(arguments ?? new object()));
            return ((Dictionary<string, object>)json.DeserializeObject(answer))["d"];
        }
    }
}
