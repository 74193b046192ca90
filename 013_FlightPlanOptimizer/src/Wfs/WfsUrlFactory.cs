/*
 * Builds a WFS GetFeature request URL from a base URL and fixed query options, of which only the
 * base URL and the feature type can be changed.
 */
namespace FlightPlan.Optimizer.Wfs
{
    public class WfsUrlFactory
    {
        public WfsUrlFactory()
        {
            // The environment variable EFFIS_WFS_URL, when set, points the requests at another server.
            BaseUrl = System.Environment.GetEnvironmentVariable("EFFIS_WFS_URL") ?? "http://geohub.jrc.ec.europa.eu:80/effis/wfs";
        }

        private string request = "GetFeature";
        private FeatureType featureType = FeatureType.Hotspots1Day;
        private OutpuFormat outputFormat = OutpuFormat.csv;
        private ResultType resultType = ResultType.Results;
        private int maxFeatures = -1;

        public string BaseUrl { get; set; }
        public FeatureType FeatureType
        {
            get { return featureType; }
            set { featureType = value; }
        }

        public string GetUrl()
        {
            string ft = Enums.FeatureType2Str(featureType);
            string of = Enums.OutputFormat2Str(outputFormat);
            string rt = Enums.ResultType2Str(resultType);
            // The local variable request shadows the field, so this.request supplies the request
            // name. With the defaults, the query carries request=GetFeature followed by the
            // strings Enums returns for the feature type, the csv output format and the result
            // type.
            string request = string.Format("{0}?request={1}&typeName={2}&outputFormat={3}&resultType={4}",
                BaseUrl, this.request,ft,of,rt);
            // maxFeatures starts at -1, so the parameter is omitted unless the value is positive.
            if (maxFeatures > 0)
                request += "&maxFeatures=" + maxFeatures.ToString();
            return request;
        }
    }
}
