/*
 * Backs the main page. Static page methods relay acquisition, channel, function, totalizer, PID
 * and output commands to one static service client, and also write and read per-session files
 * under the application folder. Before each service call, getMineNoService discards a faulted
 * client and creates a new one, so the client is shared by all requests and rebuilt lazily. Saving
 * takes two steps: save writes an XML file holding each section as element text and records its
 * relative path in session, then the DownloadSaveFile postback streams that file. Loading also
 * takes two steps: loadFromServer or preloadFile turn the XML into a JSON-shaped string kept in
 * static fields, and loadFile hands it out once and clears it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Reflection;
using BelnoNex.MineNoServiceRef;
using System.Diagnostics;
using WebSoftwareUpdaterClient;
using System.Xml.Linq;
using System.Xml;
using System.IO;

namespace BelnoNex
{
    public class BelnoNexWebServer : Page
    {
        /// <summary>
        /// One client for every request; only getMineNoService replaces it.
        /// </summary>
        static ProSimServiceClient srvc;
        /// <summary>
        /// These three hold the outcome of the last preload until loadFile or unloadPreloadedFile
        /// clears them; being static, they are shared by all sessions.
        /// </summary>
        static String preloadedFile;
        static String preloadedFileName;
        static Exception loadFileExeption;

        protected System.Web.UI.HtmlControls.HtmlForm aspForm;
        protected System.Web.UI.WebControls.Button saveFileBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            getMineNoService();
            Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
            Response.AppendHeader("Pragma", "no-cache");
            Response.AppendHeader("Expires", "0");
            // Through reflection, reaches the runtime's internal FileChangesMonitor and calls
            // StopMonitoring on its subdirectory monitor, so changes in folders under the
            // application root, such as the save folders created and deleted here, stop being
            // watched by the runtime. The null-conditional steps skip the work when the property
            // or field is not found.
            object objWatcher = typeof(System.Web.HttpRuntime).GetProperty(
            "FileChangesMonitor",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)?.GetValue(null, null);
            object objDirMonSubdirs = objWatcher?.GetType().GetField(
                "_dirMonSubdirs",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance)?.GetValue(
                objWatcher);
            objDirMonSubdirs?.GetType().GetMethod(
                "StopMonitoring",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(
                objDirMonSubdirs, new object[] { });
        }
        public static string AddScripts()
        {
            // The version query string makes browsers fetch a new bundle after each version change
            // instead of a cached one.
            return "<script type='text/javascript' src='scripts/BelnoNex.bundle.min.js?ver=" + GetVersion() + "'></script>";
        }


        private static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        [System.Web.Services.WebMethod]
        public static string CheckForUpdate()
        {
            // Product name and version come from the running assembly's file version resource, not
            // from the assembly version used by GetVersion; the updater client's string result is
            // passed back to the page as is.
            FileVersionInfo AppVerInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return WebSoftwareUpdaterClient.SoftwareUpdaterWebClient.CheckForUpdate(AppVerInfo.ProductName, AppVerInfo.ProductVersion);
        }


        [System.Web.Services.WebMethod]
        public static ModuleType querySelectedSource() {
            getMineNoService();
            return srvc.getIOType();
        }


        [System.Web.Services.WebMethod]
        public static void pushSourcePreload(int moduleType) {
            ModuleType mtype;
            // The raw int is cast to ModuleType. Anything other than USB_DEVICE or
            // BASIC_SIMULATOR, including numbers with no enum member, falls through default to
            // NONE, and then nothing is sent to the service.
            switch (((ModuleType)moduleType))
            {
                case ModuleType.USB_DEVICE:
                    mtype = ModuleType.USB_DEVICE;
                    break;
                case ModuleType.BASIC_SIMULATOR:
                    mtype = ModuleType.BASIC_SIMULATOR;
                    break;
                default:
                case ModuleType.NONE:
                    mtype = ModuleType.NONE;
                    break;
            }
            if (mtype != ModuleType.NONE)
            {
                getMineNoService();
                // The service is initialised before the IO type is set; for NONE neither call is
                // made, so the current source stays as it was.
                srvc.initialiseService();
                srvc.setIOType(mtype);
            }
        }


        [System.Web.Services.WebMethod]
        public static bool isServiceInUse() {
            getMineNoService();
            return srvc.isServiceInUse();
        }
        [System.Web.Services.WebMethod]
        public static int startAcquisition(ModuleType moduleType)
        {
            getMineNoService();
            // Acquisition is started only for a module the service lists as available; otherwise 0
            // is returned without asking the service to start.
            if (srvc.getIOAvailable().Contains(moduleType))
            {
                return srvc.startAcquisition(moduleType);
            }
            else
            {
                return 0;
            }
        }
        [System.Web.Services.WebMethod]
        public static int restartAcquisition()
        {
            getMineNoService();
            return srvc.restartAcquisition();
        }
        [System.Web.Services.WebMethod]
        public static void stopAcquisition()
        {
            getMineNoService();
            srvc.stopAcquisition();
        }
        [WebMethod]
        public static Acquisition aquireData() {
            try
            {
                getMineNoService();
                Acquisition data = srvc.getData();
                // A communication drop or COM error stops acquisition on the service, but the
                // flagged data is still returned so the page sees the flag.
                switch (data.Flag)
                {
                    case MineNoFlagEnum.COMM_DROP_ERROR:
                    case MineNoFlagEnum.COM_ERROR:
                        stopAcquisition();
                        break;
                    default:
                        break;
                }

                return data;
            }
            catch (Exception)
            {
                return new Acquisition()
                {
                    Flag = MineNoFlagEnum.UNKNOWN_ERROR
                };
            }

        }
        [System.Web.Services.WebMethod]
        public static void setAcqChannel(int channel, string unit, float minValue, float maxValue, float filterInterval)
        {
            // Like the wrappers around it, this ensures a live client and then forwards its
            // arguments unchanged to the matching service operation.
            getMineNoService();
            srvc.setAcqChannel(channel, unit, minValue, maxValue, filterInterval);
        }
        [System.Web.Services.WebMethod]
        public static void unsetAcqChannel(int channel)
        {
            getMineNoService();
            srvc.unsetAcqChannel(channel);
        }
        [System.Web.Services.WebMethod]
        public static void setFunction(int functID, string functionRepresentation)
        {
            getMineNoService();
            srvc.setFunction(functID, functionRepresentation);
        }
        [WebMethod]
        public static void deleteFunction(int functID) {
            getMineNoService();
            srvc.deleteFunction(functID);
        }
        [System.Web.Services.WebMethod]
        public static void setFunctionGenerator(GeneratedFunctionMode gfm, float amplitude, float offset, float period)
        {
            getMineNoService();
            srvc.setFunctionGenerator(gfm, amplitude, offset, period);
        }
        [System.Web.Services.WebMethod]
        public static generatorSettings getFunctionGeneratorSettings()
        {
            getMineNoService();
            return srvc.getFunctionGeneratorSettings();
        }
        [System.Web.Services.WebMethod]
        public static void unsetFunctionGenerator()
        {
            getMineNoService();
            srvc.unsetFunctionGenerator();
        }
        [System.Web.Services.WebMethod]
        public static void setTotalizer(int totalizerID, string processID, int rate)
        {
            getMineNoService();
            srvc.setTotalizer(totalizerID, processID, rate);
        }
        [System.Web.Services.WebMethod]
        public static void deleteTotalizer(int totalizerID)
        {
            getMineNoService();
            srvc.deleteTotalizer(totalizerID);
        }
        [System.Web.Services.WebMethod]
        public static void resetTotalizer(int totalizerID)
        {
            getMineNoService();
            srvc.resetTotalizer(totalizerID);
        }
        [WebMethod]
        public static void setPID(int controllerIndex, string proportional, string integral, string derivative, string setpoint,
            string processChannel, string outputValue, bool isManual, bool isReverse, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled)
        {
            getMineNoService();
            // Gains are parsed with the en-US number format, so a dot is the decimal separator
            // whatever the server culture. For example, "2.5" gives 2.5f and "" gives NaN. Text
            // that is not a number throws FormatException, while a null string gives 0 rather than
            // NaN.
            System.IFormatProvider numberFormat = System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat;
            float proportionalValue = proportional != "" ? Convert.ToSingle(proportional, numberFormat) : float.NaN;
            float integralValue = integral != "" ? Convert.ToSingle(integral, numberFormat) : float.NaN;
            float derivativeValue = derivative != "" ? Convert.ToSingle(derivative, numberFormat) : float.NaN;
            // controllerIndex is cast straight to PIDControllerEnum; setpoint, channel and output
            // are passed on as strings.
            srvc.setPID((PIDControllerEnum)controllerIndex, proportionalValue, integralValue, derivativeValue, setpoint, processChannel, outputValue, isManual, isReverse, isDerivativeOnError, isDEnabled, isIEnabled);
        }
        [WebMethod]
        public static void setIContribution(int controllerIndex, float value)
        {
            getMineNoService();
            srvc.setIContributionValue((PIDControllerEnum)controllerIndex, value);
        }
        [WebMethod]
        public static void toggleDigitalOutput(int doIndex, bool value)
        {
            getMineNoService();
            srvc.toggleDigitalOutout((DigitalOutputEnum)doIndex, value);
        }
        [WebMethod]
        public static void clearChannels()
        {
            getMineNoService();
            srvc.clearAllChannels();
        }
        [System.Web.Services.WebMethod]
        public static void emergencyStop() {
            getMineNoService();
            srvc.emergencyStop();
        }

        // -------- CLIENT IO -----------
        public static string ServerPath
        {
            get
            {
                // Resolved through the current request's context on each call, so it can only be
                // used while a request is being served.
                return HttpContext.Current.Server.MapPath("~");
            }
        }
        [System.Web.Services.WebMethod]
        public static string createExportedFile(string filename, string filecontent)
        {
            string cpath, path;
            string newfileName = "";
            // Each session writes into its own folder save\<SessionID>, and the returned path is
            // relative to the application root. Example: filename "run1" in session "abc" writes
            // <root>\save\abc\run1.csv and returns "save\abc\run1.csv".
            string sid = HttpContext.Current.Session.SessionID;
            cpath = ServerPath + "\\save\\" + sid;
            path = "save\\" + sid; 
            newfileName = filename + ".csv";
            // The folder is created before the try, so a failure here escapes as an exception
            // rather than as the "Export error" string.
            System.IO.Directory.CreateDirectory(cpath);
            try
            {
                // Refuses names that resolve outside the session folder: "..\x" resolves to
                // save\x.csv, which is not under save\abc\, so "Export error" is returned.
                if (!IsPathInFolder(cpath + "\\" + newfileName, cpath))
                {
                    return "Export error";
                }
                // An existing file with the same name is overwritten; StreamWriter writes UTF-8 by
                // default.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(cpath + "\\" + newfileName);
                sw.Write(filecontent);
                sw.Close();

            }
            catch (Exception ex)
            {
                System.Console.Write(ex.ToString());
                return "Export error";
            }
            return path + "\\" + newfileName;
        }
        [System.Web.Services.WebMethod]
        public static string getHelpPDFPath()
        {
            // The path is relative to the application root and uses the Windows separator.
            return "help\\Using MineNo.pdf";
        }
        [System.Web.Services.WebMethod]
        public static void removeExportedFile(string filepath)
        {
            string[] splitat = filepath.Split('\\');

            string sid = splitat[1];
            string target = ServerPath + "\\save\\" + sid;
            // A segment that resolves to the save folder itself or anywhere outside it is ignored.
            if (!IsPathInFolder(target, ServerPath + "\\save"))
            {
                return;
            }
            System.IO.Directory.Delete(target, true);
        }

        private static bool IsPathInFolder(string path, string folder)
        {
            // The folder is normalised to end with exactly one separator, so "C:\app\save" does
            // not also match "C:\app\save2\x". The comparison ignores case, and the length test
            // keeps the folder itself from counting as inside.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.Length > fullFolder.Length && fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private static void getMineNoService()
        {
            // A faulted WCF channel cannot be used again, so it is aborted and dropped, and the
            // null check below then creates a new client.
            if (srvc != null && srvc.State == System.ServiceModel.CommunicationState.Faulted)
            {
                srvc.Abort();
                srvc = null;
            }
            if (srvc == null)
            {
                srvc = new ProSimServiceClient();
            }
        }
        [System.Web.Services.WebMethod]
        public static string getVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + Assembly.GetExecutingAssembly().GetName().Version.Revision;
        }
        [System.Web.Services.WebMethod]
        public static Object save(string fileName, string sourceType, string pidControllers, string pidControllersOptions, string channels, string trendRecorder,
            string dataValues, string functions, string simulator, string meters, string samplingIntervalSetting, string generator)
        {
            string cpath, path;
            string newfileName = "";
            try
            {
                // An empty name is refused before any path is built; a null name throws and comes
                // back through the catch with its message.
                if (fileName.Length > 0)
                {
                    string sid = HttpContext.Current.Session.SessionID;
                    cpath = ServerPath + "\\save\\" + sid;
                    // Unlike the export path, this one starts with a backslash. DownloadSaveFile
                    // relies on that: it appends the path straight to ServerPath and takes split
                    // segment 3 as the file name.
                    path = "\\save\\" + sid;
                    newfileName = fileName + ".MineNo";
                }
                else
                {
                    return new Object[] { false, "Invalid file name." };
                }

                if (!IsPathInFolder(cpath + "\\" + newfileName, cpath))
                {
                    return new Object[] { false, "Invalid file name." };
                }

                System.IO.Directory.CreateDirectory(cpath);


                // Each section is stored as element text, so its content is XML-escaped and may be
                // any string. Channels of "undefined" and an empty trendRecorder or
                // samplingIntervalSetting are replaced by "[]" or "{}", which preloadFile later
                // splices back in as JSON.
                XDocument MineNo = new XDocument(
                    new XElement("MineNo",
                        new XElement("sourceType", sourceType),
                        new XElement("pidControllers", pidControllers),
                        new XElement("pidControllersOptions", pidControllersOptions),
                        new XElement("channels", (channels == "undefined") ? "[]" : channels),
                        new XElement("trendRecorder", (trendRecorder == "") ? "{}" : trendRecorder),
                        new XElement("functions", functions),
                        new XElement("dataValues", dataValues),
                        new XElement("simulator", simulator),
                        new XElement("meters", meters),
                        new XElement("samplingIntervalSetting", (samplingIntervalSetting == "") ? "{}" : samplingIntervalSetting),
                        new XElement("generator", generator)
                    )
                );
                // Save overwrites a file of the same name in the session folder.
                MineNo.Save(cpath + "\\" + newfileName);
            }
            catch (Exception e)
            {
                return new Object[] { false, e.Message };
            }
            // Set only after a successful write, so a failed save leaves any earlier path in place
            // for DownloadSaveFile.
            HttpContext.Current.Session["saveFilePath"] = path + "\\" + newfileName;

            return new Object[] { true };
        }
        public void DownloadSaveFile(object sender, EventArgs e)
        {
            // Throws NullReferenceException when no save has succeeded in this session. Split
            // example: "\save\abc\run1.MineNo" gives ["", "save", "abc", "run1.MineNo"], so index
            // 3 is the file name.
            string filePath = HttpContext.Current.Session["saveFilePath"].ToString();
            string fileName = filePath.Split('\\')[3];
            HttpResponse response = HttpContext.Current.Response;
            FileInfo file = new System.IO.FileInfo(ServerPath + filePath);

            response.Clear();
            response.Charset = "utf-8";
            response.AddHeader("Content-Description", "File Transfer");
            response.ContentType = "application/force-download";
            response.AddHeader("Content-Type", "application/force-download");
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            response.AddHeader("Content-Transfer-Encoding", "binary");
            // Flush sends the file and End finishes the response, so no page markup follows the
            // download.
            response.WriteFile(file.FullName);
            response.Flush();
            response.End();
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        [System.Web.Services.WebMethod]
        public static string[] getAvailableLoadFiles(string fileType)
        {
            // Returns the names of load-folder files with the given extension, without the
            // extension, so "demo.MineNo" gives "demo", the form loadFromServer expects. A missing
            // load folder throws DirectoryNotFoundException.
            string[] result = System.IO.Directory.GetFiles(ServerPath + "\\load", "*."+fileType);
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = System.IO.Path.GetFileNameWithoutExtension(result[i]);

            }
            return result;
        }
        [System.Web.Services.WebMethod]
        public static bool isUSBAvailable() {
            getMineNoService();
            // The same availability list startAcquisition checks, reduced to whether USB is in it.
            foreach (ModuleType type in srvc.getIOAvailable())
            {
                if (type == ModuleType.USB_DEVICE)
                {
                    return true;
                }
            }
            return false;
        }

        [System.Web.Services.WebMethod]
        public static Object loadFromServer(string filename)
        {
            // Builds <root>\load\<name>.MineNo; names that resolve outside the load folder are
            // refused through the catch.
            string path = ServerPath + "\\load\\" + filename + ".MineNo";
            try
            {
                if (!IsPathInFolder(path, ServerPath + "\\load"))
                {
                    throw new Exception("Invalid file name.");
                }
                // preloadFile returns 0 on failure after storing the exception, whose message is
                // returned here. On success, the parsed content waits in the static fields for
                // loadFile.
                if (preloadFile(File.ReadAllText(path), filename + ".MineNo") == 0)
                {
                    return new object[] { false, loadFileExeption.Message };
                }
            }
            catch (Exception e)
            {
                // Stored so that a later loadFile also reports this error.
                loadFileExeption = e;
                return new object[] { false, e.Message };
            }
            return new object[] { true };
        }
        [System.Web.Services.WebMethod]
        public static Object loadFile() 
        {
            Object[] result;
            // Preloaded data takes priority over a stored error. All three fields are cleared
            // afterwards, so a second call returns NO_LOAD_REQUEST.
            if(preloadedFile != null){
                result = new object[] {true, preloadedFile, preloadedFileName};
            }else if(loadFileExeption != null){
                result = new object[] { false, loadFileExeption.Message, "" };
            }else{
                result = new object[] { false, "NO_LOAD_REQUEST", "" };
            }

            loadFileExeption = null;
            preloadedFile = null;
            preloadedFileName = null;
            
            return result;
        }
        /// <summary>
        /// Parses save-file XML text and, on success, stores a JSON object string built from its
        /// elements for loadFile and returns the source type number. On failure it stores the
        /// exception, clears any preload and returns 0.
        /// </summary>
        [WebMethod]
        public static int preloadFile(string data, string fileName) {

            string resultString = "";
            string sourceType = ((int)ModuleType.NONE).ToString();
            try
            {
                // The string is re-encoded as UTF-8 bytes and rewound so XmlDocument.Load reads it
                // from the start.
                MemoryStream memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data));
                memStream.Flush();
                memStream.Position = 0;
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the parser from fetching external entities or DTDs named
                // in the supplied text.
                doc.XmlResolver = null;
                doc.Load(memStream);

                XmlNode sourceTypeNode = doc.DocumentElement.SelectSingleNode("/MineNo/sourceType");
                sourceType = sourceTypeNode != null ? sourceTypeNode.InnerText : ((int)ModuleType.NONE).ToString();
                // A missing sourceType element, or one holding NONE's number, marks the text as
                // not a save file.
                if (sourceType == ((int)ModuleType.NONE).ToString())
                {
                    throw new Exception("Invalid Save File.");
                }
                XmlNode pidControllers = doc.DocumentElement.SelectSingleNode("/MineNo/pidControllers");
                XmlNode pidControllersOptions = doc.DocumentElement.SelectSingleNode("/MineNo/pidControllersOptions");
                XmlNode channels = doc.DocumentElement.SelectSingleNode("/MineNo/channels");
                XmlNode trendRecorder = doc.DocumentElement.SelectSingleNode("/MineNo/trendRecorder");
                XmlNode functions = doc.DocumentElement.SelectSingleNode("/MineNo/functions");
                XmlNode dataValues = doc.DocumentElement.SelectSingleNode("/MineNo/dataValues");
                XmlNode simulator = doc.DocumentElement.SelectSingleNode("/MineNo/simulator");
                XmlNode meters = doc.DocumentElement.SelectSingleNode("/MineNo/meters");
                XmlNode samplingIntervalSetting = doc.DocumentElement.SelectSingleNode("/MineNo/samplingIntervalSetting");
                XmlNode generator = doc.DocumentElement.SelectSingleNode("/MineNo/generator");

                // Each element's text is spliced in raw as a JSON value, so it must already be
                // valid JSON. Missing elements get empty defaults, and a missing
                // samplingIntervalSetting becomes -1. Example: sourceType 2 with only a channels
                // element of "[1]" gives
                // {"sourceType":2,"pidControllers":[],"pidControllersOptions":[],"channels":[1],"trendRecorder":{},...}.
                resultString += "{\"sourceType\":" + sourceType + ",";
                resultString += "\"pidControllers\":" + (pidControllers != null ? pidControllers.InnerText : "[]") + ",";
                resultString += "\"pidControllersOptions\":" + (pidControllersOptions != null ? pidControllersOptions.InnerText : "[]") + ",";
                resultString += "\"channels\":" + (channels != null ? channels.InnerText : "[]") + ",";
                resultString += "\"trendRecorder\":" + (trendRecorder != null ? trendRecorder.InnerText : "{}") + ",";
                resultString += "\"functions\":" + (functions != null ? functions.InnerText : "[]") + ",";
                resultString += "\"dataValues\":" + (dataValues != null ? dataValues.InnerText : "[]") + ",";
                resultString += "\"simulator\":" + (simulator != null ? simulator.InnerText : "{}") + ",";
                resultString += "\"meters\":" + (meters != null ? meters.InnerText : "[]") + ",";
                resultString += "\"samplingIntervalSetting\":" + (samplingIntervalSetting != null ? samplingIntervalSetting.InnerText : "-1") + ",";
                resultString += "\"generator\":" + (generator != null ? generator.InnerText : "[]") ;
                resultString += "}";

            }
            catch (Exception e)
            {
                loadFileExeption = e;
                preloadedFile = null;
                preloadedFileName = null;
                return 0;
            }
            loadFileExeption = null;
            preloadedFileName = fileName;
            preloadedFile = resultString;
            // The file's source type number is returned; callers treat 0 as failure.
            return Convert.ToInt32(sourceType);
        }

        [WebMethod]
        public static void unloadPreloadedFile() {
            // Drops a pending preload or error, so the next loadFile reports NO_LOAD_REQUEST.
            loadFileExeption = null;
            preloadedFile = null;
            preloadedFileName = null;
        }
    }
}
