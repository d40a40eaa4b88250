using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // The licence store sits in the common application data folder (Mono fixes it at /usr/share) with
    // its size stamp in the registry (files under ~/.mono): each test starts from no store, as on a
    // new machine, and puts back what was there before.
    [Collection("Licence store")]
    public class CaldaVioTests : IDisposable
    {
        static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Veldaren", "Licenses.xml");
        const string stampKey = @"SOFTWARE\Veldaren software Inc";
        readonly byte[] savedFile;
        readonly object savedStamp;

        public CaldaVioTests()
        {
            if (File.Exists(file)) { savedFile = File.ReadAllBytes(file); File.Delete(file); }
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(stampKey))
                savedStamp = k?.GetValue(null);
        }

        public void Dispose()
        {
            if (savedFile != null) File.WriteAllBytes(file, savedFile); else File.Delete(file);
            if (savedStamp != null)
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(stampKey)) k.SetValue(null, savedStamp);
            else Registry.CurrentUser.DeleteSubKeyTree(stampKey, false);
        }

        [Fact]
        public void FreshStoreStartsATrialThatCannotSave()
        {
            var reg = new CaldaVio.Registration("4572-6A", "all", 15, 50);
            Assert.False(reg.CanSave);
            Assert.Equal("", reg.lis.key);

            var doc = new XmlDocument();
            doc.Load(file);
            var trial = (XmlElement)doc.SelectSingleNode("LMXMLsclib/license/all/v4572-6A");
            Assert.NotEqual("", trial.GetAttribute("DATA"));
            var start = CaldaVio.License.GetDateFromString(((XmlElement)trial.SelectSingleNode("SW/DATE")).GetAttribute("DATA"));
            Assert.True((DateTime.Now - start).TotalMinutes < 5);
            Assert.Equal("15", ((XmlElement)trial.SelectSingleNode("SW/DATE/COUNT")).GetAttribute("DATA"));
            Assert.Equal(new FileInfo(file).Length, CaldaVio.License.WrittenSize());
            reg.StopService();
        }
    }
}
