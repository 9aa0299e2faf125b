using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;
using OpenQA.Selenium;
using Xunit;
using Timer = System.Windows.Forms.Timer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sEpendyseis_AA411_B.Tests
{
    public class frmMainTests
    {
        // The folder that holds src/ and stubs/, above the test program's folder.
        static string Repo(string path)
        {
            // Starts at the test program's folder and climbs one parent at a time until the
            // relative path exists under it.
            var dir = new DirectoryInfo(Application.StartupPath);
            while (!File.Exists(Path.Combine(dir.FullName, path))) dir = dir.Parent;
            return Path.Combine(dir.FullName, path);
        }

        static string ShippedSample = Repo("src/sEpendyseis-AA411_B/sample.xml");
        /// <summary>
        /// The file beside the program; tests overwrite or delete it before each run.
        /// </summary>
        static string SamplePath = Path.Combine(Application.StartupPath, "sample.xml");

        static T Field<T>(frmMain form, string name)
        {
            // Reaches the form's private controls and driver by field name, so renaming one of
            // those fields breaks the tests only at run time.
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Presses Start as a user does; a timer closes the message boxes that Start opens.
        static Exception PressStart(frmMain form)
        {
            // The timer ticks on the UI thread while a message box's modal loop runs, closing
            // every open form except frmMain so that PerformClick can return.
            var closer = new Timer { Interval = 500 };
            closer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !(f is frmMain)).ToList()) f.Close(); };
            closer.Start();
            // An exception escaping the click handler is returned, not thrown, so callers can
            // assert its type; null means Start ended normally.
            try { Field<Button>(form, "btnStart").PerformClick(); return null; }
            catch (Exception ex) { return ex; }
            finally { closer.Stop(); }
        }

        // Every leaf of the XML is the value of the member of the same name; rows keep their order.
        static void AssertHolds(XElement element, object settings)
        {
            foreach (var child in element.Elements())
            {
                // Finds the public field named like the element; a leaf compares texts, e.g.
                // element mSpeed "300" against Convert.ToString(300).
                var value = settings.GetType().GetField(child.Name.LocalName).GetValue(settings);
                if (!child.HasElements) Assert.Equal(child.Value, Convert.ToString(value));
                else if (value is Array rows)
                {
                    // Counts must match first, then the element and array entry at each index are
                    // compared, so row order matters.
                    Assert.Equal(child.Elements().Count(), rows.Length);
                    for (int i = 0; i < rows.Length; i++) AssertHolds(child.Elements().ElementAt(i), rows.GetValue(i));
                }
                else AssertHolds(child, value);
            }
        }

        [Fact]
        public void ShippedSampleIsReadIntoEverySection()
        {
            File.Copy(ShippedSample, SamplePath, true);
            // Calls the private LoadSettings on a new form, after the shipped file has been copied
            // to where the form reads it.
            var settings = (ependyseisAA411B)typeof(frmMain).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new frmMain(), null);

            AssertHolds(XDocument.Load(ShippedSample).Root, settings);
        }

        [Fact]
        public void MissingOrMalformedSampleIsLoggedAndEndsStart()
        {
            // First case: no file at all, so Start must throw FileNotFoundException and log its
            // message.
            File.Delete(SamplePath);
            using (var form = new frmMain())
            {
                form.Show();
                Assert.IsType<FileNotFoundException>(PressStart(form));
                Assert.Contains("Δεν βρέθηκε το αρχείο sample.xml!", Field<TextBox>(form, "txtLog").Text);
            }

            // Second case: mSpeed cannot be read as an integer, so reading throws
            // InvalidOperationException, whose message must also appear in the log.
            File.WriteAllText(SamplePath, "<ependyseisAA411B><mSpeed>fast</mSpeed></ependyseisAA411B>");
            using (var form = new frmMain())
            {
                form.Show();
                var ex = PressStart(form);
                Assert.IsType<InvalidOperationException>(ex);
                Assert.Contains(ex.Message, Field<TextBox>(form, "txtLog").Text);
            }
        }

        // The stand-in portal, stubs/mis/server.py, on a free port of this machine for one test.
        sealed class StandIn : IDisposable
        {
            public readonly string Url;
            readonly Process server;

            public StandIn()
            {
                // Binding port 0 makes the OS pick a free port, which is read and released before
                // the script is started on it.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Url = "http://127.0.0.1:" + port + "/mis/";
                server = Process.Start(new ProcessStartInfo("python3", "\"" + Repo("stubs/mis/server.py") + "\" " + port) { UseShellExecute = false });
                // Polls the records endpoint every 100 ms until the server answers; the first 100
                // failures are swallowed and the 101st WebException propagates.
                for (int i = 0; ; i++)
                {
                    try { Records(); return; }
                    catch (WebException) when (i < 100) { Thread.Sleep(100); }
                }
            }

            public List<Dictionary<string, object>> Records(string type = null)
            {
                var json = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(Url + "records");
                // The endpoint returns a JSON array of objects; each becomes a dictionary, kept
                // only if its "type" equals the filter, e.g. "signin", "form" or "document".
                return ((object[])new JavaScriptSerializer().DeserializeObject(json)).Cast<Dictionary<string, object>>()
                    .Where(r => type == null || (string)r["type"] == type).ToList();
            }

            public void Dispose() { server.Kill(); }
        }

        // The shipped sample.xml, pointed at the stand-in, with only the given item of the given step.
        static XDocument Sample(StandIn portal, string step = null, string item = null)
        {
            var doc = XDocument.Load(ShippedSample);
            doc.Root.Element("mUrl").Value = portal.Url;
            doc.Root.Element("mSpeed").Value = "300";
            // Removes every Step section except the named one; with step null all are removed,
            // leaving only sign-in.
            doc.Root.Elements().Where(e => e.Name.LocalName.StartsWith("Step") && e.Name != step).Remove();
            // Within the kept step, drops every item but the named one; the null check skips this
            // when no step was kept.
            doc.Root.Element(step)?.Elements().Where(e => e.Name != item).Remove();
            return doc;
        }

        // Puts the sample beside the program, presses Start on a new frmMain, which must end without an error,
        // closes the browser that it opened, and returns the form's log.
        static string Run(XDocument sample)
        {
            // Overwrites the file the form reads before the form is created.
            sample.Save(SamplePath);
            using (var form = new frmMain())
            {
                form.Show();
                try
                {
                    Assert.Null(PressStart(form));
                    return Field<TextBox>(form, "txtLog").Text;
                }
                finally { Field<IWebDriver>(form, "driver")?.Quit(); }
            }
        }

        // "name=value" of each value of a sample's element, under the name of the portal's field that the code sets.
        static List<string> Expected(XElement element)
        {
            // Drops fileUpload, which is uploaded rather than typed, maps f_selGen to Location,
            // and strips prefixes: itm03IntVal1 becomes IntVal1, z_FarmCode becomes FarmCode, and
            // step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_txtADS_Description becomes
            // txtADS_Description. Sorting makes the comparison ignore field order.
            return element.Elements().Where(e => !e.Name.LocalName.EndsWith("fileUpload"))
                .Select(e => (e.Name == "f_selGen" ? "Location" : Regex.Replace(e.Name.LocalName, @"^(itm\d+b?|[fz]_|step8_\w+_ctrl0_)", "")) + "=" + e.Value)
                .OrderBy(s => s).ToList();
        }

        static List<string> Saved(Dictionary<string, object> record)
        {
            // Flattens a record's "fields" map into sorted "name=value" strings, the same shape
            // Expected builds.
            return ((Dictionary<string, object>)record["fields"]).Select(f => f.Key + "=" + f.Value).OrderBy(s => s).ToList();
        }

        static List<Dictionary<string, object>> Forms(StandIn portal, string step, string page, string tab)
        {
            return portal.Records("form").Where(r => (string)r["step"] == step && (string)r["page"] == page && (string)r["tab"] == tab).ToList();
        }

        [Fact]
        public void StartSignsInAndLogsIt()
        {
            // The form appends to a log named by today's date in the yy.MM.dd pattern; deleting it
            // first makes the check see only this run.
            var logFile = Path.Combine(Application.StartupPath, "Log_" + DateTime.Now.ToString("yy.MM.dd") + ".txt");
            File.Delete(logFile);
            using (var portal = new StandIn())
            {
                // No step is kept, so Start only signs in.
                var log = Run(Sample(portal));

                // Exactly one sign-in, under the user name the shipped sample holds.
                Assert.Equal("USERNAME", (string)Assert.Single(portal.Records("signin"))["user"]);
                Assert.Contains("Logged In!", log);
                Assert.Contains("Logged In!", File.ReadAllText(logFile));
            }
        }

        // The jobs that fill one form: operating licences and animals (step 03), information sources (step 08).
        [Theory]
        [InlineData("Step03", "itm03", "03", "1", "td0")]
        [InlineData("Step03", "itm03b", "03", "3", "td0")]
        [InlineData("Step08", "itm08b", "08", "1", "td1")]
        public void StepSavesItsForm(string step, string item, string stepNo, string page, string tab)
        {
            using (var portal = new StandIn())
            {
                var sample = Sample(portal, step, item);
                Run(sample);

                // Exactly one form must be saved at this step, page and tab, holding the item's
                // values.
                Assert.Equal(Expected(sample.Root.Element(step).Element(item)), Saved(Assert.Single(Forms(portal, stepNo, page, tab))));
            }
        }

        [Fact]
        public void Step04SavesEveryRowUnderItsTab()
        {
            // Array order sets the tab index: fytiki is td0, zoiki td1, melissok td2, shrotrofia
            // td3.
            var tabs = new[] { "fytiki", "zoiki", "melissok", "shrotrofia" };
            using (var portal = new StandIn())
            {
                var sample = Sample(portal, "Step04", "itm04b");
                Run(sample);

                for (int i = 0; i < tabs.Length; i++)
                    Assert.Equal(sample.Descendants(tabs[i]).Elements().Select(Expected), Forms(portal, "04", "3", "td" + i).Select(Saved));
            }

            // Pig-farm rows with no animal or beekeeping rows: they are saved under their tab and Start ends without an error.
            using (var portal = new StandIn())
            {
                var sample = Sample(portal, "Step04", "itm04b");
                // Keeps only pig-farm rows, so the other three arrays are null when read.
                sample.Descendants("itm04b").Elements().Where(e => e.Name != "shrotrofia").Remove();
                Run(sample);

                Assert.Equal(sample.Descendants("shrotrofia").Elements().Select(Expected), Forms(portal, "04", "3", "td3").Select(Saved));
            }
        }

        [Fact]
        public void Step08UploadsEachDocument()
        {
            using (var portal = new StandIn())
            {
                var sample = Sample(portal, "Step08", "itm08");
                var rows = sample.Descendants("ependyseisStep08Attachment").ToList();
                // One file per attachment row, named by row index.
                var files = rows.Select((r, i) => Path.Combine(Application.StartupPath, "document" + i + ".pdf")).ToList();
                for (int i = 0; i < rows.Count; i++)
                {
                    // Sizes differ per row (1000, 1700, 2400 bytes…), so the size check also tells
                    // files apart.
                    File.WriteAllBytes(files[i], new byte[1000 + i * 700]);
                    // The last element of a row is its fileUpload, replaced with the path of the
                    // written file.
                    rows[i].Elements().Last().Value = files[i];
                }
                Run(sample);

                var documents = portal.Records("document");
                // Documents must arrive in row order, with the same descriptive fields and each
                // file's name and byte size.
                Assert.Equal(rows.Select(Expected), documents.Select(Saved));
                Assert.Equal(files.Select(f => Path.GetFileName(f) + " " + new FileInfo(f).Length), documents.Select(d => d["file"] + " " + d["size"]));
            }
        }
    }
}
