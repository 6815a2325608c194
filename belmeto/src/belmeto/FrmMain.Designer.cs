using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace belmeto
{
	partial class FrmMain
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private OpenFileDialog openFileDialog1;
		private MenuStrip menuMain;
		private ToolStripMenuItem menusFile;
		private ToolStripMenuItem menuNew;
		private ToolStripMenuItem menuOpen;
		private ToolStripSeparator menuSplit1;
		private ToolStripMenuItem menuSave;
		private ToolStrip toolBar;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton tsbtnVerify;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton tsbtnCfg;
		private StatusStrip statusStrip1;
		private ToolStripButton tsbtnRead;
		private ToolStripMenuItem menuExit;
		private ToolStripMenuItem menuRun;
		private ToolStripMenuItem menuRead;
		private ToolStripMenuItem menuVerify;
		private ToolStripMenuItem menuSetting;
		private ToolStripMenuItem menuHelp;
		private ToolStripMenuItem menuMcuCfg;
		private ToolStripMenuItem menuFileModify;
		private ToolStripMenuItem menuAbout;
		private ToolStripMenuItem menuModifyEnable;
		private ToolStripMenuItem menuModifyDisable;
		private ToolStripProgressBar tspbRun;
		private ToolStripMenuItem menuView;
		private ToolStripMenuItem menuRomDataWin;
		private ToolStripMenuItem menuCfgInfoWin;
		private ToolStripMenuItem menuMsgWin;
		private ToolStripStatusLabel tsslDataVer;
		private ToolStripStatusLabel tsslConnectState;
		private ToolStripStatusLabel tsslInfo;
		private ToolStripMenuItem menuEepromWin;
		private ToolStripMenuItem menuReadEedata;
		private WeifenLuo.WinFormsUI.Docking.DockPanel dpMainFrm;
		private ToolStripMenuItem menuDefaultLayout;
		private ToolStripMenuItem menuDefaultLayout1;
		private ToolStripMenuItem menuDefaultLayout2;
		private ToolStripMenuItem menuDefaultLayout3;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripButton tsbtnEERead;
		private ToolStripButton tsbtnEEVerify;
		private ToolStripButton tsbtnOpen;
		private ToolStripButton tsbtnSave;
		private ToolStripMenuItem menuFill;
		private ToolStripMenuItem menuFillWithFF;
		private ToolStripMenuItem menuFillWithZero;
		private ToolStripMenuItem menuFillWithRandom;
		private ToolStripMenuItem menuUpdate;
        private ToolStripMenuItem menuUILanguage;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private ToolStrip toolStripConfiguration;
        private ToolStripMenuItem menuVerifyEedata;
        private ToolStripButton tsbtnDownload;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox tscmbPower;
        private ToolStripLabel tslbErase;
        private ToolStripComboBox tscmbIncludeErase;
        private ToolStripLabel tslabelWriteMode;
        private ToolStripComboBox tscmbWriterMode;
        private ToolStripLabel toolStripLabel4;
        private ToolStripComboBox tscmbIncludeData;
        private ToolStripButton tsbtnRCSet;
        private ToolStripLabel toolStripLabel5;
        private ToolStripComboBox tscmbEndMode;
        private ToolStripCheckedListBox toolStripCheckedListBox1;
        private ToolStripMenuItem menuRecentFiles;
		private ToolStripMenuItem menuColsPerLine;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem toolStripMenuItem2;
		private ToolStripMenuItem toolStripMenuItem3;
		private ToolStripMenuItem toolStripMenuItem4;
		private ToolStripMenuItem toolStripMenuItem5;
		private ToolStripMenuItem toolStripMenuItem6;
		private ToolStripMenuItem menuCfgModify;
		private ToolStripMenuItem tsmiEnableCfg;
		private ToolStripMenuItem tsmiDisableCfg;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem menuReadProtectMcuInfo;
        private ToolStripMenuItem menuSaveHex;
        private ToolStripMenuItem menuSaveEncrypt;
        private ToolStripComboBox tscmbStartMode;
        private ToolStripLabel toolStripLabel2;
        private ToolStripMenuItem menuLoadCfGData;
        private ToolStripLabel tslabelRewriteMode;
        private ToolStripMenuItem menuRewrite;
        private ToolStripMenuItem menuEnableRewrite;
        private ToolStripMenuItem menuDisableRewrite;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            this.openFileDialog1 = new OpenFileDialog();
            this.menuMain = new MenuStrip();
            this.menusFile = new ToolStripMenuItem();
            this.menuNew = new ToolStripMenuItem();
            this.menuOpen = new ToolStripMenuItem();
            this.menuRecentFiles = new ToolStripMenuItem();
            this.menuSplit1 = new ToolStripSeparator();
            this.menuLoadCfGData = new ToolStripMenuItem();
            this.menuSave = new ToolStripMenuItem();
            this.menuSaveHex = new ToolStripMenuItem();
            this.menuSaveEncrypt = new ToolStripMenuItem();
            this.menuExit = new ToolStripMenuItem();
            this.menuView = new ToolStripMenuItem();
            this.menuRomDataWin = new ToolStripMenuItem();
            this.menuEepromWin = new ToolStripMenuItem();
            this.menuCfgInfoWin = new ToolStripMenuItem();
            this.menuMsgWin = new ToolStripMenuItem();
            this.menuDefaultLayout = new ToolStripMenuItem();
            this.menuDefaultLayout1 = new ToolStripMenuItem();
            this.menuDefaultLayout2 = new ToolStripMenuItem();
            this.menuDefaultLayout3 = new ToolStripMenuItem();
            this.menuRun = new ToolStripMenuItem();
            this.menuRead = new ToolStripMenuItem();
            this.menuVerify = new ToolStripMenuItem();
            this.menuReadEedata = new ToolStripMenuItem();
            this.menuVerifyEedata = new ToolStripMenuItem();
            this.toolStripSeparator9 = new ToolStripSeparator();
            this.menuReadProtectMcuInfo = new ToolStripMenuItem();
            this.menuSetting = new ToolStripMenuItem();
            this.menuFileModify = new ToolStripMenuItem();
            this.menuModifyEnable = new ToolStripMenuItem();
            this.menuModifyDisable = new ToolStripMenuItem();
            this.menuCfgModify = new ToolStripMenuItem();
            this.tsmiEnableCfg = new ToolStripMenuItem();
            this.tsmiDisableCfg = new ToolStripMenuItem();
            this.menuMcuCfg = new ToolStripMenuItem();
            this.menuFill = new ToolStripMenuItem();
            this.menuFillWithFF = new ToolStripMenuItem();
            this.menuFillWithZero = new ToolStripMenuItem();
            this.menuFillWithRandom = new ToolStripMenuItem();
            this.menuColsPerLine = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripMenuItem();
            this.toolStripMenuItem6 = new ToolStripMenuItem();
            this.menuUpdate = new ToolStripMenuItem();
            this.menuUILanguage = new ToolStripMenuItem();
            this.menuRewrite = new ToolStripMenuItem();
            this.menuEnableRewrite = new ToolStripMenuItem();
            this.menuDisableRewrite = new ToolStripMenuItem();
            this.menuHelp = new ToolStripMenuItem();
            this.menuAbout = new ToolStripMenuItem();
            this.toolBar = new ToolStrip();
            this.tsbtnOpen = new ToolStripButton();
            this.tsbtnSave = new ToolStripButton();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.tsbtnRead = new ToolStripButton();
            this.tsbtnVerify = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.tsbtnEERead = new ToolStripButton();
            this.tsbtnEEVerify = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.tsbtnCfg = new ToolStripButton();
            this.tsbtnRCSet = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsbtnDownload = new ToolStripButton();
            this.toolStripCheckedListBox1 = new ToolStripCheckedListBox();
            this.statusStrip1 = new StatusStrip();
            this.tsslConnectState = new ToolStripStatusLabel();
            this.tsslInfo = new ToolStripStatusLabel();
            this.tsslDataVer = new ToolStripStatusLabel();
            this.tspbRun = new ToolStripProgressBar();
            this.BottomToolStripPanel = new ToolStripPanel();
            this.TopToolStripPanel = new ToolStripPanel();
            this.RightToolStripPanel = new ToolStripPanel();
            this.LeftToolStripPanel = new ToolStripPanel();
            this.ContentPanel = new ToolStripContentPanel();
            this.toolStripConfiguration = new ToolStrip();
            this.toolStripLabel1 = new ToolStripLabel();
            this.tscmbPower = new ToolStripComboBox();
            this.tslbErase = new ToolStripLabel();
            this.tscmbIncludeErase = new ToolStripComboBox();
            this.toolStripLabel4 = new ToolStripLabel();
            this.tscmbIncludeData = new ToolStripComboBox();
            this.tslabelWriteMode = new ToolStripLabel();
            this.tscmbWriterMode = new ToolStripComboBox();
            this.toolStripLabel5 = new ToolStripLabel();
            this.tscmbEndMode = new ToolStripComboBox();
            this.toolStripLabel2 = new ToolStripLabel();
            this.tscmbStartMode = new ToolStripComboBox();
            this.tslabelRewriteMode = new ToolStripLabel();
            this.dpMainFrm = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.menuMain.SuspendLayout();
            this.toolBar.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStripConfiguration.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // menuMain
            // 
            resources.ApplyResources(this.menuMain, "menuMain");
            this.menuMain.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.menuMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuMain.Items.AddRange(new ToolStripItem[] {
            this.menusFile,
            this.menuView,
            this.menuRun,
            this.menuSetting,
            this.menuHelp});
            this.menuMain.Name = "menuMain";
            // 
            // menusFile
            // 
            resources.ApplyResources(this.menusFile, "menusFile");
            this.menusFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuNew,
            this.menuOpen,
            this.menuRecentFiles,
            this.menuSplit1,
            this.menuLoadCfGData,
            this.menuSave,
            this.menuSaveHex,
            this.menuSaveEncrypt,
            this.menuExit});
            this.menusFile.Name = "menusFile";
            // 
            // menuNew
            // 
            resources.ApplyResources(this.menuNew, "menuNew");
            this.menuNew.Name = "menuNew";
            this.menuNew.Click += new System.EventHandler(this.menuNew_Click);
            // 
            // menuOpen
            // 
            resources.ApplyResources(this.menuOpen, "menuOpen");
            this.menuOpen.Name = "menuOpen";
            this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
            // 
            // menuRecentFiles
            // 
            resources.ApplyResources(this.menuRecentFiles, "menuRecentFiles");
            this.menuRecentFiles.Name = "menuRecentFiles";
            // 
            // menuSplit1
            // 
            resources.ApplyResources(this.menuSplit1, "menuSplit1");
            this.menuSplit1.Name = "menuSplit1";
            // 
            // menuLoadCfGData
            // 
            resources.ApplyResources(this.menuLoadCfGData, "menuLoadCfGData");
            this.menuLoadCfGData.Name = "menuLoadCfGData";
            this.menuLoadCfGData.Click += new System.EventHandler(this.MenuLoadCfGData_Click);
            // 
            // menuSave
            // 
            resources.ApplyResources(this.menuSave, "menuSave");
            this.menuSave.Name = "menuSave";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuSaveHex
            // 
            resources.ApplyResources(this.menuSaveHex, "menuSaveHex");
            this.menuSaveHex.Name = "menuSaveHex";
            this.menuSaveHex.Click += new System.EventHandler(this.menuSaveHex_Click);
            // 
            // menuSaveEncrypt
            // 
            resources.ApplyResources(this.menuSaveEncrypt, "menuSaveEncrypt");
            this.menuSaveEncrypt.Name = "menuSaveEncrypt";
            this.menuSaveEncrypt.Click += new System.EventHandler(this.menuSaveEncrypt_Click);
            // 
            // menuExit
            // 
            resources.ApplyResources(this.menuExit, "menuExit");
            this.menuExit.Name = "menuExit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuView
            // 
            resources.ApplyResources(this.menuView, "menuView");
            this.menuView.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuRomDataWin,
            this.menuEepromWin,
            this.menuCfgInfoWin,
            this.menuMsgWin,
            this.menuDefaultLayout});
            this.menuView.Name = "menuView";
            // 
            // menuRomDataWin
            // 
            resources.ApplyResources(this.menuRomDataWin, "menuRomDataWin");
            this.menuRomDataWin.Name = "menuRomDataWin";
            this.menuRomDataWin.Click += new System.EventHandler(this.menuRomDataWin_Click);
            // 
            // menuEepromWin
            // 
            resources.ApplyResources(this.menuEepromWin, "menuEepromWin");
            this.menuEepromWin.Name = "menuEepromWin";
            this.menuEepromWin.Click += new System.EventHandler(this.menuEepromWin_Click);
            // 
            // menuCfgInfoWin
            // 
            resources.ApplyResources(this.menuCfgInfoWin, "menuCfgInfoWin");
            this.menuCfgInfoWin.Name = "menuCfgInfoWin";
            this.menuCfgInfoWin.Click += new System.EventHandler(this.menuCfgInfoWin_Click);
            // 
            // menuMsgWin
            // 
            resources.ApplyResources(this.menuMsgWin, "menuMsgWin");
            this.menuMsgWin.Name = "menuMsgWin";
            this.menuMsgWin.Click += new System.EventHandler(this.menuMsgWin_Click);
            // 
            // menuDefaultLayout
            // 
            resources.ApplyResources(this.menuDefaultLayout, "menuDefaultLayout");
            this.menuDefaultLayout.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuDefaultLayout1,
            this.menuDefaultLayout2,
            this.menuDefaultLayout3});
            this.menuDefaultLayout.Name = "menuDefaultLayout";
            // 
            // menuDefaultLayout1
            // 
            resources.ApplyResources(this.menuDefaultLayout1, "menuDefaultLayout1");
            this.menuDefaultLayout1.Name = "menuDefaultLayout1";
            this.menuDefaultLayout1.Click += new System.EventHandler(this.menuDefaultLayout1_Click);
            // 
            // menuDefaultLayout2
            // 
            resources.ApplyResources(this.menuDefaultLayout2, "menuDefaultLayout2");
            this.menuDefaultLayout2.Name = "menuDefaultLayout2";
            this.menuDefaultLayout2.Click += new System.EventHandler(this.menuDefaultLayout2_Click);
            // 
            // menuDefaultLayout3
            // 
            resources.ApplyResources(this.menuDefaultLayout3, "menuDefaultLayout3");
            this.menuDefaultLayout3.Name = "menuDefaultLayout3";
            this.menuDefaultLayout3.Click += new System.EventHandler(this.menuDefaultLayout3_Click);
            // 
            // menuRun
            // 
            resources.ApplyResources(this.menuRun, "menuRun");
            this.menuRun.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuRead,
            this.menuVerify,
            this.menuReadEedata,
            this.menuVerifyEedata,
            this.toolStripSeparator9,
            this.menuReadProtectMcuInfo});
            this.menuRun.Name = "menuRun";
            // 
            // menuRead
            // 
            resources.ApplyResources(this.menuRead, "menuRead");
            this.menuRead.Name = "menuRead";
            this.menuRead.Click += new System.EventHandler(this.menuRead_Click);
            // 
            // menuVerify
            // 
            resources.ApplyResources(this.menuVerify, "menuVerify");
            this.menuVerify.Name = "menuVerify";
            this.menuVerify.Click += new System.EventHandler(this.menuVerify_Click);
            // 
            // menuReadEedata
            // 
            resources.ApplyResources(this.menuReadEedata, "menuReadEedata");
            this.menuReadEedata.Name = "menuReadEedata";
            this.menuReadEedata.Click += new System.EventHandler(this.menuReadEedata_Click);
            // 
            // menuVerifyEedata
            // 
            resources.ApplyResources(this.menuVerifyEedata, "menuVerifyEedata");
            this.menuVerifyEedata.Name = "menuVerifyEedata";
            this.menuVerifyEedata.Click += new System.EventHandler(this.menuVerifyEedata_Click);
            // 
            // toolStripSeparator9
            // 
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            // 
            // menuReadProtectMcuInfo
            // 
            resources.ApplyResources(this.menuReadProtectMcuInfo, "menuReadProtectMcuInfo");
            this.menuReadProtectMcuInfo.Name = "menuReadProtectMcuInfo";
            this.menuReadProtectMcuInfo.Click += new System.EventHandler(this.menuReadProtectMcuInfo_Click);
            // 
            // menuSetting
            // 
            resources.ApplyResources(this.menuSetting, "menuSetting");
            this.menuSetting.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFileModify,
            this.menuCfgModify,
            this.menuMcuCfg,
            this.menuFill,
            this.menuColsPerLine,
            this.menuUpdate,
            this.menuUILanguage,
            this.menuRewrite});
            this.menuSetting.Name = "menuSetting";
            // 
            // menuFileModify
            // 
            resources.ApplyResources(this.menuFileModify, "menuFileModify");
            this.menuFileModify.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuModifyEnable,
            this.menuModifyDisable});
            this.menuFileModify.Name = "menuFileModify";
            // 
            // menuModifyEnable
            // 
            resources.ApplyResources(this.menuModifyEnable, "menuModifyEnable");
            this.menuModifyEnable.Name = "menuModifyEnable";
            this.menuModifyEnable.Click += new System.EventHandler(this.menuModifyEnable_Click);
            // 
            // menuModifyDisable
            // 
            resources.ApplyResources(this.menuModifyDisable, "menuModifyDisable");
            this.menuModifyDisable.Checked = true;
            this.menuModifyDisable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuModifyDisable.Name = "menuModifyDisable";
            this.menuModifyDisable.Click += new System.EventHandler(this.menuModifyDisable_Click);
            // 
            // menuCfgModify
            // 
            resources.ApplyResources(this.menuCfgModify, "menuCfgModify");
            this.menuCfgModify.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmiEnableCfg,
            this.tsmiDisableCfg});
            this.menuCfgModify.Name = "menuCfgModify";
            // 
            // tsmiEnableCfg
            // 
            resources.ApplyResources(this.tsmiEnableCfg, "tsmiEnableCfg");
            this.tsmiEnableCfg.Name = "tsmiEnableCfg";
            this.tsmiEnableCfg.Click += new System.EventHandler(this.tsmiEnableCfg_Click);
            // 
            // tsmiDisableCfg
            // 
            resources.ApplyResources(this.tsmiDisableCfg, "tsmiDisableCfg");
            this.tsmiDisableCfg.Checked = true;
            this.tsmiDisableCfg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiDisableCfg.Name = "tsmiDisableCfg";
            this.tsmiDisableCfg.Click += new System.EventHandler(this.tsmiDisableCfg_Click);
            // 
            // menuMcuCfg
            // 
            resources.ApplyResources(this.menuMcuCfg, "menuMcuCfg");
            this.menuMcuCfg.Name = "menuMcuCfg";
            this.menuMcuCfg.Click += new System.EventHandler(this.menuMcuCfg_Click);
            // 
            // menuFill
            // 
            resources.ApplyResources(this.menuFill, "menuFill");
            this.menuFill.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFillWithFF,
            this.menuFillWithZero,
            this.menuFillWithRandom});
            this.menuFill.Name = "menuFill";
            // 
            // menuFillWithFF
            // 
            resources.ApplyResources(this.menuFillWithFF, "menuFillWithFF");
            this.menuFillWithFF.Name = "menuFillWithFF";
            this.menuFillWithFF.Click += new System.EventHandler(this.menuFillWithFF_Click);
            // 
            // menuFillWithZero
            // 
            resources.ApplyResources(this.menuFillWithZero, "menuFillWithZero");
            this.menuFillWithZero.Name = "menuFillWithZero";
            this.menuFillWithZero.Click += new System.EventHandler(this.menuFillWithZero_Click);
            // 
            // menuFillWithRandom
            // 
            resources.ApplyResources(this.menuFillWithRandom, "menuFillWithRandom");
            this.menuFillWithRandom.Name = "menuFillWithRandom";
            this.menuFillWithRandom.Click += new System.EventHandler(this.menuFillWithRandom_Click);
            // 
            // menuColsPerLine
            // 
            resources.ApplyResources(this.menuColsPerLine, "menuColsPerLine");
            this.menuColsPerLine.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6});
            this.menuColsPerLine.Name = "menuColsPerLine";
            this.menuColsPerLine.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuColsPerLine_DropDownItemClicked);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Tag = "1";
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Tag = "2";
            // 
            // toolStripMenuItem3
            // 
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Tag = "4";
            // 
            // toolStripMenuItem4
            // 
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Tag = "8";
            // 
            // toolStripMenuItem5
            // 
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Tag = "16";
            // 
            // toolStripMenuItem6
            // 
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Tag = "32";
            // 
            // menuUpdate
            // 
            resources.ApplyResources(this.menuUpdate, "menuUpdate");
            this.menuUpdate.Name = "menuUpdate";
            this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
            // 
            // menuUILanguage
            // 
            resources.ApplyResources(this.menuUILanguage, "menuUILanguage");
            this.menuUILanguage.Name = "menuUILanguage";
            this.menuUILanguage.Click += new System.EventHandler(this.menuUILanguage_Click);
            // 
            // menuRewrite
            // 
            resources.ApplyResources(this.menuRewrite, "menuRewrite");
            this.menuRewrite.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuEnableRewrite,
            this.menuDisableRewrite});
            this.menuRewrite.Name = "menuRewrite";
            // 
            // menuEnableRewrite
            // 
            resources.ApplyResources(this.menuEnableRewrite, "menuEnableRewrite");
            this.menuEnableRewrite.Name = "menuEnableRewrite";
            this.menuEnableRewrite.Tag = "1";
            this.menuEnableRewrite.Click += new System.EventHandler(this.MenuRewriteModeClicked);
            // 
            // menuDisableRewrite
            // 
            resources.ApplyResources(this.menuDisableRewrite, "menuDisableRewrite");
            this.menuDisableRewrite.Checked = true;
            this.menuDisableRewrite.CheckState = System.Windows.Forms.CheckState.Checked;
            this.menuDisableRewrite.Name = "menuDisableRewrite";
            this.menuDisableRewrite.Tag = "0";
            this.menuDisableRewrite.Click += new System.EventHandler(this.MenuRewriteModeClicked);
            // 
            // menuHelp
            // 
            resources.ApplyResources(this.menuHelp, "menuHelp");
            this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuAbout});
            this.menuHelp.Name = "menuHelp";
            // 
            // menuAbout
            // 
            resources.ApplyResources(this.menuAbout, "menuAbout");
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // toolBar
            // 
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolBar.Items.AddRange(new ToolStripItem[] {
            this.tsbtnOpen,
            this.tsbtnSave,
            this.toolStripSeparator7,
            this.tsbtnRead,
            this.tsbtnVerify,
            this.toolStripSeparator4,
            this.tsbtnEERead,
            this.tsbtnEEVerify,
            this.toolStripSeparator3,
            this.tsbtnCfg,
            this.tsbtnRCSet,
            this.toolStripSeparator1,
            this.tsbtnDownload,
            this.toolStripCheckedListBox1});
            this.toolBar.Name = "toolBar";
            this.toolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar_ItemClicked);
            // 
            // tsbtnOpen
            // 
            resources.ApplyResources(this.tsbtnOpen, "tsbtnOpen");
            this.tsbtnOpen.Name = "tsbtnOpen";
            this.tsbtnOpen.Tag = "Open";
            // 
            // tsbtnSave
            // 
            resources.ApplyResources(this.tsbtnSave, "tsbtnSave");
            this.tsbtnSave.Name = "tsbtnSave";
            // 
            // toolStripSeparator7
            // 
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // tsbtnRead
            // 
            resources.ApplyResources(this.tsbtnRead, "tsbtnRead");
            this.tsbtnRead.BackColor = System.Drawing.SystemColors.Control;
            this.tsbtnRead.Name = "tsbtnRead";
            // 
            // tsbtnVerify
            // 
            resources.ApplyResources(this.tsbtnVerify, "tsbtnVerify");
            this.tsbtnVerify.Name = "tsbtnVerify";
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // tsbtnEERead
            // 
            resources.ApplyResources(this.tsbtnEERead, "tsbtnEERead");
            this.tsbtnEERead.BackColor = System.Drawing.SystemColors.Control;
            this.tsbtnEERead.Name = "tsbtnEERead";
            // 
            // tsbtnEEVerify
            // 
            resources.ApplyResources(this.tsbtnEEVerify, "tsbtnEEVerify");
            this.tsbtnEEVerify.Name = "tsbtnEEVerify";
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // tsbtnCfg
            // 
            resources.ApplyResources(this.tsbtnCfg, "tsbtnCfg");
            this.tsbtnCfg.Name = "tsbtnCfg";
            // 
            // tsbtnRCSet
            // 
            resources.ApplyResources(this.tsbtnRCSet, "tsbtnRCSet");
            this.tsbtnRCSet.Name = "tsbtnRCSet";
            this.tsbtnRCSet.Click += new System.EventHandler(this.tsbtnRCSet_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsbtnDownload
            // 
            resources.ApplyResources(this.tsbtnDownload, "tsbtnDownload");
            this.tsbtnDownload.Name = "tsbtnDownload";
            // 
            // toolStripCheckedListBox1
            // 
            resources.ApplyResources(this.toolStripCheckedListBox1, "toolStripCheckedListBox1");
            this.toolStripCheckedListBox1.Name = "toolStripCheckedListBox1";
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsslConnectState,
            this.tsslInfo,
            this.tsslDataVer,
            this.tspbRun});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tsslConnectState
            // 
            resources.ApplyResources(this.tsslConnectState, "tsslConnectState");
            this.tsslConnectState.Name = "tsslConnectState";
            // 
            // tsslInfo
            // 
            resources.ApplyResources(this.tsslInfo, "tsslInfo");
            this.tsslInfo.BorderSides = ToolStripStatusLabelBorderSides.Left;
            this.tsslInfo.Name = "tsslInfo";
            // 
            // tsslDataVer
            // 
            resources.ApplyResources(this.tsslDataVer, "tsslDataVer");
            this.tsslDataVer.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tsslDataVer.Name = "tsslDataVer";
            this.tsslDataVer.Spring = true;
            // 
            // tspbRun
            // 
            resources.ApplyResources(this.tspbRun, "tspbRun");
            this.tspbRun.Name = "tspbRun";
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // toolStripConfiguration
            // 
            resources.ApplyResources(this.toolStripConfiguration, "toolStripConfiguration");
            this.toolStripConfiguration.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripConfiguration.Items.AddRange(new ToolStripItem[] {
            this.toolStripLabel1,
            this.tscmbPower,
            this.tslbErase,
            this.tscmbIncludeErase,
            this.toolStripLabel4,
            this.tscmbIncludeData,
            this.tslabelWriteMode,
            this.tscmbWriterMode,
            this.toolStripLabel5,
            this.tscmbEndMode,
            this.toolStripLabel2,
            this.tscmbStartMode,
            this.tslabelRewriteMode});
            this.toolStripConfiguration.Name = "toolStripConfiguration";
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Margin = new Padding(6, 1, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // tscmbPower
            // 
            resources.ApplyResources(this.tscmbPower, "tscmbPower");
            this.tscmbPower.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbPower.Name = "tscmbPower";
            this.tscmbPower.SelectedIndexChanged += new System.EventHandler(this.tscmbPower_SelectedIndexChanged);
            // 
            // tslbErase
            // 
            resources.ApplyResources(this.tslbErase, "tslbErase");
            this.tslbErase.Margin = new Padding(6, 1, 0, 2);
            this.tslbErase.Name = "tslbErase";
            // 
            // tscmbIncludeErase
            // 
            resources.ApplyResources(this.tscmbIncludeErase, "tscmbIncludeErase");
            this.tscmbIncludeErase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbIncludeErase.Items.AddRange(new object[] {
            resources.GetString("tscmbIncludeErase.Items"),
            resources.GetString("tscmbIncludeErase.Items1")});
            this.tscmbIncludeErase.Name = "tscmbIncludeErase";
            // 
            // toolStripLabel4
            // 
            resources.ApplyResources(this.toolStripLabel4, "toolStripLabel4");
            this.toolStripLabel4.Margin = new Padding(6, 1, 0, 2);
            this.toolStripLabel4.Name = "toolStripLabel4";
            // 
            // tscmbIncludeData
            // 
            resources.ApplyResources(this.tscmbIncludeData, "tscmbIncludeData");
            this.tscmbIncludeData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbIncludeData.Items.AddRange(new object[] {
            resources.GetString("tscmbIncludeData.Items"),
            resources.GetString("tscmbIncludeData.Items1")});
            this.tscmbIncludeData.Name = "tscmbIncludeData";
            // 
            // tslabelWriteMode
            // 
            resources.ApplyResources(this.tslabelWriteMode, "tslabelWriteMode");
            this.tslabelWriteMode.Margin = new Padding(6, 1, 0, 2);
            this.tslabelWriteMode.Name = "tslabelWriteMode";
            // 
            // tscmbWriterMode
            // 
            resources.ApplyResources(this.tscmbWriterMode, "tscmbWriterMode");
            this.tscmbWriterMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbWriterMode.Name = "tscmbWriterMode";
            // 
            // toolStripLabel5
            // 
            resources.ApplyResources(this.toolStripLabel5, "toolStripLabel5");
            this.toolStripLabel5.Margin = new Padding(6, 1, 0, 2);
            this.toolStripLabel5.Name = "toolStripLabel5";
            // 
            // tscmbEndMode
            // 
            resources.ApplyResources(this.tscmbEndMode, "tscmbEndMode");
            this.tscmbEndMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbEndMode.Name = "tscmbEndMode";
            // 
            // toolStripLabel2
            // 
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            this.toolStripLabel2.Margin = new Padding(6, 1, 0, 2);
            this.toolStripLabel2.Name = "toolStripLabel2";
            // 
            // tscmbStartMode
            // 
            resources.ApplyResources(this.tscmbStartMode, "tscmbStartMode");
            this.tscmbStartMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscmbStartMode.Name = "tscmbStartMode";
            // 
            // tslabelRewriteMode
            // 
            resources.ApplyResources(this.tslabelRewriteMode, "tslabelRewriteMode");
            this.tslabelRewriteMode.ForeColor = System.Drawing.Color.Red;
            this.tslabelRewriteMode.Margin = new Padding(6, 1, 0, 2);
            this.tslabelRewriteMode.Name = "tslabelRewriteMode";
            // 
            // dpMainFrm
            // 
            resources.ApplyResources(this.dpMainFrm, "dpMainFrm");
            this.dpMainFrm.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dpMainFrm.Name = "dpMainFrm";
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("微软雅黑", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("微软雅黑", 9F);
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.InactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.InactiveCaptionText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dpMainFrm.Skin = dockPanelSkin1;
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.dpMainFrm);
            this.Controls.Add(this.toolStripConfiguration);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.menuMain);
            this.DoubleBuffered = true;
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuMain;
            this.Name = "FrmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStripConfiguration.ResumeLayout(false);
            this.toolStripConfiguration.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
    }
}
