namespace VaultIntegrationProcessor
{
    partial class frmMain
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
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.cmbForceTask = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.txtMsgLog = new System.Windows.Forms.TextBox();
            this.chkUseLocalFiles = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSetToProcess = new System.Windows.Forms.Label();
            this.tabPages = new System.Windows.Forms.TabControl();
            this.tabIngramMicro = new System.Windows.Forms.TabPage();
            this.tabIngramMicroFeeds = new System.Windows.Forms.TabControl();
            this.tabIngramMicroAvailability = new System.Windows.Forms.TabPage();
            this.txtIngramMicroAvail = new System.Windows.Forms.TextBox();
            this.tabIngramMicroPrice = new System.Windows.Forms.TabPage();
            this.txtIngramMicroPrice = new System.Windows.Forms.TextBox();
            this.tabIngramMicroCat = new System.Windows.Forms.TabPage();
            this.txtIngramMicroCat = new System.Windows.Forms.TextBox();
            this.tabSynnexFeeds = new System.Windows.Forms.TabPage();
            this.tabSynnexPriceAvail = new System.Windows.Forms.TabControl();
            this.tabSynnexPriceAvailability = new System.Windows.Forms.TabPage();
            this.txtSynnexPriceAvail = new System.Windows.Forms.TextBox();
            this.tabSynnexCat = new System.Windows.Forms.TabPage();
            this.txtSynnexCat = new System.Windows.Forms.TextBox();
            this.tabSynnexInventory = new System.Windows.Forms.TabPage();
            this.txtSynnexInventory = new System.Windows.Forms.TextBox();
            this.tabTechData = new System.Windows.Forms.TabPage();
            this.tabTechDataFeeds = new System.Windows.Forms.TabControl();
            this.tabTechDataProduct = new System.Windows.Forms.TabPage();
            this.txtTechDataProduct = new System.Windows.Forms.TextBox();
            this.tabTechDataAvail = new System.Windows.Forms.TabPage();
            this.txtTechDataAvail = new System.Windows.Forms.TextBox();
            this.tabTechDataPrice = new System.Windows.Forms.TabPage();
            this.txtTechDataPrice = new System.Windows.Forms.TextBox();
            this.tabDAndH = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabDAndHProductAvail = new System.Windows.Forms.TabPage();
            this.txtDAndHProdAvail = new System.Windows.Forms.TextBox();
            this.tabDAndHCategory = new System.Windows.Forms.TabPage();
            this.txtDAndHCategory = new System.Windows.Forms.TextBox();
            this.tabArbitech = new System.Windows.Forms.TabPage();
            this.tabControl3 = new System.Windows.Forms.TabControl();
            this.tabArbitechPriceAvail = new System.Windows.Forms.TabPage();
            this.txtArbitechPriceAvail = new System.Windows.Forms.TextBox();
            this.tabBlueStar = new System.Windows.Forms.TabPage();
            this.tabControl4 = new System.Windows.Forms.TabControl();
            this.tabPriceAvail = new System.Windows.Forms.TabPage();
            this.txtBlueStar = new System.Windows.Forms.TextBox();
            this.tabTigerDirect = new System.Windows.Forms.TabPage();
            this.tabControl5 = new System.Windows.Forms.TabControl();
            this.tabTigerDirectPriceAvailability = new System.Windows.Forms.TabPage();
            this.txtTigerDirectPriceAvailability = new System.Windows.Forms.TextBox();
            this.tabCdw = new System.Windows.Forms.TabPage();
            this.tabControl6 = new System.Windows.Forms.TabControl();
            this.tabCdwPriceAvailability = new System.Windows.Forms.TabPage();
            this.txtCdwPriceAvailability = new System.Windows.Forms.TextBox();
            this.tabExports = new System.Windows.Forms.TabPage();
            this.tabIndividualExports = new System.Windows.Forms.TabControl();
            this.tabAmazonInventory = new System.Windows.Forms.TabPage();
            this.txtAmazonInventory = new System.Windows.Forms.TextBox();
            this.tabAmazonCmax = new System.Windows.Forms.TabPage();
            this.txtAmazonCmax = new System.Windows.Forms.TextBox();
            this.tabAmazonTracking = new System.Windows.Forms.TabPage();
            this.txtAmazonTracking = new System.Windows.Forms.TextBox();
            this.tabRakuten = new System.Windows.Forms.TabPage();
            this.tabControl7 = new System.Windows.Forms.TabControl();
            this.tabRakutenInventory = new System.Windows.Forms.TabPage();
            this.txtRakutenInventory = new System.Windows.Forms.TextBox();
            this.tabRakutenTracking = new System.Windows.Forms.TabPage();
            this.txtRakutenTracking = new System.Windows.Forms.TextBox();
            this.tabRakutenCmax = new System.Windows.Forms.TabPage();
            this.txtRakutenCmax = new System.Windows.Forms.TextBox();
            this.tabNewegg = new System.Windows.Forms.TabPage();
            this.txtNewegg = new System.Windows.Forms.TextBox();
            this.tabScheduledExports = new System.Windows.Forms.TabPage();
            this.txtScheduledExports = new System.Windows.Forms.TextBox();
            this.tabAppEagleExport = new System.Windows.Forms.TabPage();
            this.txtAppEagleExport = new System.Windows.Forms.TextBox();
            this.tabFeedvisorExport = new System.Windows.Forms.TabPage();
            this.txtFeedvisorExport = new System.Windows.Forms.TextBox();
            this.tabWebService = new System.Windows.Forms.TabPage();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabAmazonGetOrders = new System.Windows.Forms.TabPage();
            this.txtAmazonGetOrders = new System.Windows.Forms.TextBox();
            this.tabGetVendorOrderDetails = new System.Windows.Forms.TabPage();
            this.txtGetVendorOrderDetails = new System.Windows.Forms.TextBox();
            this.tabGetVendorOrderTracking = new System.Windows.Forms.TabPage();
            this.txtGetVendorOrderTracking = new System.Windows.Forms.TextBox();
            this.tabAsi = new System.Windows.Forms.TabPage();
            this.tabControl8 = new System.Windows.Forms.TabControl();
            this.tabAsiPriceAvail = new System.Windows.Forms.TabPage();
            this.txtAsiPriceAvailability = new System.Windows.Forms.TextBox();
            this.tabSuppliesNetwork = new System.Windows.Forms.TabPage();
            this.tabControl9 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtSuppliesNetworkPriceAvailability = new System.Windows.Forms.TextBox();
            this.tabTest = new System.Windows.Forms.TabPage();
            this.txtEmailServer = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lblResponse = new System.Windows.Forms.Label();
            this.txtTestEmailCredUserPassword = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtTestEmailCredUserName = new System.Windows.Forms.TextBox();
            this.txtTestEmailTo = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnSendEmail = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTestEmailFrom = new System.Windows.Forms.TextBox();
            this.txtTestResponse = new System.Windows.Forms.TextBox();
            this.tabPages.SuspendLayout();
            this.tabIngramMicro.SuspendLayout();
            this.tabIngramMicroFeeds.SuspendLayout();
            this.tabIngramMicroAvailability.SuspendLayout();
            this.tabIngramMicroPrice.SuspendLayout();
            this.tabIngramMicroCat.SuspendLayout();
            this.tabSynnexFeeds.SuspendLayout();
            this.tabSynnexPriceAvail.SuspendLayout();
            this.tabSynnexPriceAvailability.SuspendLayout();
            this.tabSynnexCat.SuspendLayout();
            this.tabSynnexInventory.SuspendLayout();
            this.tabTechData.SuspendLayout();
            this.tabTechDataFeeds.SuspendLayout();
            this.tabTechDataProduct.SuspendLayout();
            this.tabTechDataAvail.SuspendLayout();
            this.tabTechDataPrice.SuspendLayout();
            this.tabDAndH.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabDAndHProductAvail.SuspendLayout();
            this.tabDAndHCategory.SuspendLayout();
            this.tabArbitech.SuspendLayout();
            this.tabControl3.SuspendLayout();
            this.tabArbitechPriceAvail.SuspendLayout();
            this.tabBlueStar.SuspendLayout();
            this.tabControl4.SuspendLayout();
            this.tabPriceAvail.SuspendLayout();
            this.tabTigerDirect.SuspendLayout();
            this.tabControl5.SuspendLayout();
            this.tabTigerDirectPriceAvailability.SuspendLayout();
            this.tabCdw.SuspendLayout();
            this.tabControl6.SuspendLayout();
            this.tabCdwPriceAvailability.SuspendLayout();
            this.tabExports.SuspendLayout();
            this.tabIndividualExports.SuspendLayout();
            this.tabAmazonInventory.SuspendLayout();
            this.tabAmazonCmax.SuspendLayout();
            this.tabAmazonTracking.SuspendLayout();
            this.tabRakuten.SuspendLayout();
            this.tabControl7.SuspendLayout();
            this.tabRakutenInventory.SuspendLayout();
            this.tabRakutenTracking.SuspendLayout();
            this.tabRakutenCmax.SuspendLayout();
            this.tabNewegg.SuspendLayout();
            this.tabScheduledExports.SuspendLayout();
            this.tabAppEagleExport.SuspendLayout();
            this.tabFeedvisorExport.SuspendLayout();
            this.tabWebService.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabAmazonGetOrders.SuspendLayout();
            this.tabGetVendorOrderDetails.SuspendLayout();
            this.tabGetVendorOrderTracking.SuspendLayout();
            this.tabAsi.SuspendLayout();
            this.tabControl8.SuspendLayout();
            this.tabAsiPriceAvail.SuspendLayout();
            this.tabSuppliesNetwork.SuspendLayout();
            this.tabControl9.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // cmbForceTask
            // 
            this.cmbForceTask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbForceTask.FormattingEnabled = true;
            this.cmbForceTask.Location = new System.Drawing.Point(21, 430);
            this.cmbForceTask.Name = "cmbForceTask";
            this.cmbForceTask.Size = new System.Drawing.Size(267, 21);
            this.cmbForceTask.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 408);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(322, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Select task below and click \"run\" to force an individual task to run.";
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(213, 457);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(75, 23);
            this.btnRun.TabIndex = 3;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(551, 428);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(99, 23);
            this.btnStop.TabIndex = 4;
            this.btnStop.Text = "Stop Threads";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // txtMsgLog
            // 
            this.txtMsgLog.Location = new System.Drawing.Point(11, 34);
            this.txtMsgLog.Multiline = true;
            this.txtMsgLog.Name = "txtMsgLog";
            this.txtMsgLog.ReadOnly = true;
            this.txtMsgLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsgLog.Size = new System.Drawing.Size(636, 74);
            this.txtMsgLog.TabIndex = 5;
            // 
            // chkUseLocalFiles
            // 
            this.chkUseLocalFiles.AutoSize = true;
            this.chkUseLocalFiles.Location = new System.Drawing.Point(100, 461);
            this.chkUseLocalFiles.Name = "chkUseLocalFiles";
            this.chkUseLocalFiles.Size = new System.Drawing.Size(98, 17);
            this.chkUseLocalFiles.TabIndex = 6;
            this.chkUseLocalFiles.Text = "Use Local Files";
            this.chkUseLocalFiles.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(149, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Thread(s) set to process:";
            // 
            // lblSetToProcess
            // 
            this.lblSetToProcess.AutoSize = true;
            this.lblSetToProcess.Location = new System.Drawing.Point(167, 18);
            this.lblSetToProcess.Name = "lblSetToProcess";
            this.lblSetToProcess.Size = new System.Drawing.Size(0, 13);
            this.lblSetToProcess.TabIndex = 8;
            // 
            // tabPages
            // 
            this.tabPages.AccessibleRole = System.Windows.Forms.AccessibleRole.ScrollBar;
            this.tabPages.Controls.Add(this.tabIngramMicro);
            this.tabPages.Controls.Add(this.tabSynnexFeeds);
            this.tabPages.Controls.Add(this.tabTechData);
            this.tabPages.Controls.Add(this.tabDAndH);
            this.tabPages.Controls.Add(this.tabArbitech);
            this.tabPages.Controls.Add(this.tabBlueStar);
            this.tabPages.Controls.Add(this.tabTigerDirect);
            this.tabPages.Controls.Add(this.tabCdw);
            this.tabPages.Controls.Add(this.tabExports);
            this.tabPages.Controls.Add(this.tabWebService);
            this.tabPages.Controls.Add(this.tabAsi);
            this.tabPages.Controls.Add(this.tabSuppliesNetwork);
            this.tabPages.Controls.Add(this.tabTest);
            this.tabPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPages.Location = new System.Drawing.Point(12, 123);
            this.tabPages.Name = "tabPages";
            this.tabPages.SelectedIndex = 0;
            this.tabPages.Size = new System.Drawing.Size(638, 282);
            this.tabPages.TabIndex = 9;
            // 
            // tabIngramMicro
            // 
            this.tabIngramMicro.Controls.Add(this.tabIngramMicroFeeds);
            this.tabIngramMicro.Location = new System.Drawing.Point(4, 22);
            this.tabIngramMicro.Name = "tabIngramMicro";
            this.tabIngramMicro.Padding = new System.Windows.Forms.Padding(3);
            this.tabIngramMicro.Size = new System.Drawing.Size(630, 256);
            this.tabIngramMicro.TabIndex = 0;
            this.tabIngramMicro.Text = "Ingram Micro";
            this.tabIngramMicro.UseVisualStyleBackColor = true;
            // 
            // tabIngramMicroFeeds
            // 
            this.tabIngramMicroFeeds.Controls.Add(this.tabIngramMicroAvailability);
            this.tabIngramMicroFeeds.Controls.Add(this.tabIngramMicroPrice);
            this.tabIngramMicroFeeds.Controls.Add(this.tabIngramMicroCat);
            this.tabIngramMicroFeeds.Location = new System.Drawing.Point(7, 6);
            this.tabIngramMicroFeeds.Name = "tabIngramMicroFeeds";
            this.tabIngramMicroFeeds.SelectedIndex = 0;
            this.tabIngramMicroFeeds.Size = new System.Drawing.Size(624, 244);
            this.tabIngramMicroFeeds.TabIndex = 0;
            // 
            // tabIngramMicroAvailability
            // 
            this.tabIngramMicroAvailability.Controls.Add(this.txtIngramMicroAvail);
            this.tabIngramMicroAvailability.Location = new System.Drawing.Point(4, 22);
            this.tabIngramMicroAvailability.Name = "tabIngramMicroAvailability";
            this.tabIngramMicroAvailability.Padding = new System.Windows.Forms.Padding(3);
            this.tabIngramMicroAvailability.Size = new System.Drawing.Size(616, 218);
            this.tabIngramMicroAvailability.TabIndex = 0;
            this.tabIngramMicroAvailability.Text = "Availability";
            this.tabIngramMicroAvailability.UseVisualStyleBackColor = true;
            // 
            // txtIngramMicroAvail
            // 
            this.txtIngramMicroAvail.Location = new System.Drawing.Point(6, 6);
            this.txtIngramMicroAvail.Multiline = true;
            this.txtIngramMicroAvail.Name = "txtIngramMicroAvail";
            this.txtIngramMicroAvail.ReadOnly = true;
            this.txtIngramMicroAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramMicroAvail.Size = new System.Drawing.Size(604, 209);
            this.txtIngramMicroAvail.TabIndex = 10;
            // 
            // tabIngramMicroPrice
            // 
            this.tabIngramMicroPrice.Controls.Add(this.txtIngramMicroPrice);
            this.tabIngramMicroPrice.Location = new System.Drawing.Point(4, 22);
            this.tabIngramMicroPrice.Name = "tabIngramMicroPrice";
            this.tabIngramMicroPrice.Padding = new System.Windows.Forms.Padding(3);
            this.tabIngramMicroPrice.Size = new System.Drawing.Size(616, 218);
            this.tabIngramMicroPrice.TabIndex = 1;
            this.tabIngramMicroPrice.Text = "Price";
            this.tabIngramMicroPrice.UseVisualStyleBackColor = true;
            // 
            // txtIngramMicroPrice
            // 
            this.txtIngramMicroPrice.Location = new System.Drawing.Point(6, 6);
            this.txtIngramMicroPrice.Multiline = true;
            this.txtIngramMicroPrice.Name = "txtIngramMicroPrice";
            this.txtIngramMicroPrice.ReadOnly = true;
            this.txtIngramMicroPrice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramMicroPrice.Size = new System.Drawing.Size(604, 209);
            this.txtIngramMicroPrice.TabIndex = 11;
            // 
            // tabIngramMicroCat
            // 
            this.tabIngramMicroCat.Controls.Add(this.txtIngramMicroCat);
            this.tabIngramMicroCat.Location = new System.Drawing.Point(4, 22);
            this.tabIngramMicroCat.Name = "tabIngramMicroCat";
            this.tabIngramMicroCat.Size = new System.Drawing.Size(616, 218);
            this.tabIngramMicroCat.TabIndex = 2;
            this.tabIngramMicroCat.Text = "Category";
            this.tabIngramMicroCat.UseVisualStyleBackColor = true;
            // 
            // txtIngramMicroCat
            // 
            this.txtIngramMicroCat.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtIngramMicroCat.Location = new System.Drawing.Point(6, 5);
            this.txtIngramMicroCat.Multiline = true;
            this.txtIngramMicroCat.Name = "txtIngramMicroCat";
            this.txtIngramMicroCat.ReadOnly = true;
            this.txtIngramMicroCat.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramMicroCat.Size = new System.Drawing.Size(604, 209);
            this.txtIngramMicroCat.TabIndex = 12;
            // 
            // tabSynnexFeeds
            // 
            this.tabSynnexFeeds.Controls.Add(this.tabSynnexPriceAvail);
            this.tabSynnexFeeds.Location = new System.Drawing.Point(4, 22);
            this.tabSynnexFeeds.Name = "tabSynnexFeeds";
            this.tabSynnexFeeds.Padding = new System.Windows.Forms.Padding(3);
            this.tabSynnexFeeds.Size = new System.Drawing.Size(630, 256);
            this.tabSynnexFeeds.TabIndex = 1;
            this.tabSynnexFeeds.Text = "Synnex";
            this.tabSynnexFeeds.UseVisualStyleBackColor = true;
            // 
            // tabSynnexPriceAvail
            // 
            this.tabSynnexPriceAvail.Controls.Add(this.tabSynnexPriceAvailability);
            this.tabSynnexPriceAvail.Controls.Add(this.tabSynnexCat);
            this.tabSynnexPriceAvail.Controls.Add(this.tabSynnexInventory);
            this.tabSynnexPriceAvail.Location = new System.Drawing.Point(3, 6);
            this.tabSynnexPriceAvail.Name = "tabSynnexPriceAvail";
            this.tabSynnexPriceAvail.SelectedIndex = 0;
            this.tabSynnexPriceAvail.Size = new System.Drawing.Size(624, 244);
            this.tabSynnexPriceAvail.TabIndex = 1;
            // 
            // tabSynnexPriceAvailability
            // 
            this.tabSynnexPriceAvailability.Controls.Add(this.txtSynnexPriceAvail);
            this.tabSynnexPriceAvailability.Location = new System.Drawing.Point(4, 22);
            this.tabSynnexPriceAvailability.Name = "tabSynnexPriceAvailability";
            this.tabSynnexPriceAvailability.Padding = new System.Windows.Forms.Padding(3);
            this.tabSynnexPriceAvailability.Size = new System.Drawing.Size(616, 218);
            this.tabSynnexPriceAvailability.TabIndex = 0;
            this.tabSynnexPriceAvailability.Text = "Price &  Availability";
            this.tabSynnexPriceAvailability.UseVisualStyleBackColor = true;
            // 
            // txtSynnexPriceAvail
            // 
            this.txtSynnexPriceAvail.Location = new System.Drawing.Point(6, 6);
            this.txtSynnexPriceAvail.Multiline = true;
            this.txtSynnexPriceAvail.Name = "txtSynnexPriceAvail";
            this.txtSynnexPriceAvail.ReadOnly = true;
            this.txtSynnexPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSynnexPriceAvail.Size = new System.Drawing.Size(604, 209);
            this.txtSynnexPriceAvail.TabIndex = 10;
            // 
            // tabSynnexCat
            // 
            this.tabSynnexCat.Controls.Add(this.txtSynnexCat);
            this.tabSynnexCat.Location = new System.Drawing.Point(4, 22);
            this.tabSynnexCat.Name = "tabSynnexCat";
            this.tabSynnexCat.Padding = new System.Windows.Forms.Padding(3);
            this.tabSynnexCat.Size = new System.Drawing.Size(616, 218);
            this.tabSynnexCat.TabIndex = 1;
            this.tabSynnexCat.Text = "Category";
            this.tabSynnexCat.UseVisualStyleBackColor = true;
            // 
            // txtSynnexCat
            // 
            this.txtSynnexCat.Location = new System.Drawing.Point(6, 6);
            this.txtSynnexCat.Multiline = true;
            this.txtSynnexCat.Name = "txtSynnexCat";
            this.txtSynnexCat.ReadOnly = true;
            this.txtSynnexCat.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSynnexCat.Size = new System.Drawing.Size(604, 209);
            this.txtSynnexCat.TabIndex = 11;
            // 
            // tabSynnexInventory
            // 
            this.tabSynnexInventory.Controls.Add(this.txtSynnexInventory);
            this.tabSynnexInventory.Location = new System.Drawing.Point(4, 22);
            this.tabSynnexInventory.Name = "tabSynnexInventory";
            this.tabSynnexInventory.Padding = new System.Windows.Forms.Padding(3);
            this.tabSynnexInventory.Size = new System.Drawing.Size(616, 218);
            this.tabSynnexInventory.TabIndex = 2;
            this.tabSynnexInventory.Text = "Inventory";
            this.tabSynnexInventory.UseVisualStyleBackColor = true;
            // 
            // txtSynnexInventory
            // 
            this.txtSynnexInventory.Location = new System.Drawing.Point(6, 5);
            this.txtSynnexInventory.Multiline = true;
            this.txtSynnexInventory.Name = "txtSynnexInventory";
            this.txtSynnexInventory.ReadOnly = true;
            this.txtSynnexInventory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSynnexInventory.Size = new System.Drawing.Size(604, 209);
            this.txtSynnexInventory.TabIndex = 12;
            // 
            // tabTechData
            // 
            this.tabTechData.Controls.Add(this.tabTechDataFeeds);
            this.tabTechData.Location = new System.Drawing.Point(4, 22);
            this.tabTechData.Name = "tabTechData";
            this.tabTechData.Size = new System.Drawing.Size(630, 256);
            this.tabTechData.TabIndex = 3;
            this.tabTechData.Text = "TechData";
            this.tabTechData.UseVisualStyleBackColor = true;
            // 
            // tabTechDataFeeds
            // 
            this.tabTechDataFeeds.Controls.Add(this.tabTechDataProduct);
            this.tabTechDataFeeds.Controls.Add(this.tabTechDataAvail);
            this.tabTechDataFeeds.Controls.Add(this.tabTechDataPrice);
            this.tabTechDataFeeds.Location = new System.Drawing.Point(3, 6);
            this.tabTechDataFeeds.Name = "tabTechDataFeeds";
            this.tabTechDataFeeds.SelectedIndex = 0;
            this.tabTechDataFeeds.Size = new System.Drawing.Size(624, 244);
            this.tabTechDataFeeds.TabIndex = 1;
            // 
            // tabTechDataProduct
            // 
            this.tabTechDataProduct.Controls.Add(this.txtTechDataProduct);
            this.tabTechDataProduct.Location = new System.Drawing.Point(4, 22);
            this.tabTechDataProduct.Name = "tabTechDataProduct";
            this.tabTechDataProduct.Size = new System.Drawing.Size(616, 218);
            this.tabTechDataProduct.TabIndex = 2;
            this.tabTechDataProduct.Text = "Product";
            this.tabTechDataProduct.UseVisualStyleBackColor = true;
            // 
            // txtTechDataProduct
            // 
            this.txtTechDataProduct.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtTechDataProduct.Location = new System.Drawing.Point(6, 5);
            this.txtTechDataProduct.Multiline = true;
            this.txtTechDataProduct.Name = "txtTechDataProduct";
            this.txtTechDataProduct.ReadOnly = true;
            this.txtTechDataProduct.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTechDataProduct.Size = new System.Drawing.Size(604, 209);
            this.txtTechDataProduct.TabIndex = 12;
            // 
            // tabTechDataAvail
            // 
            this.tabTechDataAvail.Controls.Add(this.txtTechDataAvail);
            this.tabTechDataAvail.Location = new System.Drawing.Point(4, 22);
            this.tabTechDataAvail.Name = "tabTechDataAvail";
            this.tabTechDataAvail.Padding = new System.Windows.Forms.Padding(3);
            this.tabTechDataAvail.Size = new System.Drawing.Size(616, 218);
            this.tabTechDataAvail.TabIndex = 0;
            this.tabTechDataAvail.Text = "Availability";
            this.tabTechDataAvail.UseVisualStyleBackColor = true;
            // 
            // txtTechDataAvail
            // 
            this.txtTechDataAvail.Location = new System.Drawing.Point(6, 6);
            this.txtTechDataAvail.Multiline = true;
            this.txtTechDataAvail.Name = "txtTechDataAvail";
            this.txtTechDataAvail.ReadOnly = true;
            this.txtTechDataAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTechDataAvail.Size = new System.Drawing.Size(604, 209);
            this.txtTechDataAvail.TabIndex = 10;
            // 
            // tabTechDataPrice
            // 
            this.tabTechDataPrice.Controls.Add(this.txtTechDataPrice);
            this.tabTechDataPrice.Location = new System.Drawing.Point(4, 22);
            this.tabTechDataPrice.Name = "tabTechDataPrice";
            this.tabTechDataPrice.Padding = new System.Windows.Forms.Padding(3);
            this.tabTechDataPrice.Size = new System.Drawing.Size(616, 218);
            this.tabTechDataPrice.TabIndex = 1;
            this.tabTechDataPrice.Text = "Price";
            this.tabTechDataPrice.UseVisualStyleBackColor = true;
            // 
            // txtTechDataPrice
            // 
            this.txtTechDataPrice.Location = new System.Drawing.Point(6, 6);
            this.txtTechDataPrice.Multiline = true;
            this.txtTechDataPrice.Name = "txtTechDataPrice";
            this.txtTechDataPrice.ReadOnly = true;
            this.txtTechDataPrice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTechDataPrice.Size = new System.Drawing.Size(604, 209);
            this.txtTechDataPrice.TabIndex = 11;
            // 
            // tabDAndH
            // 
            this.tabDAndH.Controls.Add(this.tabControl1);
            this.tabDAndH.Location = new System.Drawing.Point(4, 22);
            this.tabDAndH.Name = "tabDAndH";
            this.tabDAndH.Size = new System.Drawing.Size(630, 256);
            this.tabDAndH.TabIndex = 4;
            this.tabDAndH.Text = "D&H";
            this.tabDAndH.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabDAndHProductAvail);
            this.tabControl1.Controls.Add(this.tabDAndHCategory);
            this.tabControl1.Location = new System.Drawing.Point(3, 6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(624, 244);
            this.tabControl1.TabIndex = 2;
            // 
            // tabDAndHProductAvail
            // 
            this.tabDAndHProductAvail.Controls.Add(this.txtDAndHProdAvail);
            this.tabDAndHProductAvail.Location = new System.Drawing.Point(4, 22);
            this.tabDAndHProductAvail.Name = "tabDAndHProductAvail";
            this.tabDAndHProductAvail.Padding = new System.Windows.Forms.Padding(3);
            this.tabDAndHProductAvail.Size = new System.Drawing.Size(616, 218);
            this.tabDAndHProductAvail.TabIndex = 0;
            this.tabDAndHProductAvail.Text = "Product, Price & Availability";
            this.tabDAndHProductAvail.UseVisualStyleBackColor = true;
            // 
            // txtDAndHProdAvail
            // 
            this.txtDAndHProdAvail.Location = new System.Drawing.Point(6, 6);
            this.txtDAndHProdAvail.Multiline = true;
            this.txtDAndHProdAvail.Name = "txtDAndHProdAvail";
            this.txtDAndHProdAvail.ReadOnly = true;
            this.txtDAndHProdAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDAndHProdAvail.Size = new System.Drawing.Size(604, 209);
            this.txtDAndHProdAvail.TabIndex = 10;
            // 
            // tabDAndHCategory
            // 
            this.tabDAndHCategory.Controls.Add(this.txtDAndHCategory);
            this.tabDAndHCategory.Location = new System.Drawing.Point(4, 22);
            this.tabDAndHCategory.Name = "tabDAndHCategory";
            this.tabDAndHCategory.Size = new System.Drawing.Size(616, 218);
            this.tabDAndHCategory.TabIndex = 1;
            this.tabDAndHCategory.Text = "Category";
            this.tabDAndHCategory.UseVisualStyleBackColor = true;
            // 
            // txtDAndHCategory
            // 
            this.txtDAndHCategory.Location = new System.Drawing.Point(6, 5);
            this.txtDAndHCategory.Multiline = true;
            this.txtDAndHCategory.Name = "txtDAndHCategory";
            this.txtDAndHCategory.ReadOnly = true;
            this.txtDAndHCategory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDAndHCategory.Size = new System.Drawing.Size(604, 209);
            this.txtDAndHCategory.TabIndex = 11;
            // 
            // tabArbitech
            // 
            this.tabArbitech.Controls.Add(this.tabControl3);
            this.tabArbitech.Location = new System.Drawing.Point(4, 22);
            this.tabArbitech.Name = "tabArbitech";
            this.tabArbitech.Padding = new System.Windows.Forms.Padding(3);
            this.tabArbitech.Size = new System.Drawing.Size(630, 256);
            this.tabArbitech.TabIndex = 7;
            this.tabArbitech.Text = "Arbitech";
            this.tabArbitech.UseVisualStyleBackColor = true;
            // 
            // tabControl3
            // 
            this.tabControl3.Controls.Add(this.tabArbitechPriceAvail);
            this.tabControl3.Location = new System.Drawing.Point(3, 6);
            this.tabControl3.Name = "tabControl3";
            this.tabControl3.SelectedIndex = 0;
            this.tabControl3.Size = new System.Drawing.Size(624, 244);
            this.tabControl3.TabIndex = 1;
            // 
            // tabArbitechPriceAvail
            // 
            this.tabArbitechPriceAvail.Controls.Add(this.txtArbitechPriceAvail);
            this.tabArbitechPriceAvail.Location = new System.Drawing.Point(4, 22);
            this.tabArbitechPriceAvail.Name = "tabArbitechPriceAvail";
            this.tabArbitechPriceAvail.Padding = new System.Windows.Forms.Padding(3);
            this.tabArbitechPriceAvail.Size = new System.Drawing.Size(616, 218);
            this.tabArbitechPriceAvail.TabIndex = 0;
            this.tabArbitechPriceAvail.Text = "Price & Availability";
            this.tabArbitechPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtArbitechPriceAvail
            // 
            this.txtArbitechPriceAvail.Location = new System.Drawing.Point(6, 6);
            this.txtArbitechPriceAvail.Multiline = true;
            this.txtArbitechPriceAvail.Name = "txtArbitechPriceAvail";
            this.txtArbitechPriceAvail.ReadOnly = true;
            this.txtArbitechPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtArbitechPriceAvail.Size = new System.Drawing.Size(604, 209);
            this.txtArbitechPriceAvail.TabIndex = 10;
            // 
            // tabBlueStar
            // 
            this.tabBlueStar.Controls.Add(this.tabControl4);
            this.tabBlueStar.Location = new System.Drawing.Point(4, 22);
            this.tabBlueStar.Name = "tabBlueStar";
            this.tabBlueStar.Padding = new System.Windows.Forms.Padding(3);
            this.tabBlueStar.Size = new System.Drawing.Size(630, 256);
            this.tabBlueStar.TabIndex = 8;
            this.tabBlueStar.Text = "BlueStar";
            this.tabBlueStar.UseVisualStyleBackColor = true;
            // 
            // tabControl4
            // 
            this.tabControl4.Controls.Add(this.tabPriceAvail);
            this.tabControl4.Location = new System.Drawing.Point(3, 6);
            this.tabControl4.Name = "tabControl4";
            this.tabControl4.SelectedIndex = 0;
            this.tabControl4.Size = new System.Drawing.Size(624, 244);
            this.tabControl4.TabIndex = 2;
            // 
            // tabPriceAvail
            // 
            this.tabPriceAvail.Controls.Add(this.txtBlueStar);
            this.tabPriceAvail.Location = new System.Drawing.Point(4, 22);
            this.tabPriceAvail.Name = "tabPriceAvail";
            this.tabPriceAvail.Padding = new System.Windows.Forms.Padding(3);
            this.tabPriceAvail.Size = new System.Drawing.Size(616, 218);
            this.tabPriceAvail.TabIndex = 0;
            this.tabPriceAvail.Text = "Price & Availability";
            this.tabPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtBlueStar
            // 
            this.txtBlueStar.Location = new System.Drawing.Point(6, 6);
            this.txtBlueStar.Multiline = true;
            this.txtBlueStar.Name = "txtBlueStar";
            this.txtBlueStar.ReadOnly = true;
            this.txtBlueStar.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBlueStar.Size = new System.Drawing.Size(604, 209);
            this.txtBlueStar.TabIndex = 10;
            // 
            // tabTigerDirect
            // 
            this.tabTigerDirect.Controls.Add(this.tabControl5);
            this.tabTigerDirect.Location = new System.Drawing.Point(4, 22);
            this.tabTigerDirect.Name = "tabTigerDirect";
            this.tabTigerDirect.Size = new System.Drawing.Size(630, 256);
            this.tabTigerDirect.TabIndex = 9;
            this.tabTigerDirect.Text = "TigerDirect";
            this.tabTigerDirect.UseVisualStyleBackColor = true;
            // 
            // tabControl5
            // 
            this.tabControl5.Controls.Add(this.tabTigerDirectPriceAvailability);
            this.tabControl5.Location = new System.Drawing.Point(3, 6);
            this.tabControl5.Name = "tabControl5";
            this.tabControl5.SelectedIndex = 0;
            this.tabControl5.Size = new System.Drawing.Size(624, 244);
            this.tabControl5.TabIndex = 3;
            // 
            // tabTigerDirectPriceAvailability
            // 
            this.tabTigerDirectPriceAvailability.Controls.Add(this.txtTigerDirectPriceAvailability);
            this.tabTigerDirectPriceAvailability.Location = new System.Drawing.Point(4, 22);
            this.tabTigerDirectPriceAvailability.Name = "tabTigerDirectPriceAvailability";
            this.tabTigerDirectPriceAvailability.Padding = new System.Windows.Forms.Padding(3);
            this.tabTigerDirectPriceAvailability.Size = new System.Drawing.Size(616, 218);
            this.tabTigerDirectPriceAvailability.TabIndex = 0;
            this.tabTigerDirectPriceAvailability.Text = "Price & Availability";
            this.tabTigerDirectPriceAvailability.UseVisualStyleBackColor = true;
            // 
            // txtTigerDirectPriceAvailability
            // 
            this.txtTigerDirectPriceAvailability.Location = new System.Drawing.Point(6, 6);
            this.txtTigerDirectPriceAvailability.Multiline = true;
            this.txtTigerDirectPriceAvailability.Name = "txtTigerDirectPriceAvailability";
            this.txtTigerDirectPriceAvailability.ReadOnly = true;
            this.txtTigerDirectPriceAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTigerDirectPriceAvailability.Size = new System.Drawing.Size(604, 209);
            this.txtTigerDirectPriceAvailability.TabIndex = 10;
            // 
            // tabCdw
            // 
            this.tabCdw.Controls.Add(this.tabControl6);
            this.tabCdw.Location = new System.Drawing.Point(4, 22);
            this.tabCdw.Name = "tabCdw";
            this.tabCdw.Size = new System.Drawing.Size(630, 256);
            this.tabCdw.TabIndex = 10;
            this.tabCdw.Text = "CDW";
            this.tabCdw.UseVisualStyleBackColor = true;
            // 
            // tabControl6
            // 
            this.tabControl6.Controls.Add(this.tabCdwPriceAvailability);
            this.tabControl6.Location = new System.Drawing.Point(3, 6);
            this.tabControl6.Name = "tabControl6";
            this.tabControl6.SelectedIndex = 0;
            this.tabControl6.Size = new System.Drawing.Size(624, 244);
            this.tabControl6.TabIndex = 3;
            // 
            // tabCdwPriceAvailability
            // 
            this.tabCdwPriceAvailability.Controls.Add(this.txtCdwPriceAvailability);
            this.tabCdwPriceAvailability.Location = new System.Drawing.Point(4, 22);
            this.tabCdwPriceAvailability.Name = "tabCdwPriceAvailability";
            this.tabCdwPriceAvailability.Padding = new System.Windows.Forms.Padding(3);
            this.tabCdwPriceAvailability.Size = new System.Drawing.Size(616, 218);
            this.tabCdwPriceAvailability.TabIndex = 0;
            this.tabCdwPriceAvailability.Text = "Price & Availability";
            this.tabCdwPriceAvailability.UseVisualStyleBackColor = true;
            // 
            // txtCdwPriceAvailability
            // 
            this.txtCdwPriceAvailability.Location = new System.Drawing.Point(6, 6);
            this.txtCdwPriceAvailability.Multiline = true;
            this.txtCdwPriceAvailability.Name = "txtCdwPriceAvailability";
            this.txtCdwPriceAvailability.ReadOnly = true;
            this.txtCdwPriceAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCdwPriceAvailability.Size = new System.Drawing.Size(604, 209);
            this.txtCdwPriceAvailability.TabIndex = 10;
            // 
            // tabExports
            // 
            this.tabExports.Controls.Add(this.tabIndividualExports);
            this.tabExports.Location = new System.Drawing.Point(4, 22);
            this.tabExports.Name = "tabExports";
            this.tabExports.Size = new System.Drawing.Size(630, 256);
            this.tabExports.TabIndex = 5;
            this.tabExports.Text = "Exports";
            this.tabExports.UseVisualStyleBackColor = true;
            // 
            // tabIndividualExports
            // 
            this.tabIndividualExports.Controls.Add(this.tabAmazonInventory);
            this.tabIndividualExports.Controls.Add(this.tabAmazonCmax);
            this.tabIndividualExports.Controls.Add(this.tabAmazonTracking);
            this.tabIndividualExports.Controls.Add(this.tabRakuten);
            this.tabIndividualExports.Controls.Add(this.tabNewegg);
            this.tabIndividualExports.Controls.Add(this.tabScheduledExports);
            this.tabIndividualExports.Controls.Add(this.tabAppEagleExport);
            this.tabIndividualExports.Controls.Add(this.tabFeedvisorExport);
            this.tabIndividualExports.Location = new System.Drawing.Point(7, 9);
            this.tabIndividualExports.Name = "tabIndividualExports";
            this.tabIndividualExports.SelectedIndex = 0;
            this.tabIndividualExports.Size = new System.Drawing.Size(624, 244);
            this.tabIndividualExports.TabIndex = 1;
            // 
            // tabAmazonInventory
            // 
            this.tabAmazonInventory.Controls.Add(this.txtAmazonInventory);
            this.tabAmazonInventory.Location = new System.Drawing.Point(4, 22);
            this.tabAmazonInventory.Name = "tabAmazonInventory";
            this.tabAmazonInventory.Padding = new System.Windows.Forms.Padding(3);
            this.tabAmazonInventory.Size = new System.Drawing.Size(616, 218);
            this.tabAmazonInventory.TabIndex = 0;
            this.tabAmazonInventory.Text = "Amazon Inventory";
            this.tabAmazonInventory.UseVisualStyleBackColor = true;
            // 
            // txtAmazonInventory
            // 
            this.txtAmazonInventory.Location = new System.Drawing.Point(6, 6);
            this.txtAmazonInventory.Multiline = true;
            this.txtAmazonInventory.Name = "txtAmazonInventory";
            this.txtAmazonInventory.ReadOnly = true;
            this.txtAmazonInventory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAmazonInventory.Size = new System.Drawing.Size(604, 209);
            this.txtAmazonInventory.TabIndex = 10;
            // 
            // tabAmazonCmax
            // 
            this.tabAmazonCmax.Controls.Add(this.txtAmazonCmax);
            this.tabAmazonCmax.Location = new System.Drawing.Point(4, 22);
            this.tabAmazonCmax.Name = "tabAmazonCmax";
            this.tabAmazonCmax.Padding = new System.Windows.Forms.Padding(3);
            this.tabAmazonCmax.Size = new System.Drawing.Size(616, 218);
            this.tabAmazonCmax.TabIndex = 1;
            this.tabAmazonCmax.Text = "Amazon Cmax";
            this.tabAmazonCmax.UseVisualStyleBackColor = true;
            // 
            // txtAmazonCmax
            // 
            this.txtAmazonCmax.Location = new System.Drawing.Point(6, 6);
            this.txtAmazonCmax.Multiline = true;
            this.txtAmazonCmax.Name = "txtAmazonCmax";
            this.txtAmazonCmax.ReadOnly = true;
            this.txtAmazonCmax.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAmazonCmax.Size = new System.Drawing.Size(604, 209);
            this.txtAmazonCmax.TabIndex = 11;
            // 
            // tabAmazonTracking
            // 
            this.tabAmazonTracking.Controls.Add(this.txtAmazonTracking);
            this.tabAmazonTracking.Location = new System.Drawing.Point(4, 22);
            this.tabAmazonTracking.Name = "tabAmazonTracking";
            this.tabAmazonTracking.Size = new System.Drawing.Size(616, 218);
            this.tabAmazonTracking.TabIndex = 4;
            this.tabAmazonTracking.Text = "Amazon Tracking";
            this.tabAmazonTracking.UseVisualStyleBackColor = true;
            // 
            // txtAmazonTracking
            // 
            this.txtAmazonTracking.Location = new System.Drawing.Point(6, 5);
            this.txtAmazonTracking.Multiline = true;
            this.txtAmazonTracking.Name = "txtAmazonTracking";
            this.txtAmazonTracking.ReadOnly = true;
            this.txtAmazonTracking.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAmazonTracking.Size = new System.Drawing.Size(604, 209);
            this.txtAmazonTracking.TabIndex = 11;
            // 
            // tabRakuten
            // 
            this.tabRakuten.Controls.Add(this.tabControl7);
            this.tabRakuten.Location = new System.Drawing.Point(4, 22);
            this.tabRakuten.Name = "tabRakuten";
            this.tabRakuten.Size = new System.Drawing.Size(616, 218);
            this.tabRakuten.TabIndex = 7;
            this.tabRakuten.Text = "Rakuten";
            this.tabRakuten.UseVisualStyleBackColor = true;
            // 
            // tabControl7
            // 
            this.tabControl7.Controls.Add(this.tabRakutenInventory);
            this.tabControl7.Controls.Add(this.tabRakutenTracking);
            this.tabControl7.Controls.Add(this.tabRakutenCmax);
            this.tabControl7.Location = new System.Drawing.Point(3, 5);
            this.tabControl7.Name = "tabControl7";
            this.tabControl7.SelectedIndex = 0;
            this.tabControl7.Size = new System.Drawing.Size(604, 213);
            this.tabControl7.TabIndex = 2;
            // 
            // tabRakutenInventory
            // 
            this.tabRakutenInventory.Controls.Add(this.txtRakutenInventory);
            this.tabRakutenInventory.Location = new System.Drawing.Point(4, 22);
            this.tabRakutenInventory.Name = "tabRakutenInventory";
            this.tabRakutenInventory.Size = new System.Drawing.Size(596, 187);
            this.tabRakutenInventory.TabIndex = 6;
            this.tabRakutenInventory.Text = "Inventory";
            this.tabRakutenInventory.UseVisualStyleBackColor = true;
            // 
            // txtRakutenInventory
            // 
            this.txtRakutenInventory.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtRakutenInventory.Location = new System.Drawing.Point(3, 3);
            this.txtRakutenInventory.Multiline = true;
            this.txtRakutenInventory.Name = "txtRakutenInventory";
            this.txtRakutenInventory.ReadOnly = true;
            this.txtRakutenInventory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenInventory.Size = new System.Drawing.Size(590, 181);
            this.txtRakutenInventory.TabIndex = 15;
            // 
            // tabRakutenTracking
            // 
            this.tabRakutenTracking.Controls.Add(this.txtRakutenTracking);
            this.tabRakutenTracking.Location = new System.Drawing.Point(4, 22);
            this.tabRakutenTracking.Name = "tabRakutenTracking";
            this.tabRakutenTracking.Size = new System.Drawing.Size(596, 187);
            this.tabRakutenTracking.TabIndex = 7;
            this.tabRakutenTracking.Text = "Tracking";
            this.tabRakutenTracking.UseVisualStyleBackColor = true;
            // 
            // txtRakutenTracking
            // 
            this.txtRakutenTracking.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtRakutenTracking.Location = new System.Drawing.Point(3, 3);
            this.txtRakutenTracking.Multiline = true;
            this.txtRakutenTracking.Name = "txtRakutenTracking";
            this.txtRakutenTracking.ReadOnly = true;
            this.txtRakutenTracking.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenTracking.Size = new System.Drawing.Size(590, 181);
            this.txtRakutenTracking.TabIndex = 16;
            // 
            // tabRakutenCmax
            // 
            this.tabRakutenCmax.Controls.Add(this.txtRakutenCmax);
            this.tabRakutenCmax.Location = new System.Drawing.Point(4, 22);
            this.tabRakutenCmax.Name = "tabRakutenCmax";
            this.tabRakutenCmax.Padding = new System.Windows.Forms.Padding(3);
            this.tabRakutenCmax.Size = new System.Drawing.Size(596, 187);
            this.tabRakutenCmax.TabIndex = 8;
            this.tabRakutenCmax.Text = "Cmax";
            this.tabRakutenCmax.UseVisualStyleBackColor = true;
            // 
            // txtRakutenCmax
            // 
            this.txtRakutenCmax.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtRakutenCmax.Location = new System.Drawing.Point(3, 3);
            this.txtRakutenCmax.Multiline = true;
            this.txtRakutenCmax.Name = "txtRakutenCmax";
            this.txtRakutenCmax.ReadOnly = true;
            this.txtRakutenCmax.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenCmax.Size = new System.Drawing.Size(590, 181);
            this.txtRakutenCmax.TabIndex = 17;
            // 
            // tabNewegg
            // 
            this.tabNewegg.Controls.Add(this.txtNewegg);
            this.tabNewegg.Location = new System.Drawing.Point(4, 22);
            this.tabNewegg.Name = "tabNewegg";
            this.tabNewegg.Size = new System.Drawing.Size(616, 218);
            this.tabNewegg.TabIndex = 2;
            this.tabNewegg.Text = "Newegg Inventory";
            this.tabNewegg.UseVisualStyleBackColor = true;
            // 
            // txtNewegg
            // 
            this.txtNewegg.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtNewegg.Location = new System.Drawing.Point(6, 5);
            this.txtNewegg.Multiline = true;
            this.txtNewegg.Name = "txtNewegg";
            this.txtNewegg.ReadOnly = true;
            this.txtNewegg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNewegg.Size = new System.Drawing.Size(604, 209);
            this.txtNewegg.TabIndex = 12;
            // 
            // tabScheduledExports
            // 
            this.tabScheduledExports.Controls.Add(this.txtScheduledExports);
            this.tabScheduledExports.Location = new System.Drawing.Point(4, 22);
            this.tabScheduledExports.Name = "tabScheduledExports";
            this.tabScheduledExports.Size = new System.Drawing.Size(616, 218);
            this.tabScheduledExports.TabIndex = 3;
            this.tabScheduledExports.Text = "ScheduledExports";
            this.tabScheduledExports.UseVisualStyleBackColor = true;
            // 
            // txtScheduledExports
            // 
            this.txtScheduledExports.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtScheduledExports.Location = new System.Drawing.Point(6, 5);
            this.txtScheduledExports.Multiline = true;
            this.txtScheduledExports.Name = "txtScheduledExports";
            this.txtScheduledExports.ReadOnly = true;
            this.txtScheduledExports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtScheduledExports.Size = new System.Drawing.Size(604, 209);
            this.txtScheduledExports.TabIndex = 13;
            // 
            // tabAppEagleExport
            // 
            this.tabAppEagleExport.Controls.Add(this.txtAppEagleExport);
            this.tabAppEagleExport.Location = new System.Drawing.Point(4, 22);
            this.tabAppEagleExport.Name = "tabAppEagleExport";
            this.tabAppEagleExport.Padding = new System.Windows.Forms.Padding(3);
            this.tabAppEagleExport.Size = new System.Drawing.Size(616, 218);
            this.tabAppEagleExport.TabIndex = 5;
            this.tabAppEagleExport.Text = "PricingExports";
            this.tabAppEagleExport.UseVisualStyleBackColor = true;
            // 
            // txtAppEagleExport
            // 
            this.txtAppEagleExport.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtAppEagleExport.Location = new System.Drawing.Point(6, 5);
            this.txtAppEagleExport.Multiline = true;
            this.txtAppEagleExport.Name = "txtAppEagleExport";
            this.txtAppEagleExport.ReadOnly = true;
            this.txtAppEagleExport.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAppEagleExport.Size = new System.Drawing.Size(604, 209);
            this.txtAppEagleExport.TabIndex = 14;
            // 
            // tabFeedvisorExport
            // 
            this.tabFeedvisorExport.Controls.Add(this.txtFeedvisorExport);
            this.tabFeedvisorExport.Location = new System.Drawing.Point(4, 22);
            this.tabFeedvisorExport.Name = "tabFeedvisorExport";
            this.tabFeedvisorExport.Size = new System.Drawing.Size(616, 218);
            this.tabFeedvisorExport.TabIndex = 6;
            this.tabFeedvisorExport.Text = "Feedvisor";
            this.tabFeedvisorExport.UseVisualStyleBackColor = true;
            // 
            // txtFeedvisorExport
            // 
            this.txtFeedvisorExport.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.txtFeedvisorExport.Location = new System.Drawing.Point(6, 5);
            this.txtFeedvisorExport.Multiline = true;
            this.txtFeedvisorExport.Name = "txtFeedvisorExport";
            this.txtFeedvisorExport.ReadOnly = true;
            this.txtFeedvisorExport.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFeedvisorExport.Size = new System.Drawing.Size(604, 209);
            this.txtFeedvisorExport.TabIndex = 15;
            // 
            // tabWebService
            // 
            this.tabWebService.Controls.Add(this.tabControl2);
            this.tabWebService.Location = new System.Drawing.Point(4, 22);
            this.tabWebService.Name = "tabWebService";
            this.tabWebService.Padding = new System.Windows.Forms.Padding(3);
            this.tabWebService.Size = new System.Drawing.Size(630, 256);
            this.tabWebService.TabIndex = 6;
            this.tabWebService.Text = "Web Services";
            this.tabWebService.UseVisualStyleBackColor = true;
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabAmazonGetOrders);
            this.tabControl2.Controls.Add(this.tabGetVendorOrderDetails);
            this.tabControl2.Controls.Add(this.tabGetVendorOrderTracking);
            this.tabControl2.Location = new System.Drawing.Point(3, 6);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(624, 244);
            this.tabControl2.TabIndex = 3;
            // 
            // tabAmazonGetOrders
            // 
            this.tabAmazonGetOrders.Controls.Add(this.txtAmazonGetOrders);
            this.tabAmazonGetOrders.Location = new System.Drawing.Point(4, 22);
            this.tabAmazonGetOrders.Name = "tabAmazonGetOrders";
            this.tabAmazonGetOrders.Padding = new System.Windows.Forms.Padding(3);
            this.tabAmazonGetOrders.Size = new System.Drawing.Size(616, 218);
            this.tabAmazonGetOrders.TabIndex = 0;
            this.tabAmazonGetOrders.Text = "Amazon Get Orders";
            this.tabAmazonGetOrders.UseVisualStyleBackColor = true;
            // 
            // txtAmazonGetOrders
            // 
            this.txtAmazonGetOrders.Location = new System.Drawing.Point(6, 6);
            this.txtAmazonGetOrders.Multiline = true;
            this.txtAmazonGetOrders.Name = "txtAmazonGetOrders";
            this.txtAmazonGetOrders.ReadOnly = true;
            this.txtAmazonGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAmazonGetOrders.Size = new System.Drawing.Size(604, 209);
            this.txtAmazonGetOrders.TabIndex = 10;
            // 
            // tabGetVendorOrderDetails
            // 
            this.tabGetVendorOrderDetails.Controls.Add(this.txtGetVendorOrderDetails);
            this.tabGetVendorOrderDetails.Location = new System.Drawing.Point(4, 22);
            this.tabGetVendorOrderDetails.Name = "tabGetVendorOrderDetails";
            this.tabGetVendorOrderDetails.Size = new System.Drawing.Size(616, 218);
            this.tabGetVendorOrderDetails.TabIndex = 1;
            this.tabGetVendorOrderDetails.Text = "Get Vendor Order Details";
            this.tabGetVendorOrderDetails.UseVisualStyleBackColor = true;
            // 
            // txtGetVendorOrderDetails
            // 
            this.txtGetVendorOrderDetails.Location = new System.Drawing.Point(6, 5);
            this.txtGetVendorOrderDetails.Multiline = true;
            this.txtGetVendorOrderDetails.Name = "txtGetVendorOrderDetails";
            this.txtGetVendorOrderDetails.ReadOnly = true;
            this.txtGetVendorOrderDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtGetVendorOrderDetails.Size = new System.Drawing.Size(604, 209);
            this.txtGetVendorOrderDetails.TabIndex = 11;
            // 
            // tabGetVendorOrderTracking
            // 
            this.tabGetVendorOrderTracking.Controls.Add(this.txtGetVendorOrderTracking);
            this.tabGetVendorOrderTracking.Location = new System.Drawing.Point(4, 22);
            this.tabGetVendorOrderTracking.Name = "tabGetVendorOrderTracking";
            this.tabGetVendorOrderTracking.Size = new System.Drawing.Size(616, 218);
            this.tabGetVendorOrderTracking.TabIndex = 2;
            this.tabGetVendorOrderTracking.Text = "Get Vendor Order Tracking";
            this.tabGetVendorOrderTracking.UseVisualStyleBackColor = true;
            // 
            // txtGetVendorOrderTracking
            // 
            this.txtGetVendorOrderTracking.Location = new System.Drawing.Point(6, 5);
            this.txtGetVendorOrderTracking.Multiline = true;
            this.txtGetVendorOrderTracking.Name = "txtGetVendorOrderTracking";
            this.txtGetVendorOrderTracking.ReadOnly = true;
            this.txtGetVendorOrderTracking.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtGetVendorOrderTracking.Size = new System.Drawing.Size(604, 209);
            this.txtGetVendorOrderTracking.TabIndex = 12;
            // 
            // tabAsi
            // 
            this.tabAsi.Controls.Add(this.tabControl8);
            this.tabAsi.Location = new System.Drawing.Point(4, 22);
            this.tabAsi.Name = "tabAsi";
            this.tabAsi.Size = new System.Drawing.Size(630, 256);
            this.tabAsi.TabIndex = 11;
            this.tabAsi.Text = "ASI";
            this.tabAsi.UseVisualStyleBackColor = true;
            // 
            // tabControl8
            // 
            this.tabControl8.Controls.Add(this.tabAsiPriceAvail);
            this.tabControl8.Location = new System.Drawing.Point(3, 6);
            this.tabControl8.Name = "tabControl8";
            this.tabControl8.SelectedIndex = 0;
            this.tabControl8.Size = new System.Drawing.Size(624, 244);
            this.tabControl8.TabIndex = 4;
            // 
            // tabAsiPriceAvail
            // 
            this.tabAsiPriceAvail.Controls.Add(this.txtAsiPriceAvailability);
            this.tabAsiPriceAvail.Location = new System.Drawing.Point(4, 22);
            this.tabAsiPriceAvail.Name = "tabAsiPriceAvail";
            this.tabAsiPriceAvail.Padding = new System.Windows.Forms.Padding(3);
            this.tabAsiPriceAvail.Size = new System.Drawing.Size(616, 218);
            this.tabAsiPriceAvail.TabIndex = 0;
            this.tabAsiPriceAvail.Text = "Price & Availability";
            this.tabAsiPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtAsiPriceAvailability
            // 
            this.txtAsiPriceAvailability.Location = new System.Drawing.Point(6, 6);
            this.txtAsiPriceAvailability.Multiline = true;
            this.txtAsiPriceAvailability.Name = "txtAsiPriceAvailability";
            this.txtAsiPriceAvailability.ReadOnly = true;
            this.txtAsiPriceAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAsiPriceAvailability.Size = new System.Drawing.Size(604, 209);
            this.txtAsiPriceAvailability.TabIndex = 10;
            // 
            // tabSuppliesNetwork
            // 
            this.tabSuppliesNetwork.Controls.Add(this.tabControl9);
            this.tabSuppliesNetwork.Location = new System.Drawing.Point(4, 22);
            this.tabSuppliesNetwork.Name = "tabSuppliesNetwork";
            this.tabSuppliesNetwork.Size = new System.Drawing.Size(630, 256);
            this.tabSuppliesNetwork.TabIndex = 12;
            this.tabSuppliesNetwork.Text = "Supplies Network";
            this.tabSuppliesNetwork.UseVisualStyleBackColor = true;
            // 
            // tabControl9
            // 
            this.tabControl9.Controls.Add(this.tabPage1);
            this.tabControl9.Location = new System.Drawing.Point(3, 6);
            this.tabControl9.Name = "tabControl9";
            this.tabControl9.SelectedIndex = 0;
            this.tabControl9.Size = new System.Drawing.Size(624, 244);
            this.tabControl9.TabIndex = 5;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtSuppliesNetworkPriceAvailability);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(616, 218);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Price & Availability";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtSuppliesNetworkPriceAvailability
            // 
            this.txtSuppliesNetworkPriceAvailability.Location = new System.Drawing.Point(6, 6);
            this.txtSuppliesNetworkPriceAvailability.Multiline = true;
            this.txtSuppliesNetworkPriceAvailability.Name = "txtSuppliesNetworkPriceAvailability";
            this.txtSuppliesNetworkPriceAvailability.ReadOnly = true;
            this.txtSuppliesNetworkPriceAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSuppliesNetworkPriceAvailability.Size = new System.Drawing.Size(604, 209);
            this.txtSuppliesNetworkPriceAvailability.TabIndex = 10;
            // 
            // tabTest
            // 
            this.tabTest.Controls.Add(this.txtTestResponse);
            this.tabTest.Controls.Add(this.txtEmailServer);
            this.tabTest.Controls.Add(this.label7);
            this.tabTest.Controls.Add(this.lblResponse);
            this.tabTest.Controls.Add(this.txtTestEmailCredUserPassword);
            this.tabTest.Controls.Add(this.label5);
            this.tabTest.Controls.Add(this.label6);
            this.tabTest.Controls.Add(this.txtTestEmailCredUserName);
            this.tabTest.Controls.Add(this.txtTestEmailTo);
            this.tabTest.Controls.Add(this.label4);
            this.tabTest.Controls.Add(this.btnSendEmail);
            this.tabTest.Controls.Add(this.label3);
            this.tabTest.Controls.Add(this.txtTestEmailFrom);
            this.tabTest.Location = new System.Drawing.Point(4, 22);
            this.tabTest.Name = "tabTest";
            this.tabTest.Size = new System.Drawing.Size(630, 256);
            this.tabTest.TabIndex = 13;
            this.tabTest.Text = "TEST";
            this.tabTest.UseVisualStyleBackColor = true;
            // 
            // txtEmailServer
            // 
            this.txtEmailServer.Location = new System.Drawing.Point(134, 67);
            this.txtEmailServer.Name = "txtEmailServer";
            this.txtEmailServer.Size = new System.Drawing.Size(243, 20);
            this.txtEmailServer.TabIndex = 21;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 70);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "Email Server:";
            // 
            // lblResponse
            // 
            this.lblResponse.AutoSize = true;
            this.lblResponse.Location = new System.Drawing.Point(106, 155);
            this.lblResponse.Name = "lblResponse";
            this.lblResponse.Size = new System.Drawing.Size(0, 13);
            this.lblResponse.TabIndex = 19;
            // 
            // txtTestEmailCredUserPassword
            // 
            this.txtTestEmailCredUserPassword.Location = new System.Drawing.Point(134, 118);
            this.txtTestEmailCredUserPassword.Name = "txtTestEmailCredUserPassword";
            this.txtTestEmailCredUserPassword.Size = new System.Drawing.Size(243, 20);
            this.txtTestEmailCredUserPassword.TabIndex = 18;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 121);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(106, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "Credential Password:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 98);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(110, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Credential UserName:";
            // 
            // txtTestEmailCredUserName
            // 
            this.txtTestEmailCredUserName.Location = new System.Drawing.Point(134, 92);
            this.txtTestEmailCredUserName.Name = "txtTestEmailCredUserName";
            this.txtTestEmailCredUserName.Size = new System.Drawing.Size(243, 20);
            this.txtTestEmailCredUserName.TabIndex = 15;
            // 
            // txtTestEmailTo
            // 
            this.txtTestEmailTo.Location = new System.Drawing.Point(109, 41);
            this.txtTestEmailTo.Name = "txtTestEmailTo";
            this.txtTestEmailTo.Size = new System.Drawing.Size(243, 20);
            this.txtTestEmailTo.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 44);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Test Email To:";
            // 
            // btnSendEmail
            // 
            this.btnSendEmail.Location = new System.Drawing.Point(21, 150);
            this.btnSendEmail.Name = "btnSendEmail";
            this.btnSendEmail.Size = new System.Drawing.Size(75, 23);
            this.btnSendEmail.TabIndex = 12;
            this.btnSendEmail.Text = "Send Email";
            this.btnSendEmail.UseVisualStyleBackColor = true;
            this.btnSendEmail.Click += new System.EventHandler(this.btnSendEmail_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 21);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Test Email From:";
            // 
            // txtTestEmailFrom
            // 
            this.txtTestEmailFrom.Location = new System.Drawing.Point(109, 18);
            this.txtTestEmailFrom.Name = "txtTestEmailFrom";
            this.txtTestEmailFrom.Size = new System.Drawing.Size(243, 20);
            this.txtTestEmailFrom.TabIndex = 10;
            // 
            // txtTestResponse
            // 
            this.txtTestResponse.Location = new System.Drawing.Point(21, 179);
            this.txtTestResponse.Multiline = true;
            this.txtTestResponse.Name = "txtTestResponse";
            this.txtTestResponse.ReadOnly = true;
            this.txtTestResponse.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTestResponse.Size = new System.Drawing.Size(546, 71);
            this.txtTestResponse.TabIndex = 22;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 488);
            this.Controls.Add(this.tabPages);
            this.Controls.Add(this.lblSetToProcess);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkUseLocalFiles);
            this.Controls.Add(this.txtMsgLog);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbForceTask);
            this.Name = "frmMain";
            this.Text = "Vault Integration Processor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabPages.ResumeLayout(false);
            this.tabIngramMicro.ResumeLayout(false);
            this.tabIngramMicroFeeds.ResumeLayout(false);
            this.tabIngramMicroAvailability.ResumeLayout(false);
            this.tabIngramMicroAvailability.PerformLayout();
            this.tabIngramMicroPrice.ResumeLayout(false);
            this.tabIngramMicroPrice.PerformLayout();
            this.tabIngramMicroCat.ResumeLayout(false);
            this.tabIngramMicroCat.PerformLayout();
            this.tabSynnexFeeds.ResumeLayout(false);
            this.tabSynnexPriceAvail.ResumeLayout(false);
            this.tabSynnexPriceAvailability.ResumeLayout(false);
            this.tabSynnexPriceAvailability.PerformLayout();
            this.tabSynnexCat.ResumeLayout(false);
            this.tabSynnexCat.PerformLayout();
            this.tabSynnexInventory.ResumeLayout(false);
            this.tabSynnexInventory.PerformLayout();
            this.tabTechData.ResumeLayout(false);
            this.tabTechDataFeeds.ResumeLayout(false);
            this.tabTechDataProduct.ResumeLayout(false);
            this.tabTechDataProduct.PerformLayout();
            this.tabTechDataAvail.ResumeLayout(false);
            this.tabTechDataAvail.PerformLayout();
            this.tabTechDataPrice.ResumeLayout(false);
            this.tabTechDataPrice.PerformLayout();
            this.tabDAndH.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabDAndHProductAvail.ResumeLayout(false);
            this.tabDAndHProductAvail.PerformLayout();
            this.tabDAndHCategory.ResumeLayout(false);
            this.tabDAndHCategory.PerformLayout();
            this.tabArbitech.ResumeLayout(false);
            this.tabControl3.ResumeLayout(false);
            this.tabArbitechPriceAvail.ResumeLayout(false);
            this.tabArbitechPriceAvail.PerformLayout();
            this.tabBlueStar.ResumeLayout(false);
            this.tabControl4.ResumeLayout(false);
            this.tabPriceAvail.ResumeLayout(false);
            this.tabPriceAvail.PerformLayout();
            this.tabTigerDirect.ResumeLayout(false);
            this.tabControl5.ResumeLayout(false);
            this.tabTigerDirectPriceAvailability.ResumeLayout(false);
            this.tabTigerDirectPriceAvailability.PerformLayout();
            this.tabCdw.ResumeLayout(false);
            this.tabControl6.ResumeLayout(false);
            this.tabCdwPriceAvailability.ResumeLayout(false);
            this.tabCdwPriceAvailability.PerformLayout();
            this.tabExports.ResumeLayout(false);
            this.tabIndividualExports.ResumeLayout(false);
            this.tabAmazonInventory.ResumeLayout(false);
            this.tabAmazonInventory.PerformLayout();
            this.tabAmazonCmax.ResumeLayout(false);
            this.tabAmazonCmax.PerformLayout();
            this.tabAmazonTracking.ResumeLayout(false);
            this.tabAmazonTracking.PerformLayout();
            this.tabRakuten.ResumeLayout(false);
            this.tabControl7.ResumeLayout(false);
            this.tabRakutenInventory.ResumeLayout(false);
            this.tabRakutenInventory.PerformLayout();
            this.tabRakutenTracking.ResumeLayout(false);
            this.tabRakutenTracking.PerformLayout();
            this.tabRakutenCmax.ResumeLayout(false);
            this.tabRakutenCmax.PerformLayout();
            this.tabNewegg.ResumeLayout(false);
            this.tabNewegg.PerformLayout();
            this.tabScheduledExports.ResumeLayout(false);
            this.tabScheduledExports.PerformLayout();
            this.tabAppEagleExport.ResumeLayout(false);
            this.tabAppEagleExport.PerformLayout();
            this.tabFeedvisorExport.ResumeLayout(false);
            this.tabFeedvisorExport.PerformLayout();
            this.tabWebService.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabAmazonGetOrders.ResumeLayout(false);
            this.tabAmazonGetOrders.PerformLayout();
            this.tabGetVendorOrderDetails.ResumeLayout(false);
            this.tabGetVendorOrderDetails.PerformLayout();
            this.tabGetVendorOrderTracking.ResumeLayout(false);
            this.tabGetVendorOrderTracking.PerformLayout();
            this.tabAsi.ResumeLayout(false);
            this.tabControl8.ResumeLayout(false);
            this.tabAsiPriceAvail.ResumeLayout(false);
            this.tabAsiPriceAvail.PerformLayout();
            this.tabSuppliesNetwork.ResumeLayout(false);
            this.tabControl9.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabTest.ResumeLayout(false);
            this.tabTest.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ComboBox cmbForceTask;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.TextBox txtMsgLog;
        private System.Windows.Forms.CheckBox chkUseLocalFiles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblSetToProcess;
        private System.Windows.Forms.TabControl tabPages;
        private System.Windows.Forms.TabPage tabIngramMicro;
        private System.Windows.Forms.TabControl tabIngramMicroFeeds;
        private System.Windows.Forms.TabPage tabIngramMicroAvailability;
        private System.Windows.Forms.TabPage tabIngramMicroPrice;
        private System.Windows.Forms.TabPage tabSynnexFeeds;
        private System.Windows.Forms.TextBox txtIngramMicroAvail;
        private System.Windows.Forms.TextBox txtIngramMicroPrice;
        private System.Windows.Forms.TabPage tabIngramMicroCat;
        private System.Windows.Forms.TextBox txtIngramMicroCat;
        private System.Windows.Forms.TabControl tabSynnexPriceAvail;
        private System.Windows.Forms.TabPage tabSynnexPriceAvailability;
        private System.Windows.Forms.TextBox txtSynnexPriceAvail;
        private System.Windows.Forms.TabPage tabSynnexCat;
        private System.Windows.Forms.TextBox txtSynnexCat;
        private System.Windows.Forms.TabPage tabTechData;
        private System.Windows.Forms.TabControl tabTechDataFeeds;
        private System.Windows.Forms.TabPage tabTechDataProduct;
        private System.Windows.Forms.TextBox txtTechDataProduct;
        private System.Windows.Forms.TabPage tabTechDataAvail;
        private System.Windows.Forms.TextBox txtTechDataAvail;
        private System.Windows.Forms.TabPage tabTechDataPrice;
        private System.Windows.Forms.TextBox txtTechDataPrice;
        private System.Windows.Forms.TabPage tabDAndH;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabDAndHProductAvail;
        private System.Windows.Forms.TextBox txtDAndHProdAvail;
        private System.Windows.Forms.TabPage tabDAndHCategory;
        private System.Windows.Forms.TextBox txtDAndHCategory;
        private System.Windows.Forms.TabPage tabExports;
        private System.Windows.Forms.TabControl tabIndividualExports;
        private System.Windows.Forms.TabPage tabAmazonInventory;
        private System.Windows.Forms.TextBox txtAmazonInventory;
        private System.Windows.Forms.TabPage tabAmazonCmax;
        private System.Windows.Forms.TextBox txtAmazonCmax;
        private System.Windows.Forms.TabPage tabNewegg;
        private System.Windows.Forms.TextBox txtNewegg;
        private System.Windows.Forms.TabPage tabScheduledExports;
        private System.Windows.Forms.TextBox txtScheduledExports;
        private System.Windows.Forms.TabPage tabSynnexInventory;
        private System.Windows.Forms.TextBox txtSynnexInventory;
        private System.Windows.Forms.TabPage tabWebService;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabAmazonGetOrders;
        private System.Windows.Forms.TextBox txtAmazonGetOrders;
        private System.Windows.Forms.TabPage tabGetVendorOrderDetails;
        private System.Windows.Forms.TextBox txtGetVendorOrderDetails;
        private System.Windows.Forms.TabPage tabGetVendorOrderTracking;
        private System.Windows.Forms.TextBox txtGetVendorOrderTracking;
        private System.Windows.Forms.TabPage tabAmazonTracking;
        private System.Windows.Forms.TextBox txtAmazonTracking;
        private System.Windows.Forms.TabPage tabArbitech;
        private System.Windows.Forms.TabControl tabControl3;
        private System.Windows.Forms.TabPage tabArbitechPriceAvail;
        private System.Windows.Forms.TextBox txtArbitechPriceAvail;
        private System.Windows.Forms.TabPage tabBlueStar;
        private System.Windows.Forms.TabControl tabControl4;
        private System.Windows.Forms.TabPage tabPriceAvail;
        private System.Windows.Forms.TextBox txtBlueStar;
        private System.Windows.Forms.TabPage tabAppEagleExport;
        private System.Windows.Forms.TextBox txtAppEagleExport;
        private System.Windows.Forms.TabPage tabTigerDirect;
        private System.Windows.Forms.TabControl tabControl5;
        private System.Windows.Forms.TabPage tabTigerDirectPriceAvailability;
        private System.Windows.Forms.TextBox txtTigerDirectPriceAvailability;
        private System.Windows.Forms.TabPage tabCdw;
        private System.Windows.Forms.TabControl tabControl6;
        private System.Windows.Forms.TabPage tabCdwPriceAvailability;
        private System.Windows.Forms.TextBox txtCdwPriceAvailability;
        private System.Windows.Forms.TabPage tabFeedvisorExport;
        private System.Windows.Forms.TextBox txtFeedvisorExport;
        private System.Windows.Forms.TabPage tabRakuten;
        private System.Windows.Forms.TabControl tabControl7;
        private System.Windows.Forms.TabPage tabRakutenInventory;
        private System.Windows.Forms.TextBox txtRakutenInventory;
        private System.Windows.Forms.TabPage tabRakutenTracking;
        private System.Windows.Forms.TextBox txtRakutenTracking;
        private System.Windows.Forms.TabPage tabRakutenCmax;
        private System.Windows.Forms.TextBox txtRakutenCmax;
        private System.Windows.Forms.TabPage tabAsi;
        private System.Windows.Forms.TabControl tabControl8;
        private System.Windows.Forms.TabPage tabAsiPriceAvail;
        private System.Windows.Forms.TextBox txtAsiPriceAvailability;
        private System.Windows.Forms.TabPage tabSuppliesNetwork;
        private System.Windows.Forms.TabControl tabControl9;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox txtSuppliesNetworkPriceAvailability;
        private System.Windows.Forms.TabPage tabTest;
        private System.Windows.Forms.Button btnSendEmail;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTestEmailFrom;
        private System.Windows.Forms.TextBox txtTestEmailCredUserPassword;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtTestEmailCredUserName;
        private System.Windows.Forms.TextBox txtTestEmailTo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblResponse;
        private System.Windows.Forms.TextBox txtEmailServer;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtTestResponse;
    }
}
