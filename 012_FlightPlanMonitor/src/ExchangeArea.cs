/*
 * Shared state for the monitor's pages. One lazily created instance holds the service, the
 * container, the map screen, the latest telemetry, each page's selections and the delegates that
 * pages register for acknowledgements. Telemetry values are stored by name, acknowledgement codes
 * go to one delegate chosen by their hundreds digit, and alarms are queued and handed out oldest
 * first as PhotoInfo objects. The container is not assigned here, so it must be set before the
 * subscribe methods are used.
 */
using System;
using System.Collections.Generic;
using Marea;
using RTDPInterface;
using FlightPlanManagerInterface;
using IcarusControls.WPF.MapControl;
using FlightPlan;

namespace FlightPlanMonitor
{
	public class ExchangeArea
	{
        public const string UAV_PLATE = "ECEPL";
        /// <summary>
        /// Grows by one for each PhotoInfo handed out, so each one gets a distinct name.
        /// </summary>
        private int alarmCounter = 0;
        public FlightPlanMonitorService service;
        public IServiceContainer container;
        public MapScreen FPMoMapScreen;
		public UavTelemetry telemetry;

        //Updater Page
        public SetCondition UP_CurrentCondition;
        public FlightPlanMapControlLayer Up_updateLayer;
        
        public Dictionary<string, LegTemplate> Up_CurrentUpdates;
        public string Up_CurrentUpdate;

		//FlightPlanPage
        public FlightPlan.FlightPlan FP_CurrentFlightPlan;
        public FlightPlan.Leg FP_CurrentLegSelected;
        public LegTemplate FP_CurrentTemplateSelected;
        public FlightPlanMapControlLayer FP_flightPlanLayer;

		//FlightPlanControlPage
		public FlightPlanManagerACK FlightPlanXMLStatus;
		public FlightPlanManagerACK WPGenerationStatus;
		public FlightPlanManagerACK UpdateStatus;
		public FlightPlanManagerACK SetConditionResults;
		public FlightPlanManagerACK GoToLegResults;
		public FlightPlanManagerACK SkipResults;
		public CurrentLeg currentLeg;

        protected static ExchangeArea instance=null;

        public event NewLegSelected NewLegSelectedEvent;

        public List<HotSpotAlarm> alarmlist = new List<HotSpotAlarm>();
		private ExchangeArea()
		{
             this.service = new FlightPlanMonitorService();
             FPMoMapScreen = new MapScreen();
             this.Up_CurrentUpdates = new Dictionary<string, LegTemplate>();

		}
        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards, so
        /// every page shares its fields and delegates.
        /// </summary>
        public static ExchangeArea getInstance()
        {
            if (instance == null)
                instance = new ExchangeArea();
            lock (instance)
            {
                return instance;
            }
        }
        public void AddNewAlarm(HotSpotAlarm alarm)
        {
            this.alarmlist.Add(alarm);
        }
        /// <summary>
        /// Removes the oldest queued alarm and wraps it in a PhotoInfo named "Alarma" plus the
        /// counter: the first call gives "Alarma0" and the next gives "Alarma1". Returns null when
        /// the queue is empty.
        /// </summary>
        public PhotoInfo GetPhotoInfo()
        {
            if (this.alarmlist.Count > 0)
            {
                PhotoInfo foto = new PhotoInfo("Alarma"+this.alarmCounter.ToString(),this.alarmlist[0]);
                alarmCounter++;
                this.alarmlist.RemoveAt(0);
                return foto;         
            }
            else return null;
        }

		/// <summary>
		/// The second dot-separated part of id picks the field, so "ECEPL.uavspeed" sets UavSpeed.
		/// Other names are ignored, and an id without a dot throws IndexOutOfRangeException. A
		/// value of the wrong type is stored as null by the as-cast.
		/// </summary>
		public void AddUavTelemetry(string id, object value)
		{
			string[] index;
			lock (this)
			{
				index=id.Split('.');
				
				if(this.telemetry==null)
				{
					this.telemetry=new UavTelemetry();
				}
				
				switch(index[1])
				{
					case "uavposition":
					this.telemetry.UavPosition=value as USAL.Position;
					break;
					case "uavacceleration":
					this.telemetry.UavAcceleration=value as USAL.Acceleration;
					break;
					case "uavangles":
					this.telemetry.UavAngles=value as USAL.Angles;
					break;
					case "uavrateturn":
					this.telemetry.UavRateTurn=value as USAL.RateTurn;
					break;
					case "uavspeed":
					this.telemetry.UavSpeed=value as USAL.Speed;
					break;
					}

			}

		}
        /// <summary>
        /// Invoke all event suscribe to FPManager ACK Topic
        /// </summary>
        /// <param name="code"></param>
        public void RecivedFPManagerACK(Int32 code)
        {
			// Integer division keeps the hundreds digit: 205 gives 2 and goes to
			// WPGenerationStatus. Codes under 100 or from 700 up are dropped, and so are codes
			// whose delegate is null.
			switch(code/100)
			{
			case 1:
			if(this.FlightPlanXMLStatus!=null)
				this.FlightPlanXMLStatus.Invoke(code);
			break;
			case 2:
			if(this.WPGenerationStatus!=null)
				this.WPGenerationStatus.Invoke(code);
			break;
			case 3:
			if(this.UpdateStatus!=null)
				this.UpdateStatus.Invoke(code);
			break;
			case 4:
			if(this.SetConditionResults!=null)
				this.SetConditionResults.Invoke(code);
			break;
			case 5:
			if(this.GoToLegResults!=null)
				this.GoToLegResults.Invoke(code);
			break;
			case 6:
			if(this.SkipResults!=null)
				this.SkipResults.Invoke(code);
			break;
			}

        }
		public void CurrentLeg(LegId legId)
		{
			if(this.currentLeg!=null)
				this.currentLeg.Invoke(legId);
		}


		#region Exchange Area Suscribe Variables and Events
		/// <summary>
		/// Prefixes the name, so "uavposition" is subscribed as "ECEPL.uavposition".
		/// </summary>
		public void SubscribeVariable(string variable)
		{
			this.container.SubscribeVariable(UAV_PLATE + "."+variable, this.service);
		}
		public void SubscribeEvent(string e)
		{
			this.container.SubscribeEvent(UAV_PLATE + "."+e, this.service);
		}
		#endregion
		public void FireNewLegSelectedEvent(string id)
		{
			if(NewLegSelectedEvent!=null)
				NewLegSelectedEvent(id);
		}
	}
	
}
