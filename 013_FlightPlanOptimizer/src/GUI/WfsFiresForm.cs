/*
 * Lets the user load fire records from a CSV file or a WFS download, narrow them with filters,
 * pick a home airport and a route algorithm, and write the resulting flight plan to an XML file.
 * Loading replaces _listOfFires, and every filter button works on that same object and then
 * rebuilds the list view from it. Run turns the fires and the selected airport into waypoints and
 * starts the algorithm on another thread. The algorithm's completion events are marshalled back to
 * the UI thread, where the result legs are renamed, chained and saved, and the controls disabled
 * for the run are turned back on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FlightPlan.Optimizer.Wfs;
using System.IO;
using FlightPlan.Optimizer.Wfs.FeatureTypes;
using FlightPlan.Optimizer.Airports;
using FlightPlan.Optimizer.TSPAlgorithms;

namespace FlightPlan.Optimizer.GUI
{
    public partial class WfsFiresForm : Form
    {
        /// <summary>
        /// Filled when the form is built; the airport combo is filled from it in the same order, so
        /// combo indexes and list indexes match.
        /// </summary>
        private ListOfAirports _listOfAirports;
        /// <summary>
        /// Null until a file loads; every action that needs data checks for null first.
        /// </summary>
        private ListOfFires _listOfFires;
        private WfsDataDownloader _wfsDataDownloader;
        private string _csvPath;
        /// <summary>
        /// Set by _cbAlgType_SelectedIndexChanged, which runs once during Init when index 0 is
        /// selected, so it is set before Run can be clicked if at least one algorithm type exists.
        /// </summary>
        private ITSPAlgorithm _algorithm;

        public WfsFiresForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent because Init fills the list view and combo boxes
            // that InitializeComponent creates.
            Init();
        }

        public ListOfAirports Airports
        {
            get { return _listOfAirports; }
        }

        public ListOfFires ListOfFires
        {
            get { return _listOfFires; }
        }

        public WfsDataDownloader WfsDataDownloader
        {
            get { return _wfsDataDownloader; }
        }

        /// <summary>
        /// Remembered after a successful load so the refresh button can reread the same file.
        /// </summary>
        public string CsvPath
        {
            get { return _csvPath; }
            set { _csvPath = value; }
        }

        public string Status
        {
            get { return _lblStatus.Text; }
            set { _lblStatus.Text = value; }
        }

        public FeatureType FeatureType
        {
            // The three radio buttons share one group box, so only one is checked; when neither of
            // the first two is checked, FiresAll is returned.
            get
            {
                if (_rbtFires7Days.Checked) return FeatureType.Fires7Days;
                else if(_rbtFires30Days.Checked) return FeatureType.Fires30Days;
                else return FeatureType.FiresAll;
            }

            set
            {
                // Any value other than Fires7Days or Fires30Days checks the FiresAll button.
                if (value == FeatureType.Fires7Days)
                    _rbtFires7Days.Checked = true;
                else if (value == FeatureType.Fires30Days)
                    _rbtFires30Days.Checked = true;
                else
                    _rbtFiresAll.Checked = true;
            }
        }

        public string PathToOutputFlightPlan
        {
            get { return _txtOutputFlightPlan.Text; }
            // The text box is disabled, so the full path is also put in its tooltip where the user
            // can still read it.
            set
            {
                _txtOutputFlightPlan.Text = value;
                _ttC.SetToolTip(_txtOutputFlightPlan, value);
            }
        }

        private int NbItems
        {
            get { return (_listOfFires!=null ? _listOfFires.Count: 0); }
            // The setter only updates the status label, for example 12 gives "12 items"; the
            // getter reads the list count instead.
            set { _lblNbItems.Text = value + " items"; }
        }

        public Airport SelectedAirport
        {
            get 
            {
                // The combo was filled in the same order as Airports, so its selected index maps
                // straight onto the airport list.
                int index = _cbAirport.SelectedIndex;
                return this.Airports[index];
            }
        }

        private void Init()
        {
            // The airport list must exist before InitComboAirports, which enumerates it.
            _listOfAirports = new ListOfAirports();
            _wfsDataDownloader = new WfsDataDownloader();
            InitListViewColumns();
            InitPathToOutputFP();
            InitComboAlgorithmTypes();
            InitComboAirports();
        }

        /// <summary>
        /// Column headers come from Fire, and each column is given a width of 125.
        /// </summary>
        private void InitListViewColumns()
        {
            string[] columnNames = Fire.GetListViewColumnNames();
            _listView.Columns.Clear();
            foreach(string name in columnNames)
                _listView.Columns.Add(name, 125);
        }

        private void InitPathToOutputFP()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path = Path.Combine(path, "EFFIS_results");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // The result path is built from the results folder, the base name
            // "OptimizedFlightPlan" and the ".xml" extension.
            path = Utils.CreateUniqueFileName(path, "OptimizedFlightPlan", ".xml");
            this.PathToOutputFlightPlan = path;
        }

        /// <summary>
        /// Adds one algorithm instance per enum value; the combo shows these instances, while the
        /// handler for the selection creates a fresh instance of the chosen type.
        /// </summary>
        private void InitComboAlgorithmTypes()
        {
            foreach(TSPAlgorithmType type in Enum.GetValues(typeof(TSPAlgorithmType)))
            {
                ITSPAlgorithm alg = TSPAlgorithm.GetTSPAlgorithm(type);
                _cbAlgType.Items.Add(alg);
            }

            if (_cbAlgType.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which sets _algorithm, the
                // property grid and the description.
                _cbAlgType.SelectedIndex = 0;
            }
        }

        public void InitComboAirports()
        {
            foreach (Airport airport in this.Airports)
                _cbAirport.Items.Add(airport);

            if (_cbAirport.Items.Count > 0)
            {
                _cbAirport.SelectedIndex = 0;
            }
        }

        private void LoadFromFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                dialog.Title = "Select csv file" ;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The feature type is read from the radio buttons at the moment the file is
                    // chosen.
                    this.LoadFromFile(dialog.FileName, this.FeatureType);
                }
            }
        }

        private void LoadFromFile(string filename, global::FlightPlan.Optimizer.Wfs.FeatureType type)
        {
            try
            {
                // If the constructor throws, the previous list and CsvPath stay as they were and
                // only the error is reported.
                _listOfFires = new ListOfFires(type, filename);
                this.CsvPath = filename;
                this.RefreshListView();
                this.Status = filename + " loaded";
                this.Text = "FlightPlan Optimizer - EFFIS:Fires - " + Path.GetFileName(this.CsvPath);
                // Refresh and filter-selected are disabled in the designer and only become usable
                // once a file has loaded.
                _btRefresh.Enabled = true;
                _btFilterSelected.Enabled = true;
            }
            catch(Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Status = "Error loading file: " + filename;
            }
        }

        private void LoadFromWfsWebServer(global::FlightPlan.Optimizer.Wfs.FeatureType type)
        {
            if (type != global::FlightPlan.Optimizer.Wfs.FeatureType.FiresAll
                && type != global::FlightPlan.Optimizer.Wfs.FeatureType.Fires7Days
                && type != global::FlightPlan.Optimizer.Wfs.FeatureType.Fires30Days)
            {
                MessageBox.Show(this, "This form only is able to load 'Fire' data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Status = "Error: This form only is able to load 'Fire' data.";
            }
            
            try
            {
                WfsUrlFactory factory = new WfsUrlFactory();
                factory.FeatureType = this.FeatureType;
                // The URL built here is used only for the status text; the download itself goes
                // through WfsDataDownloader with the type argument.
                string url = factory.GetUrl();
                this.Status = "Downloading data from " + url + " ...";
                string filename = WfsDataDownloader.DownloadData(type);
                // The downloaded file is loaded like a user-chosen file, so LoadFromFile reports
                // any load error itself.
                this.LoadFromFile(filename, type);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Status = "Error downloading data: " + e.Message;
            }
        }

        private void LoadFromWfsWebServer()
        {
            this.LoadFromWfsWebServer(this.FeatureType);
        }

        private void ChangeDownloadDataDirectory()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens on the downloader's current folder, and the folder is changed
                // only when the user confirms.
                dialog.SelectedPath = _wfsDataDownloader.DirectoryPath;
                dialog.ShowNewFolderButton = true;
                dialog.Description = "Select folder where to save the downloaded data";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _wfsDataDownloader.DirectoryPath = dialog.SelectedPath;
                }
            }
        }

        private void Run()
        {
            if (this.ListOfFires == null)
            {
                this.Status = "No data loaded";
                MessageBox.Show(this, "No data loaded", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                return;
            }

            this.Status = "Creating Optimized FlightPlan...";
            // The selected airport's waypoint is passed in with the fires to build the waypoint
            // array that the algorithm orders.
            Waypoint wpnAirport = this.SelectedAirport.Waypoint;
            Waypoint[] wps = this._listOfFires.GetWaypointsArray(wpnAirport);
            // Controls are locked before the thread starts so the data and settings cannot change
            // while the algorithm runs.
            this.DisableControlsBeforeRun();
            // Handlers are attached for each run and detached in WhenEnds or WhenNotSolutionFound,
            // so repeated runs do not stack duplicate handlers; they are attached before the start
            // so no completion is missed.
            _algorithm.Ends += new EventHandler(_algorithm_Ends);
            _algorithm.NotSolutionFound += new EventHandler(_algorithm_NotSolutionFound);
            _algorithm.GetSortedPathInNewThread(wps);
        }

        private void SelectOutputFlightPlan()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Output Flight Plan File";
                dialog.Filter = "Xml files (*.xml)|*.xml";
                // The dialog is pre-filled with the current output path when there is one.
                if(this.PathToOutputFlightPlan != "") dialog.FileName = this.PathToOutputFlightPlan;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                   this.PathToOutputFlightPlan = dialog.FileName;
                }
            }
        }

        private void FilterSelectedItems()
        {
            if (this.ListOfFires == null)
            {
                this.Status = "Don't exist items to be filtered.";
                return;
            }

            if (_listView.SelectedItems.Count == 0)
            {
                this.Status = "Select some items in the list to be filtered.";
                return;
            }

            // Relies on each list item's Tag holding the feature object; each selected Id is
            // passed to FilterId, and the view is rebuilt once after the loop.
            foreach (ListViewItem item in _listView.SelectedItems)
            {
                global::FlightPlan.Optimizer.Wfs.FeatureTypes.AbstractFeatureType fire = 
                    (global::FlightPlan.Optimizer.Wfs.FeatureTypes.AbstractFeatureType)item.Tag;
                this.ListOfFires.FilterId(fire.Id);
            }

            RefreshListView();
        }

        private void RefreshListView()
        {
            try
            {
                // Layout is suspended while the items are rebuilt, and the finally block resumes
                // it even if the rebuild throws.
                this.SuspendLayout();
                _listView.Items.Clear();

                if (_listOfFires != null)
                {
                    foreach (global::FlightPlan.Optimizer.Wfs.FeatureTypes.AbstractFeatureType fire in _listOfFires)
                    {
                        _listView.Items.Add(fire.ToListViewItem());
                    }
                }

                this.NbItems = _listOfFires.Count;
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        private void DisableControlsBeforeRun()
        {
            _btRun.Enabled = false;
            _prBar.Visible = true;
            // Marquee style animates without a known amount of progress, since the algorithm runs
            // on its own thread and reports only its end.
            _prBar.Style = ProgressBarStyle.Marquee;
            _pgAlgProperties.Enabled = false;
            _cbAlgType.Enabled = _cbAirport.Enabled = false; 
            // Every data, filter and file button is disabled together; EnableControlsAfterRun
            // turns on the same set.
            _btFilterAfter.Enabled = _btFilterBefore.Enabled =
            _btFilterByArea.Enabled = _btFilterByBB.Enabled = 
            _btFilterByClass.Enabled = _btFilterbyCommune.Enabled =
            _btFilterByCountry.Enabled = _btFilterByCountryFul.Enabled =
            _btFilterByProvince.Enabled = _btFilterSelected.Enabled = 
            _btGetDataFromWfs.Enabled = _btRefresh.Enabled = _btSelectCsvFile.Enabled =
            _btSelectOutputFlightPlan.Enabled = _btChangeFolder.Enabled =
            _btSetClosestAirport.Enabled = false;
        }

        private void EnableControlsAfterRun()
        {
            _btRun.Enabled =true;
            // Returns the bar to block style before hiding it, undoing DisableControlsBeforeRun.
            _prBar.Style = ProgressBarStyle.Blocks;
            _prBar.Visible = false;
            _pgAlgProperties.Enabled =true;
            _cbAlgType.Enabled = _cbAirport.Enabled = true; 
            _btFilterAfter.Enabled = _btFilterBefore.Enabled =
            _btFilterByArea.Enabled = _btFilterByBB.Enabled = 
            _btFilterByClass.Enabled = _btFilterbyCommune.Enabled =
            _btFilterByCountry.Enabled = _btFilterByCountryFul.Enabled =
            _btFilterByProvince.Enabled = _btFilterSelected.Enabled = 
            _btGetDataFromWfs.Enabled = _btRefresh.Enabled = _btSelectCsvFile.Enabled =
            _btSelectOutputFlightPlan.Enabled = _btChangeFolder.Enabled =
            _btSetClosestAirport.Enabled = true; 
        }

        private void SetClosestAirport()
        {
            // Does nothing until data is loaded.
            if (this.ListOfFires == null) return;
            Airport airport = this.Airports.GetClosestAirport(this.ListOfFires);
            // The index from Airports is used as a combo index, which holds because the combo was
            // filled from Airports in order.
            int index = this.Airports.IndexOf(airport);
            _cbAirport.SelectedIndex = index;
        }

        private void _btSelectCsvFile_Click(object sender, EventArgs e)
        {
            this.LoadFromFile();
        }

        private void _btGetDataFromWfs_Click(object sender, EventArgs e)
        {
            this.LoadFromWfsWebServer();
        }

        private void _btRefresh_Click(object sender, EventArgs e)
        {
            // Rereads the remembered file with the feature type selected now, which can differ
            // from the one used for the first load.
            this.LoadFromFile(this.CsvPath, this.FeatureType);
        }

        private void _btChangeFolder_Click(object sender, EventArgs e)
        {
            this.ChangeDownloadDataDirectory();
        }

        private void _btRun_Click(object sender, EventArgs e)
        {
            this.Run();
        }

        private void _btSetClosestAirport_Click(object sender, EventArgs e)
        {
            this.SetClosestAirport();
        }

        private void _btSelectOutputFlightPlan_Click(object sender, EventArgs e)
        {
            this.SelectOutputFlightPlan();
        }

        private void _btFilterSelected_Click(object sender, EventArgs e)
        {
            this.FilterSelectedItems();
        }

        private void _btFilterByCountry_Click(object sender, EventArgs e)
        {
            // An empty box or no loaded data makes the click do nothing; otherwise the filter is
            // applied to the loaded list object and the view is redrawn from it, so successive
            // filters narrow the same list until a reload builds a new one.
            if (_txtFilterCountry.Text != "")
            {
                if (_listOfFires != null)
                {
                    _listOfFires.FilterByCountry(_txtFilterCountry.Text);
                    RefreshListView();
                }
            }
        }

        private void _btFilterByProvince_Click(object sender, EventArgs e)
        {
            if (_txtFilterProvince.Text != "")
            {
                if (_listOfFires != null)
                {
                    _listOfFires.FilterByProvince(_txtFilterProvince.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterbyCommune_Click(object sender, EventArgs e)
        {
            if (_txtFilterCommune.Text != "")
            {
                if (_listOfFires != null)
                {
                    _listOfFires.FilterByCommune(_txtFilterCommune.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByCountryFul_Click(object sender, EventArgs e)
        {
            if (_txtFilterCountryFul.Text != "")
            {
                if (_listOfFires != null)
                {
                    _listOfFires.FilterByCountryFul(_txtFilterCountryFul.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByArea_Click(object sender, EventArgs e)
        {
            if (_txtFilterArea.Text != "")
            {
                if (_listOfFires != null)
                {
                    bool ok = false;
                    int val;
                    // Only whole numbers parse, so "50" works while "5.5" shows the message.
                    ok = int.TryParse(_txtFilterArea.Text,out val);
                    if (ok)
                    {
                        // The upper bound is int.MaxValue, so "50" keeps the range from 50 to
                        // int.MaxValue.
                        _listOfFires.FilterByArea_HA(val, int.MaxValue);
                        this.RefreshListView();
                    }
                    else
                    {
                        MessageBox.Show("The area is not a number.");
                        this.Status = "The area is not a number";
                    }
                }
            }
        }

        private void _btFilterBefore_Click(object sender, EventArgs e)
        {
            if (_listOfFires != null)
            {
                // The date filters have no text to check, so only the null list guard applies.
                _listOfFires.FilterDateBefore(_dtPickerBefore.Value);
                this.RefreshListView();
            }
        }

        private void _btFilterAfter_Click(object sender, EventArgs e)
        {
            if (_listOfFires != null)
            {
                _listOfFires.FilterDateAfter(_dtPickerAfter.Value);
                this.RefreshListView();
            }
        }

        private void _btFilterByClass_Click(object sender, EventArgs e)
        {
            if (_txtFilterClass.Text != "")
            {
                if (_listOfFires != null)
                {
                    _listOfFires.FilterByClass(_txtFilterClass.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByBB_Click(object sender, EventArgs e)
        {
            double lat1; double lon1; double lat2; double lon2;
            // Each coordinate is checked in turn and the first failure ends the click; this runs
            // before the null list check, so a parse message can appear with no data loaded.
            bool ok = ParseDouble(_txtLat1.Text, out lat1); if (!ok) return;
            ok = ParseDouble(_txtLon1.Text, out lon1);      if (!ok) return;
            ok = ParseDouble(_txtLat2.Text, out lat2);      if (!ok) return;
            ok = ParseDouble(_txtLon2.Text, out lon2);      if (!ok) return;

            if (_listOfFires != null)
            {
                _listOfFires.FilterByBoundingBox(
                    lat1, lon1, lat2, lon2);
                this.RefreshListView();
            }
        }

        private bool ParseDouble(string text, out double value)
        {
            // An empty box fails quietly with NaN, while text that does not parse also shows a
            // message.
            if (text == "")
            {
                value = double.NaN;
                return false;
            }
            else
            {
                // Parses with the current culture, so whether "45.5" or "45,5" is accepted depends
                // on the system locale.
                bool ok = double.TryParse(text, out value);
                if (!ok) MessageBox.Show(text + " is not a valid number.");
                return ok;
            }
        }

        private void _cbAlgType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = _cbAlgType.SelectedIndex;
            if (index >= 0)
            {
                if (_cbAlgType.Items.Count > 0)
                {
                    ITSPAlgorithm alg = (ITSPAlgorithm)_cbAlgType.Items[index];
                    // A new instance of the chosen type is created, so the property grid edits
                    // _algorithm rather than the combo's item.
                    _algorithm = TSPAlgorithm.GetTSPAlgorithm(alg.Type);
                    _pgAlgProperties.SelectedObject = _algorithm;
                    _txtAlgDesc.Text = _algorithm.Description;

                }
            }
        }
      
        #region Events
        
        private void _algorithm_Ends(object sender, EventArgs e)
        {
            // The algorithm raises its events from its own thread, so the handling is posted to
            // the UI thread before it touches any control.
            if (this.InvokeRequired)
                this.BeginInvoke(new FunctionDelegate(WhenEnds));
            else
                WhenEnds();
        }

        private void _algorithm_NotSolutionFound(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new FunctionDelegate(WhenNotSolutionFound));
            else
                WhenNotSolutionFound();
        }

        private delegate void FunctionDelegate();

        private void WhenEnds()
        {
            // Starts at 1, so entry 0 is skipped; each later path entry minus 2 is the fire index,
            // so an entry of 5 appends fire 3's Id to leg i's ID.
            for(int i=1;i<_algorithm.LastResultPath.Length;i++)
            {
                int index = _algorithm.LastResultPath[i] - 2;
                AbstractFeatureType fire = this.ListOfFires[index];
                Leg leg = _algorithm.LastResult[i];
                leg.ID = leg.ID + "_" + fire.Id;
            }

            // Each leg from 1 up to Length minus 3 points to the next leg's ID; with 6 legs, legs
            // 1, 2 and 3 are linked to 2, 3 and 4, and legs 0, 4 and 5 are left unchanged.
            for (int i = 1; i < _algorithm.LastResult.Length - 2; i++)
            {
                _algorithm.LastResult[i].Nextid = _algorithm.LastResult[i + 1].ID;
            }

            try
            {
                // The legs are passed with an empty fix array to build the plan, which is then
                // written to the chosen output path.
                FlightPlan fp = FPGenerator.GetDefaultFlightPlan(new Fix[]{}, _algorithm.LastResult);
                XMLFPWriter.Save(fp, this.PathToOutputFlightPlan);
                this.Status = "Done! Fligh Plan saved at " + this.PathToOutputFlightPlan;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Status = "Error saving flight plan: " + ex.Message;
            }
            finally
            {
                // Runs whether or not saving succeeded, so the form is always unlocked and the
                // run's handlers are removed.
                EnableControlsAfterRun();
                _algorithm.Ends -= _algorithm_Ends;
                _algorithm.NotSolutionFound -= _algorithm_NotSolutionFound;
            }
        }

        private void WhenNotSolutionFound()
        {
            // A null error message shows as an empty status, while the message box gets the raw
            // value.
            this.Status = _algorithm.ErrorMessage ?? "";
            MessageBox.Show(this, _algorithm.ErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
            EnableControlsAfterRun();
            _algorithm.Ends -= _algorithm_Ends;
            _algorithm.NotSolutionFound -= _algorithm_NotSolutionFound;
        }
      
        #endregion
    }
}
