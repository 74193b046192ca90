// Stand-in for BruTile.Web.GoogleMapType (BruTile 6.0.0 on NuGet supports net8+ only): the map kinds
// the monitors ask the map control for.
namespace BruTile.Web
{
    public enum GoogleMapType { GoogleMap, GoogleSatellite, GoogleHybrid, GoogleLabels, GoogleTerrain }
}
