// Stand-in for the LLUpdateCTRL ActiveX control, the maker's download engine (a COM server that cannot
// be had here): the server that AxLLUPDATECTRLLib.AxLLUpdateCTRL hosts. The suite places the control on
// VeldarenExtractingCreator's window but calls nothing on it: its host shows nothing at run time (stubs/AxHost.cs), its properties
// keep what is set, its methods are not stood in.
using System;
using System.Runtime.InteropServices;

namespace LLUPDATECTRLLib
{
    [Guid("f5e8a5bd-2aea-4a17-90bb-20d8fa3a359a")]
    public class LLUpdateCTRLServer : StandIns.ConnectionPointServer, _DLLUpdateCTRL
    {
        public LLUpdateCTRLServer() : base(typeof(_DLLUpdateCTRLEvents))
        {
        }

        public int NumberDownloadEngines { get; set; }

        public int TimeOut { get; set; }

        public object MetaTags { get; set; }

        public object DownloadFile(object fromURL, object toFile) { throw NotStoodIn(); }

        public object GetInfo(int IdOrder, object type) { throw NotStoodIn(); }

        public string MakeString(object fd) { throw NotStoodIn(); }

        public void Stop() { throw NotStoodIn(); }

        public int GetCount() { throw NotStoodIn(); }

        public void VerifyURL(string URL) { throw NotStoodIn(); }

        public void ScanDomain(string StartURL, int MaximumPages) { throw NotStoodIn(); }

        public int GetNumberDomains() { throw NotStoodIn(); }

        public void SetUsedDomain(string Domain, bool AsURL) { throw NotStoodIn(); }

        public int ParseVerifyInfo(string BaseURL, string INFO, ref object OK, ref string Location, ref string type) { throw NotStoodIn(); }

        public void DeleteUsedDomain(string Domain, object AsURL) { throw NotStoodIn(); }

        public int DownloadAndParse(string URL) { throw NotStoodIn(); }

        private static Exception NotStoodIn()
        {
            return new NotSupportedException("The LLUpdateCTRL stand-in does not download (nothing in the suite calls it).");
        }
    }
}
