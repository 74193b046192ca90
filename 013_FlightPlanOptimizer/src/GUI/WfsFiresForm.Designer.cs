namespace FlightPlan.Optimizer.GUI
{
    partial class WfsFiresForm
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
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WfsFiresForm));
            this._status = new System.Windows.Forms.StatusStrip();
            this._lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this._lblNbItems = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this._listView = new System.Windows.Forms.ListView();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this._btFilterSelected = new System.Windows.Forms.Button();
            this._btChangeFolder = new System.Windows.Forms.Button();
            this._btRefresh = new System.Windows.Forms.Button();
            this._btGetDataFromWfs = new System.Windows.Forms.Button();
            this._btSelectCsvFile = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this._rbtFiresAll = new System.Windows.Forms.RadioButton();
            this._rbtFires30Days = new System.Windows.Forms.RadioButton();
            this._rbtFires7Days = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this._btFilterByBB = new System.Windows.Forms.Button();
            this._txtLon2 = new System.Windows.Forms.TextBox();
            this._txtLat2 = new System.Windows.Forms.TextBox();
            this._txtLon1 = new System.Windows.Forms.TextBox();
            this._txtLat1 = new System.Windows.Forms.TextBox();
            this._btFilterByClass = new System.Windows.Forms.Button();
            this._txtFilterClass = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this._dtPickerAfter = new System.Windows.Forms.DateTimePicker();
            this._dtPickerBefore = new System.Windows.Forms.DateTimePicker();
            this._btFilterAfter = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this._btFilterBefore = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this._btFilterByArea = new System.Windows.Forms.Button();
            this._txtFilterArea = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this._btFilterByCountryFul = new System.Windows.Forms.Button();
            this._txtFilterCountryFul = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this._btFilterbyCommune = new System.Windows.Forms.Button();
            this._txtFilterCommune = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._btFilterByProvince = new System.Windows.Forms.Button();
            this._txtFilterProvince = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._btFilterByCountry = new System.Windows.Forms.Button();
            this._txtFilterCountry = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this._txtOutputFlightPlan = new System.Windows.Forms.TextBox();
            this._btSelectOutputFlightPlan = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._btSetClosestAirport = new System.Windows.Forms.Button();
            this._cbAirport = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this._btRun = new System.Windows.Forms.Button();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._pgAlgProperties = new System.Windows.Forms.PropertyGrid();
            this.label16 = new System.Windows.Forms.Label();
            this._txtAlgDesc = new System.Windows.Forms.RichTextBox();
            this.label15 = new System.Windows.Forms.Label();
            this._cbAlgType = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this._ttC = new System.Windows.Forms.ToolTip(this.components);
            this._prBar = new System.Windows.Forms.ProgressBar();
            this._status.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _status
            // 
            this._status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._lblStatus,
            this._lblNbItems});
            this._status.Location = new System.Drawing.Point(0, 538);
            this._status.Name = "_status";
            this._status.Size = new System.Drawing.Size(805, 24);
            this._status.TabIndex = 0;
            this._status.Text = "statusStrip1";
            // 
            // _lblStatus
            // 
            this._lblStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this._lblStatus.Name = "_lblStatus";
            this._lblStatus.Size = new System.Drawing.Size(52, 19);
            this._lblStatus.Text = "Status...";
            // 
            // _lblNbItems
            // 
            this._lblNbItems.Name = "_lblNbItems";
            this._lblNbItems.Size = new System.Drawing.Size(0, 17);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(805, 538);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Controls.Add(this.panel3);
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(797, 512);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Data";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._listView);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 77);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(791, 297);
            this.panel2.TabIndex = 1;
            // 
            // _listView
            // 
            this._listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listView.FullRowSelect = true;
            this._listView.GridLines = true;
            this._listView.HideSelection = false;
            this._listView.Location = new System.Drawing.Point(0, 0);
            this._listView.Name = "_listView";
            this._listView.Size = new System.Drawing.Size(791, 297);
            this._listView.TabIndex = 0;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox4);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(791, 74);
            this.panel3.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._btFilterSelected);
            this.groupBox4.Controls.Add(this._btChangeFolder);
            this.groupBox4.Controls.Add(this._btRefresh);
            this.groupBox4.Controls.Add(this._btGetDataFromWfs);
            this.groupBox4.Controls.Add(this._btSelectCsvFile);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(791, 74);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Data Source";
            // 
            // _btFilterSelected
            // 
            this._btFilterSelected.Enabled = false;
            this._btFilterSelected.Image = ((System.Drawing.Image)(resources.GetObject("_btFilterSelected.Image")));
            this._btFilterSelected.Location = new System.Drawing.Point(694, 20);
            this._btFilterSelected.Name = "_btFilterSelected";
            this._btFilterSelected.Size = new System.Drawing.Size(40, 40);
            this._btFilterSelected.TabIndex = 5;
            this._ttC.SetToolTip(this._btFilterSelected, "Filter selected Fires");
            this._btFilterSelected.UseVisualStyleBackColor = true;
            this._btFilterSelected.Click += new System.EventHandler(this._btFilterSelected_Click);
            // 
            // _btChangeFolder
            // 
            this._btChangeFolder.Image = ((System.Drawing.Image)(resources.GetObject("_btChangeFolder.Image")));
            this._btChangeFolder.Location = new System.Drawing.Point(648, 19);
            this._btChangeFolder.Name = "_btChangeFolder";
            this._btChangeFolder.Size = new System.Drawing.Size(40, 40);
            this._btChangeFolder.TabIndex = 4;
            this._ttC.SetToolTip(this._btChangeFolder, "Change downloads directory");
            this._btChangeFolder.UseVisualStyleBackColor = true;
            this._btChangeFolder.Click += new System.EventHandler(this._btChangeFolder_Click);
            // 
            // _btRefresh
            // 
            this._btRefresh.Enabled = false;
            this._btRefresh.Image = ((System.Drawing.Image)(resources.GetObject("_btRefresh.Image")));
            this._btRefresh.Location = new System.Drawing.Point(602, 20);
            this._btRefresh.Name = "_btRefresh";
            this._btRefresh.Size = new System.Drawing.Size(40, 40);
            this._btRefresh.TabIndex = 3;
            this._ttC.SetToolTip(this._btRefresh, "Reload data from current csv file");
            this._btRefresh.UseVisualStyleBackColor = true;
            this._btRefresh.Click += new System.EventHandler(this._btRefresh_Click);
            // 
            // _btGetDataFromWfs
            // 
            this._btGetDataFromWfs.Location = new System.Drawing.Point(124, 22);
            this._btGetDataFromWfs.Name = "_btGetDataFromWfs";
            this._btGetDataFromWfs.Size = new System.Drawing.Size(197, 30);
            this._btGetDataFromWfs.TabIndex = 2;
            this._btGetDataFromWfs.Text = "Get last data from Wfs Server";
            this._btGetDataFromWfs.UseVisualStyleBackColor = true;
            this._btGetDataFromWfs.Click += new System.EventHandler(this._btGetDataFromWfs_Click);
            // 
            // _btSelectCsvFile
            // 
            this._btSelectCsvFile.Location = new System.Drawing.Point(10, 22);
            this._btSelectCsvFile.Name = "_btSelectCsvFile";
            this._btSelectCsvFile.Size = new System.Drawing.Size(108, 30);
            this._btSelectCsvFile.TabIndex = 1;
            this._btSelectCsvFile.Text = "Select Csv File";
            this._btSelectCsvFile.UseVisualStyleBackColor = true;
            this._btSelectCsvFile.Click += new System.EventHandler(this._btSelectCsvFile_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this._rbtFiresAll);
            this.groupBox5.Controls.Add(this._rbtFires30Days);
            this.groupBox5.Controls.Add(this._rbtFires7Days);
            this.groupBox5.Location = new System.Drawing.Point(328, 12);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(268, 49);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Feature Type";
            // 
            // _rbtFiresAll
            // 
            this._rbtFiresAll.AutoSize = true;
            this._rbtFiresAll.Location = new System.Drawing.Point(206, 19);
            this._rbtFiresAll.Name = "_rbtFiresAll";
            this._rbtFiresAll.Size = new System.Drawing.Size(58, 17);
            this._rbtFiresAll.TabIndex = 2;
            this._rbtFiresAll.Text = "FiresAll";
            this._rbtFiresAll.UseVisualStyleBackColor = true;
            // 
            // _rbtFires30Days
            // 
            this._rbtFires30Days.AutoSize = true;
            this._rbtFires30Days.Location = new System.Drawing.Point(106, 19);
            this._rbtFires30Days.Name = "_rbtFires30Days";
            this._rbtFires30Days.Size = new System.Drawing.Size(83, 17);
            this._rbtFires30Days.TabIndex = 1;
            this._rbtFires30Days.Text = "Fires30Days";
            this._rbtFires30Days.UseVisualStyleBackColor = true;
            // 
            // _rbtFires7Days
            // 
            this._rbtFires7Days.AutoSize = true;
            this._rbtFires7Days.Checked = true;
            this._rbtFires7Days.Location = new System.Drawing.Point(15, 19);
            this._rbtFires7Days.Name = "_rbtFires7Days";
            this._rbtFires7Days.Size = new System.Drawing.Size(77, 17);
            this._rbtFires7Days.TabIndex = 0;
            this._rbtFires7Days.TabStop = true;
            this._rbtFires7Days.Text = "Fires7Days";
            this._rbtFires7Days.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(3, 374);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(791, 135);
            this.panel1.TabIndex = 1;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this._btFilterByBB);
            this.groupBox3.Controls.Add(this._txtLon2);
            this.groupBox3.Controls.Add(this._txtLat2);
            this.groupBox3.Controls.Add(this._txtLon1);
            this.groupBox3.Controls.Add(this._txtLat1);
            this.groupBox3.Controls.Add(this._btFilterByClass);
            this.groupBox3.Controls.Add(this._txtFilterClass);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this._dtPickerAfter);
            this.groupBox3.Controls.Add(this._dtPickerBefore);
            this.groupBox3.Controls.Add(this._btFilterAfter);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this._btFilterBefore);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this._btFilterByArea);
            this.groupBox3.Controls.Add(this._txtFilterArea);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this._btFilterByCountryFul);
            this.groupBox3.Controls.Add(this._txtFilterCountryFul);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this._btFilterbyCommune);
            this.groupBox3.Controls.Add(this._txtFilterCommune);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this._btFilterByProvince);
            this.groupBox3.Controls.Add(this._txtFilterProvince);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this._btFilterByCountry);
            this.groupBox3.Controls.Add(this._txtFilterCountry);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(0, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(791, 135);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Filters";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(735, 27);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(29, 13);
            this.label12.TabIndex = 34;
            this.label12.Text = "LON";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(671, 25);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(27, 13);
            this.label11.TabIndex = 33;
            this.label11.Text = "LAT";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(616, 54);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(40, 13);
            this.label10.TabIndex = 32;
            this.label10.Text = "Point 1";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(619, 85);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(40, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "Point 2";
            // 
            // _btFilterByBB
            // 
            this._btFilterByBB.Location = new System.Drawing.Point(658, 109);
            this._btFilterByBB.Name = "_btFilterByBB";
            this._btFilterByBB.Size = new System.Drawing.Size(125, 23);
            this._btFilterByBB.TabIndex = 30;
            this._btFilterByBB.Text = "Filter by Bounding Box";
            this._btFilterByBB.UseVisualStyleBackColor = true;
            this._btFilterByBB.Click += new System.EventHandler(this._btFilterByBB_Click);
            // 
            // _txtLon2
            // 
            this._txtLon2.Location = new System.Drawing.Point(733, 79);
            this._txtLon2.Name = "_txtLon2";
            this._txtLon2.Size = new System.Drawing.Size(44, 20);
            this._txtLon2.TabIndex = 29;
            // 
            // _txtLat2
            // 
            this._txtLat2.Location = new System.Drawing.Point(668, 78);
            this._txtLat2.Name = "_txtLat2";
            this._txtLat2.Size = new System.Drawing.Size(44, 20);
            this._txtLat2.TabIndex = 28;
            // 
            // _txtLon1
            // 
            this._txtLon1.Location = new System.Drawing.Point(733, 50);
            this._txtLon1.Name = "_txtLon1";
            this._txtLon1.Size = new System.Drawing.Size(44, 20);
            this._txtLon1.TabIndex = 27;
            // 
            // _txtLat1
            // 
            this._txtLat1.Location = new System.Drawing.Point(668, 50);
            this._txtLat1.Name = "_txtLat1";
            this._txtLat1.Size = new System.Drawing.Size(44, 20);
            this._txtLat1.TabIndex = 26;
            // 
            // _btFilterByClass
            // 
            this._btFilterByClass.Location = new System.Drawing.Point(517, 104);
            this._btFilterByClass.Name = "_btFilterByClass";
            this._btFilterByClass.Size = new System.Drawing.Size(75, 23);
            this._btFilterByClass.TabIndex = 25;
            this._btFilterByClass.Text = "Filter";
            this._btFilterByClass.UseVisualStyleBackColor = true;
            this._btFilterByClass.Click += new System.EventHandler(this._btFilterByClass_Click);
            // 
            // _txtFilterClass
            // 
            this._txtFilterClass.Location = new System.Drawing.Point(370, 104);
            this._txtFilterClass.Name = "_txtFilterClass";
            this._txtFilterClass.Size = new System.Drawing.Size(141, 20);
            this._txtFilterClass.TabIndex = 24;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(308, 109);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(32, 13);
            this.label8.TabIndex = 23;
            this.label8.Text = "Class";
            // 
            // _dtPickerAfter
            // 
            this._dtPickerAfter.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._dtPickerAfter.Location = new System.Drawing.Point(370, 78);
            this._dtPickerAfter.Name = "_dtPickerAfter";
            this._dtPickerAfter.Size = new System.Drawing.Size(141, 20);
            this._dtPickerAfter.TabIndex = 22;
            // 
            // _dtPickerBefore
            // 
            this._dtPickerBefore.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._dtPickerBefore.Location = new System.Drawing.Point(370, 50);
            this._dtPickerBefore.Name = "_dtPickerBefore";
            this._dtPickerBefore.Size = new System.Drawing.Size(141, 20);
            this._dtPickerBefore.TabIndex = 21;
            // 
            // _btFilterAfter
            // 
            this._btFilterAfter.Location = new System.Drawing.Point(517, 75);
            this._btFilterAfter.Name = "_btFilterAfter";
            this._btFilterAfter.Size = new System.Drawing.Size(75, 23);
            this._btFilterAfter.TabIndex = 20;
            this._btFilterAfter.Text = "Filter";
            this._btFilterAfter.UseVisualStyleBackColor = true;
            this._btFilterAfter.Click += new System.EventHandler(this._btFilterAfter_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(308, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Fires After";
            // 
            // _btFilterBefore
            // 
            this._btFilterBefore.Location = new System.Drawing.Point(517, 49);
            this._btFilterBefore.Name = "_btFilterBefore";
            this._btFilterBefore.Size = new System.Drawing.Size(75, 23);
            this._btFilterBefore.TabIndex = 17;
            this._btFilterBefore.Text = "Filter";
            this._btFilterBefore.UseVisualStyleBackColor = true;
            this._btFilterBefore.Click += new System.EventHandler(this._btFilterBefore_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(308, 54);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(63, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Fires Before";
            // 
            // _btFilterByArea
            // 
            this._btFilterByArea.Location = new System.Drawing.Point(517, 20);
            this._btFilterByArea.Name = "_btFilterByArea";
            this._btFilterByArea.Size = new System.Drawing.Size(75, 23);
            this._btFilterByArea.TabIndex = 14;
            this._btFilterByArea.Text = "Filter";
            this._btFilterByArea.UseVisualStyleBackColor = true;
            this._btFilterByArea.Click += new System.EventHandler(this._btFilterByArea_Click);
            // 
            // _txtFilterArea
            // 
            this._txtFilterArea.Location = new System.Drawing.Point(370, 20);
            this._txtFilterArea.Name = "_txtFilterArea";
            this._txtFilterArea.Size = new System.Drawing.Size(141, 20);
            this._txtFilterArea.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(308, 25);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(52, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Min. Area";
            // 
            // _btFilterByCountryFul
            // 
            this._btFilterByCountryFul.Location = new System.Drawing.Point(216, 104);
            this._btFilterByCountryFul.Name = "_btFilterByCountryFul";
            this._btFilterByCountryFul.Size = new System.Drawing.Size(75, 23);
            this._btFilterByCountryFul.TabIndex = 11;
            this._btFilterByCountryFul.Text = "Filter";
            this._btFilterByCountryFul.UseVisualStyleBackColor = true;
            this._btFilterByCountryFul.Click += new System.EventHandler(this._btFilterByCountryFul_Click);
            // 
            // _txtFilterCountryFul
            // 
            this._txtFilterCountryFul.Location = new System.Drawing.Point(69, 104);
            this._txtFilterCountryFul.Name = "_txtFilterCountryFul";
            this._txtFilterCountryFul.Size = new System.Drawing.Size(141, 20);
            this._txtFilterCountryFul.TabIndex = 10;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 109);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Country Full";
            // 
            // _btFilterbyCommune
            // 
            this._btFilterbyCommune.Location = new System.Drawing.Point(216, 75);
            this._btFilterbyCommune.Name = "_btFilterbyCommune";
            this._btFilterbyCommune.Size = new System.Drawing.Size(75, 23);
            this._btFilterbyCommune.TabIndex = 8;
            this._btFilterbyCommune.Text = "Filter";
            this._btFilterbyCommune.UseVisualStyleBackColor = true;
            this._btFilterbyCommune.Click += new System.EventHandler(this._btFilterbyCommune_Click);
            // 
            // _txtFilterCommune
            // 
            this._txtFilterCommune.Location = new System.Drawing.Point(69, 75);
            this._txtFilterCommune.Name = "_txtFilterCommune";
            this._txtFilterCommune.Size = new System.Drawing.Size(141, 20);
            this._txtFilterCommune.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Commune";
            // 
            // _btFilterByProvince
            // 
            this._btFilterByProvince.Location = new System.Drawing.Point(216, 49);
            this._btFilterByProvince.Name = "_btFilterByProvince";
            this._btFilterByProvince.Size = new System.Drawing.Size(75, 23);
            this._btFilterByProvince.TabIndex = 5;
            this._btFilterByProvince.Text = "Filter";
            this._btFilterByProvince.UseVisualStyleBackColor = true;
            this._btFilterByProvince.Click += new System.EventHandler(this._btFilterByProvince_Click);
            // 
            // _txtFilterProvince
            // 
            this._txtFilterProvince.Location = new System.Drawing.Point(69, 49);
            this._txtFilterProvince.Name = "_txtFilterProvince";
            this._txtFilterProvince.Size = new System.Drawing.Size(141, 20);
            this._txtFilterProvince.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Province";
            // 
            // _btFilterByCountry
            // 
            this._btFilterByCountry.Location = new System.Drawing.Point(216, 20);
            this._btFilterByCountry.Name = "_btFilterByCountry";
            this._btFilterByCountry.Size = new System.Drawing.Size(75, 23);
            this._btFilterByCountry.TabIndex = 2;
            this._btFilterByCountry.Text = "Filter";
            this._btFilterByCountry.UseVisualStyleBackColor = true;
            this._btFilterByCountry.Click += new System.EventHandler(this._btFilterByCountry_Click);
            // 
            // _txtFilterCountry
            // 
            this._txtFilterCountry.Location = new System.Drawing.Point(69, 20);
            this._txtFilterCountry.Name = "_txtFilterCountry";
            this._txtFilterCountry.Size = new System.Drawing.Size(141, 20);
            this._txtFilterCountry.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Country";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this._prBar);
            this.tabPage3.Controls.Add(this.groupBox6);
            this.tabPage3.Controls.Add(this.groupBox2);
            this.tabPage3.Controls.Add(this._btRun);
            this.tabPage3.Controls.Add(this.groupBox1);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(797, 514);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Flight Plan";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label14);
            this.groupBox6.Controls.Add(this._txtOutputFlightPlan);
            this.groupBox6.Controls.Add(this._btSelectOutputFlightPlan);
            this.groupBox6.Location = new System.Drawing.Point(19, 411);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(697, 68);
            this.groupBox6.TabIndex = 13;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Output";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(19, 33);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(75, 13);
            this.label14.TabIndex = 2;
            this.label14.Text = "Flight Plan File";
            // 
            // _txtOutputFlightPlan
            // 
            this._txtOutputFlightPlan.Enabled = false;
            this._txtOutputFlightPlan.Location = new System.Drawing.Point(110, 30);
            this._txtOutputFlightPlan.Name = "_txtOutputFlightPlan";
            this._txtOutputFlightPlan.Size = new System.Drawing.Size(487, 20);
            this._txtOutputFlightPlan.TabIndex = 3;
            // 
            // _btSelectOutputFlightPlan
            // 
            this._btSelectOutputFlightPlan.Location = new System.Drawing.Point(603, 27);
            this._btSelectOutputFlightPlan.Name = "_btSelectOutputFlightPlan";
            this._btSelectOutputFlightPlan.Size = new System.Drawing.Size(75, 23);
            this._btSelectOutputFlightPlan.TabIndex = 4;
            this._btSelectOutputFlightPlan.Text = "Select";
            this._btSelectOutputFlightPlan.UseVisualStyleBackColor = true;
            this._btSelectOutputFlightPlan.Click += new System.EventHandler(this._btSelectOutputFlightPlan_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._btSetClosestAirport);
            this.groupBox2.Controls.Add(this._cbAirport);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Location = new System.Drawing.Point(19, 18);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(697, 62);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Airport";
            // 
            // _btSetClosestAirport
            // 
            this._btSetClosestAirport.Location = new System.Drawing.Point(422, 26);
            this._btSetClosestAirport.Name = "_btSetClosestAirport";
            this._btSetClosestAirport.Size = new System.Drawing.Size(95, 23);
            this._btSetClosestAirport.TabIndex = 5;
            this._btSetClosestAirport.Text = "Set Closest";
            this._btSetClosestAirport.UseVisualStyleBackColor = true;
            this._btSetClosestAirport.Click += new System.EventHandler(this._btSetClosestAirport_Click);
            // 
            // _cbAirport
            // 
            this._cbAirport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbAirport.FormattingEnabled = true;
            this._cbAirport.Location = new System.Drawing.Point(109, 28);
            this._cbAirport.Name = "_cbAirport";
            this._cbAirport.Size = new System.Drawing.Size(307, 21);
            this._cbAirport.TabIndex = 0;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(17, 28);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(86, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "Departure/Arrive";
            // 
            // _btRun
            // 
            this._btRun.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._btRun.ImageKey = "play";
            this._btRun.ImageList = this._imageList;
            this._btRun.Location = new System.Drawing.Point(19, 485);
            this._btRun.Name = "_btRun";
            this._btRun.Size = new System.Drawing.Size(94, 23);
            this._btRun.TabIndex = 11;
            this._btRun.Text = "Run";
            this._btRun.UseVisualStyleBackColor = true;
            this._btRun.Click += new System.EventHandler(this._btRun_Click);
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            this._imageList.Images.SetKeyName(0, "play");
            this._imageList.Images.SetKeyName(1, "stop");
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._pgAlgProperties);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this._txtAlgDesc);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this._cbAlgType);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Location = new System.Drawing.Point(19, 86);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(697, 319);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Algorithm";
            // 
            // _pgAlgProperties
            // 
            this._pgAlgProperties.Location = new System.Drawing.Point(109, 138);
            this._pgAlgProperties.Name = "_pgAlgProperties";
            this._pgAlgProperties.Size = new System.Drawing.Size(307, 172);
            this._pgAlgProperties.TabIndex = 5;
            this._pgAlgProperties.ToolbarVisible = false;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(19, 61);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(60, 13);
            this.label16.TabIndex = 10;
            this.label16.Text = "Description";
            // 
            // _txtAlgDesc
            // 
            this._txtAlgDesc.Enabled = false;
            this._txtAlgDesc.Location = new System.Drawing.Point(109, 58);
            this._txtAlgDesc.Name = "_txtAlgDesc";
            this._txtAlgDesc.Size = new System.Drawing.Size(307, 74);
            this._txtAlgDesc.TabIndex = 8;
            this._txtAlgDesc.Text = "";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(19, 31);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(31, 13);
            this.label15.TabIndex = 9;
            this.label15.Text = "Type";
            // 
            // _cbAlgType
            // 
            this._cbAlgType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbAlgType.FormattingEnabled = true;
            this._cbAlgType.Location = new System.Drawing.Point(109, 23);
            this._cbAlgType.Name = "_cbAlgType";
            this._cbAlgType.Size = new System.Drawing.Size(307, 21);
            this._cbAlgType.TabIndex = 7;
            this._cbAlgType.SelectedIndexChanged += new System.EventHandler(this._cbAlgType_SelectedIndexChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(19, 138);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(84, 13);
            this.label17.TabIndex = 12;
            this.label17.Text = "Properties Editor";
            // 
            // _prBar
            // 
            this._prBar.Location = new System.Drawing.Point(119, 485);
            this._prBar.Name = "_prBar";
            this._prBar.Size = new System.Drawing.Size(597, 23);
            this._prBar.TabIndex = 14;
            this._prBar.Visible = false;
            // 
            // WfsFiresForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(805, 562);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this._status);
            this.Name = "WfsFiresForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FlightPlan Optimizer - EFFIS:Fires";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this._status.ResumeLayout(false);
            this._status.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip _status;
        private System.Windows.Forms.ToolStripStatusLabel _lblStatus;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button _btFilterbyCommune;
        private System.Windows.Forms.TextBox _txtFilterCommune;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button _btFilterByProvince;
        private System.Windows.Forms.TextBox _txtFilterProvince;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _btFilterByCountry;
        private System.Windows.Forms.TextBox _txtFilterCountry;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button _btFilterByBB;
        private System.Windows.Forms.TextBox _txtLon2;
        private System.Windows.Forms.TextBox _txtLat2;
        private System.Windows.Forms.TextBox _txtLon1;
        private System.Windows.Forms.TextBox _txtLat1;
        private System.Windows.Forms.Button _btFilterByClass;
        private System.Windows.Forms.TextBox _txtFilterClass;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DateTimePicker _dtPickerAfter;
        private System.Windows.Forms.DateTimePicker _dtPickerBefore;
        private System.Windows.Forms.Button _btFilterAfter;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button _btFilterBefore;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button _btFilterByArea;
        private System.Windows.Forms.TextBox _txtFilterArea;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button _btFilterByCountryFul;
        private System.Windows.Forms.TextBox _txtFilterCountryFul;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button _btGetDataFromWfs;
        private System.Windows.Forms.Button _btSelectCsvFile;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.RadioButton _rbtFiresAll;
        private System.Windows.Forms.RadioButton _rbtFires30Days;
        private System.Windows.Forms.RadioButton _rbtFires7Days;
        private System.Windows.Forms.Button _btChangeFolder;
        private System.Windows.Forms.ToolTip _ttC;
        private System.Windows.Forms.Button _btRefresh;
        private System.Windows.Forms.Button _btFilterSelected;
        private System.Windows.Forms.Button _btSelectOutputFlightPlan;
        private System.Windows.Forms.TextBox _txtOutputFlightPlan;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox _cbAirport;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.RichTextBox _txtAlgDesc;
        private System.Windows.Forms.ComboBox _cbAlgType;
        private System.Windows.Forms.PropertyGrid _pgAlgProperties;
        private System.Windows.Forms.Button _btRun;
        private System.Windows.Forms.ToolStripStatusLabel _lblNbItems;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _btSetClosestAirport;
        private System.Windows.Forms.ImageList _imageList;
        private System.Windows.Forms.ProgressBar _prBar;
    }
}
