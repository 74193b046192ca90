/*
 * Downloads a WFS layer as a CSV file into a local folder, by default EFFIS_data under the user's
 * documents folder. The overload that takes only a feature type builds a default URL factory with
 * that layer and delegates to the other overload.
 */
using System;
using System.Net;
using System.IO;

namespace FlightPlan.Optimizer.Wfs
{
    public class WfsDataDownloader
    {
        private string _dir;

        public WfsDataDownloader()
        {
            string myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DirectoryPath = Path.Combine(myDocuments, "EFFIS_data");
        }

        public WfsDataDownloader(string directoryPath)
        {
            this.DirectoryPath = directoryPath;
        }

        public string DirectoryPath
        {
            get { return _dir; }
            set { _dir = value; }
        }

        public string DownloadData(WfsUrlFactory url)
        {
            if(!Directory.Exists(DirectoryPath))
                Directory.CreateDirectory(DirectoryPath);
            // The enum member's name becomes the file name stem passed to CreateUniqueFileName,
            // with a .csv extension.
            var ft = (FeatureType)url.FeatureType;
            string filename = Utils.CreateUniqueFileName(DirectoryPath, ft.ToString(), ".csv");

            WebClient cliente = new WebClient();
            // DownloadFile blocks until the transfer finishes and throws WebException on failure,
            // so no path is returned.
            cliente.DownloadFile(url.GetUrl(), filename);
            return filename;
        }

        public string DownloadData(FeatureType type)
        {
            var url = new WfsUrlFactory();
            url.FeatureType = type;
            return DownloadData(url);
        }
    }
}
