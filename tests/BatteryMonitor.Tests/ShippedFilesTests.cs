/*
 * Tests check the files shipped under the solution's src folder against the code that reads them.
 * The dictionary test collects every Resources["key"] lookup in the top-level .cs files and
 * requires each key in both the zh and en dictionaries with the same {n} placeholders. The
 * protocol test requires every name the protocol file refers to to match a meter or control it
 * defines.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace BatteryMonitor.Tests
{
    /// <summary>
    /// The language dictionaries and the bundled protocol file that the program loads at start.
    /// </summary>
    public class ShippedFilesTests
    {
        private static readonly string Src = FindSrc();
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string FindSrc()
        {
            DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            // Walks up from the test output folder until the solution file appears; src is taken
            // to sit beside it.
            while (!File.Exists(Path.Combine(dir.FullName, "BatteryMonitor.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "src");
        }

        private static System.Collections.Generic.Dictionary<string, string> Dictionary(string language)
        {
            // Maps each root child's x:Key to its text; a repeated key makes ToDictionary throw.
            return XDocument.Load(Path.Combine(Src, "Lang", language + ".xaml")).Root.Elements()
                .ToDictionary(e => (string)e.Attribute(Xaml + "Key"), e => e.Value);
        }

        private static string Places(string text)
        {
            // Sorted placeholder list, so "{1} of {0}" gives "{0},{1}"; order in the text is
            // ignored, but a missing or repeated placeholder changes the result.
            return string.Join(",", Regex.Matches(text, @"\{\d+\}").Select(m => m.Value).OrderBy(v => v));
        }

        [Fact]
        public void BothDictionariesHoldEveryKeyTheCodeReadsWithTheSamePlaces()
        {
            var zh = Dictionary("zh");
            var en = Dictionary("en");
            var keys = Directory.GetFiles(Src, "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Resources\[""(\w+)""\]").Select(m => m.Groups[1].Value))
                .Distinct().ToList();

            // Pins the number of distinct keys, so adding or removing a lookup fails until this is
            // updated.
            Assert.Equal(106, keys.Count);
            foreach (string key in keys)
            {
                Assert.True(zh.ContainsKey(key) && en.ContainsKey(key), key);
                Assert.True(Places(zh[key]) == Places(en[key]), key);
                if (key.EndsWith("Filter"))
                    Assert.Matches(@"^[^|]+\|\*\.\w+$", en[key]);
            }
            Assert.Equal(2, en["SnSettingForm_ModelSource"].Split(',').Length);
        }

        [Fact]
        public void ProtocolFileNamesMeetTheItemsTheCodeLooksFor()
        {
            XElement root = XDocument.Load(Path.Combine(Src, "Agreement", "KESTREL_16S_V20_EN.xml")).Root;
            XElement basic = root.Element("basicConfig");
            var meters = root.Element("teleMeter_Group").Descendants("teleMeterNode").Select(n => n.Element("Name").Value).ToList();
            var controls = root.Element("teleControl_Group").Elements("teleControl").Select(n => n.Element("Name").Value).ToList();

            Assert.Equal("Protocol", root.Element("filetype").Value);
            // freshMode must equal the English text of xml_BaseContinuous.
            Assert.Equal(Dictionary("en")["xml_BaseContinuous"], basic.Element("freshMode").Value);
            foreach (string name in new[] { "batVoltName", "batAmpName", "batCurCapName", "batAllCapName" })
                Assert.Contains(basic.Element(name).Value, meters);
            // Exactly one meter may be named SOC.
            Assert.Single(meters, "SOC");
            Assert.Equal(meters.Count, meters.Distinct().Count());
            foreach (XElement link in root.Descendants("LinkTeleMeterName"))
                Assert.Contains(link.Value, meters);
            foreach (XElement link in root.Descendants("linkTeleCtrlName"))
                Assert.Contains(link.Value, controls);
        }
    }
}
