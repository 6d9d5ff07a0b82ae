/*
 * Shared base for the form tests. The constructor resets Global.sitesConfig, makes a fresh temp
 * folder and starts a timer that dismisses message boxes while recording their text. Dispose
 * removes forms, registry keys, folders, the package and WMS processes. The static helpers reach
 * private fields and methods by reflection, click buttons, pump the message loop until a condition
 * holds, and run install.sh to get a WMS process going. Parallel runs are switched off because
 * every test shares the same registry keys, Global.sitesConfig, package paths and WMS process
 * name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EVMETOR.UpgradeTool;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVMETOR.UpgradeTool.Tests
{
    /// <summary>
    /// Base of the tests that show the program's forms: a WinForms context on the test thread, so
    /// BackgroundWorker completions come back to it, message boxes closed as they open, and on
    /// dispose every form, registry key, folder and WMS process that the test made removed.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE. The welcome tests write the installed Version here, and
        /// Dispose deletes the whole key.
        /// </summary>
        protected const string ProductKey = @"SOFTWARE\EVMETOR\WMS";
        /// <summary>
        /// The hive prefix is cut off because Registry.LocalMachine takes paths below the hive,
        /// while the StrContants values are full paths for Registry.GetValue/SetValue. Only the
        /// prefix's length is removed; its text is not checked.
        /// </summary>
        protected readonly string UninstallKey = StrContants.RegTable_UninstallPath.Substring(@"HKEY_LOCAL_MACHINE\".Length) + StrContants.PRODUCT_ID;
        protected readonly string RegPathKey = StrContants.Reg_Path.Substring(@"HKEY_LOCAL_MACHINE\".Length);
        /// <summary>
        /// Package and UnzipPath sit beside the test executable. The upgrade tests expect the tool
        /// to read the zip from there and unpack it into Main.
        /// </summary>
        protected readonly string Package = Path.Combine(Application.StartupPath, "Main.zip");
        protected readonly string UnzipPath = Path.Combine(Application.StartupPath, "Main");
        /// <summary>
        /// A new GUID for each test instance, so one test's files can't collide with another's.
        /// </summary>
        protected readonly string TempDir = Path.Combine(Path.GetTempPath(), "upgradetool-" + Guid.NewGuid().ToString("N"));

        /// <summary>Texts of the message boxes closed so far, oldest first.</summary>
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// A message box runs its own modal loop, which still dispatches this timer's ticks. Each
        /// box is closed within about 100 ms, and the code that showed it then carries on.
        /// </summary>
        private readonly System.Windows.Forms.Timer _closer = new System.Windows.Forms.Timer { Interval = 100 };

        protected FormTest()
        {
            // Must be set before the form creates its BackgroundWorker. The worker captures the
            // current context, so its completion events are posted back to this thread, where
            // PumpUntil processes them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The list is static, so a previous test's sites would otherwise still be in it.
            Global.sitesConfig.Clear();
            Directory.CreateDirectory(TempDir);
            _closer.Tick += (s, e) =>
            {
                // Matches Mono's internal message box form by type name and reads its private text
                // field. ToList takes a copy first, because closing a box changes OpenForms during
                // the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Messages.Add((string)Field(box, "msgbox_text"));
                    box.Close();
                }
            };
            _closer.Start();
        }

        public virtual void Dispose()
        {
            _closer.Dispose();
            // Disposes every form, including the hidden frmWelcome, so the next GetInstance builds
            // a fresh one.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            RunLocalEXE.KillProcessByName("WMS");
            // With throwOnMissingSubKey false, keys a test never created are skipped without
            // error.
            Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(RegPathKey, false);
            foreach (string path in new[] { TempDir, UnzipPath })
                if (Directory.Exists(path)) Directory.Delete(path, true);
            // Does nothing if the package is missing, as most tests never make it.
            File.Delete(Package);
            Global.sitesConfig.Clear();
        }

        /// <summary>
        /// Finds only fields declared on the object's own runtime type, not private fields of its
        /// base classes. A wrong name returns null from GetField and throws on GetValue.
        /// </summary>
        protected static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        protected static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the called method's own exception, so tests see its real type instead
                // of TargetInvocationException. Its original stack trace is replaced by this
                // throw.
                throw ex.InnerException;
            }
        }

        protected static void Click(Form form, string button)
        {
            ((Button)Field(form, button)).PerformClick();
            // PerformClick runs the handler at once. DoEvents then handles the messages it posted,
            // such as showing and hiding windows, before the test asserts.
            Application.DoEvents();
        }

        protected static T OpenForm<T>() where T : Form
        {
            // Gives null when no such form is open and throws when more than one is.
            return Application.OpenForms.OfType<T>().SingleOrDefault();
        }

        /// <summary>Pumps the message queue until the condition holds; fails after 30 seconds.</summary>
        protected static void PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Checked before each pump. With a 20 ms sleep per round, the condition is polled
                // about 50 times a second until 30 seconds have passed.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Sets up the stand-in install at the version given: WMS.exe built and running.</summary>
        protected void InstallWms(string installDir, string version)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder holding stubs/install.sh.
            // BaseDirectory ends in a separator, so the first step only strips it. If no such
            // folder is found, GetDirectoryName of the root returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "stubs", "install.sh")))
                root = Path.GetDirectoryName(root);
            // The script gets the quoted install folder and the unquoted version. A non-zero exit
            // fails the test before any waiting.
            using (Process install = Process.Start(new ProcessStartInfo("bash", string.Format("\"{0}\" \"{1}\" {2}", Path.Combine(root, "stubs", "install.sh"), installDir, version)) { UseShellExecute = false }))
            {
                install.WaitForExit();
                Assert.Equal(0, install.ExitCode);
            }
            // The test waits until a process named WMS is seen, so callers can read its PIDs right
            // away.
            PumpUntil(() => RunLocalEXE.CheckExistByProcessName("WMS"));
        }

        protected static string WmsPids()
        {
            // Comma-joined PIDs serve as a fingerprint compared before and after a run. An empty
            // string means no WMS is running.
            return string.Join(",", Process.GetProcessesByName("WMS").Select(p => p.Id));
        }
    }
}
