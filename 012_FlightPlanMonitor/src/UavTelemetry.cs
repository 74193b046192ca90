/*
 * Holds the latest UAV attitude, acceleration, turn rate, position, speed and air speed behind
 * plain get/set properties. The constructor starts each of them at zero, so they have values
 * before any update arrives. ExchangeArea.AddUavTelemetry replaces five of them by name; AirSpeed
 * and ID change only through their own setters.
 */
using System;
using USAL;

namespace FlightPlanMonitor
{
	public class UavTelemetry
    {
        private string id = String.Empty;
		private USAL.Angles uavAngles;
        private USAL.Acceleration uavAcceleration;
        private USAL.RateTurn uavRateTurn;
        private USAL.Position uavPosition;
        private USAL.Speed uavSpeed;
        private USAL.VectorSpeed airSpeed;
		
		public UavTelemetry()
		{
			this.uavAngles=new Angles(0,0,0);
			this.uavAcceleration=new Acceleration(0,0,0);
			this.uavRateTurn=new RateTurn(0,0,0);
			this.uavPosition=new Position(0,0,0,0);
			this.uavSpeed=new Speed(0,0);
			this.airSpeed=new VectorSpeed(0,0,0);
		}

		public USAL.Angles UavAngles 
		{
			get { return uavAngles; }
			set { uavAngles = value; }
		}
		
		public USAL.Acceleration UavAcceleration 
		{
			get { return uavAcceleration; }
			set { uavAcceleration = value; }
		}
		
		public USAL.RateTurn UavRateTurn 
		{
			get { return uavRateTurn; }
			set { uavRateTurn = value; }
		}
		
	
		public USAL.Position UavPosition 
		{
			get { return uavPosition; }
			set { uavPosition = value; }
		}
		

		public USAL.Speed UavSpeed 
		{
			get { return uavSpeed; }
			set { uavSpeed = value; }
		}

		public USAL.VectorSpeed AirSpeed
		{
			get { return airSpeed; }
			set { airSpeed = value; }
		}
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
    }
}
