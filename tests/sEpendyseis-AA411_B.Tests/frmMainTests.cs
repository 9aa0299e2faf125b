using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sEpendyseis_AA411_B.Tests
{
    public class frmMainTests
    {
        // The folder that holds src/ and stubs/, above the test program's folder.
        static string Repo(string path)
        {
            var dir = new DirectoryInfo(Application.StartupPath);
            while (!File.Exists(Path.Combine(dir.FullName, path))) dir = dir.Parent;
            return Path.Combine(dir.FullName, path);
        }

        static string ShippedSample = Repo("src/04_sEpendyseis-AA411_B/sample.xml");
        static string SamplePath = Path.Combine(Application.StartupPath, "sample.xml");

        static object Call(frmMain form, string method)
        {
            try { return typeof(frmMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        static T Field<T>(frmMain form, string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Presses Start as a user does; a timer closes the message boxes that Start opens.
        static Exception PressStart(frmMain form)
        {
            var closer = new Timer { Interval = 500 };
            closer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !(f is frmMain)).ToList()) f.Close(); };
            closer.Start();
            try { Field<Button>(form, "btnStart").PerformClick(); return null; }
            catch (Exception ex) { return ex; }
            finally { closer.Stop(); }
        }

        // Every leaf of the XML is the value of the member of the same name; rows keep their order.
        static void AssertHolds(XElement element, object settings)
        {
            foreach (var child in element.Elements())
            {
                var value = settings.GetType().GetField(child.Name.LocalName).GetValue(settings);
                if (!child.HasElements) Assert.Equal(child.Value, Convert.ToString(value));
                else if (value is Array rows)
                {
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
            var settings = (ependyseisAA411B)Call(new frmMain(), "LoadSettings");

            Assert.Equal("chrome", settings.mBrowser);
            Assert.Equal(2, settings.Step04.itm04b.shrotrofia.Length);
            Assert.Equal(2, settings.Step08.itm08.Length);
            AssertHolds(XDocument.Load(ShippedSample).Root, settings);
        }

        [Fact]
        public void MissingOrMalformedSampleIsLoggedAndEndsStart()
        {
            File.Delete(SamplePath);
            using (var form = new frmMain())
            {
                form.Show();
                Assert.IsType<FileNotFoundException>(PressStart(form));
                Assert.Contains("Δεν βρέθηκε το αρχείο sample.xml!", Field<TextBox>(form, "txtLog").Text);
            }

            File.WriteAllText(SamplePath, "<ependyseisAA411B><mSpeed>fast</mSpeed></ependyseisAA411B>");
            using (var form = new frmMain())
            {
                form.Show();
                var ex = PressStart(form);
                Assert.IsType<InvalidOperationException>(ex);
                Assert.Contains(ex.Message, Field<TextBox>(form, "txtLog").Text);
            }
        }
    }
}
