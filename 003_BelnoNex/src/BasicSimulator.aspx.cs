/*
 * Serves the simulator page and exposes static page methods that forward simulator settings to a
 * service client held in a static field. Page_Load creates a new ProSimServiceClient each time the
 * page is served. Until the first load in the application, every page method returns without doing
 * anything, or returns null. setSimParams picks one of four service calls from the cascade and
 * manual flags and unpacks fixed-position float arrays into its arguments.
 */
using System;
using System.Web;
using System.Web.UI;
using BelnoNex.MineNoServiceRef;
using System.Web.Services;

namespace BelnoNex
{
    public class BasicSimulator : System.Web.UI.Page
    {
        /// <summary>
        /// Shared by all requests; each Page_Load replaces it with a fresh client, and the page
        /// methods only read it.
        /// </summary>
        static ProSimServiceClient srvc;

        protected void Page_Load(object sender, EventArgs e)
        {
            srvc = new ProSimServiceClient();

            // HTTP/1.1, HTTP/1.0 and expiry headers together ask browsers and proxies not to reuse
            // a cached copy of the page.
            Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
            Response.AppendHeader("Pragma", "no-cache");
            Response.AppendHeader("Expires", "0");
        }
        public static string AddScripts()
        {
            // The assembly version in the query string gives the bundle a new URL whenever the
            // version changes, so browsers fetch the new script instead of a cached one.
            return "<script type='text/javascript' src='scripts/BasicSimulator/BasicSimulator.bundle.min.js?ver=" + GetVersion() + "'></script>";
        }

        private static string GetVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        [WebMethod]
        public static SimParams getSimParams() {
            // Null here means no Page_Load has run yet to create the client.
            if (srvc == null) {
                return null;
            }
            return srvc.getSimParams();
        }
        [WebMethod]
        public static void setSimParams(
            bool isCascade,
            bool isManual,
            float[] process1Settings,
            float[] process2Settings,
            float[] disturbanceAutoSettings,
            float[] disturbanceManSettings,
            string disturbanceInput,
            int primaryPID
        )
        {
            if (srvc == null) {
                return;
            }
            // The two flags select the call. Neither: setSimParams with four auto-disturbance
            // values and disturbanceInput. Manual only: setSimParamsMD with one manual value.
            // Cascade only: setSimCascadeParams, which adds process2's four values. Both:
            // setSimCascadeParamsMD. Indices 0-3 of each process array, 0-3 of the auto array and
            // 0 of the manual array are read, so shorter arrays throw IndexOutOfRangeException,
            // while arrays the chosen branch ignores may be null.
            if (!isCascade && !isManual)
            {
                srvc.setSimParams(
                    process1Settings[0],
                    process1Settings[1],
                    process1Settings[2],
                    process1Settings[3],
                    disturbanceAutoSettings[0],
                    disturbanceAutoSettings[1],
                    disturbanceAutoSettings[2],
                    disturbanceAutoSettings[3],
                    disturbanceInput,
                    primaryPID
                );
            }
            else if (!isCascade & isManual)
            {
                // Example: isCascade false and isManual true sends process1Settings[0..3],
                // disturbanceManSettings[0] and primaryPID; process2Settings, the auto settings
                // and disturbanceInput are not read.
                srvc.setSimParamsMD(
                    process1Settings[0],
                    process1Settings[1],
                    process1Settings[2],
                    process1Settings[3],
                    disturbanceManSettings[0],
                    primaryPID
                );
            }
            else if (isCascade && !isManual)
            {
                srvc.setSimCascadeParams(
                    process1Settings[0],
                    process1Settings[1],
                    process1Settings[2],
                    process1Settings[3],
                    process2Settings[0],
                    process2Settings[1],
                    process2Settings[2],
                    process2Settings[3],
                    disturbanceAutoSettings[0],
                    disturbanceAutoSettings[1],
                    disturbanceAutoSettings[2],
                    disturbanceAutoSettings[3],
                    disturbanceInput,
                    primaryPID
                );
            }
            else if (isCascade & isManual)
            {
                srvc.setSimCascadeParamsMD(
                    process1Settings[0],
                    process1Settings[1],
                    process1Settings[2],
                    process1Settings[3],
                    process2Settings[0],
                    process2Settings[1],
                    process2Settings[2],
                    process2Settings[3],
                    disturbanceManSettings[0],
                    primaryPID
                );
            }
        }
        [WebMethod]
        public static void setCascadeMode(bool isCascade) {
            // Like the other setters, this does nothing until a Page_Load has assigned srvc.
            if (srvc == null) {
                return;
            }
            srvc.setSimulatorCascadeMode(isCascade);
        }
        [WebMethod]
        public static void setDisturbanceMan(bool isManual) {
            if (srvc == null) {
                return;
            }
            srvc.setSimulatorManualMode(isManual);
        }
        [WebMethod]
        public static void setPrimaryPID(PIDControllerEnum primaryPID) {
            if (srvc == null) {
                return;
            }
            srvc.setSimPrimaryPID(primaryPID);
        }
    }
}
