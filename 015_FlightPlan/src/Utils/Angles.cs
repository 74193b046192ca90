/*
 * Converts between degrees and radians and does heading arithmetic in degrees.
 */
using System;

namespace Utils
{
	/// <summary>
	/// Summary description for Angles.
	/// </summary>
	public static class Angles
	{
		public static double DegToRad(double angle)
		{
			return angle * Math.PI / 180.0;
		}
		
		public static double RadToDeg(double angle)
		{
			return angle * 180.0 / Math.PI;
		}
		
		public static double Normalize(double angle)
		{
			// 300 mod 360 = 300
			// -20 --> 340
			// -400 --> (-400 % 360) + 360 = (-40) + 360 = 320 
			angle = angle % 360.0;
			// Zero also maps to 360, so results lie in (0, 360]. For example, 720 becomes 0 and
			// then 360.
			if (angle <= 0) angle += 360.0;
			return angle;
		}

		/// <summary>
		/// Gives the turn amount from orig to dest in the chosen direction. For orig 350 and dest
		/// 10, turning right gives 20 and turning left gives 340. Equal headings give 0.
		/// </summary>
		public static double AbsDistance(double orig, double dest, bool turnLeft)
		{
			orig = Normalize(orig);
			dest = Normalize(dest);
			double d = 0.0;
						
			if (turnLeft) 
			{
				if (dest <= orig) 
					d = orig - dest;
				else d = 360.0 - (dest - orig);				
			} else 
			{
				if (dest >= orig) 
					d = dest - orig;
				else 
					d = 360.0 - (orig - dest);				
			} 

			return d;
		}
		
		public static double Distance(double orig, double dest)
		{
			// Canonical form for angles
			orig = Normalize(orig);
			dest = Normalize(dest);			
			// Gives the clockwise difference. Because Normalize maps 0 to 360, equal headings give
			// 360 rather than 0.
			return Normalize(dest-orig);			
		}		
		
		public static double ArcLength(double angle, double r)
		{
			return DegToRad(angle) * r;
		}				
	}
}
