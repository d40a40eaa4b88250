using System;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace UserActionsEngine
{
    internal static class DocumentHelper
    {
        /// <summary>
        /// Declared by hand for COM interop. Member order sets the vtable slots, so do not reorder
        /// or remove members.
        /// </summary>
        [Guid("0000010C-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPersist
        {
            void GetClassID([Out] out Guid pClassID);
        }

        [Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPersistStreamInit : IPersist
        {
            /// <summary>
            /// Redeclared with new so the inherited slot comes first in this interface's vtable.
            /// </summary>
            new void GetClassID([Out] out Guid pClassID);

            void IsDirty();

            void Load([In] object pstm);

            void Save([In] object pstm, [In] object fClearDirty);

            void GetSizeMax(out object pcbSize);

            void InitNew();
        }

        /// <summary>
        /// Returns the page source and title. Returns null for about: pages, for documents that
        /// cannot save themselves, and on any exception, which is swallowed.
        /// </summary>
        public static UACrt_Information DocumentInformation(mshtml.IHTMLDocument2 doc)
        {
            try
            {
                if (doc.url.ToLowerInvariant().StartsWith("about")) return null;
                var pStreamInit = doc as IPersistStreamInit;
                if (pStreamInit == null) return null;
                ComTypes.IStream pStream;
                // Save writes the document's current markup into a memory-backed stream. Passing
                // true also clears the document's dirty flag.
                pStreamInit.Save(
                    pStream = new ComStreamFromManagedStream(new System.IO.MemoryStream()), true);
                var stream = ComStreamFromManagedStream.TryGetManagedStreamFromComStream(pStream) as System.IO.MemoryStream;
                if (stream == null) return null;
                // The bytes are always decoded as UTF-8, whatever charset the page declares.
                var originalContent = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                return new UACrt_Information(originalContent) { Title = doc.title };
            }
            catch
            {
            }
            return null;
        }
    }
}
