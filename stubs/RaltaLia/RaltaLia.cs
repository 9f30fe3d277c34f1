// Stand-in for the maker's update client (RaltaLia), which can't be had. UpdateSoftwareWeb
// reads the update feed named by the calling application's setting "UpdateFeed" (appSettings:
// an http address, or a file path, relative paths taken from the application's folder), finds
// the latest version published there for the software name, and compares it with the version
// given. Feed format:
//   <updates><software name="BelnoNex" version="1.2.0" /> ...</updates>
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml.Linq;
using RaltaLia.SoftwareUpdaterUtility;

namespace RaltaLia.SoftwareUpdaterUtility
{
    public class ServerResponseData
    {
        public string SoftwareName { get; set; }
        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public bool UpdateAvailable { get; set; }
        /// <summary>Why the feed could not be read or the software was not found; empty otherwise.</summary>
        public string ErrorMessage { get; set; }
    }
}

namespace RaltaLia.SoftwareUpdaterClient
{
    public static class LVSoftwareUpdater
    {
        public const string FeedSetting = "UpdateFeed";

        public static ServerResponseData UpdateSoftwareWeb(string softwareName, string softwareVersion)
        {
            ServerResponseData response = new ServerResponseData
            {
                SoftwareName = softwareName,
                CurrentVersion = softwareVersion,
                LatestVersion = "",
                ErrorMessage = ""
            };
            try
            {
                XDocument feed = XDocument.Parse(ReadFeed());
                Version current = new Version(softwareVersion);
                Version latest = null;
                foreach (XElement software in feed.Root.Elements("software"))
                {
                    if ((string)software.Attribute("name") != softwareName) continue;
                    Version published = new Version((string)software.Attribute("version"));
                    if (latest == null || published > latest) latest = published;
                }
                if (latest == null)
                {
                    response.ErrorMessage = "No version of " + softwareName + " is published in the update feed.";
                    return response;
                }
                response.LatestVersion = latest.ToString();
                response.UpdateAvailable = latest > current;
            }
            catch (Exception e)
            {
                response.ErrorMessage = "The update feed could not be read: " + e.Message;
            }
            return response;
        }

        private static string ReadFeed()
        {
            string address = ConfigurationManager.AppSettings[FeedSetting];
            if (string.IsNullOrEmpty(address))
                throw new ConfigurationErrorsException("The setting " + FeedSetting + " is missing.");
            if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                using (WebClient client = new WebClient())
                {
                    return client.DownloadString(address);
                }
            }
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, address));
        }
    }
}
