/*
 * Runs the wizard's first screen and hands over to the check screen. GetInstance keeps one live
 * instance and makes a new one once the old one has been disposed. Load sets the title from
 * Global.AppTitle. Next reads the product's install folder from its uninstall registry entry, adds
 * it to Global.sitesConfig as a site, then shows frmUpgradeTool and hides itself. Cancel closes
 * the form.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EVMETOR.UpgradeTool
{
    /// <summary>
    /// 欢迎界面，程序的主窗体
    /// </summary>
    public partial class frmWelcome : Form
    {
        /// <summary>
        /// Set only by GetInstance. A disposed form can't be shown again, so GetInstance replaces
        /// it rather than reusing it.
        /// </summary>
        private static frmWelcome _instance = null;

        /// <summary>
        /// Private, so every caller goes through GetInstance and shares the one instance.
        /// </summary>
        private frmWelcome()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 返回欢迎界面的唯一实例
        /// </summary>
        /// <returns></returns>
        public static frmWelcome GetInstance()
        {
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new frmWelcome();
            }
            return _instance;
        }

        private void frmWelcome_Load(object sender, EventArgs e)
        {
            // Replaces the designer's fixed title. The tests expect "示例公司WMS产品升级包" here in place
            // of "示例公司产品升级包".
            Text = Global.AppTitle;
        }

        /// <summary>
        /// 取消升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 将已安装的系统加入待升级站点，再打开检测界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // 安装目录取自产品卸载项的InstallLocation，取不到时不添加站点
            string installPath = Registry.GetValue(StrContants.RegTable_UninstallPath + StrContants.PRODUCT_ID, "InstallLocation", null) as string;
            // A missing value, a non-string value or an empty string adds no site, so the check
            // screen opens with Global.sitesConfig unchanged.
            if (!string.IsNullOrEmpty(installPath))
            {
                SiteConfigInfo site = new SiteConfigInfo();
                site.strInstallPath = installPath;
                Global.sitesConfig.Add(site);
            }

            frmUpgradeTool upgradeToolForm = new frmUpgradeTool();
            // 本窗体是主窗体，检测界面关闭时一并关闭，程序才会结束
            upgradeToolForm.FormClosed += (s, args) => Close();
            upgradeToolForm.Show();
            // Hidden rather than closed: as the main form it must stay alive until the lambda
            // above closes it.
            this.Hide();
        }
    }
}
