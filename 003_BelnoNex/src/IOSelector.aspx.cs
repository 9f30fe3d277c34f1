/*
 * Serves the source-selection page: it lists the IO sources the service reports as available under
 * display names and sends the chosen one back to the service. Display names map to ModuleType in
 * both directions: USB_DEVICE is "USB-IO", BASIC_SIMULATOR is "Simulator" and NONE is "None". The
 * static client is replaced on each Page_Load, and getMineNoService otherwise rebuilds it when it
 * is missing or faulted.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Collections.Generic;
using BelnoNex.MineNoServiceRef;
using System.Web.Services;

namespace BelnoNex
{
    public class IOSelector : System.Web.UI.Page
    {
        static ProSimServiceClient srvc;

        protected void Page_Load(object sender, EventArgs e)
        {
            srvc = new ProSimServiceClient();

            Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
            Response.AppendHeader("Pragma", "no-cache");
            Response.AppendHeader("Expires", "0");
        }

        public static string AddScripts()
        {
            return "<script type='text/javascript' src='scripts/IOSelector/IOSelector.bundle.min.js?ver=" + GetVersion() + "'></script>";
        }

        private static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        [WebMethod]
        public static List<string> queryAvailableSources() {
            getMineNoService();
            ModuleType[] moduleTypes = srvc.getIOAvailable();
            List<string> outcomes = new List<string>();
            // Types other than the three known values are dropped, so the list can be shorter than
            // the service's array; order is kept.
            foreach (ModuleType type in moduleTypes) {
                switch (type)
                {
                    case ModuleType.USB_DEVICE:
                        outcomes.Add("USB-IO");
                        break;
                    case ModuleType.BASIC_SIMULATOR:
                        outcomes.Add("Simulator");
                        break;
                    case ModuleType.NONE:
                        outcomes.Add("None");
                        break;
                    default:
                        break;
                }
                
            }
            
            return outcomes;
        }

        [WebMethod]
        public static void pushChosenSource(string moduleType) {
            // Any other string, including "None", leaves NONE and makes no service call; the match
            // is case-sensitive.
            ModuleType mtype = ModuleType.NONE;
            if (moduleType == "USB-IO")
            {
                mtype = ModuleType.USB_DEVICE;
            }
            if (moduleType == "Simulator")
            {
                mtype = ModuleType.BASIC_SIMULATOR;
            }
            if (mtype != ModuleType.NONE)
            {
                getMineNoService();
                srvc.initialiseService();
                srvc.setIOType(mtype);
            }
        }

        [WebMethod]
        public static bool isServiceInUse() {
            getMineNoService();
            return srvc.isServiceInUse();
        }

        private static void getMineNoService()
        {
            // A faulted channel cannot be used again, so it is aborted and a new client is created
            // below.
            if (srvc != null && srvc.State == System.ServiceModel.CommunicationState.Faulted)
            {
                srvc.Abort();
                srvc = null;
            }
            if(srvc == null)
            {
                srvc = new ProSimServiceClient();
            }
        } 
    }
}
