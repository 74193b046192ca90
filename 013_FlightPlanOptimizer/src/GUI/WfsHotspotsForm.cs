/*
 * A Windows form that loads wildfire hotspot records from a CSV file or from a WFS download, lets
 * the user narrow them with filters, and then builds an ordered flight plan from a chosen airport
 * through the remaining hotspots. Every load or filter acts on the shared _listOfHotspots, and
 * RefreshListView then rebuilds the list view from that list. Run turns the hotspots into
 * waypoints and starts the selected path algorithm on another thread. The algorithm's Ends or
 * NotSolutionFound event is marshalled back to the UI thread, where WhenEnds rewrites the leg ids,
 * writes the XML plan and re-enables the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using FlightPlan.Optimizer.Airports;
using FlightPlan.Optimizer.Wfs.FeatureTypes;
using FlightPlan.Optimizer.Wfs;
using FlightPlan.Optimizer.TSPAlgorithms;

namespace FlightPlan.Optimizer.GUI
{

    /// <summary>
    /// Form to manage data form Wfs Hotspots server
    /// </summary>
    public partial class WfsHotspotsForm : System.Windows.Forms.Form
    {
        // Delegate in the method WhenEnds()
        private delegate void FunctionDelegate();

        // List of airports
        private ListOfAirports _listOfAirports;
        
        // List of Hotspots
        private ListOfHotspots _listOfHotspots;

        // Wfs data downloader
        private WfsDataDownloader _wfsDataDownloader;
        
        // Path of current Csv file
        private string _csvPath;

        // TSP Path finder algorithm
        private ITSPAlgorithm _algorithm;

        public WfsHotspotsForm()
        {
            // Init fills controls that InitializeComponent creates, so this call has to come
            // first.
            InitializeComponent();

            Init();
        }

        /// <summary>
        /// Get the list of airports
        /// </summary>
        public ListOfAirports Airports
        {
            get { return _listOfAirports; }
        }

        /// <summary>
        /// Gets the list of Hotspots
        /// </summary>
        public ListOfHotspots ListOfHotspots
        {
            get { return _listOfHotspots; }
        }

        /// <summary>
        /// Gets the WfsDataDownloader
        /// </summary>
        public WfsDataDownloader WfsDataDownloader
        {
            get { return _wfsDataDownloader; }
        }

        /// <summary>
        /// Gets or sets the current Csv Path
        /// </summary>
        public string CsvPath
        {
            get { return _csvPath; }
            set { _csvPath = value; }
        }

        /// <summary>
        /// Gets or sets the Status
        /// </summary>
        public string Status
        {
            get { return _lblStatus.Text; }
            set { _lblStatus.Text = value; }
        }

        /// <summary>
        /// Gets the actual <see cref="FeatureType"/>
        /// </summary>
        public FeatureType FeatureType
        {
            get 
            {
                // If neither of the first two buttons is checked, the getter falls back to
                // HotspotsAll.
                if (_rbtHotspots1Day.Checked)
                    return FeatureType.Hotspots1Day;
                else if (_rbtHotspots7Days.Checked)
                    return FeatureType.Hotspots7Days;
                else
                    return FeatureType.HotspotsAll;
            }
            set
            {
                // Any value other than the two named types checks the HotspotsAll button.
                if (value == FeatureType.Hotspots1Day)
                    _rbtHotspots1Day.Checked = true;
                else if (value == FeatureType.Hotspots7Days)
                    _rbtHotspots7Days.Checked = true;
                else
                    _rbtHotspotsAll.Checked = true;
            }
        }

        /// <summary>
        /// Gets or sets the path to the Output FlightPlan
        /// </summary>
        public string PathToOutputFlightPlan
        {
            get { return _txtOutputFlightPlan.Text; }
            set
            {
                _txtOutputFlightPlan.Text = value;
                // The tooltip repeats the path so a long value can still be read in the narrow,
                // disabled text box.
                _ttC.SetToolTip(_txtOutputFlightPlan, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of FireFeatures
        /// by writing in the <see cref="_lblNbItems"/>
        /// </summary>
        private int NbItems
        {
            get
            {
                // The getter reads the live list count, while the setter only writes the label, so
                // the two can differ until the next refresh; for example, setting 42 shows "42
                // items".
                if (_listOfHotspots != null)
                    return _listOfHotspots.Count;
                else
                    return 0;
            }
            set
            {
                _lblNbItems.Text = value.ToString() + " items";
            }
        }

        /// <summary>
        /// Gets the selected airport
        /// </summary>
        public Airport SelectedAirport
        {
            get
            {
                // The combo index is used directly as a list index, which holds because
                // InitComboAirports adds the airports in list order.
                int index = _cbAirport.SelectedIndex;
                return this.Airports[index];
            }
        }

        /// <summary>
        /// Actual Initializations
        /// </summary>
        private void Init()
        {
            // The airport list and downloader exist before InitComboAirports reads Airports, and
            // before the folder dialog reads DirectoryPath.
            _listOfAirports = new ListOfAirports();
            _wfsDataDownloader = new WfsDataDownloader();

            InitListViewColumns();

            InitPathToOutputFP();

            // Setting SelectedIndex inside this call raises _cbAlgType_SelectedIndexChanged, which
            // is wired in InitializeComponent; that is how _algorithm first gets a value.
            InitComboAlgorithmTypes();
            InitComboAirports();
        }

        /// <summary>
        /// Initialize <see cref="ListView"/> columns
        /// </summary>
        private void InitListViewColumns()
        {
            // Columns come from Hotspot, so their order has to match the subitems that
            // ToListViewItem produces.
            string[] columnsNames = Hotspot.GetListViewColumnNames();

            _listView.Columns.Clear();

            foreach (var name in columnsNames)
                _listView.Columns.Add(name, 125);

        }

        /// <summary>
        /// Initialize path to output FlightPlan
        /// </summary>
        private void InitPathToOutputFP()
        {
            // set default path
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The default output goes to an EFFIS_results folder under the user's Personal folder,
            // which is created on first use.
            folder = Path.Combine(folder, "EFFIS_results");

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // The folder, base name and extension go to Utils.CreateUniqueFileName, and its result
            // becomes the default output path.
            folder = Utils.CreateUniqueFileName(folder, "OptimizedFlightPlan", ".xml");

            PathToOutputFlightPlan = folder;
        }

        /// <summary>
        /// Initialize _cbAlgType ComboBox with the Path finder Algorithms
        /// </summary>
        private void InitComboAlgorithmTypes()
        {
            foreach (TSPAlgorithmType type in Enum.GetValues(typeof(TSPAlgorithmType)))
            {
                // Each enum value yields one algorithm instance for the combo. The instance the
                // user edits is a separate one, created on selection.
                ITSPAlgorithm alg = TSPAlgorithm.GetTSPAlgorithm(type);

                _cbAlgType.Items.Add(alg);
            }

            if (_cbAlgType.Items.Count > 0)
            {
                _cbAlgType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Initialize _cbAirport ComboBox with Airports
        /// </summary>
        public void InitComboAirports()
        {
            foreach (Airport item in this.Airports)
            {
                _cbAirport.Items.Add(item);
            }

            if (_cbAirport.Items.Count > 0)
            {
                _cbAirport.SelectedIndex = 0;
            }
        }
       
        /// <summary>
        /// Load data from file
        /// </summary>
        private void LoadFromFile()
        {
            // If the dialog is cancelled, the current list and CSV path stay as they were.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                openFileDialog.Title = "Select csv file";

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFromFile(openFileDialog.FileName, this.FeatureType);
                }
            }
        }

        /// <summary>
        /// Load data from path
        /// </summary>
        /// <param name="filename">path to data file</param>
        private void LoadFromFile(string filename, FeatureType type)
        {
            try
            {
                // The new list is assigned only if its constructor succeeds, so a failed load
                // keeps the previous list and the current view.
                _listOfHotspots = new ListOfHotspots(type, filename);

                this.CsvPath = filename;

                this.RefreshListView();

                this.Status = filename + " loaded";

                this.Text = "FlightPlan Optimizer - EFFIS:Hotspots - " + Path.GetFileName(this.CsvPath);

                // The Refresh and Filter Selected buttons start disabled in the designer. They are
                // enabled only here, after a successful load, because both need a CSV path or a
                // list.
                _btRefresh.Enabled = true;
                _btFilterSelected.Enabled = true;
            }
            catch (Exception ex)
            {
                // Parse or I/O errors are reported here and not rethrown, so callers such as
                // LoadFromWfsWebServer do not see them.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                this.Status = "Error loading file: " + filename;
            }
        }

        /// <summary>
        /// Load data from Wfs Hotspots Web Server
        /// </summary>
        private void LoadFromWfsWebServer(FeatureType type)
        {
            // Only the three hotspot feature types are accepted. Any other value shows a warning
            // and sets the status.
            if (type != FeatureType.Hotspots1Day &&
                type != FeatureType.Hotspots7Days &&
                type != FeatureType.HotspotsAll)
            {
                MessageBox.Show(this, "This form only is able to load 'Hotspot' data.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Status = "Error: This form only is able to load 'Hotspot' data.";
            }

            // Configure Wfs Url

            try
            {
                // The factory URL is used only for the status text; the download itself comes from
                // DownloadData.
                WfsUrlFactory factory = new WfsUrlFactory();
                factory.FeatureType = this.FeatureType;

                string url = factory.GetUrl();

                this.Status = "Downloading data from " + url + " ...";

                // DownloadData returns the local file path, and that file is then parsed like a
                // CSV the user picked.
                string path = WfsDataDownloader.DownloadData(type);

                LoadFromFile(path, type);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                this.Status = "Error downloading data: " + ex.Message;
            }
        }

        private void LoadFromWfsWebServer()
        {
            LoadFromWfsWebServer(this.FeatureType);
        }

        /// <summary>
        /// Change download data Directory
        /// </summary>
        private void ChangeDownloadDataDirectory()
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.SelectedPath = _wfsDataDownloader.DirectoryPath;
                folderBrowserDialog.ShowNewFolderButton = true;
                folderBrowserDialog.Description = "Select folder where to save the downloaded data";

                // If the dialog is cancelled, the downloader keeps its current directory.
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _wfsDataDownloader.DirectoryPath = folderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Run algorithm
        /// </summary>
        private void Run()
        {
            // ListOfHotspots is null until the first successful load, so nothing can run before
            // data exists.
            if (this.ListOfHotspots == null)
            {
                this.Status = "No data loaded";

                MessageBox.Show(this, "No data loaded", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                this.Status = "Creating Optimized FlightPlan...";

                // The departure airport's waypoint is passed to GetWaypointsArray together with
                // the hotspots, and the resulting array is what the algorithm orders.
                Waypoint departure = SelectedAirport.Waypoint;
                Waypoint[] waypoints = _listOfHotspots.GetWaypointsArray(departure);

                // Controls are locked before the worker starts, so filters, reloads and airport
                // changes cannot alter the list that WhenEnds later indexes.
                DisableControlsBeforeRun();

                // Handlers are attached on each run and detached in WhenEnds or
                // WhenNotSolutionFound. Without the detach, a second run would handle each event
                // twice.
                _algorithm.Ends += _algorithm_Ends;
                _algorithm.NotSolutionFound += _algorithm_NotSolutionFound;

                _algorithm.GetSortedPathInNewThread(waypoints);
            }
        }

        /// <summary>
        /// Select output flight plan
        /// </summary>
        private void SelectOutputFlightPlan()
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Output Flight Plan File";
                saveFileDialog.Filter = "Xml files (*.xml)|*.xml";
                // The dialog opens on the current output path when one is set. If the dialog is
                // cancelled, the path stays unchanged.
                if (this.PathToOutputFlightPlan != "")
                    saveFileDialog.FileName = this.PathToOutputFlightPlan;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    PathToOutputFlightPlan = saveFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Filter selected hotspots
        /// </summary>
        private void FilterSelectedItems()
        {
            if (this.ListOfHotspots == null)
            {
                this.Status = "Don't exist items to be filtered.";
                return;
            }

            if (_listView.SelectedItems.Count == 0)
            {
                this.Status = "Select some items in the list to be filtered.";
                return;
            }

            foreach (ListViewItem item in _listView.SelectedItems)
            {
                // Each row's Tag holds the feature object behind it, which supplies the Id used
                // for filtering.
                AbstractFeatureType fire = (AbstractFeatureType)item.Tag;

                ListOfHotspots.FilterId(fire.Id);
            }

            // The view is rebuilt once, after all selected ids are filtered, and not once per
            // item.
            this.RefreshListView();
        }

        /// <summary>
        /// Fills <see cref="_listView"/> gets items from <see cref="_listOfHotspots"/>
        /// </summary>
        private void RefreshListView()
        {
            try
            {
                // Layout is suspended while many rows are added, and the finally block resumes it
                // even if building a row throws.
                this.SuspendLayout();

                _listView.Items.Clear();

                if (this.ListOfHotspots != null)
                {
                    foreach (AbstractFeatureType item in this.ListOfHotspots)
                    {
                        _listView.Items.Add(item.ToListViewItem());
                    }

                }

                // The item count label is refreshed on every rebuild, so it follows each load and
                // filter.
                this.NbItems = ListOfHotspots.Count;
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Disable controls before run process
        /// </summary>
        private void DisableControlsBeforeRun()
        {
            // The marquee style animates the bar without progress values, because the algorithm
            // reports none.
            _btRun.Enabled = false;
            _prBar.Visible = true;
            _prBar.Style = ProgressBarStyle.Marquee;
            _pgAlgProperties.Enabled = false;
            _cbAirport.Enabled = _cbAlgType.Enabled = false;

            // Every data and output button is locked during a run. EnableControlsAfterRun unlocks
            // the same set, and the two lists have to stay in step.
            _btFilterAfter.Enabled =
                _btFilterBefore.Enabled =
                _btFilterByConf.Enabled =
                _btFilterByBB.Enabled =
                _btFilterByClass.Enabled =
                _btFilterbyCommune.Enabled =
                _btFilterByCountry.Enabled =
                _btFilterByCorine.Enabled =
                _btFilterByProvince.Enabled =
                _btFilterSelected.Enabled =
                _btGetDataFromWfs.Enabled =
                _btRefresh.Enabled =
                _btSelectCsvFile.Enabled =
                _btSelectOutputFlightPlan.Enabled =
                _btSetClosestAirport.Enabled =
                _btChangeFolder.Enabled = false;
        }

        /// <summary>
        /// Enable controls after run process
        /// </summary>
        private void EnableControlsAfterRun()
        {
            // The Refresh and Filter Selected buttons can be re-enabled here unconditionally,
            // because Run only starts after a successful load has enabled them.
            _btRun.Enabled = true;
            _prBar.Style = ProgressBarStyle.Blocks;
            _prBar.Visible = false;
            _pgAlgProperties.Enabled = true;
            _cbAirport.Enabled = _cbAlgType.Enabled = true;

            _btFilterAfter.Enabled =
                _btFilterBefore.Enabled =
                _btFilterByConf.Enabled =
                _btFilterByBB.Enabled =
                _btFilterByClass.Enabled =
                _btFilterbyCommune.Enabled =
                _btFilterByCountry.Enabled =
                _btFilterByCorine.Enabled =
                _btFilterByProvince.Enabled =
                _btFilterSelected.Enabled =
                _btGetDataFromWfs.Enabled =
                _btRefresh.Enabled =
                _btSelectCsvFile.Enabled =
                _btSelectOutputFlightPlan.Enabled =
                _btSetClosestAirport.Enabled =
                _btChangeFolder.Enabled = true;
        }

        /// <summary>
        /// Sets the closest airport to the listed hotspots
        /// </summary>
        private void SetClosestAirport()
        {
            if (this.ListOfHotspots != null)
            {
                // The closest airport's position in Airports is used as the combo index, which
                // relies on the combo holding the airports in list order.
                Airport closest = this.Airports.GetClosestAirport(this.ListOfHotspots);

                int index = this.Airports.IndexOf(closest);

                _cbAirport.SelectedIndex = index;
            }
        }

        #region Events

        private void _btSelectCsvFile_Click(object sender, EventArgs e)
        {
            LoadFromFile();
        }

        private void _btGetDataFromWfs_Click(object sender, EventArgs e)
        {
            LoadFromWfsWebServer();
        }
        
        private void _btRefresh_Click(object sender, EventArgs e)
        {
            // Reloading rebuilds the list from the current CSV with the current feature type, so
            // changes that filter calls made to the previous list object are not carried over.
            LoadFromFile(this.CsvPath, this.FeatureType);
        }
        
        private void _btChangeFolder_Click(object sender, EventArgs e)
        {
            ChangeDownloadDataDirectory();
        }

        private void _btRun_Click(object sender, EventArgs e)
        {
            Run();
        }

        private void _btSetClosestAirport_Click(object sender, EventArgs e)
        {
            SetClosestAirport();
        }

        private void _btSelectOutputFlightPlan_Click(object sender, EventArgs e)
        {
            SelectOutputFlightPlan();
        }

        private void _btFilterSelected_Click(object sender, EventArgs e)
        {
            FilterSelectedItems();
        }

        private void _btFilterByCountry_Click(object sender, EventArgs e)
        {
            // An empty text box or a missing list makes the click do nothing. The same pattern
            // guards the province, commune, Corine and class filters.
            if (_txtFilterCountry.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    _listOfHotspots.FilterByCountry(_txtFilterCountry.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByProvince_Click(object sender, EventArgs e)
        {
            if (_txtFilterProvince.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    _listOfHotspots.FilterByProvince(_txtFilterProvince.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterbyCommune_Click(object sender, EventArgs e)
        {
            if (_txtFilterCommune.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    _listOfHotspots.FilterByCommune(_txtFilterCommune.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByCorine_Click(object sender, EventArgs e)
        {
            if (_txtFilterCorine.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    _listOfHotspots.FilterByCorine(_txtFilterCorine.Text);
                    this.RefreshListView();
                }
            }
        }

        private void _btFilterByConf_Click(object sender, EventArgs e)
        {
            int conf;
            
            if (_txtFilterConf.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    bool isInt = false;
                    // The text is parsed as an int in the current culture. For example, "60"
                    // applies FilterByConf(60, int.MaxValue), a minimum with no practical upper
                    // bound.
                    isInt = Int32.TryParse(_txtFilterConf.Text, out conf);

                    if (isInt)
                    {
                        _listOfHotspots.FilterByConf(conf, int.MaxValue);
                        this.RefreshListView();
                    }
                    else
                    {
                        // Non-numeric text leaves the list untouched and reports the problem in
                        // both a message box and the status bar.
                        MessageBox.Show("The conf value is not a number.");
                        this.Status = "The conf value is not a number";
                    }

                }
            }
        }  

        #region datetime filters

        private void _btFilterBefore_Click(object sender, EventArgs e)
        {
            // The date filters have no text check because a DateTimePicker always holds a value.
            if (_listOfHotspots != null)
            {
                _listOfHotspots.FilterDateBefore(_dtPickerBefore.Value);
                this.RefreshListView();
            }
        }

        private void _btFilterAfter_Click(object sender, EventArgs e)
        {
            if (_listOfHotspots != null)
            {
                _listOfHotspots.FilterDateAfter(_dtPickerAfter.Value);
                this.RefreshListView();
            }
        }
       
        #endregion

        private void _btFilterByClass_Click(object sender, EventArgs e)
        {
            if (_txtFilterClass.Text != "")
            {
                if (_listOfHotspots != null)
                {
                    _listOfHotspots.FilterByClass(_txtFilterClass.Text);
                    this.RefreshListView();
                }
            }

        }

        private void _btFilterByBB_Click(object sender, EventArgs e)
        {
            double lat1;
            double lon1;
            double lat2;
            double lon2;

            // All four corners must parse before anything is filtered. An empty box stops
            // silently, while an invalid number has already shown a message inside ParseDouble.
            if (!ParseDouble(_txtLat1.Text, out lat1))
                return;
            if (!ParseDouble(_txtLon1.Text, out lon1))
                return;
            if (!ParseDouble(_txtLat2.Text, out lat2))
                return;
            if (!ParseDouble(_txtLon2.Text, out lon2))
                return;

            if (_listOfHotspots != null)
            {
                _listOfHotspots.FilterByBoundingBox(lat1, lon1, lat2, lon2);
                this.RefreshListView();
            }

        }

        private bool ParseDouble(string text, out double value)
        {
            // Empty text returns false with NaN and no message, so a blank box simply cancels the
            // bounding box filter.
            if (text == "")
            {
                value = double.NaN;
                return false;
            }

            // double.TryParse uses the current culture, so the decimal separator the user types
            // must match that culture.
            bool r = double.TryParse(text, out value);
            if (!r)
                MessageBox.Show(text + " is not a valid number.");

            return r;
        }

        private void _cbAlgType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = _cbAlgType.SelectedIndex;
            if (index >= 0)
            {
                if (_cbAlgType.Items.Count > 0)
                {
                    ITSPAlgorithm item = (ITSPAlgorithm)_cbAlgType.Items[index];
                    // A fresh instance is created for the chosen type and shown in the property
                    // grid. Edits therefore go to the instance Run uses, and changing the
                    // selection discards earlier edits.
                    _algorithm = TSPAlgorithm.GetTSPAlgorithm(item.Type);
                    _pgAlgProperties.SelectedObject = _algorithm;
                    _txtAlgDesc.Text = _algorithm.Description;
                }
            }
        }

        #endregion

        #region _algorithm Events

        private void _algorithm_Ends(object sender, EventArgs e)
        {
            // The algorithm event may arrive on the worker thread. BeginInvoke posts WhenEnds to
            // the UI thread, which owns the controls it touches.
            if (this.InvokeRequired)
                this.BeginInvoke(new FunctionDelegate(WhenEnds));
            else
                WhenEnds();
        }
        
        private void _algorithm_NotSolutionFound(object sender, EventArgs e)
        {
            // The same marshalling is used here, so the error dialog and the re-enabled controls
            // run on the UI thread.
            if (this.InvokeRequired)
                this.BeginInvoke(new FunctionDelegate(WhenNotSolutionFound));
            else
                WhenNotSolutionFound();
        }

        #endregion

        /// <summary>
        /// Rewrites the result legs using the path order, saves the plan, and always restores the
        /// controls and detaches the handlers in its finally block.
        /// </summary>
        private void WhenEnds()
        {
            // rewrite the 'id's of the legs

            for (int i = 1; i < _algorithm.LastResultPath.Length; i++)
            {
                // the first element in the path is the airport. We must remove it
                int index = _algorithm.LastResultPath[i] - 2; // not forget -2

                // The path entry is shifted down by two to get a hotspot index; for example, a
                // path value of 5 reads ListOfHotspots[3].
                AbstractFeatureType fire = this.ListOfHotspots[index];

                Leg leg = _algorithm.LastResult[i];

                // The hotspot id is appended to the leg id; for example, a leg with ID "L3" over
                // hotspot 17 becomes "L3_17".
                leg.ID = leg.ID + "_" + fire.Id;
            }

            // rewrite 'nextid's of the legs

            for (int i=1; i<_algorithm.LastResult.Length-2;i++)
            {
                // Leg i's Nextid is set to leg i+1's ID for i from 1 to Length-3. With six legs,
                // legs 1 to 3 take the ids of legs 2 to 4, and the other legs keep their Nextid.
                _algorithm.LastResult[i].Nextid = _algorithm.LastResult[i + 1].ID;
            }

            // save fligh plan
            try
            {
                // The plan is built with an empty fix array, and the legs carry the route.
                FlightPlan plan = FPGenerator.GetDefaultFlightPlan(new Fix[] { }, _algorithm.LastResult);
                XMLFPWriter.Save(plan, PathToOutputFlightPlan);

                Status = "Done! Fligh Plan saved at " + PathToOutputFlightPlan;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                Status = "Error saving flight plan: " + ex.Message;
            }
            finally
            {
                // The finally block runs whether or not saving fails, so the form never stays
                // locked after a completed run.
                EnableControlsAfterRun();

                _algorithm.Ends -= _algorithm_Ends;
                _algorithm.NotSolutionFound -= _algorithm_NotSolutionFound;
            }

        }

        private void WhenNotSolutionFound()
        {
            // A null ErrorMessage becomes an empty status string.
            Status = _algorithm.ErrorMessage ?? "";

            MessageBox.Show(this, _algorithm.ErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // Controls are restored and both handlers detached, mirroring WhenEnds, so the next
            // Run attaches them again only once.
            EnableControlsAfterRun();

            _algorithm.Ends -= _algorithm_Ends;
            _algorithm.NotSolutionFound -= _algorithm_NotSolutionFound;
        }

    }

}
