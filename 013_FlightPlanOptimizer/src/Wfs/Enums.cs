/*
 * Translates the WFS enums into the literal strings a request carries: layer names, result types
 * and output format identifiers. Each mapping is a plain switch. Any value outside the declared
 * members, such as an integer cast to the enum, ends in an ArgumentException rather than a
 * fallback string.
 */
using System;

namespace FlightPlan.Optimizer.Wfs
{
    public enum OutpuFormat
    {
        text_xml_gml311,
        gml2,
        gml2_gzip,
        shape_zip,
        csv,
        gml3,
        gml32,
        json,
        text_xml_gml212,
        text_xml_32
    }

    /// <summary>
    /// Results asks a WFS server for the features themselves, while Hits asks only for the count of
    /// matching features.
    /// </summary>
    public enum ResultType
    {
        Results,
        Hits
    }

    /// <summary>
    /// Each member maps to one layer name in FeatureType2Str. WfsDataDownloader also uses the
    /// member's own name as the file name stem.
    /// </summary>
    public enum FeatureType
    {
        Hotspots1Day,
        Hotspots7Days,
        HotspotsAll,
        Fires7Days,
        Fires30Days,
        FiresAll
    }

    public static class Enums
    {
        public static string FeatureType2Str(FeatureType ft)
        {
            switch(ft)
            {
                case FeatureType.Hotspots1Day:
                    return "EFFIS:Hotspots1Day";
                case FeatureType.Hotspots7Days:
                    return "EFFIS:Hotspots7Days";
                case FeatureType.HotspotsAll:
                    return "EFFIS:HotspotsAll";
                case FeatureType.Fires7Days:
                    return "EFFIS:Fires7Days";
                case FeatureType.Fires30Days:
                    return "EFFIS:Fires30Days";
                case FeatureType.FiresAll:
                    return "EFFIS:FiresAll";
                default:
                    throw new ArgumentException("ft isn't valid");
            }
        }

        public static string ResultType2Str(ResultType rt)
        {
            switch(rt)
            {
                case ResultType.Results:
                    return "results";
                case ResultType.Hits:
                    return "hits";
                default:
                    throw new ArgumentException("rt isn't valid");
            }
        }

        /// <summary>
        /// Several members belong to the same GML family but differ in the exact string. The
        /// text/xml variants carry a MIME subtype, while gml3 and gml32 are short names, so the
        /// entries are not interchangeable.
        /// </summary>
        public static string OutputFormat2Str(OutpuFormat of)
        {
            switch(of)
            {
                case OutpuFormat.text_xml_gml311:
                    return "text/xml; subtype=gml/3.1.1";
                case OutpuFormat.gml2:
                    return "GML2";
                case OutpuFormat.gml2_gzip:
                    return "GML2-GZIP";
                case OutpuFormat.shape_zip:
                    return "SHAPE-ZIP";
                case OutpuFormat.csv:
                    return "csv";
                case OutpuFormat.gml3:
                    return "gml3";
                case OutpuFormat.gml32:
                    return "gml32";
                case OutpuFormat.json:
                    return "json";
                case OutpuFormat.text_xml_gml212:
                    return "text/xml; subtype=gml/2.1.2";
                case OutpuFormat.text_xml_32:
                    return "text/xml; subtype=gml/3.2";
                default:
                    throw new ArgumentException("of isn't valid");
            }
        }
    }
}
