/*
 * Native bindings to the sgwrapper library for WGS-84 geodesy. The direct form returns an end
 * point and azimuth from a start, azimuth and distance. The inverse form returns the azimuths and
 * distance between two points.
 */
namespace Utils
{
	public static class DllGeodesy
	{
		[System.Runtime.InteropServices.DllImport("sgwrapper")]
		public static extern 
		int SG_geo_direct_wgs_84  (  double alt, double lat1, double lon1,
		                             double az1,
		                             double s,
		                             out double lat2, out double lon2, out double az2);
		
		[System.Runtime.InteropServices.DllImport("sgwrapper")]
		public static extern 
		int SG_geo_inverse_wgs_84 (  double alt, double lat1, double lon1,
		                            double lat2, double lon2,
		                            out double az1, out double az2, out double s);
	}
}
