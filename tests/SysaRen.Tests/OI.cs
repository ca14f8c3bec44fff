using System;
using System.Linq;
using System.Reflection;
using C1.C1Preview;
using LANVELIN.Unicode.EVVONEX;

namespace SysaRen.Tests
{
    /// <summary>
    /// Drives EVVONEX as OpenInsight does. Open() is the test's own call that opens the API
    /// as a successful Init would; no licence is made or passed.
    /// </summary>
    internal static class OI
    {
        /// <summary>
        /// The field and value marks that separate parameters as OpenInsight sends them.
        /// </summary>
        public const char FM = (char)254, VM = (char)253;
        public static EVVONEX Api => EVVONEX.Instance;

        /// <summary>
        /// These helpers reach private fields by name. Renaming a field in EVVONEX breaks them at
        /// run time, not at compile time.
        /// </summary>
        private static FieldInfo Field(string name) => typeof(EVVONEX).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

        public static void Open(bool open = true)
        {
            Field("apiInit").SetValue(Api, open);
            Field("versionOI").SetValue(Api, new Version(10, 0));
            // The document is cleared so that no test inherits the previous test's document.
            Field("document").SetValue(Api, null);
        }

        public static C1PrintDocument Document => (C1PrintDocument)Field("document").GetValue(Api);
        public static Viewer Viewer => (Viewer)Field("viewer").GetValue(Api);

        public static int Set(string command, params string[] p)
        {
            // SetPrinter takes exactly nine parameters, so missing ones are padded with "". More
            // than nine makes the Repeat count negative, and Repeat throws.
            string[] all = p.Concat(Enumerable.Repeat("", 9 - p.Length)).ToArray();
            return Api.SetPrinter(command, all[0], all[1], all[2], all[3], all[4], all[5], all[6], all[7], all[8]);
        }

        public static string Get(string command, string param = "") => Api.GetPrinter(command, param);

        public static string F(params object[] parts) => string.Join(FM.ToString(), parts);
        public static string V(params object[] parts) => string.Join(VM.ToString(), parts);

        /// <summary>Opens the API and starts a document; the preview window stays hidden until TERM.</summary>
        public static int Init(string doc = "Test", string page = "", string layout = "", string window = null, string printer = "")
        {
            Open();
            int result = Set("INIT", doc, F("", "Preview"), page, layout, window ?? V("4", "", "", "2"), printer);
            Set("ENABLERTF", "0");
            return result;
        }

        /// <summary>
        /// Empty fields count as 0. The invariant culture keeps "." as the decimal point on any
        /// machine locale.
        /// </summary>
        public static double[] Numbers(string text) => text.Split(FM).Select(s => s == "" ? 0 : double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }
}
