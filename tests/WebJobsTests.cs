/*
 * Runs the program's jobs end to end over HTTP: each test calls page methods as the browser does
 * and checks their answers or the values that aquireData returns. One WebHost serves the whole
 * class, so the program, its cookies and its chosen source carry over between tests. For that
 * reason, each test first chooses and starts its own source and sets the channels it reads.
 * Collect polls aquireData every 100 ms for a set time and gathers one series from each answer;
 * Channel and Series choose which series. The USB test goes through the WCF service client instead
 * of page methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Threading;
using BelnoNex.MineNoServiceRef;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test a job, through the pages' methods as the browser calls them, over the service
    /// hosted at /SyteTia/MineNoService.svc; both started by start.sh.
    /// </summary>
    public class WebJobsTests : IClassFixture<WebHost>
    {
        private readonly WebHost web;

        public WebJobsTests(WebHost web)
        {
            this.web = web;
        }

        private object Call(string pageMethod, object arguments = null)
        {
            return web.Call(pageMethod, arguments);
        }

        /// <summary>
        /// Casts a deserialised JSON array; a null answer stays null.
        /// </summary>
        private static object[] Array(object value)
        {
            return (object[])value;
        }

        private static Dictionary<string, object> Map(object value)
        {
            return (Dictionary<string, object>)value;
        }

        /// <summary>
        /// Each process array holds four values, and the third is the gain, as
        /// SimulatorSettingsInTheirFourForms reads back; the manual disturbance is sent as a
        /// one-element array.
        /// </summary>
        private void SimParams(bool isCascade, bool isManual, float[] process1, float[] process2, float[] disturbance, float manualDisturbance)
        {
            Call("BasicSimulator.aspx/setSimParams", new
            {
                isCascade, isManual,
                process1Settings = process1, process2Settings = process2,
                disturbanceAutoSettings = disturbance, disturbanceManSettings = new[] { manualDisturbance },
                disturbanceInput = "", primaryPID = 0
            });
        }

        /// <summary>Chooses the simulator, starts it with process 1 a plain gain of 1.</summary>
        private void StartSimulator(float timeConstant = 0)
        {
            Call("IOSelector.aspx/pushChosenSource", new { moduleType = "Simulator" });
            // startAcquisition answers 100 when it starts, so a failure stops the test before
            // anything is set.
            Assert.Equal(100, Call("BelnoNex.aspx/startAcquisition", new { moduleType = 1 }));
            // Opens the simulator page before setSimParams is posted; an error status would throw
            // from Get.
            web.Get("BasicSimulator.aspx");
            // timeConstant goes first and gain 1 third; the arrays for process 2 and the
            // disturbance are all zero.
            SimParams(false, false, new[] { timeConstant, 0, 1, 0 }, new float[4], new float[4], 0);
        }

        private void SetPID(string output, bool isManual = true, string setpoint = "0.5")
        {
            // Proportional 1 on process channel c0, with integral and derivative empty and
            // disabled; with isManual true, the output value is applied as given.
            Call("BelnoNex.aspx/setPID", new
            {
                controllerIndex = 0, proportional = "1", integral = "", derivative = "", setpoint,
                processChannel = "c0", outputValue = output, isManual, isReverse = true,
                isDerivativeOnError = false, isDEnabled = false, isIEnabled = false
            });
        }

        /// <summary>Polls aquireData for the given time and returns what select picks of each answer.</summary>
        private List<double> Collect(Func<Dictionary<string, object>, object> select, int milliseconds)
        {
            List<double> values = new List<double>();
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Each turn sleeps 100 ms and then calls aquireData, so a 600 ms collection gets about
            // six answers. An answer for which select gives null adds nothing, and each value is
            // converted to double because numbers deserialise as int or decimal.
            while (DateTime.Now < end)
            {
                Thread.Sleep(100);
                object picked = select(Map(Call("BelnoNex.aspx/aquireData")));
                if (picked != null) values.AddRange(Array(picked).Select(Convert.ToDouble));
            }
            return values;
        }

        private List<double> Channel(int channel, int milliseconds)
        {
            // Takes DataValue from the channel's entry in Datas. The channel must be set first,
            // because an unset channel's entry is null and indexing it throws.
            return Collect(a => Map(Array(a["Datas"])[channel])["DataValue"], milliseconds);
        }

        private static Func<Dictionary<string, object>, object> Series(string name)
        {
            // Only the first series in the list is read, and an empty list gives null, so Collect
            // skips that answer.
            return a => Array(a[name]).Length > 0 ? Array(a[name])[0] : null;
        }

        [Fact]
        public void ListsTheIOSources()
        {
            // No USB module is attached to this machine: the simulator alone is offered.
            Assert.Equal(new object[] { "Simulator" }, Array(Call("IOSelector.aspx/queryAvailableSources")));
            Assert.Equal(false, Call("BelnoNex.aspx/isUSBAvailable"));
        }

        [Fact]
        public void ChoosesTheSourceAndInitialises()
        {
            StartSimulator();
            Assert.Equal(true, Call("IOSelector.aspx/isServiceInUse"));
            Call("BelnoNex.aspx/pushSourcePreload", new { moduleType = 1 });
            Assert.Equal(false, Call("BelnoNex.aspx/isServiceInUse"));
            Assert.Equal(1, Call("BelnoNex.aspx/querySelectedSource"));
            // An unknown source name leaves the selected source at 1, the value StartSimulator
            // started with.
            Call("IOSelector.aspx/pushChosenSource", new { moduleType = "Nothing" });
            Assert.Equal(1, Call("BelnoNex.aspx/querySelectedSource"));
        }

        [Fact]
        public void StartsRestartsStopsAndStopsInEmergency()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 0, unit = "%", minValue = 0, maxValue = 100, filterInterval = 0 });
            SetPID("0.6");
            // An output of 0.6 through gain 1 with no lag reads 60 on channel 0's 0 to 100 %
            // scale, compared to one decimal place.
            Assert.Equal(60, Channel(0, 600).Last(), 1);
            Call("BelnoNex.aspx/emergencyStop");
            // After emergencyStop, channel 0 falls back to 0.
            Assert.Equal(0, Channel(0, 600).Last(), 1);
            Assert.Equal(100, Call("BelnoNex.aspx/restartAcquisition"));
            Assert.Equal(true, Call("BelnoNex.aspx/isServiceInUse"));
            Call("BelnoNex.aspx/stopAcquisition");
            Assert.Equal(false, Call("BelnoNex.aspx/isServiceInUse"));
            // Once acquisition is stopped, aquireData answers with Flag 2.
            Assert.Equal(2, Map(Call("BelnoNex.aspx/aquireData"))["Flag"]);
        }

        [Fact]
        public void ScalesFiltersAndClearsChannels()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 3, unit = "bar", minValue = -10, maxValue = 30, filterInterval = 0.3 });
            Dictionary<string, object> channel = Map(Array(Map(Call("BelnoNex.aspx/aquireData"))["Datas"])[3]);
            Assert.Equal("bar", channel["Unit"]);
            // 10 is what half scale gives on this range: -10 + 0.5 × 40.
            // ProcessControlFunctionsCombineElements and TotalizersSumResetAndDelete rely on the
            // same half scale, read as 50 on 0 to 100.
            Assert.Equal(10, Channel(3, 500).Last(), 3);
            Call("BelnoNex.aspx/unsetAcqChannel", new { channel = 3 });
            // An unset channel's entry in Datas becomes null.
            Assert.Null(Array(Map(Call("BelnoNex.aspx/aquireData"))["Datas"])[3]);
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 3, unit = "bar", minValue = -10, maxValue = 30, filterInterval = 0 });
            Call("BelnoNex.aspx/clearChannels");
            // clearChannels nulls every entry, including channel 3, which was set again just
            // before.
            Assert.All(Array(Map(Call("BelnoNex.aspx/aquireData"))["Datas"]), Assert.Null);
        }

        [Fact]
        public void PidControllerDrivesTheSimulatedProcess()
        {
            // A time constant of 1 makes the process lag, so it is given 4 s to settle.
            StartSimulator(1);
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 0, unit = "%", minValue = 0, maxValue = 100, filterInterval = 0 });
            // Proportional 1 on setpoint 0.2 with an integral contribution of 0.6: the output is
            // 0.2 - process + 0.6, and the process settles where it equals the output, at 40 %.
            SetPID("0", false, "0.2");
            Call("BelnoNex.aspx/setIContribution", new { controllerIndex = 0, value = 0.6 });
            List<double> values = Channel(0, 4000);
            // Compared to the whole percent.
            Assert.Equal(40, values.Last(), 0);
            Dictionary<string, object> pid = Map(Array(Map(Call("BelnoNex.aspx/aquireData"))["PIDDatas"])[0]);
            Assert.Equal(0.2, Convert.ToDouble(Array(pid["Setpoint"]).Last()), 4);
        }

        [Fact]
        public void ProcessControlFunctionsCombineElements()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 0, unit = "%", minValue = 0, maxValue = 100, filterInterval = 0 });
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 3, unit = "%", minValue = 0, maxValue = 100, filterInterval = 0 });
            SetPID("0.3");
            // Output 0.3 puts c0 at 30, and c3 reads 50, so ((c0+c3)x(2)) gives (30 + 50) × 2 =
            // 160.
            Call("BelnoNex.aspx/setFunction", new { functID = 0, functionRepresentation = "((c0+c3)x(2))" });
            Assert.Equal(160, Collect(Series("FunctionDatas"), 800).Last(), 2);
            Call("BelnoNex.aspx/deleteFunction", new { functID = 0 });
            // One more aquireData comes between the sleeps before the check, so the answer right
            // after deleteFunction need not be empty yet.
            Thread.Sleep(300);
            Call("BelnoNex.aspx/aquireData");
            Thread.Sleep(300);
            Assert.Empty(Array(Map(Call("BelnoNex.aspx/aquireData"))["FunctionDatas"]));
        }

        [Fact]
        public void FunctionGeneratorIsSetReadAndUnset()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setFunctionGenerator", new { gfm = 3, amplitude = 42, offset = 1, period = 2 });
            Dictionary<string, object> settings = Map(Call("BelnoNex.aspx/getFunctionGeneratorSettings"));
            Assert.Equal(3, settings["Mode"]);
            Assert.Equal(42, Convert.ToDouble(settings["Amplitude"]));
            // The generated values end at the amplitude, 42, while mode 3 is set.
            Assert.Equal(42, Collect(a => a["GeneratedFunctionDatas"], 400).Last());
            Call("BelnoNex.aspx/unsetFunctionGenerator");
            // After unsetting, the mode reads 4 and the output 0.
            Assert.Equal(4, Map(Call("BelnoNex.aspx/getFunctionGeneratorSettings"))["Mode"]);
            Assert.Equal(0, Collect(a => a["GeneratedFunctionDatas"], 400).Last());
        }

        [Fact]
        public void TotalizersSumResetAndDelete()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 3, unit = "l/s", minValue = 0, maxValue = 100, filterInterval = 0 });
            Thread.Sleep(300);
            Call("BelnoNex.aspx/setTotalizer", new { totalizerID = 0, processID = "c3", rate = 1000 });
            // c3 sits at 50 on its 0 to 100 scale; the sum after 1.5 s must lie between 50 and 90,
            // and after a reset and 0.3 s between 0 and 25, ranges that leave room for Collect's
            // timing.
            List<double> sums = Collect(Series("TotalizerDatas"), 1500);
            Assert.InRange(sums.Last(), 50, 90);
            Call("BelnoNex.aspx/resetTotalizer", new { totalizerID = 0 });
            Assert.InRange(Collect(Series("TotalizerDatas"), 300).Last(), 0, 25);
            Call("BelnoNex.aspx/deleteTotalizer", new { totalizerID = 0 });
            // As with functions, one more aquireData comes before the list is expected to be
            // empty.
            Thread.Sleep(300);
            Call("BelnoNex.aspx/aquireData");
            Thread.Sleep(300);
            Assert.Empty(Array(Map(Call("BelnoNex.aspx/aquireData"))["TotalizerDatas"]));
        }

        [Fact]
        public void SimulatorSettingsInTheirFourForms()
        {
            StartSimulator();
            Call("BelnoNex.aspx/setAcqChannel", new { channel = 2, unit = "%", minValue = 0, maxValue = 100, filterInterval = 0 });
            // Process 1 {1, 2, 3, 4} reads back with gain 3, its third value, and the manual
            // disturbance 0.2 shows as 20 on channel 2's 0 to 100 scale.
            SimParams(false, true, new float[] { 1, 2, 3, 4 }, new float[4], new float[4], 0.2f);
            Dictionary<string, object> sim = Map(Call("BasicSimulator.aspx/getSimParams"));
            Assert.Equal(3, Convert.ToDouble(Map(sim["Process1"])["Gain"]));
            Assert.Equal(true, Map(sim["Disturbance"])["IsManual"]);
            // The manual disturbance is the simulator's channel 2.
            Assert.Equal(20, Channel(2, 400).Last(), 2);
            // Cascade with an automatic disturbance; process 2's gain is its third value, 7.
            SimParams(true, false, new float[4], new float[] { 5, 6, 7, 8 }, new float[] { 1, 1, 2, 0 }, 0);
            sim = Map(Call("BasicSimulator.aspx/getSimParams"));
            Assert.Equal(true, sim["IsCascade"]);
            Assert.Equal(7, Convert.ToDouble(Map(sim["Process2"])["Gain"]));
            Assert.Equal(false, Map(sim["Disturbance"])["IsManual"]);
            SimParams(true, true, new float[4], new float[] { 1, 1, 9, 0 }, new float[4], 0.5f);
            Assert.Equal(9, Convert.ToDouble(Map(Map(Call("BasicSimulator.aspx/getSimParams"))["Process2"])["Gain"]));
            // The single setters below override what this call set: cascade on, manual
            // disturbance, primary controller 1.
            SimParams(false, false, new float[] { 1, 1, 1, 1 }, new float[4], new float[] { 2, 2, 2, 2 }, 0);
            Call("BasicSimulator.aspx/setCascadeMode", new { isCascade = true });
            Call("BasicSimulator.aspx/setDisturbanceMan", new { isManual = true });
            Call("BasicSimulator.aspx/setPrimaryPID", new { primaryPID = 1 });
            sim = Map(Call("BasicSimulator.aspx/getSimParams"));
            Assert.Equal(true, sim["IsCascade"]);
            Assert.Equal(true, Map(sim["Disturbance"])["IsManual"]);
            Assert.Equal(1, sim["PrimaryPIDcontroller"]);
        }

        [Fact]
        public void UsbBoardAcquisitionOverTheServiceEndpoint()
        {
            Call("IOSelector.aspx/pushChosenSource", new { moduleType = "USB-IO" });
            // MaxReceivedMessageSize is raised from the binding's default of 65536 bytes, so large
            // getData answers are not refused.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            ProSimServiceClient client = new ProSimServiceClient(binding, new EndpointAddress(web.BaseUrl + "SyteTia/MineNoService.svc"));
            Assert.Equal(100, client.startAcquisition(ModuleType.USB_DEVICE));
            client.setAcqChannel(0, "V", -2.5f, 2.5f, 0);
            // A manual output of 0.2 is 1 V on the board's analog output 0, read back on input 0.
            client.setPID(PIDControllerEnum.ControllerPID1, 1, 3600, 0, "0.5", "c0", "0.2", true, true, false, false, false);
            client.toggleDigitalOutout(DigitalOutputEnum.DO1, true);
            Thread.Sleep(800);
            // The first getData answer is dropped; the second, 400 ms later, is the one checked.
            client.getData();
            Thread.Sleep(400);
            Acquisition data = client.getData();
            Assert.Equal(MineNoFlagEnum.NO_ERROR, data.Flag);
            // 1 V read back on input 0 of the ±2.5 V channel.
            Assert.Equal(1.0, data.Datas[0].DataValue.Last(), 2);
            // The last value of each of the six digital series; DO1 shows at index 5.
            Assert.Equal(new[] { false, false, false, false, false, true }, data.DigitDatas.Select(d => d.Last()));
            // Stopping zeroes the outputs: DO1 reads back low on the next start, DO0 high at its own index.
            client.stopAcquisition();
            Assert.Equal(100, client.startAcquisition(ModuleType.USB_DEVICE));
            client.toggleDigitalOutout(DigitalOutputEnum.DO0, true);
            Thread.Sleep(500);
            client.getData();
            Thread.Sleep(400);
            // DO1 is low again after the restart, and DO0 shows at index 4.
            Assert.Equal(new[] { false, false, false, false, true, false }, client.getData().DigitDatas.Select(d => d.Last()));
            client.stopAcquisition();
        }

        [Fact]
        public void SavesDownloadsExportsAndRemoves()
        {
            // channels is sent as the string undefined, which the downloaded file holds as [].
            object[] saved = Array(Call("BelnoNex.aspx/save", new
            {
                fileName = "plant", sourceType = "1", pidControllers = "[1]", pidControllersOptions = "[]",
                channels = "undefined", trendRecorder = "", dataValues = "[]", functions = "[]", simulator = "{}",
                meters = "[]", samplingIntervalSetting = "", generator = "[]"
            }));
            Assert.Equal(new object[] { true }, saved);
            // An empty file name is refused, with its message as the second element.
            Assert.Equal(new object[] { false, "Invalid file name." }, Array(Call("BelnoNex.aspx/save", new
            {
                fileName = "", sourceType = "1", pidControllers = "", pidControllersOptions = "", channels = "",
                trendRecorder = "", dataValues = "", functions = "", simulator = "", meters = "",
                samplingIntervalSetting = "", generator = ""
            })));

            string page;
            using (WebResponse response = web.Request("BelnoNex.aspx").GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) page = reader.ReadToEnd();
            // Gathers every hidden input whose name comes before its value, HTML-decodes and
            // URL-encodes each value, and joins them into a form body. Posted through the same
            // cookies with saveFileBtn=Download, they return the configuration saved above as XML.
            string form = string.Join("&", Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\"[^>]*value=\"([^\"]*)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(WebUtility.HtmlDecode(m.Groups[2].Value))));
            string file = web.Send(web.Request("BelnoNex.aspx"), "application/x-www-form-urlencoded", form + "&saveFileBtn=Download");
            Assert.Contains("<pidControllers>[1]</pidControllers>", file);
            Assert.Contains("<channels>[]</channels>", file);

            string exported = (string)Call("BelnoNex.aspx/createExportedFile", new { filename = "trend", filecontent = "t,c0\n1,2" });
            // The answer is a path relative to the site folder written with backslashes, turned
            // here into a path under RunDir.
            string path = Path.Combine(web.RunDir, "site", exported.Replace('\\', '/'));
            Assert.Equal("t,c0\n1,2", File.ReadAllText(path));
            Call("BelnoNex.aspx/removeExportedFile", new { filepath = exported });
            // Removing the exported file also removes the folder it was created in.
            Assert.False(Directory.Exists(Path.GetDirectoryName(path)));
        }

        [Fact]
        public void LoadsConfigurations()
        {
            string data = "<MineNo><sourceType>1</sourceType><channels>[{\"c\":0}]</channels></MineNo>";
            // preloadFile answers 1 and keeps the data for the next loadFile, which gives success,
            // the configuration as JSON, and the file name.
            Assert.Equal(1, Call("BelnoNex.aspx/preloadFile", new { data, fileName = "mine.MineNo" }));
            object[] loaded = Array(Call("BelnoNex.aspx/loadFile"));
            Assert.Equal(true, loaded[0]);
            Assert.Contains("\"channels\":[{\"c\":0}]", (string)loaded[1]);
            Assert.Equal("mine.MineNo", loaded[2]);
            Call("BelnoNex.aspx/preloadFile", new { data, fileName = "mine.MineNo" });
            // After unloadPreloadedFile there is nothing left to load, so loadFile answers
            // NO_LOAD_REQUEST.
            Call("BelnoNex.aspx/unloadPreloadedFile");
            Assert.Equal(new object[] { false, "NO_LOAD_REQUEST", "" }, Array(Call("BelnoNex.aspx/loadFile")));

            Assert.Contains("Simulator", Array(Call("BelnoNex.aspx/getAvailableLoadFiles", new { fileType = "MineNo" })));
            // Loading a configuration the server lists, Simulator, queues it in the same way; a
            // name the server does not list answers false.
            Assert.Equal(new object[] { true }, Array(Call("BelnoNex.aspx/loadFromServer", new { filename = "Simulator" })));
            loaded = Array(Call("BelnoNex.aspx/loadFile"));
            Assert.Equal(true, loaded[0]);
            Assert.StartsWith("{\"sourceType\":1,", (string)loaded[1]);
            Assert.Equal(false, Array(Call("BelnoNex.aspx/loadFromServer", new { filename = "Missing" }))[0]);
        }

        [Fact]
        public void ChecksForUpdateAndVersion()
        {
            // The feed lists two programs; only the BelnoNex entry sets LatestVersion, 1.2.0,
            // which is above the running 1.0.0.
            File.WriteAllText(Path.Combine(web.RunDir, "site", "update-feed.xml"),
                "<updates><software name=\"BelnoNex\" version=\"1.2.0\" /><software name=\"Other\" version=\"9.0\" /></updates>");
            // The answer is itself a JSON string, so its members are matched as text.
            string answer = (string)Call("BelnoNex.aspx/CheckForUpdate");
            Assert.Contains("\"CurrentVersion\":\"1.0.0\"", answer);
            Assert.Contains("\"LatestVersion\":\"1.2.0\"", answer);
            Assert.Contains("\"UpdateAvailable\":true", answer);
            Assert.Equal("1.0.0", Call("BelnoNex.aspx/getVersion"));
            // The help path keeps its backslash.
            Assert.Equal("help\\Using MineNo.pdf", Call("BelnoNex.aspx/getHelpPDFPath"));
        }

        [Fact]
        public void ThePagesOpen()
        {
            Assert.Equal(HttpStatusCode.OK, web.Get("BelnoNex.aspx"));
            Assert.Equal(HttpStatusCode.OK, web.Get("IOSelector.aspx"));
            Assert.Equal(HttpStatusCode.OK, web.Get("BasicSimulator.aspx"));
        }
    }
}
