/*
 * Holds a flight plan's units and number formatting and writes them out as one Locale element. The
 * defaults are knots for speed, metres for altitude and distance, a point as the decimal separator
 * and no group separator.
 */
using System;
using System.Xml;
using System.Globalization;

using Utils;

namespace FlightPlan
{
	/// <summary>
	/// Summary description for Locale.
	/// </summary>
	public class Locale
	{
		public Utils.Units.Speed speedUnits;
		public Utils.Units.Length altitudeUnits;
		public Utils.Units.Length distanceUnits;
		public NumberFormatInfo fprovider;
		
		public Locale()
		{
			speedUnits = Utils.Units.Speed.kt;
			altitudeUnits = Utils.Units.Length.m;
			distanceUnits = Utils.Units.Length.m;
			fprovider = new NumberFormatInfo();
			fprovider.NumberDecimalSeparator = ".";
			fprovider.NumberGroupSeparator = "";			
		}
		
		public void AppendXml(XmlElement fpElement)
		{
			// Adds the Locale child with five text children. The two separators are read from
			// fprovider, so changing fprovider changes what is written.
			if (fpElement == null)
				throw new ArgumentNullException("fpElement");

			XmlElement locale = XmlHelper.AddElement(fpElement, "Locale", null);
			
			XmlHelper.AddElement(locale,"speedUnits",	Utils.Units.SpeedToStr(speedUnits));
			XmlHelper.AddElement(locale,"altitudeUnits", 	Utils.Units.LengthToStr(altitudeUnits));
			XmlHelper.AddElement(locale,"distanceUnits", 	Utils.Units.LengthToStr(distanceUnits));
			XmlHelper.AddElement(locale,"decimalSeparator",   fprovider.NumberDecimalSeparator);
			XmlHelper.AddElement(locale,"groupSeparator",     fprovider.NumberGroupSeparator);
		}
	}
}
