/*
 * Drives an in-place upgrade from this form in two background stages. When the form loads, the zip
 * package named in the app settings is extracted into a folder beside the executable. When that
 * worker finishes, its completion handler closes the WMS process if a site is still pending, then
 * starts a second worker that upgrades one pending site from Global.sitesConfig at a time. Each
 * site run overwrites the site's install folder with the extracted files, writes the version to
 * the registry, may restart WMS.exe and runs a self-check, then returns the next pending site; the
 * completion handler feeds it back in until none is left and AfterUpgradedSystem reports the
 * outcome. Progress, status and log text reach the controls through Report helpers that post to
 * the UI thread when called from a worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Web;
using System.Linq;
using System.ServiceProcess;
using System.Configuration;
using System.Diagnostics;
using Ionic.Zip;

namespace EVMETOR.UpgradeTool
{
    public partial class frmUpgradeSystem : Form
    {
        /// <summary>
        /// System names passed in by the caller. Extraction happens only when one of them contains
        /// the ProductName app setting. The parameterless constructor leaves this null.
        /// </summary>
        private List<string> lstSystems = null;

        /// <summary>
        /// Running file count filled by GetDirectoryFilesCount. The recursion adds into this field
        /// instead of summing return values, so it must be set to zero before each count.
        /// </summary>
        private long _totalCount = 0;

        /// <summary>
        /// Per-site worker, created once per run and restarted from its own completion handler for
        /// every site. The extraction worker in UpgradeSystem is a separate local of the same name.
        /// </summary>
        private BackgroundWorker Bworker = null;

        /// <summary>
        /// Builds the controls only. It neither sets lstSystems nor calls Global.InitAppInfo.
        /// </summary>
        public frmUpgradeSystem()
        {
            InitializeComponent();
        }

        public frmUpgradeSystem(List<string> lstSystems)
        {
            // Turns off the cross-thread check so code on worker threads can set control
            // properties directly. CopyDir and ZipFile_ExtractProgress do this with progressBar1
            // instead of going through BeginInvoke.
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
            this.lstSystems = lstSystems;
            // Runs here, before the Load event starts the upgrade that reads Global.sitesConfig.
            Global.InitAppInfo();
        }

        #region 子函数
        /// <summary>
        /// Zip entry names already written to the log. It is never cleared, so within one run each
        /// entry is logged at most once.
        /// </summary>
        List<string> lstReportedEntries = new List<string>();

        /// <summary>
        /// 启动升级前的准备工作
        /// </summary>
        private bool BeforeUpgradeSystem()
        {
            // Runs on the UI thread from the extraction worker's completion handler. A false
            // return makes that handler stop before any site worker is started.
            lblTips.Text = "升级正在进行中，请稍候...";
            ReportStatus("处理状态: 正在准备...");
            try
            {
                // The process is matched by name without the .exe extension. It is closed only
                // when an enabled site is still to be upgraded, so with none it keeps running.
                if (RunLocalEXE.CheckExistByProcessName("WMS") && Global.sitesConfig.Any(e => e.upgradeEnable && !e.finishedUpgrade))
                {
                    Global.Write("关闭WMS.exe");
                    ReportLogger("检测到启动了WMS分拣系统，尝试关闭系统...");
                    RunLocalEXE.KillProcessByName("WMS");
                    // The restart flag goes on the first upgrade-enabled site because Upgrade
                    // reads it only from that site.
                    Global.sitesConfig.First(e => e.upgradeEnable).restartExe = true;
                }
            }
            catch (Exception ex)
            {
                // ShowMessageBox blocks until the user closes the box. The site workers are then
                // never started.
                this.ShowMessageBox("请手动关闭分拣系统，再进行升级...");
                Global.Write("关闭分拣系统失败，异常:" + ex.Message);
                return false;
            }
            // Passing false prepends the text with no line break after it, so it joins the start
            // of the text already in the log box.
            this.ReportLogger("开始...", false);
            Global.Write("开始本次系统升级...");
            // Show and Refresh repaint the form so the new status text appears before the site
            // workers begin.
            this.Show();
            this.Refresh();
            return true;
        }

        /// <summary>
        /// 升级后的收尾工作
        /// </summary>
        private void AfterUpgradedSystem()
        {
            Global.Write("本次升级完成...");
            progressBar1.Refresh();
            // An empty argument makes ReportPercentProcess compute the percentage from the bar's
            // current Value and Maximum.
            ReportPercentProcess("");
            lblCompleted.Text = "升级完成";
            ReportStatus("升级完成！");
            this.btnCompleted.Enabled = true;
            this.btnCompleted.Focus();

            // These are sites that were enabled but whose files were not all copied or whose
            // post-upgrade check did not pass; they are listed by customer name.
            List<SiteConfigInfo> upgradeFailSites = Global.sitesConfig.Where(e => (e.upgradeEnable && (!e.upgradeSuccess || !e.upgradeAutoCheckSuccess))).ToList();
            // The failure box lists customer names joined by commas, for example "A,B". It is
            // shown before the finish message, which appears in every case.
            if(upgradeFailSites.Any())
            {
                MessageBox.Show(this,string.Format(StrContants.UPGRADE_FAIL_MSG,string.Join(",",upgradeFailSites.Select(e=>e.custName))), "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            MessageBox.Show(this, string.Format(StrContants.UPGRADE_FINISH_MSG,StrContants.CURRENT_V), "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 将升级补丁文件解压
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnZipUpgradePackage(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread. Errors from here reach the completion handler in
                // UpgradeSystem.
                foreach (string system in lstSystems)
                {
                    // The match is a case-sensitive substring test against the ProductName app
                    // setting.
                    if (system.Contains(ConfigurationManager.AppSettings["ProductName"]))
                    {
                        //检查升级文件存不存在。解压
                        string fileName = Path.Combine(Application.StartupPath, ConfigurationManager.AppSettings["MainBusinessSystemZipFile"].ToString());
                        // The folder is the zip path without its extension, for example
                        // C:\Tool\Pkg.zip gives C:\Tool\Pkg. Upgrade derives the same path, and
                        // the two derivations must stay in step.
                        string unzipPath = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));
                        // If the folder already exists, extraction is skipped and whatever it
                        // holds is used as the package.
                        if (!Directory.Exists(unzipPath))
                        {
                            if (File.Exists(fileName))
                            {
                                ReportStatus("处理状态: 正在提取升级文件...");
                                ReportLogger(string.Format("提取{0}程序文件...", ConfigurationManager.AppSettings["ProductName"].ToString()));
                                Global.Write(string.Format("开始提取{0}程序文件...", ConfigurationManager.AppSettings["ProductName"].ToString()));
                                // Entry names are read as GB2312 so that Chinese file names inside
                                // the zip decode correctly.
                                using (ZipFile zip = ZipFile.Read(fileName, new ReadOptions { Encoding = System.Text.Encoding.GetEncoding("gb2312") }))
                                {
                                    // The progress handler runs on this worker thread, once for
                                    // each progress event of the extraction.
                                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(ZipFile_ExtractProgress);
                                    // Existing files in the target folder are overwritten without
                                    // a prompt.
                                    zip.ExtractAll(Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)), ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                // Only the stack trace is logged. The exception thrown next carries a fixed
                // message in place of the original one.
                Global.Write("提取升级文件失败，错误:" + ex.StackTrace);
                throw new Exception("提取升级文件失败.");
            }
        }

        /// <summary>
        /// 升级系统
        /// </summary>
        private void UpgradeSystem()
        {
            try
            {
                // Handles extraction only. Site upgrades run on the field Bworker created in the
                // completion lambda.
                BackgroundWorker Bworker = new BackgroundWorker();
                Bworker.DoWork += UnZipUpgradePackage;
                // Raised on the UI thread once extraction ends. This is why the lambda can change
                // labels and call BeforeUpgradeSystem directly.
                Bworker.RunWorkerCompleted += (sender, ex) =>
                {
                    // A failed extraction sets Cancel and then throws, so it arrives as Error.
                    if (ex.Cancelled || ex.Error != null)
                    {
                        // Failure path: the header shows failure, the tip line is hidden and the
                        // close button is enabled so the user can exit.
                        progressBar1.Refresh();
                        lblCompleted.Text = "升级失败";
                        ReportStatus("升级已取消！");
                        this.lblTips.Visible = false;
                        this.btnCompleted.Enabled = true;
                        this.btnCompleted.Focus();
                        MessageBox.Show("本次升级操作已取消！", "提示");
                    }
                    else
                    {
                        if (!this.BeforeUpgradeSystem()) { return; }
                        this.Bworker = new BackgroundWorker();
                        this.Bworker.DoWork += UpgradeSingleSite;
                        this.Bworker.RunWorkerCompleted += Bworker_RunWorkerCompleted;
                        // The query is lazy. Count and First run it again against the current site
                        // flags.
                        var toUpgradeSites = Global.sitesConfig.Where(e => e.upgradeEnable && (!e.finishedUpgrade));
                        // With no pending site, the per-site worker is not started and the run
                        // goes straight to AfterUpgradedSystem.
                        if (null == toUpgradeSites || toUpgradeSites.Count() < 1) { this.AfterUpgradedSystem(); return; }
                        var toUpgradeSite = toUpgradeSites.First();
                        // Only the first pending site is passed in. Bworker_RunWorkerCompleted
                        // starts each later site from the worker's result.
                        this.Bworker.RunWorkerAsync(toUpgradeSite);
                    }
                };
                // Returns at once. Everything after this runs in the worker and its completion
                // handler.
                Bworker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Catches only what is thrown while the worker is wired and started. Extraction
                // errors arrive through the completion handler instead.
                MessageBox.Show("升级失败,失败原因:" + ex.Message, "提示:[" + StrContants.COPY_MSG + "]");
            }
        }

        /// <summary>
        /// Loop driver for the site workers. e.Result holds the next pending site, and null ends
        /// the run with AfterUpgradedSystem.
        /// </summary>
        private void Bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var workSite = e.Result as SiteConfigInfo;
            if (null == workSite)
            {
                this.AfterUpgradedSystem();
            }
            else
            {
                // An empty custName selects the wording with no customer name.
                if ("" == workSite.custName)
                {
                    ReportStatus("升级完成！");
                }
                else
                {
                    ReportStatus(string.Format("客户{0}升级完成！", workSite.custName));
                }
                // Restarting from inside this handler works because BackgroundWorker clears its
                // busy state before it raises RunWorkerCompleted.
                this.Bworker.RunWorkerAsync(workSite);
            }
        }

        /// <summary>
        /// 升级单个站点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeSingleSite(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The argument is the site picked by the previous step or
            // by UpgradeSystem.
            var site = (SiteConfigInfo)e.Argument;
            try
            {
                if (null != site && ("" == site.custName))
                {
                    ReportStatus("升级开始！");
                    Global.Write("升级分拣系统开始...");
                }
                else
                {
                    ReportStatus(string.Format("客户{0}升级开始！", site.custName));
                    Global.Write(string.Format("客户{0}分拣系统升级开始...", site.custName));
                }
                // The time measured covers both Upgrade and the self-check.
                var dtmStart = DateTime.Now;
                bool isSkipDb = false;
                this.Upgrade(site, ref isSkipDb);

                ReportLogger("开始系统升级后自检...");
                Global.Write("开始系统升级后自检...");
                try
                {
                    // If the check throws, the flag keeps whatever value it had before.
                    site.upgradeAutoCheckSuccess = checkSiteUpgradeSuccess(site);
                    if(!site.upgradeAutoCheckSuccess)
                    {
                        ReportLogger("检测到系统自检失败，请尝试重新升级...");
                        Global.Write("检测到系统自检失败，请尝试重新升级...");
                    }
                }
                catch (Exception ex)
                {
                    Global.Write("系统升级后自检失败，错误信息:" + ex.Message);
                }
                ReportLogger("开始系统升级后自检...完成");

                // The site is marked finished before the next one is looked up, so the query below
                // cannot select it again.
                site.finishedUpgrade = true;
                Global.Write(string.Format("系统{0}升级完成...", site.databaseName));
                var span = DateTime.Now.Subtract(dtmStart);
                var nextSite = Global.sitesConfig.Where(t => t.upgradeEnable && !t.finishedUpgrade).FirstOrDefault();
                if (null != nextSite)
                {
                    // The next site is switched to HIGHT_SPEED when this site took a minute or
                    // more.
                    if (span.TotalMinutes >= 1)
                    {
                        // For example, a site that took 1 minute 30 seconds gives TotalMinutes
                        // 1.5, so the next site is switched. A site that took 59 seconds gives
                        // about 0.98, and the next site's mode is left unchanged.
                        nextSite.upgradeModel = UpgradeMode.HIGHT_SPEED;
                    }
                }
                // A null result tells the completion handler that no site is left.
                e.Result = nextSite;
            }
            catch (Exception ex)
            {
                // The failed site is reported with those whose check failed, and the run goes on
                // with the next pending site.
                site.finishedUpgrade = true;
                site.upgradeAutoCheckSuccess = false;
                Global.Write(string.Format("系统{0}升级失败，错误信息:{1}", site.custName, ex.Message));
                e.Result = Global.sitesConfig.Where(t => t.upgradeEnable && !t.finishedUpgrade).FirstOrDefault();
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <param name="site"></param>
        /// <param name="isSkipDb"></param>
        private void Upgrade(SiteConfigInfo site, ref bool isSkipDb)
        {
            // Runs on the site worker thread.
            isSkipDb = false;
            // The site's install folder is the copy target. Files already there are overwritten in
            // place.
            string syssettingpath = site.strInstallPath;//升级替换前客户之前的系统目录路径
            string fileName = Path.Combine(Application.StartupPath, ConfigurationManager.AppSettings["MainBusinessSystemZipFile"].ToString());
            string unzipPath = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));

            // Without an extracted folder, the file copy is skipped and upgradeSuccess is left
            // untouched. The registry write and restart still run.
            if (Directory.Exists(unzipPath))
            {
                ReportLogger("更新程序文件...");
                ReportStatus("处理状态: 正在更新程序文件...");
                // Without this reset the count would build on the previous site's count. With 120
                // package files, the second site's bar maximum would be 240.
                _totalCount =0L;
                //先获取程序升级包的总文件数
                InitProcess((int)GetDirectoryFilesCount(unzipPath));
                ReportPercentProcess("0%");

                // logBuilder is shared, so it is cleared here to start this site's file list
                // fresh.
                logBuilder.Clear();
                Global.Write("开始覆盖系统目录下文件...");
                //批量遍历替换指定目录下面所有的文件
                bool copySuccess = true;
                CopyDir(unzipPath, syssettingpath, syssettingpath, ref copySuccess);
                Global.Write("结束覆盖系统目录下文件...");
                // Only a failure is recorded here. The flag is not set to true when every copy
                // succeeds.
                if(!copySuccess)
                {
                    site.upgradeSuccess = false;
                }
                // Flushes the file names still below CopyDir's 200-character flush threshold.
                if (logBuilder.Length > 0)
                {
                    ReportLogger(logBuilder.ToString());
                }
            }

            try
            {
                // Written for every site whatever the copy result. A failure here is only logged.
                SIRegHelper.SetRegistryKey(StrContants.Reg_Path, "Version", StrContants.CURRENT_V);
            }
            catch (Exception exp)
            {
                Global.Write("更新版本信息失败，错误:" + exp.Message);
            }

            //重启分拣系统
            try
            {
                // The restart flag and exe path both come from the first upgrade-enabled site,
                // whatever site is passed in. WMS.exe is started only after the last pending
                // site, so it holds no files while other sites are overwritten.
                var restartExe = Global.sitesConfig.First(e => e.upgradeEnable).restartExe;
                string exePath = Path.Combine(Global.sitesConfig.First(e => e.upgradeEnable).strInstallPath, "WMS.exe");
                // The current site is excluded by reference because UpgradeSingleSite sets its
                // finishedUpgrade only after this method returns.
                if (restartExe && File.Exists(exePath) && !Global.sitesConfig.Any(t => t.upgradeEnable && !t.finishedUpgrade && t != site))
                {
                    RunLocalEXE.Run(exePath,"");
                }
            }
            catch (Exception exp)
            {
                Global.Write("重启分拣系统失败，异常:" + exp.Message);
            }
        }

        /// <summary>
        /// Adds the entries of sqls to dic one depth at a time, starting at level, with duplicate
        /// keys skipped. Depth is the difference in separator-split segment counts between an
        /// entry's path and sqlParentFolderName. For example, C:\a\sql with 3 segments and
        /// C:\a\sql\v1\x.sql with 5 segments gives level 2. The recursion stops above level 10.
        /// </summary>
        private Dictionary<string, DirectoryInfo> BFSSort(Dictionary<string, DirectoryInfo> dic, string sqlParentFolderName, SortedDictionary<string, DirectoryInfo> sqls, int level = 0)
        {
            if (level > 10)
            { return dic; }
            // The query is lazy and is evaluated again by Any and by each of the two loops below.
            var temp = sqls.Where(t => ((t.Value.FullName.Length - sqlParentFolderName.Length >= 0) && ((t.Value.FullName.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Length - sqlParentFolderName.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Length) == level))).OrderBy(t => t.Key);
            if (temp.Any())
            {
                foreach (var item in temp)
                {
                    if (!dic.ContainsKey(item.Key))
                    {
                        dic.Add(item.Key, item.Value);
                    }
                }
                foreach (var item in temp)
                {
                    // The level is raised once for each matched entry. Three entries at level 0
                    // therefore lead to calls at levels 1, 2 and 3.
                    BFSSort(dic, sqlParentFolderName, sqls, ++level);
                }
            }
            return dic;
        }

        private void frmUpgradeSystem_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("{0} 升级工具", StrContants.PRODUCT_NAME);
            // Returns almost at once, because the work runs on background workers.
            UpgradeSystem();            
        }

        /// <summary>
        /// 更新进度条
        /// </summary>
        /// <param name="step"></param>
        private void ReportProcess(int step)
        {
            // BeginInvoke only posts the update, so a call from a worker returns before the bar
            // changes.
            if (this.progressBar1.InvokeRequired)
            {
                SetProcessBarValueCallback d = new SetProcessBarValueCallback(ReportProcess);
                this.progressBar1.BeginInvoke(d, new object[] { step });
            }
            else
            {
                // Clamps the value, because setting Value above Maximum throws. With Maximum 100,
                // Value 98 and step 5, the bar is set to 100.
                if (this.progressBar1.Maximum < this.progressBar1.Value + step)
                {
                    this.progressBar1.Value = this.progressBar1.Maximum;
                }
                else
                {
                    this.progressBar1.Value += step;
                }
            }
        }

        /// <summary>
        /// 更新进度条
        /// </summary>
        /// <param name="max"></param>
        private void InitProcess(int max)
        {
            // Called from the site worker in Upgrade, so the reset is posted and applied later on
            // the UI thread.
            if (this.progressBar1.InvokeRequired)
            {
                InitProcessBarValueCallback d = new InitProcessBarValueCallback(InitProcess);
                this.progressBar1.BeginInvoke(d, new object[] { max });
            }
            else
            {
                this.progressBar1.Value = 0;
                this.progressBar1.Maximum = max;
            }
        }

        /// <summary>
        /// 更新文本框内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="isAppend"></param>
        private void ReportLogger(string text, bool isAppend = true)
        {
            // New text goes at the top of the box, so the newest lines are shown first.
            if (this.txtContent.InvokeRequired)
            {
                SetLoggerValueCallback d = new SetLoggerValueCallback(ReportLogger);
                this.txtContent.BeginInvoke(d, new object[] { text, isAppend });
            }
            else
            {
                if(isAppend)
                {
                    // In this mode a line break separates the new text from the earlier log.
                    this.txtContent.Text = text + "\r\n" + this.txtContent.Text;
                }
                else
                {
                    this.txtContent.Text = text + this.txtContent.Text;
                }
            }
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="status"></param>
        private void ReportStatus(string status)
        {
            if (this.lblStatus.InvokeRequired)
            {
                SetStatusValueCallback d = new SetStatusValueCallback(ReportStatus);
                this.lblStatus.BeginInvoke(d, new object[] { status });
            }
            else
            {
                this.lblStatus.Text = status;
            }
        }

        /// <summary>
        /// Shows or hides the speed label. The default argument hides it.
        /// </summary>
        private void ReportSpeedStatus(bool visible=false)
        {
            if (this.lblSpeed.InvokeRequired)
            {
                SetSpeedStatusCallback d = new SetSpeedStatusCallback(ReportSpeedStatus);
                this.lblSpeed.BeginInvoke(d, new object[] { visible });
            }
            else
            {
                this.lblSpeed.Visible = visible;
            }
        }

        private object ShowMessageBox(string msg)
        {
            // Invoke waits for the box, unlike the BeginInvoke helpers. The caller blocks until
            // the user presses OK.
            return this.Invoke(new MessageBoxShow(MessageBoxShow_F), new object[] { msg });
        }

        private DialogResult MessageBoxShow_F(string msg)
        {
            return MessageBox.Show(msg, "温馨提示",
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="percent"></param>
        private void ReportPercentProcess(string percent)
        {
            if (this.lblProgressPercent.InvokeRequired)
            {
                SetPorcessBarPercentValueCallback d = new SetPorcessBarPercentValueCallback(ReportPercentProcess);
                this.lblProgressPercent.BeginInvoke(d, new object[] { percent });
            }
            else
            {
                // For example, Value 37 and Maximum 120 give 30.83, which is formatted as "31%".
                if (string.IsNullOrEmpty(percent))
                {
                    percent = (Convert.ToDecimal(this.progressBar1.Value) /
                                  Convert.ToDecimal(this.progressBar1.Maximum) * 100).ToString("f0") + "%";
                }
                this.lblProgressPercent.Text = percent;
            }
        }
        #endregion
        
        #region POS数据解压
        private void ZipFile_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // ExtractProgress fires several times per entry. lstReportedEntries lets each entry name
            // be logged once, and events without an entry total are skipped.
            if (e.EntriesTotal > 0 && !lstReportedEntries.Contains(e.CurrentEntry.FileName))
            {
                lstReportedEntries.Add(e.CurrentEntry.FileName);
                this.ReportLogger(e.CurrentEntry.FileName);
                // Maximum is set before Value, and the extracted count never exceeds the total.
                // For example, 40 entries with 10 extracted gives "25%".
                this.progressBar1.Maximum=e.EntriesTotal;
                this.progressBar1.Value = e.EntriesExtracted;
                string percent = (Convert.ToDecimal(e.EntriesExtracted) /
                                   Convert.ToDecimal(e.EntriesTotal) * 100).ToString("f0") + "%";
                this.ReportPercentProcess(percent);
            }
        }
        #endregion

        #region 文件复制
        /// <summary>
        /// Returns false only when xcopy cannot be started at all. The exit code of "xcopy /?" is
        /// not checked.
        /// </summary>
        private bool isSupportXCopy()
        {
            bool supportXCopy = true;//先假设支持XCopy
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = false;
            processStartInfo.FileName = "xcopy";
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.Arguments = " /?";
            try
            {
                using (Process proc = Process.Start(processStartInfo))
                {
                    proc.WaitForExit();
                }
            }
            catch (Exception)
            {
                supportXCopy = false;
            }
            return supportXCopy;
        }

        private void batCopyDir2(string SolutionDirectory, string TargetDirectory)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = false;
            processStartInfo.FileName = "xcopy.exe";
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // /e copies all subfolders including empty ones, /y overwrites without a prompt, and
            // /I treats the target as a folder.
            processStartInfo.Arguments = "\"" + SolutionDirectory + "\" "
                                    + "\"" + TargetDirectory + "\" "
                                    + "/e /y /I";
            try
            {
                using (Process proc = Process.Start(processStartInfo))
                {
                    proc.WaitForExit();//代码将等待进程结束之后再往下执行              
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Runs xcopy through cmd.exe with input and output redirected, so each output line raises
        /// exeProcess_OutputDataReceived.
        /// </summary>
        private void batCopyDir(String SolutionDirectory, String TargetDirectory)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.FileName = @"cmd.exe ";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                using (Process exeProcess = new Process())
                {
                    exeProcess.StartInfo = startInfo;
                    exeProcess.StartInfo.RedirectStandardOutput = true;    //重定向标准输出
                    exeProcess.StartInfo.RedirectStandardInput = true;    //重定向输入
                    exeProcess.OutputDataReceived += exeProcess_OutputDataReceived;
                    exeProcess.Start();
                    StreamWriter sIn = exeProcess.StandardInput;
                    sIn.WriteLine("xcopy \"" + SolutionDirectory + "\" \"" + TargetDirectory + "\"  /e /y /I");
                    // Closing input ends cmd after the command runs. Otherwise WaitForExit would
                    // keep waiting for more input.
                    sIn.Close();
                    exeProcess.BeginOutputReadLine();
                    exeProcess.WaitForExit();    //代码将等待进程结束之后再往下执行              
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //接收输出流
        private static StringBuilder logBuilder = new StringBuilder();
        /// <summary>
        /// Runs on a thread-pool thread. Each non-empty output line is prepended to the static
        /// logBuilder, which is flushed to the log above 1000 characters, and each line advances
        /// the bar by one step.
        /// </summary>
        void exeProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                logBuilder.Insert(0, logBuilder.Length == 0 ? e.Data : e.Data + "\r\n");
                if (logBuilder.Length > 1000)
                {
                    ReportLogger(logBuilder.ToString());
                    logBuilder.Clear();
                }
                ReportProcess(1);
                ReportPercentProcess("");
            }
        }

        /// <summary>
        /// 批量遍历替换指定目录下面所有的文件
        /// </summary>
        /// <param name="srcPath">源路径</param>
        /// <param name="destPath">目标路径</param>
        /// <param name="root">系统目录</param>
        private void CopyDir(string srcPath, string destPath, string root, ref bool copySuccess)
        {
            // Paths are built by concatenation, so a separator is added first. For example, D:\WMS
            // becomes D:\WMS\ before "app.exe" is appended.
            if (destPath[destPath.Length - 1] != Path.DirectorySeparatorChar)
                destPath += Path.DirectorySeparatorChar;
            if (!Directory.Exists(destPath)) Directory.CreateDirectory(destPath);
            // Gets files and subfolders together. Folders recurse and files are copied.
            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in fileList)
            {
                if (Directory.Exists(file))
                {
                    // The target subfolder keeps the source folder's name under destPath.
                    CopyDir(file, destPath + Path.GetFileName(file), root, ref copySuccess);
                }

                else
                {
                    string afile = Path.GetFileName(file);
                    if (File.Exists(destPath + afile))
                    {
                        FileInfo fi = new FileInfo(destPath + afile);
                        // File.Copy with overwrite fails on a read-only target, so the attribute
                        // is cleared first.
                        if (fi.IsReadOnly)
                        {
                            fi.Attributes |= FileAttributes.Archive;
                            fi.IsReadOnly = false;
                        }
                    }
                    // The name is logged before the copy, so failed files also appear in the log.
                    logBuilder.Insert(0, logBuilder.Length == 0 ? afile : afile + "\r\n");
                    try
                    {
                        File.Copy(file, destPath + afile, true);
                    }
                    catch(Exception sysFileExp)
                    {
                        // One failed file marks the site but does not stop the rest of the copy.
                        copySuccess = false;
                        Global.Write(string.Format("文件{0}替换失败，错误信息:{1}",destPath + afile, sysFileExp.Message));
                    }
                    // Advances the bar directly from the worker thread, clamped at Maximum.
                    if (progressBar1.Value + 1 > progressBar1.Maximum)
                    {
                        progressBar1.Value = progressBar1.Maximum;
                    }
                    else
                    {
                        progressBar1.Value = progressBar1.Value + 1;
                    }
                    // Flushes the file list to the log box after every 200 or so characters.
                    if (logBuilder.Length > 200)
                    {
                        ReportLogger(logBuilder.ToString());
                        logBuilder.Clear();
                        ReportPercentProcess("");
                    }
                }
            }
        }

        /// <summary>
        /// 获取目录中的文件总数
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private long GetDirectoryFilesCount(string path)
        {
            // Counts files only, in all subfolders. The recursive result is discarded because
            // every count goes into _totalCount. A folder with 2 files and a subfolder of 3
            // returns 5 when the field starts at 0.
            string[] fileList = Directory.GetFileSystemEntries(path);
            foreach (string file in fileList)
            {
                if (Directory.Exists(file))
                {
                    GetDirectoryFilesCount(Path.GetFullPath(file));
                }
                else
                {
                    _totalCount += 1;
                }

            }
            return _totalCount;
        }

        #endregion

        /// <summary>
        /// Ends the whole application, not just this form.
        /// </summary>
        private void btnCompleted_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void frmUpgradeSystem_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape first. Escape exits only after the close button
            // is enabled.
            if (this.btnCompleted.Enabled && (e.KeyCode == Keys.Escape))
            {
                Application.Exit();
            }
        }


        private void txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.btnCompleted.Enabled)
            {
                // Enter in the log box moves focus to the enabled close button.
                if (e.KeyCode == Keys.Return)
                {
                    this.btnCompleted.Focus();
                }
            }
        }

        private void frmUpgradeSystem_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the window also ends the application.
            Application.Exit();
        }

        private int IntParse(string str)
        {
            // Any text that fails to parse, such as "12a", gives 0.
            int temp = 0;
            int.TryParse(str, out temp);
            return temp;
        }

        /// <summary>
        /// Checks that, for each listed file name, the copy in the site's bin folder is not older
        /// than the copy in the program package's bin folder.
        /// </summary>
        private bool checkSiteUpgradeSuccess(SiteConfigInfo site)
        {
            bool check = true;
            string programPath = StrContants.ZIP_EXTRACT_POSITION;
            string sitePath = site.strInstallPath;
            // A missing program or site folder counts as a pass.
            if(!Directory.Exists(programPath) || !Directory.Exists(sitePath))
            {
                //某个目录不存在，可能是什么升级操作都没发生过，不存在一方覆盖另一方的问题
                return true;
            }
            string programBinPath = Path.Combine(programPath,"bin");
            string siteBinPath = Path.Combine(sitePath, "bin");
            if (!Directory.Exists(programBinPath) || !Directory.Exists(siteBinPath))
            {
                //某个目录不存在，可能是什么升级操作都没发生过，不存在一方覆盖另一方的问题
                return true;
            }
            List<string> ignoreFiles = new List<string>();
            foreach (var ignoreFile in ignoreFiles)
            {
                try
                {
                    if (string.IsNullOrEmpty(ignoreFile)) { continue; }
                    var fpath1 = Path.Combine(siteBinPath, ignoreFile);
                    var fpath2 = Path.Combine(programBinPath, ignoreFile);
                    // A file missing on either side is skipped and does not count against the
                    // check.
                    if (!File.Exists(fpath1) || !File.Exists(fpath2))
                    {
                        continue;
                    }
                    DateTime dtm1 = File.GetLastWriteTime(fpath1);
                    DateTime dtm2 = File.GetLastWriteTime(fpath2);
                    // A site file with an earlier last-write time than the package file fails the
                    // check and stops the loop.
                    if (DateTime.Compare(dtm1, dtm2) < 0)
                    {
                        check = false;
                        break;
                    }
                }
                catch(Exception) { }
            }
            return check;
        }
    }
}
