/*
 * Passes a software name and version to the updater library's web routine and returns the
 * resulting server response as a JSON string.
 */
using RaltaLia.SoftwareUpdaterClient;
using RaltaLia.SoftwareUpdaterUtility;
using System.Web.Script.Serialization;

namespace WebSoftwareUpdaterClient
{
	public static class SoftwareUpdaterWebClient
	{
		public static string CheckForUpdate( string softwareName, string softwareVersion )
		{
			JavaScriptSerializer js = new JavaScriptSerializer();
			ServerResponseData serverResponse = LVSoftwareUpdater.UpdateSoftwareWeb( softwareName, softwareVersion );
			// JavaScriptSerializer turns the response object's public properties into JSON text.
			return js.Serialize( serverResponse );
		}
	}
}
