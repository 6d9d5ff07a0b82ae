/*
 * Starts the Windows Forms application after it loads every embedded .dll resource of the calling
 * assembly into memory. It also registers a resolver that hands those assemblies back when the
 * runtime asks for them by full name. Main calls ResolveResource before any form is created, so
 * types from the embedded libraries can be found when the forms load. The two static dictionaries
 * are shared state: one stops the setup from running twice for an assembly, and the other maps
 * full assembly names to loaded assemblies.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace EVMETOR.UpgradeTool
{
    static class Program
    {
        /// <summary>
        /// Keyed by AssemblyName.FullName, so a request is served only when its normalized full
        /// name matches exactly; a request carrying only a simple name yields a different key and
        /// gets null.
        /// </summary>
        private static Dictionary<string, Assembly> _dlls = new Dictionary<string, Assembly>();
        /// <summary>
        /// Only the keys are used and every value stored is null; a key marks an assembly whose
        /// resources were already scanned.
        /// </summary>
        private static Dictionary<string, object> _assemblies = new Dictionary<string, object>();
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ResolveResource();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            int flag = 2;
            if (flag.Equals(0))
            {
                MessageBox.Show(String.Format("您安装的{0}产品已经是最新版本，无需升级！",
                    ConfigurationManager.AppSettings["ProductName"]), "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Application.Exit();
            }
            else if (flag.Equals(1))
                Application.Run(new frmUpgradeTool());
            else if (flag.Equals(2))
                Application.Run(frmWelcome.GetInstance());
            else
                Application.Exit();
        }
        /// <summary>
        /// A preloaded assembly is handed out on every request for it; a name not embedded gets
        /// null, so the runtime goes on with its own probing.
        /// </summary>
        private static Assembly ResolveHandler(object sender, ResolveEventArgs args)
        {
            Assembly ret;
            string name = new AssemblyName(args.Name).FullName;
            if (_dlls.TryGetValue(name, out ret))
            {
                return ret;
            }
            else
            {
                return null;
            }
        }
        private static void ResolveResource()
        {
            // Frame 1 is the caller of this method, so the assembly scanned is the one whose code
            // called it, here the one holding Main.
            Assembly asm = new StackTrace().GetFrame(1).GetMethod().Module.Assembly;
            // A second call for the same assembly returns here, so the handler is not subscribed
            // twice and nothing is loaded again.
            if (_assemblies.ContainsKey(asm.FullName))
                return;
            _assemblies.Add(asm.FullName, null);
            // The handler is attached before the loop, and it reads _dlls each time a resolution
            // happens, so assemblies added later in the loop are still served.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveHandler;
            string[] paths = asm.GetManifestResourceNames();
            foreach (string path in paths)
            {
                // Resource names are matched only by suffix, with case ignored: "Lib.DLL" is
                // loaded, while "Lib.pdb" or "Lib.dll.config" is skipped.
                if (!path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    using (Stream stream = asm.GetManifestResourceStream(path))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        Assembly assembly = Assembly.Load(buffer);
                        // When two resources hold the same assembly, the first one loaded is kept
                        // and the later copy is ignored.
                        if (_dlls.ContainsKey(assembly.FullName))
                            continue;
                        _dlls[assembly.FullName] = assembly;
                    }
                }
                catch (Exception ex)
                {
                    // A resource that fails to read or load is logged and skipped, and the
                    // remaining resources are still tried.
                    Global.Write(ex.ToString());
                }
            }
        }
    }
}
