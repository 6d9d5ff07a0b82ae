/*
 * Covers the welcome and check screens and the version comparison. ShowWelcome writes the
 * installed version under ProductKey, and optionally an uninstall entry pointing at TempDir,
 * before the welcome form is shown. The tests then click through and check Global.sitesConfig, the
 * check list, the recorded messages and which forms are disposed. One test instead starts the
 * built tool as a separate process under a Chinese locale and looks for its window title with
 * xdotool.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace EVMETOR.UpgradeTool.Tests
{
    public class WelcomeAndCheckTests : FormTest
    {
        private frmWelcome ShowWelcome(string installedVersion, bool withUninstallEntry)
        {
            // Written before the form opens, because the check screen is expected to compare this
            // version against 2.0.0.
            Registry.LocalMachine.CreateSubKey(ProductKey).SetValue("Version", installedVersion);
            if (withUninstallEntry)
                Registry.SetValue(StrContants.RegTable_UninstallPath + StrContants.PRODUCT_ID, "InstallLocation", TempDir);
            frmWelcome welcome = frmWelcome.GetInstance();
            welcome.Show();
            // Lets Load run, so the title has been replaced before the test reads it.
            Application.DoEvents();
            return welcome;
        }

        /// <summary>Titles of the windows on the display, as xdotool lists them.</summary>
        private static string WindowNames()
        {
            // "." matches every window name, and getwindowname %@ prints the title of each match.
            // Output is read to the end before the process is disposed.
            using (Process search = Process.Start(new ProcessStartInfo("xdotool", "search --name . getwindowname %@") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 }))
            {
                return search.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void Start_UnderAChineseLocale_OpensTheWelcomeScreen()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "UpgradeTool.exe") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            // LC_ALL is set too because it overrides LANG, so the tool surely runs under zh_CN
            // with UTF-8.
            start.EnvironmentVariables["LANG"] = start.EnvironmentVariables["LC_ALL"] = "zh_CN.UTF-8";
            using (Process tool = Process.Start(start))
            {
                // Stops early if the tool exits. The assert below then fails, because a crash is
                // the only way it would end on its own.
                PumpUntil(() => tool.HasExited || WindowNames().Contains("示例公司WMS产品升级包"));
                Assert.False(tool.HasExited);
                // The tool never closes by itself, so the test ends it.
                tool.Kill();
            }
        }

        [Fact]
        public void Next_AddsTheInstalledSite_AndOpensTheCheckScreenWithTheOlderProductChecked()
        {
            frmWelcome welcome = ShowWelcome("1.0.0", true);
            Assert.Equal("示例公司WMS产品升级包", welcome.Text);

            Click(welcome, "btnNext");

            SiteConfigInfo site = Assert.Single(Global.sitesConfig);
            Assert.Equal(TempDir, site.strInstallPath);
            // A site added from the welcome screen gets an empty custName, not null.
            Assert.Equal("", site.custName);
            Assert.False(welcome.Visible);
            frmUpgradeTool check = OpenForm<frmUpgradeTool>();
            Assert.True(check.Visible);
            CheckedListBox list = (CheckedListBox)Field(check, "chkListBox");
            // Each checked item reads "name(Vold --> Vnew)". Only the product with an older
            // version is checked.
            Assert.Equal("WMS(V1.0.0 --> V2.0.0)", Assert.Single(list.CheckedItems));
        }

        [Fact]
        public void CheckScreen_WithTheSameVersionInstalled_ListsNothing_SaysSo_AndEnds()
        {
            frmWelcome welcome = ShowWelcome("2.0.0", false);

            Click(welcome, "btnNext");
            // No uninstall entry and an equal version: the welcome form is expected to be disposed
            // while the check screen, with its empty list, stays open.
            PumpUntil(() => welcome.IsDisposed);

            Assert.Empty(Global.sitesConfig);
            Assert.Empty(((CheckedListBox)Field(OpenForm<frmUpgradeTool>(), "chkListBox")).Items);
            Assert.Equal(new[] { "您安装的WMS产品已经是最新版本，无需升级！" }, Messages);
        }

        [Fact]
        public void Cancel_OnEitherScreen_ClosesTheMainForm()
        {
            frmWelcome welcome = ShowWelcome("1.0.0", true);
            Click(welcome, "btnCancel");
            // A form shown without ShowDialog is disposed when closed.
            Assert.True(welcome.IsDisposed);

            // GetInstance makes a new form here, because the previous one was disposed.
            welcome = ShowWelcome("1.0.0", true);
            Click(welcome, "btnNext");
            Click(OpenForm<frmUpgradeTool>(), "btnCancel");
            // Cancel on the check screen closes it, and the FormClosed handler added by
            // frmWelcome's Next then closes the welcome form.
            Assert.True(welcome.IsDisposed);
        }

        /// <summary>
        /// The 1.9.0 / 1.10.0 case is true, which a string comparison would get wrong ("1.9.0"
        /// sorts after "1.10.0"). So parts are compared as numbers. "V1.0" gives false instead of
        /// throwing.
        /// </summary>
        [Theory]
        [InlineData("1.0.0", "2.0.0", true)]
        [InlineData("2.0.0", "2.0.0", false)]
        [InlineData("2.1.0", "2.0.0", false)]
        [InlineData("1.9.0", "1.10.0", true)]
        [InlineData("1.2.9", "1.3.0", true)]
        [InlineData("V1.0", "2.0", false)]
        public void CompareVersion_IsTrueOnlyWhenTheNewVersionIsNumericallyHigher(string oldVersion, string newVersion, bool expected)
        {
            Assert.Equal(expected, Global.CompareVersion(oldVersion, newVersion));
        }
    }
}
