/*
 * Drives frmUpgradeSystem on real files. Each test lays out an install folder and either a zip
 * package or an already unpacked folder, then shows the form, which starts the run with no click.
 * The test pumps until the expected number of message boxes has been dismissed, then checks file
 * contents, the Version registry value and the WMS process IDs. Messages are compared in order, so
 * each test pins both what the run reports and the order of failure and success reports. Every
 * successful run is expected to report and record version 2.0.0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Win32;
using Xunit;

namespace EVMETOR.UpgradeTool.Tests
{
    public class UpgradeSystemTests : FormTest
    {
        /// <summary>
        /// Each entry's content is "new " plus its name, so "bin/a.dll" must end up holding "new
        /// bin/a.dll". Names are always stored in GB2312, which tests that the tool decodes them
        /// with that code page.
        /// </summary>
        private void MakePackage(params string[] entries)
        {
            using (ZipFile zip = new ZipFile { AlternateEncoding = Encoding.GetEncoding("gb2312"), AlternateEncodingUsage = ZipOption.Always })
            {
                foreach (string entry in entries)
                    zip.AddEntry(entry, "new " + entry);
                zip.Save(Package);
            }
        }

        /// <summary>
        /// IsReadOnly is set after writing, since writing into a read-only file would fail. Passing
        /// false clears a flag left by an earlier call on the same path.
        /// </summary>
        private string InstalledFile(string installDir, string name, string text, bool readOnly = false)
        {
            string path = Path.Combine(installDir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            new FileInfo(path).IsReadOnly = readOnly;
            return path;
        }

        /// <summary>
        /// Returns as soon as the first message box has been dismissed. For runs that report more
        /// than once, callers keep pumping.
        /// </summary>
        private frmUpgradeSystem RunUpgrade(string installDir)
        {
            Global.sitesConfig.Add(new SiteConfigInfo { strInstallPath = installDir });
            frmUpgradeSystem form = new frmUpgradeSystem(new List<string> { "WMS" });
            form.Show();
            PumpUntil(() => Messages.Count > 0);
            return form;
        }

        [Fact]
        public void UpgradeRun_FromTheWelcomeScreen_ReplacesTheFiles_RestartsWms_WritesTheVersion_AndReportsIt()
        {
            string installDir = Path.Combine(TempDir, "wms");
            InstallWms(installDir, "1.0.0");
            // Read-only on purpose: the assertion below shows the run overwrites such files.
            string readme = InstalledFile(installDir, "readme.txt", "old", true);
            string oldPids = WmsPids();
            MakePackage("readme.txt", "bin/a.dll", "conf/sub/b.ini");

            frmWelcome welcome = frmWelcome.GetInstance();
            welcome.Show();
            // The welcome screen's Next must add the site by itself. Its install folder is taken
            // from the registry that InstallWms leaves set up.
            Click(welcome, "btnNext");
            Click(OpenForm<frmUpgradeTool>(), "btnNext");
            PumpUntil(() => Messages.Count > 0);

            Assert.Equal(new[] { "升级完成!当前版本为:2.0.0" }, Messages);
            Assert.Equal("new readme.txt", File.ReadAllText(readme));
            Assert.Equal("new bin/a.dll", File.ReadAllText(Path.Combine(installDir, "bin", "a.dll")));
            Assert.Equal("new conf/sub/b.ini", File.ReadAllText(Path.Combine(installDir, "conf", "sub", "b.ini")));
            Assert.Equal("2.0.0", Registry.GetValue(StrContants.Reg_Path, "Version", null));
            PumpUntil(() => WmsPids() != "");
            // Different PIDs show WMS was stopped and started again, not just left running.
            Assert.NotEqual(oldPids, WmsPids());
        }

        [Fact]
        public void UpgradeRun_OverSeveralSites_GoesOnPastAFailedSite_ReportsIt_AndRestartsWmsOnceAtTheEnd()
        {
            string first = Path.Combine(TempDir, "wms");
            InstallWms(first, "1.0.0");
            // A file stands where the second site's folder would go; its name is a braced GUID.
            string blocker = Path.Combine(TempDir, "{3F2504E0-4F89-11D3-9A0C-0305E82C3301}");
            // A plain file here makes creating the second site's folder beneath it fail.
            File.WriteAllText(blocker, "");
            string third = Path.Combine(TempDir, "third");
            MakePackage("readme.txt");
            Global.sitesConfig.Add(new SiteConfigInfo { strInstallPath = first });
            // custName "乙" is formatted into UPGRADE_FAIL_MSG, so the failure report names this
            // site.
            Global.sitesConfig.Add(new SiteConfigInfo { strInstallPath = Path.Combine(blocker, "wms"), custName = "乙" });
            // This folder does not exist yet. Its readme below shows the run creates it.
            Global.sitesConfig.Add(new SiteConfigInfo { strInstallPath = third });

            new frmUpgradeSystem(new List<string> { "WMS" }).Show();
            // Two boxes are expected: the second site's failure, then the final success. The third
            // site is still upgraded after the failure.
            PumpUntil(() => Messages.Count > 1);

            Assert.Equal(new[] { string.Format(StrContants.UPGRADE_FAIL_MSG, "乙"), "升级完成!当前版本为:2.0.0" }, Messages);
            Assert.Equal("new readme.txt", File.ReadAllText(Path.Combine(first, "readme.txt")));
            Assert.Equal("new readme.txt", File.ReadAllText(Path.Combine(third, "readme.txt")));
            // Exactly one WMS process means it was restarted once for the whole run, not once per
            // site.
            Assert.Single(Process.GetProcessesByName("WMS"));
        }

        [Fact]
        public void UpgradeRun_WithNoSite_LeavesWmsRunning_AndEndsAndReports()
        {
            InstallWms(Path.Combine(TempDir, "wms"), "1.0.0");
            string oldPids = WmsPids();
            frmUpgradeSystem form = new frmUpgradeSystem(new List<string> { "WMS" });

            form.Show();
            PumpUntil(() => Messages.Count > 0);

            Assert.Equal(new[] { "升级完成!当前版本为:2.0.0" }, Messages);
            Assert.True(((Button)Field(form, "btnCompleted")).Enabled);
            // Unchanged PIDs: with no site, WMS is neither stopped nor restarted.
            Assert.Equal(oldPids, WmsPids());
        }

        [Fact]
        public void UnZip_DecodesGb2312EntryNames()
        {
            MakePackage("说明/中文.txt");

            // The private DoWork handler is called directly, with a null sender, on a form that is
            // never shown.
            Call(new frmUpgradeSystem(new List<string> { "WMS" }), "UnZipUpgradePackage", null, new DoWorkEventArgs(null));

            // "说明" must come out as a real subfolder, so both the folder name and the file name
            // were decoded.
            Assert.Equal("new 说明/中文.txt", File.ReadAllText(Path.Combine(UnzipPath, "说明", "中文.txt")));
        }

        [Fact]
        public void UpgradeRun_CopiesOverReadOnlyFiles_ReportsTheSiteWhenAFileCannotBeCopied_AndWritesTheVersion()
        {
            string installDir = Path.Combine(TempDir, "wms");
            string readme = InstalledFile(installDir, "readme.txt", "old", true);
            string inUse = InstalledFile(installDir, "inuse.dll", "old");
            // No package is made here. The files are placed straight into the unpack folder, and
            // the run is expected to copy them, including sub/z.txt into a new folder.
            InstalledFile(UnzipPath, "readme.txt", "new");
            InstalledFile(UnzipPath, "inuse.dll", "new");
            InstalledFile(UnzipPath, "sub/z.txt", "new");

            // FileShare.None locks inuse.dll until RunUpgrade returns after the first message box,
            // so copying it fails while the read-only readme is still replaced.
            using (new FileStream(inUse, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                RunUpgrade(installDir);
            PumpUntil(() => Messages.Count > 1);

            Assert.Equal("new", File.ReadAllText(readme));
            Assert.Equal("new", File.ReadAllText(Path.Combine(installDir, "sub", "z.txt")));
            // The site has no custName, so the failure message is formatted with an empty string.
            // The version is still written.
            Assert.Equal(new[] { string.Format(StrContants.UPGRADE_FAIL_MSG, ""), "升级完成!当前版本为:2.0.0" }, Messages);
            Assert.Equal("2.0.0", Registry.GetValue(StrContants.Reg_Path, "Version", null));
        }

        [Fact]
        public void RunLocalExe_ClosesTheRunningWms_AndStartsItAgain()
        {
            string installDir = Path.Combine(TempDir, "wms");
            InstallWms(installDir, "1.0.0");
            string oldPids = WmsPids();

            RunLocalEXE.KillProcessByName("WMS");
            Assert.False(RunLocalEXE.CheckExistByProcessName("WMS"));
            // Starts WMS again with empty arguments. The wait below allows for the process
            // appearing late.
            RunLocalEXE.Run(Path.Combine(installDir, "WMS.exe"), "");

            PumpUntil(() => RunLocalEXE.CheckExistByProcessName("WMS"));
            Assert.NotEqual(oldPids, WmsPids());
        }

        [Fact]
        public void UpgradeRun_WithNoPackage_LeavesTheInstallAsItIs_StillEndsAndReports_AndClosesOnEscape()
        {
            string installDir = Path.Combine(TempDir, "wms");
            string readme = InstalledFile(installDir, "readme.txt", "old");

            // There is neither a package nor an unpack folder. The run still reports success but
            // leaves the installed files untouched.
            frmUpgradeSystem form = RunUpgrade(installDir);

            Assert.Equal(new[] { "升级完成!当前版本为:2.0.0" }, Messages);
            Assert.True(((Button)Field(form, "btnCompleted")).Enabled);
            Assert.Equal("old", File.ReadAllText(readme));

            // Escape posted to the log box, once the run has ended, closes the upgrade screen.
            TextBox log = (TextBox)Field(form, "txtContent");
            log.Focus();
            // Mono's internal XplatUI.PostMessage and Msg are reached by reflection, so the key
            // arrives through the message queue at the text box's handle. The overload is chosen
            // by its exact parameter types.
            Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = xplatUI.Assembly.GetType("System.Windows.Forms.Msg");
            xplatUI.GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { log.Handle, Enum.ToObject(msg, 0x100 /* WM_KEYDOWN */), (IntPtr)Keys.Escape, IntPtr.Zero });
            // Disposal shows the form was closed, not just hidden.
            PumpUntil(() => form.IsDisposed);
        }

        [Fact]
        public void UpgradeRun_WithACorruptPackage_IsCancelled_AndCopiesNothing()
        {
            string installDir = Path.Combine(TempDir, "wms");
            string readme = InstalledFile(installDir, "readme.txt", "old");
            // Any non-zip content makes the run stop with a cancel message before copying
            // anything.
            File.WriteAllText(Package, "not a zip");

            RunUpgrade(installDir);

            Assert.Equal(new[] { "本次升级操作已取消！" }, Messages);
            Assert.Equal("old", File.ReadAllText(readme));
        }
    }
}
