/*
 * Holds a named hot-spot alarm together with its image and a flag telling whether that image has
 * been set.
 */
using System.Windows;
using System.Windows.Controls;
using RTDPInterface;
using FlightPlan;
using FlightPlanManagerInterface;
using hf = FlightPlan;
using USAL;

namespace FlightPlanMonitor
{
	public class PhotoInfo
	{
		string name;
		System.Windows.Media.Imaging.BitmapImage image;
		RTDPInterface.HotSpotAlarm alarmInfo;
		bool imageisloaded=false;
	public	PhotoInfo()
		{
			image=new System.Windows.Media.Imaging.BitmapImage();
		}

		public string Name
		{
			get{return name;}
			set{name=value;}	
		}
		public System.Windows.Media.Imaging.BitmapImage Image
		{
			get{return image;}
			set{
				image=value;
				// Assigning an image through this property is what marks it loaded; the flag can
				// also be set directly.
				imageisloaded=true;
			}	
		}
		public bool Imageisloaded
		{
			get{return imageisloaded;}
			set{imageisloaded=value;}	

		}

		public RTDPInterface.HotSpotAlarm AlarmInfo
		{
			get{return alarmInfo;}
			set{alarmInfo=value;}
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one leaves image null and the flag false.
		/// </summary>
		public PhotoInfo(string Name,RTDPInterface.HotSpotAlarm alarminfo)
		{
			name=Name;
			alarmInfo=alarminfo;
		}
		

	}
}
