// Stand-in for the VersionVerifier ActiveX control (a COM server of the maker that cannot be had here):
// the server that AxVERSIONVERIFIERLib.AxVersionVerifier hosts. CheckUpdates would compare the local
// version file with the maker's update server and raise OnNewVersion for a newer version; that server
// cannot be had, so the check never finds a newer version and ends quietly.
using System.Runtime.InteropServices;

namespace VERSIONVERIFIERLib
{
    [Guid("7978B70C-9D34-4A8D-9290-01E4163E0CE5")]
    public class VersionVerifierServer : StandIns.ConnectionPointServer, _DVersionVerifier
    {
        public VersionVerifierServer() : base(typeof(_DVersionVerifierEvents))
        {
        }

        public void CheckUpdates(string LocalXMLPath)
        {
            // No update server: no newer version, so OnNewVersion is not raised.
        }
    }
}
