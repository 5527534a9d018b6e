/*
 * Turns capture files into a parsed backend handle for the tests. A static constructor first
 * writes a small manufacturer registry and points the backend at it through the native
 * environment. Parse then registers each file, parses them with callbacks that never pause or
 * cancel, and returns the handle for the test's queries.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace frontend_wpf.Tests
{
    // Parses capture files through BackendInterface as MainWindow does.
    static class Backend
    {
        /// <summary>
        /// Runs before the first Parse call, so the variable is already set when backendInit and
        /// parsing read it.
        /// </summary>
        static Backend()
        {
            // the manufacturer registry the backend reads (IEEE oui.txt form)
            string ouiFile = Path.Combine(Captures.NewDir(), "oui.txt");
            File.WriteAllText(ouiFile,
                "OUI/MA-L                                                    Organization\n" +
                "00-11-22   (hex)\t\tTest Vendor One\n" +
                "001122     (base 16)\t\tTest Vendor One\n" +
                "AA-BB-CC   (hex)\t\tTest Vendor Two\n");
            setenv("BACKEND_OUI_FILE", ouiFile, 1);  // the native environment, which getenv reads
        }

        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        public static IntPtr Parse(params string[] files)
        {
            IntPtr handle = BackendInterface.backendInit();
            foreach (var file in files)
                BackendInterface.backendAddCaptureFile(handle, file);

            var ctx = new BackendInterface.BackendParsingCtx();
            BackendInterface.initBackendParsingCtx(ref ctx);
            // Both callbacks answer false, so parsing runs to completion; the assertion below
            // fails the test on any nonzero result.
            ctx.cbIsPaused = (nint h) => false;
            ctx.cbIsCanceled = (nint h) => false;
            Assert.Equal(0, BackendInterface.backendParseCaptureFilesWithContext(handle, ref ctx));
            return handle;
        }

        public static IntPtr Parse(Packet[] packets, int linkType = Captures.LINKTYPE_ETHERNET)
        {
            return Parse(Captures.WritePcap(packets, linkType));
        }
    }
}
