using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace EVMETOR.UpgradeTool.Tests
{
    public class WelcomeAndCheckTests : FormTest
    {
        private frmWelcome ShowWelcome(string installedVersion, bool withUninstallEntry)
        {
            Registry.LocalMachine.CreateSubKey(ProductKey).SetValue("Version", installedVersion);
            if (withUninstallEntry)
                Registry.SetValue(StrContants.RegTable_UninstallPath + StrContants.PRODUCT_ID, "InstallLocation", TempDir);
            frmWelcome welcome = frmWelcome.GetInstance();
            welcome.Show();
            Application.DoEvents();
            return welcome;
        }

        [Fact]
        public void Next_AddsTheInstalledSite_AndOpensTheCheckScreenWithTheOlderProductChecked()
        {
            frmWelcome welcome = ShowWelcome("1.0.0", true);
            Assert.Equal("示例公司WMS产品升级包", welcome.Text);

            Click(welcome, "btnNext");

            SiteConfigInfo site = Assert.Single(Global.sitesConfig);
            Assert.Equal(TempDir, site.strInstallPath);
            Assert.Equal("", site.custName);
            Assert.False(welcome.Visible);
            frmUpgradeTool check = OpenForm<frmUpgradeTool>();
            Assert.True(check.Visible);
            CheckedListBox list = (CheckedListBox)Field(check, "chkListBox");
            Assert.Equal("WMS(V1.0.0 --> V2.0.0)", Assert.Single(list.CheckedItems));
        }

        [Fact]
        public void CheckScreen_WithTheSameVersionInstalled_ListsNothing_SaysSo_AndEnds()
        {
            frmWelcome welcome = ShowWelcome("2.0.0", false);

            Click(welcome, "btnNext");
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
            Assert.True(welcome.IsDisposed);

            welcome = ShowWelcome("1.0.0", true);
            Click(welcome, "btnNext");
            Click(OpenForm<frmUpgradeTool>(), "btnCancel");
            Assert.True(welcome.IsDisposed);
        }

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
