namespace EVMETOR.UpgradeTool
{
    partial class frmUpgradeSystem
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.txtContent = new System.Windows.Forms.TextBox();
            this.btnCompleted = new System.Windows.Forms.Button();
            this.lblProgressPercent = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblTips = new System.Windows.Forms.Label();
            this.lblCompleted = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblSpeed = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.SystemColors.Control;
            this.progressBar1.ForeColor = System.Drawing.Color.Lime;
            this.progressBar1.Location = new System.Drawing.Point(25, 83);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(473, 18);
            this.progressBar1.TabIndex = 0;
            // 
            // txtContent
            // 
            this.txtContent.BackColor = System.Drawing.Color.Black;
            this.txtContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtContent.ForeColor = System.Drawing.Color.Green;
            this.txtContent.Location = new System.Drawing.Point(25, 104);
            this.txtContent.Multiline = true;
            this.txtContent.Name = "txtContent";
            this.txtContent.ReadOnly = true;
            this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtContent.Size = new System.Drawing.Size(502, 209);
            this.txtContent.TabIndex = 1;
            this.txtContent.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtContent_KeyDown);
            // 
            // btnCompleted
            // 
            this.btnCompleted.Enabled = false;
            this.btnCompleted.Location = new System.Drawing.Point(452, 337);
            this.btnCompleted.Name = "btnCompleted";
            this.btnCompleted.Size = new System.Drawing.Size(75, 23);
            this.btnCompleted.TabIndex = 2;
            this.btnCompleted.Text = "关闭";
            this.btnCompleted.UseVisualStyleBackColor = true;
            this.btnCompleted.Click += new System.EventHandler(this.btnCompleted_Click);
            // 
            // lblProgressPercent
            // 
            this.lblProgressPercent.AutoSize = true;
            this.lblProgressPercent.Location = new System.Drawing.Point(509, 85);
            this.lblProgressPercent.Name = "lblProgressPercent";
            this.lblProgressPercent.Size = new System.Drawing.Size(17, 12);
            this.lblProgressPercent.TabIndex = 3;
            this.lblProgressPercent.Text = "0%";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.lblTips);
            this.panel1.Controls.Add(this.lblCompleted);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(554, 57);
            this.panel1.TabIndex = 21;
            // 
            // lblTips
            // 
            this.lblTips.AutoSize = true;
            this.lblTips.Location = new System.Drawing.Point(38, 26);
            this.lblTips.Name = "lblTips";
            this.lblTips.Size = new System.Drawing.Size(155, 12);
            this.lblTips.TabIndex = 1;
            this.lblTips.Text = "升级正在进行中，请稍候...";
            // 
            // lblCompleted
            // 
            this.lblCompleted.AutoSize = true;
            this.lblCompleted.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblCompleted.Location = new System.Drawing.Point(23, 9);
            this.lblCompleted.Name = "lblCompleted";
            this.lblCompleted.Size = new System.Drawing.Size(57, 12);
            this.lblCompleted.TabIndex = 0;
            this.lblCompleted.Text = "正在升级";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.ForeColor = System.Drawing.SystemColors.Control;
            this.panel3.Location = new System.Drawing.Point(-3, 322);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(557, 4);
            this.panel3.TabIndex = 20;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.ForeColor = System.Drawing.SystemColors.Control;
            this.panel2.Location = new System.Drawing.Point(-3, 56);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(557, 4);
            this.panel2.TabIndex = 22;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(24, 67);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(403, 14);
            this.lblStatus.TabIndex = 23;
            this.lblStatus.Text = "处理状态:";
            // 
            // lblSpeed
            // 
            this.lblSpeed.AutoSize = true;
            this.lblSpeed.Font = new System.Drawing.Font("宋体", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblSpeed.ForeColor = System.Drawing.Color.Fuchsia;
            this.lblSpeed.Location = new System.Drawing.Point(439, 69);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(50, 10);
            this.lblSpeed.TabIndex = 24;
            this.lblSpeed.Text = "加速中...";
            this.lblSpeed.Visible = false;
            // 
            // frmUpgradeSystem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 372);
            this.Controls.Add(this.lblSpeed);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.lblProgressPercent);
            this.Controls.Add(this.btnCompleted);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = EVMETOR.UpgradeTool.Properties.Resources.Icon;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "frmUpgradeSystem";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "示例iShop服装管理系统3 升级工具";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmUpgradeSystem_FormClosed);
            this.Load += new System.EventHandler(this.frmUpgradeSystem_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmUpgradeSystem_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox txtContent;
        private System.Windows.Forms.Button btnCompleted;
        private System.Windows.Forms.Label lblProgressPercent;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTips;
        private System.Windows.Forms.Label lblCompleted;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblSpeed;
    }
}
