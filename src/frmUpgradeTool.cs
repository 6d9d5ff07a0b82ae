/*
 * First wizard page; it offers the configured product for upgrade when the registry shows an older
 * installed version. On load it puts the product name in its title, fills the checked list through
 * CheckUpdate, and exits the application when nothing was listed. Next turns the checked entries
 * into a list of product names, passes it to a new frmUpgradeSystem, and hides this form instead
 * of closing it.
 */
using EVMETOR.UpgradeTool.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

namespace EVMETOR.UpgradeTool
{
    public partial class frmUpgradeTool : Form
    {
        public frmUpgradeTool()
        {
            InitializeComponent();

        }

        private void frmUpgradeTool_Load(object sender, EventArgs e)
        {
            Text = string.Format("示例公司{0}产品升级工具", ConfigurationManager.AppSettings["ProductName"]);
            CheckUpdate();
            if (chkListBox.Items.Count == 0)
            {
                MessageBox.Show(String.Format("您安装的{0}产品已经是最新版本，无需升级！",
                    ConfigurationManager.AppSettings["ProductName"]), "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Application.Exit();
            }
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

        private void CheckUpdate()
        {
            string currentVersion = ConfigurationManager.AppSettings["Version"];
            // A missing key, or an empty Version value, adds nothing to the list, which the load
            // handler reports as already up to date.
            Microsoft.Win32.RegistryKey productKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\EVMETOR\{0}", ConfigurationManager.AppSettings["ProductName"]));
            if (productKey != null)
            {
                string installedVersion = (string)productKey.GetValue("Version");
                if (!string.IsNullOrEmpty(installedVersion))
                {
                    // An entry is added only when Global.CompareVersion returns true; for
                    // installed version 1.0 and configured 2.0 the item reads "Name(V1.0 -->
                    // V2.0)".
                    if (Global.CompareVersion(installedVersion, currentVersion))
                    {
                        chkListBox.Items.Add(string.Format("{0}(V{1} --> V{2})",
                            ConfigurationManager.AppSettings["ProductName"], installedVersion, currentVersion));
                        //默认将该项选中
                        chkListBox.SetItemChecked(chkListBox.Items.Count - 1, true);
                    }
                }
                // Closed only inside this branch, because a null key has nothing to close.
                productKey.Close();
            }
        }
        private void btnNext_Click(object sender, EventArgs e)
        {
            List<string> selectedProduct = new List<string>();
            //选中项的内容(不为空)
            for (int i = 0; i < chkListBox.CheckedItems.Count; i++)
            {
                // Matched by substring of the product name, so each checked entry that contains it
                // adds the same name once more; with the single item CheckUpdate creates, the list
                // holds at most one name.
                if (chkListBox.CheckedItems[i].ToString().Contains(ConfigurationManager.AppSettings["ProductName"]))
                {
                    selectedProduct.Add(ConfigurationManager.AppSettings["ProductName"]);
                }
            }

            frmUpgradeSystem upgradeSysForm = new frmUpgradeSystem(selectedProduct);
            upgradeSysForm.Show();
            // Hidden rather than closed, so this form and its controls stay in memory while the
            // next form runs.
            this.Hide();
        }
    }
}
