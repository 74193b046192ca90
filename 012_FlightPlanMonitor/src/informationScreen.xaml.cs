/*
 * Keeps hot spot alarms and their fusion images. NewHotSpotDetected and NewFussionIsCompleted run
 * on the window's dispatcher: the first adds a named alarm to the list and map layer, and the
 * second records the primitive for a fusion file. Selecting an alarm shows its center and, once
 * its image is loaded, its temperature and image. The fusion button requests the selected alarm's
 * file from storage through a Storage.Load event and opens a Marea file transfer into a memory
 * stream. NewFussionFileRecived decodes that stream into one image shared by every alarm with that
 * fusion file. Closing the window only hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using RTDPInterface;
using IcarusControls.WPF.MapControl;
using StorageInterface;
using System.IO;
using System.Threading;
using log4net;
using System.Reflection;
using Marea;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Interaction logic for informationScreen.xaml
    /// </summary>
    public partial class informationScreen : Window
    {

        private HotSpotMapControlLayer hotSpotLayer;
        private List<PhotoInfo> hotspot;
        /// <summary>
        /// Maps a fusion file name to the primitive given for it in NewFussionIsCompleted.
        /// </summary>
        private Dictionary<string,string> primitivePhoto;
        private BitmapImage image;
        /// <summary>
        /// Receives the requested file's bytes; a new stream replaces it on each request.
        /// </summary>
        private MemoryStream fusionfile;
        private string lastRequestFile = string.Empty;
        /// <summary>
        /// Created on the first request and kept, so later requests reuse its handlers, which write
        /// into whatever stream fusionfile holds at that moment.
        /// </summary>
        FileId f;
        /// <summary>
        /// Numbers alarm names in arrival order, so the first alarm is "Alarm 0".
        /// </summary>
        int alarmCount = 0;

        public informationScreen()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(informationScreen_Closing);
            InitcialiceCameraTab();
        }

        void informationScreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LogTerminal.GetInsntance().NewMessage("InfoWindows is closed, press Alt + T to open again");
            // Cancelling the close keeps the window object alive so it can be shown again later.
            e.Cancel = true;
            this.Hide();
        }
        private void btmfussion_Click(object sender, RoutedEventArgs e)
        {
            if (this.lstphotos.SelectedItem != null)
            {
                    try
                    {
                        // The dictionary lookup throws for an alarm whose fusion has not yet been
                        // reported through NewFussionIsCompleted; the empty catch then drops the
                        // request silently.
                        PhotoInfo result = hotspot.Find(x => x.Name == lstphotos.SelectedItem.ToString());
                        string originalPhoto = primitivePhoto[result.AlarmInfo.FusionFileName];
                        this.fusionfile = new MemoryStream();
                        StorageInterface.LoadItem item = new StorageInterface.LoadItem(result.AlarmInfo.FusionFileName, "primitiva", "RTDP");
                        ExchangeArea.getInstance().container.EventFired("Storage.Load", item);
                        // Blocks the UI thread for one second between sending the load request and
                        // setting up the transfer.
                        Thread.Sleep(1000);
                        log.Debug("Foto solicitada");
                        this.lastRequestFile = result.AlarmInfo.FusionFileName;
                        if (f == null)
                        {
                            f = ExchangeArea.getInstance().container.GetFile("primitiva", this.fusionfile);
                            f.OnCompletion += new OnFileCompletionHandler(f_OnCompletion);
                            f.OnUpdateAvailable += new OnFileUpdateAvailableHandler(f_OnUpdateAvailable);
                        }
                    }
                    catch
                    {
                    }
            }
        }

        public void f_OnUpdateAvailable(Marea.FileId file)
        {
            // Each available update is written into the current fusionfile stream.
            ExchangeArea.getInstance().container.UpdateFile(file, this.fusionfile);
        }

        public void f_OnCompletion(Marea.FileId file)
        {
            log.Debug("Nueva fusion recibida");
        }

        /// <summary>
        /// SelectedItem may be null when the selection is cleared, and nothing is then shown.
        /// </summary>
        private void lstphotos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lstphotos.SelectedItem != null)
                this.SelectNewItem(this.lstphotos.SelectedItem.ToString());
        }
           
        private void SelectNewItem(string id){

            // Names are unique because alarmCount grows with every alarm, so Find returns the one
            // matching entry.
            if (hotspot.Exists(x => x.Name == id))
            {
                PhotoInfo photo = hotspot.Find(x => x.Name == id);
                txtphlongitude.Text = photo.AlarmInfo.CenterLongitude.ToString();
                txtphlatitude.Text = photo.AlarmInfo.CenterLatitude.ToString();
                txtphlongitude.Text = photo.AlarmInfo.CenterLongitude.ToString();
                txtphlatitude.Text = photo.AlarmInfo.CenterLatitude.ToString();
                
                // Alarms whose fusion image has not arrived show an empty image and an
                // empty temperature field.
                if (!photo.Imageisloaded)
                {
                    imgimagefussion.Source = null;
                    txtphtemperature.Text = string.Empty;
                }
                else
                {
                    txtphtemperature.Text = photo.AlarmInfo.MaxTemperature.ToString();
                    imgimagefussion.Source = photo.Image;
                }
            }
        }

        private void NewFussionFileRecived(string fusionFileName)
        {
            if (this.fusionfile != null)
            {
                image = new BitmapImage();
                // Rewound because the stream's position was left after the written bytes.
                this.fusionfile.Position = 0;
                image.BeginInit();
                image.StreamSource = fusionfile;
                image.EndInit();

                // Every alarm sharing this fusion file receives the same BitmapImage.
                List<PhotoInfo> alarmInfo = hotspot.FindAll(x => x.AlarmInfo.FusionFileName == fusionFileName);

                foreach (PhotoInfo info in alarmInfo)
                    info.Image = image;


                hotSpotLayer.ImageRecived(fusionFileName);
                // Re-runs the selection handler so the current alarm redisplays with its new
                // image; the null arguments are not read.
                lstphotos_SelectionChanged(lstphotos, null);
            }
        }

        private void InitcialiceCameraTab()
        {
            hotSpotLayer = new HotSpotMapControlLayer("hotSpotLayer");
            hotspot = new List<PhotoInfo>();
            primitivePhoto = new Dictionary<string, string>();
            image = new BitmapImage();

            this.lstphotos.SelectionChanged += new SelectionChangedEventHandler(lstphotos_SelectionChanged);
        }

        public void NewHotSpotDetected(HotSpotAlarm alarm)
        {
            // Invoke blocks the caller until the list, layer and counter are updated on the UI
            // thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        PhotoInfo info = new PhotoInfo("Alarm " + this.alarmCount.ToString(), alarm);
                        hotspot.Add(info);
                        this.lstphotos.Items.Add(info.Name);
                        hotSpotLayer.AddNewHotSpot(alarm);
                        alarmCount++;
                    }
                ));
        }

        public void NewFussionIsCompleted(string fusionFile, string primitive)
        {
 
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        try
                        {

                            this.hotSpotLayer.ImageFusioned(fusionFile);
                            // Add throws if the fusion name is already present. Any failure here
                            // is replaced by a generic exception, which Dispatcher.Invoke passes
                            // back to the caller.
                            primitivePhoto.Add(fusionFile, primitive);

                        }
                        catch
                        {
                            throw new Exception("Error al añadir la primiriva de la foto");
                        }

                    }
                ));
        }

        delegate void UpdatePhoto(string id);
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
