using System;

namespace FlightPlan
{
	/// <summary>
	/// Summary description for GPSCoords.
	/// </summary>
	public class GPSCoords
	{
		public enum Direction {North, East, South, West }

		private int _degrees;
		private int _mins;
		private double _secs;
		private Direction _dir;
		
		/// <summary>
		/// Single letter representation of a direction
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static char DirectionToChar(Direction d)
		{
			switch (d)
			{
				case Direction.North:
					return 'N';
				case Direction.East:
					return 'E';
				case Direction.South:
					return 'S';
				case Direction.West:
					return 'W';
				default:
					throw new Exception("Executing unreachable case!");
			}
		}
		
		/// <summary>
		/// Interprets a char as a direction
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static Direction CharToDirection(char c)
		{
			switch(c)
			{
				case 'N':
				case 'n':
					return Direction.North;				
				case 'E':
				case 'e':
					return Direction.East;					
				case 'S':
				case 's':
					return Direction.South;				
				case 'W':
				case 'w':
					return Direction.West;				
				default:
					string msg = c + " does not indicate valid direction (N/E/S/W)";
					throw new Exception(msg);					
			}			
		}

		/// <summary>
		/// Interprets a char as a direction
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static Direction CharToDirection(char c, bool isLatitude)
		{
			// First interpret the direction char
			Direction d = CharToDirection(c);
			
			// Next test it is valid for latitude or longitude.
			String msg;
			if (isLatitude)
			{
				if (d != Direction.North && d != Direction.South) {
					msg = c + " does not indicate a latitude direction (N/S)";
					throw new Exception(msg);					
				}
			} else
			{
				if (d != Direction.East && d != Direction.West) {
					msg = c + " does not indicate a longitude direction (E/W)";
					throw new Exception(msg);					
				}
			}
			return d;							
		}

		/// <summary>
		/// Constructor from degrees mins secs and dir
		/// </summary>
		/// <param name="deg"></param>
		/// <param name="mins"></param>
		/// <param name="secs"></param>
		/// <param name="dir"></param>
		public GPSCoords(int deg, int mins, double secs, Direction dir)
		{
			// Bounds are inclusive, so 360 degrees and 60 minutes or seconds are accepted.
			if (deg < 0 || deg > 360) 
				throw new Exception("Degrees must be between 0 and 360. Found " + deg + ".");

			if (mins < 0 || mins > 60) 
				throw new Exception("Minutes must be between 0 and  60. Found " + mins + ".");

			if (secs < 0 || secs > 60) 
				throw new Exception("Seconds must be between 0 and  60. Found " + secs + ".");
			
			_degrees = deg;
			_mins = mins;
			_secs = secs;
			_dir = dir;
		}
		
		/// <summary>
		/// Constructor from degreees decimal (double representation)
		/// It cannot be done with int due to ambiguity with above constructor
		/// and meaning of the second param.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="IsLatitude"></param>
		public GPSCoords(double val, bool IsLatitude)
		{
			// Zero counts as South or West; the sign is kept only in the direction, and the
			// magnitude goes into degrees, minutes and seconds.
			_dir = (IsLatitude) ? ((val>0)?Direction.North:Direction.South):((val>0)?Direction.East:Direction.West); 			
			
			// Works in whole seconds of arc: 10.5 gives 37800 s, so seconds 0, minutes 630 % 60 =
			// 0, degrees (630-0)/60 = 10... with 10.51: 37836 s, seconds 36, minutes 630 % 60 =
			// 30? No: 37800/60 = 630, minutes 630 % 60 = 30, degrees 600/60 = 10.
			double minsdec = Math.Abs(val * 3600.0);
			double rest = minsdec % 60.0;
			_secs = rest;
			minsdec -= rest;
			double degsdec = minsdec / 60.0;
			_mins = (int)degsdec % 60;
			degsdec = degsdec - _mins;
			_degrees= (int)degsdec / 60;
		}
		
		public int degrees
		{
			get { return _degrees; }
		}
		
		public int mins
		{
			get { return _mins; }
		}
		
		public double secs
		{
			get { return _secs; }
		}
		
		public Direction dir
		{
			get { return _dir; }
		}
	
		public GPSCoords DeepCopy()
		{
			// A shallow copy is a full copy here because every field is a value type.
			GPSCoords cthis = this.MemberwiseClone() as GPSCoords;
			return cthis;
		}

		public double AsDouble()
		{			
			// South and West make the value negative, so AsDouble is the signed decimal-degree
			// form of the constructor input.
			int multipl = (dir == Direction.North || dir == Direction.East) ? 1 : (-1);
			double l = multipl * (degrees + (mins / 60.0) + (secs / 3600.0));
			return l;
		}
		
		public string AsString()
		{
			string result = 
				string.Format("{0}°{1}'{2:#.##}\"{3}",
				degrees, mins, secs, DirectionToChar(dir));
			return result;
		}
		
	}
}
