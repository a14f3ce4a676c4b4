using System;
using System.ComponentModel;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.JSObjects;

namespace SybeTec.Forms
{
    public partial class frmMain
    {
        private IContainer components = null;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem menuItemShow;
        private ToolStripMenuItem menuItemOnline;
        private ToolStripMenuItem menuItemBusy;
        private ToolStripMenuItem menuItemLeave;
        private ToolStripMenuItem menuItemHide;
        private ToolStripMenuItem menuItemSuspend;
        private ToolStripMenuItem menuItemLogout;
        private ToolStripMenuItem menuItemQuit;
        private Timer timerPatchVersion;
        private Timer timerSynch;

        public frmMain()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.notifyIcon = new NotifyIcon(this.components);
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.menuItemShow = new ToolStripMenuItem();
            this.menuItemOnline = new ToolStripMenuItem();
            this.menuItemBusy = new ToolStripMenuItem();
            this.menuItemLeave = new ToolStripMenuItem();
            this.menuItemHide = new ToolStripMenuItem();
            this.menuItemSuspend = new ToolStripMenuItem();
            this.menuItemLogout = new ToolStripMenuItem();
            this.menuItemQuit = new ToolStripMenuItem();
            this.timerPatchVersion = new Timer(this.components);
            this.timerSynch = new Timer(this.components);
            this.SuspendLayout();
            this.menuItemShow.Text = Properties.Resources.HideWindow;
            this.menuItemShow.Click += (s, e) => ShowWindow(true);
            this.menuItemOnline.Text = "上线";
            this.menuItemOnline.Click += new EventHandler(this.tsmiOnline_Click);
            this.menuItemBusy.Text = "忙碌";
            this.menuItemBusy.Click += new EventHandler(this.tsmiBusy_Click);
            this.menuItemLeave.Text = "离开";
            this.menuItemLeave.Click += new EventHandler(this.tsmiOffline_Click);
            this.menuItemHide.Text = "隐身";
            this.menuItemHide.Click += new EventHandler(this.tsmiInvisible_Click);
            this.menuItemSuspend.Text = "挂起";
            this.menuItemSuspend.Click += new EventHandler(this.tsmiSuspend_Click);
            this.menuItemLogout.Text = "退出登录";
            this.menuItemLogout.Click += new EventHandler(this.btnLogout_Click);
            this.menuItemQuit.Text = "退出";
            this.menuItemQuit.Click += new EventHandler(this.btnQuit_Click);
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.menuItemShow, this.menuItemOnline, this.menuItemBusy, this.menuItemLeave, this.menuItemHide, this.menuItemSuspend, this.menuItemLogout, this.menuItemQuit });
            this.contextMenuStrip.Opening += new CancelEventHandler(this.contextMenuStrip_Opening);
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = Properties.Resources.Online;
            this.notifyIcon.Text = AppResource.AppTitle;
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new MouseEventHandler(this.frmMain_MouseClick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Name = "frmMain";
            this.Text = AppResource.AppTitle;
            this.Icon = AppResource.Logo();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.frmMain_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmMain_Closing);
            this.LoadHandler.OnLoadEnd += this.LoadEvent;
            this.GlobalObject.Add("JsMainObject", new JsMainObject(this));
            this.GlobalObject.Add("JsMainTopObject", new JsMainTopObject(this));
            this.GlobalObject.Add("JsMainLeftObject", new JsMainLeftObject(this));
            this.GlobalObject.Add("JsMainContentObject", new JsMainContentObject(this));
            this.ResumeLayout(false);
        }
    }
}
