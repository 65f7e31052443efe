namespace CPsrvSetup
{
    partial class CPserverSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CPserverSetup));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lb_SQLserver = new System.Windows.Forms.Label();
            this.lb_AServer = new System.Windows.Forms.Label();
            this.tb_RDBserver = new System.Windows.Forms.TextBox();
            this.tb_AServer = new System.Windows.Forms.TextBox();
            this.tb_Domain = new System.Windows.Forms.TextBox();
            this.tb_RDBname = new System.Windows.Forms.TextBox();
            this.tb_ASname = new System.Windows.Forms.TextBox();
            this.lb_DBname = new System.Windows.Forms.Label();
            this.lb_ASDBname = new System.Windows.Forms.Label();
            this.lb_Domain = new System.Windows.Forms.Label();
            this.tb_Login = new System.Windows.Forms.TextBox();
            this.tb_Pwd = new System.Windows.Forms.TextBox();
            this.lb_UserLogin = new System.Windows.Forms.Label();
            this.lb_UserPwd = new System.Windows.Forms.Label();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.cb_UseCurrentUser = new System.Windows.Forms.CheckBox();
            this.bt_CheckConn = new System.Windows.Forms.Button();
            this.bt_Install = new System.Windows.Forms.Button();
            this.TB_Info = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lb_SQLserver, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lb_AServer, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tb_RDBserver, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tb_AServer, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.tb_Domain, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.tb_RDBname, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.tb_ASname, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.lb_DBname, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lb_ASDBname, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lb_Domain, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tb_Login, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.tb_Pwd, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.lb_UserLogin, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.lb_UserPwd, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.bt_Cancel, 4, 11);
            this.tableLayoutPanel1.Controls.Add(this.cb_UseCurrentUser, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.bt_CheckConn, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.bt_Install, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.TB_Info, 0, 8);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lb_SQLserver
            // 
            resources.ApplyResources(this.lb_SQLserver, "lb_SQLserver");
            this.lb_SQLserver.Name = "lb_SQLserver";
            // 
            // lb_AServer
            // 
            resources.ApplyResources(this.lb_AServer, "lb_AServer");
            this.lb_AServer.Name = "lb_AServer";
            // 
            // tb_RDBserver
            // 
            resources.ApplyResources(this.tb_RDBserver, "tb_RDBserver");
            this.tb_RDBserver.Name = "tb_RDBserver";
            this.toolTip1.SetToolTip(this.tb_RDBserver, resources.GetString("tb_RDBserver.ToolTip"));
            // 
            // tb_AServer
            // 
            resources.ApplyResources(this.tb_AServer, "tb_AServer");
            this.tb_AServer.Name = "tb_AServer";
            this.toolTip1.SetToolTip(this.tb_AServer, resources.GetString("tb_AServer.ToolTip"));
            // 
            // tb_Domain
            // 
            resources.ApplyResources(this.tb_Domain, "tb_Domain");
            this.tb_Domain.Name = "tb_Domain";
            this.toolTip1.SetToolTip(this.tb_Domain, resources.GetString("tb_Domain.ToolTip"));
            // 
            // tb_RDBname
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.tb_RDBname, 2);
            resources.ApplyResources(this.tb_RDBname, "tb_RDBname");
            this.tb_RDBname.Name = "tb_RDBname";
            this.toolTip1.SetToolTip(this.tb_RDBname, resources.GetString("tb_RDBname.ToolTip"));
            // 
            // tb_ASname
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.tb_ASname, 2);
            resources.ApplyResources(this.tb_ASname, "tb_ASname");
            this.tb_ASname.Name = "tb_ASname";
            this.toolTip1.SetToolTip(this.tb_ASname, resources.GetString("tb_ASname.ToolTip"));
            // 
            // lb_DBname
            // 
            resources.ApplyResources(this.lb_DBname, "lb_DBname");
            this.lb_DBname.Name = "lb_DBname";
            // 
            // lb_ASDBname
            // 
            resources.ApplyResources(this.lb_ASDBname, "lb_ASDBname");
            this.lb_ASDBname.Name = "lb_ASDBname";
            // 
            // lb_Domain
            // 
            resources.ApplyResources(this.lb_Domain, "lb_Domain");
            this.lb_Domain.Name = "lb_Domain";
            // 
            // tb_Login
            // 
            resources.ApplyResources(this.tb_Login, "tb_Login");
            this.tb_Login.Name = "tb_Login";
            // 
            // tb_Pwd
            // 
            resources.ApplyResources(this.tb_Pwd, "tb_Pwd");
            this.tb_Pwd.Name = "tb_Pwd";
            this.tb_Pwd.UseSystemPasswordChar = true;
            // 
            // lb_UserLogin
            // 
            resources.ApplyResources(this.lb_UserLogin, "lb_UserLogin");
            this.lb_UserLogin.Name = "lb_UserLogin";
            // 
            // lb_UserPwd
            // 
            resources.ApplyResources(this.lb_UserPwd, "lb_UserPwd");
            this.lb_UserPwd.Name = "lb_UserPwd";
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.bt_Cancel, "bt_Cancel");
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // cb_UseCurrentUser
            // 
            resources.ApplyResources(this.cb_UseCurrentUser, "cb_UseCurrentUser");
            this.tableLayoutPanel1.SetColumnSpan(this.cb_UseCurrentUser, 2);
            this.cb_UseCurrentUser.Name = "cb_UseCurrentUser";
            this.cb_UseCurrentUser.UseVisualStyleBackColor = true;
            this.cb_UseCurrentUser.CheckedChanged += new System.EventHandler(this.cb_UseCurrentUser_CheckedChanged);
            // 
            // bt_CheckConn
            // 
            resources.ApplyResources(this.bt_CheckConn, "bt_CheckConn");
            this.bt_CheckConn.Name = "bt_CheckConn";
            this.tableLayoutPanel1.SetRowSpan(this.bt_CheckConn, 2);
            this.bt_CheckConn.UseVisualStyleBackColor = true;
            this.bt_CheckConn.Click += new System.EventHandler(this.bt_CheckConn_Click);
            // 
            // bt_Install
            // 
            this.bt_Install.Image = global::CPsrvSetup.Properties.Resources.Installicon30;
            resources.ApplyResources(this.bt_Install, "bt_Install");
            this.bt_Install.Name = "bt_Install";
            this.tableLayoutPanel1.SetRowSpan(this.bt_Install, 4);
            this.bt_Install.UseVisualStyleBackColor = true;
            this.bt_Install.Click += new System.EventHandler(this.bt_Install_Click);
            // 
            // TB_Info
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.TB_Info, 4);
            resources.ApplyResources(this.TB_Info, "TB_Info");
            this.TB_Info.ForeColor = System.Drawing.SystemColors.GrayText;
            this.TB_Info.Name = "TB_Info";
            this.TB_Info.ReadOnly = true;
            this.tableLayoutPanel1.SetRowSpan(this.TB_Info, 4);
            // 
            // CPserverSetup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_Cancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.MaximizeBox = false;
            this.Name = "CPserverSetup";
            this.Load += new System.EventHandler(this.CPserverSetup_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lb_SQLserver;
        private System.Windows.Forms.Label lb_AServer;
        private System.Windows.Forms.TextBox tb_RDBserver;
        private System.Windows.Forms.TextBox tb_AServer;
        private System.Windows.Forms.TextBox tb_Domain;
        private System.Windows.Forms.TextBox tb_RDBname;
        private System.Windows.Forms.TextBox tb_ASname;
        private System.Windows.Forms.Label lb_DBname;
        private System.Windows.Forms.Label lb_ASDBname;
        private System.Windows.Forms.Label lb_Domain;
        private System.Windows.Forms.TextBox tb_Login;
        private System.Windows.Forms.CheckBox cb_UseCurrentUser;
        private System.Windows.Forms.TextBox tb_Pwd;
        private System.Windows.Forms.Label lb_UserLogin;
        private System.Windows.Forms.Label lb_UserPwd;
        private System.Windows.Forms.Button bt_Cancel;
        private System.Windows.Forms.Button bt_Install;
        private System.Windows.Forms.Button bt_CheckConn;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.TextBox TB_Info;
    }
}
