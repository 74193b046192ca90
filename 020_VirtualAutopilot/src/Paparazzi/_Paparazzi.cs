/*
 * Connects the virtual autopilot service to a Paparazzi autopilot. Start must run first: it stores
 * the service and opens the network stream that ListenAP hands to the reading area. Stop closes
 * the shared connection. SendWP maps each service waypoint id onto one of three autopilot slots
 * and sends it as a tab-separated line. ChangeState records the requested state in the shared
 * state manager, then either handles that state on the service side or forwards it to PpzStates,
 * depending on the responsibility flags in the shared settings.
 */
using System;
using System.Net.Sockets;
using System.Globalization;
using VirtualAutopilot.Rover;
using System.Windows.Forms;
using USAL;
using Marea;
using VirtualAutopilot.VASStatesImplementation;
using VirtualAutopilotInterface;


namespace VirtualAutopilot.Paparazzi
{
	class _Paparazzi: IAutopilot
	{
	    private Connections con = Connections.getInstance();
        private  GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
		private   _ReadingArea ReadingArea = new _ReadingArea();
        private PaparazziStates PpzStates =new PaparazziStates();
		protected VirtualAutopilotService VAS;
        /// <summary>
        /// Only three waypoint slots exist, so a fourth SendWP returns 0 while all three are taken.
        /// </summary>
        private ListAP listAP = new ListAP(3);
        private NetworkStream PpzData;
	
		public void Start(VirtualAutopilotService VAS)
		{
			this.VAS = VAS;
            // ListenAP reads from this stream, so calling it before Start passes a null stream.
            PpzData = con.connectPaparazzi();
		}
        
		//Start listening AP messages
		public void ListenAP()
		{
            ReadingArea.Read(PpzData, listAP, VAS); 
		}
		
		public int SendWP(USAL.Waypoint wp)
		{
            if (!listAP.IsFull())
            {
                // The returned slot index, 0 to 2, becomes the waypoint number in the message.
                // IsFull was checked just before this, so Add finds a free slot here.
                int id_wp_AP1 = listAP.Add(wp.id);
                // Latitude and longitude are converted from radians to degrees: 0.5236 rad times
                // 360 over 2π gives about 30.0. Altitude is sent unchanged. InvariantCulture keeps
                // '.' as the decimal point whatever the local culture is.
                string message_to_ppz_WP = string.Format(CultureInfo.InvariantCulture, "N\t{0}\t{1}\t{2}\t{3}\n", id_wp_AP1, wp.latitude * 360 / (2 * Math.PI), wp.longitude * 360 / (2 * Math.PI), wp.altitude);

                con.sendPaparazzi(message_to_ppz_WP);

                // 1 means the waypoint was sent; 0 means all slots were taken and nothing was
                // sent.
                return 1;
            }
            else
            {
                return 0;//AP queue is full
            }
		}
       
		public void SendRWY(USAL.Runway rwy)
		{
		}
		
		public void ASKState()
		{
		}
		
		public void ManualNavigation(SetDeflecSurfCont deflecSurfCont)
		{
			Parameters param = GlobalArea_VAS.getInstance().parameters;
			
			Publisher pub = Publisher.getInstance();
			// Republishes the airspeed held in the shared parameters.
			pub.Airspeed();
			
		}
		
		
		public void Stop()
		{
			// Closes the shared Connections singleton, the same object that every other
			// Connections.getInstance caller holds.
			con.Close();
		}

		public void ClearAllWP()
		{
		}
		
		public void RemoveWP(id_wp WP_id)
		{
		}
		
				
		public void SendIAS(float ias)
		{
		}
		
		
		public void SendALT(float alt)
		{
		}
		
		
		public void SendBRG(float brg)
		{
		}
		
		public void ChangeState(VirtualAutopilotInterface.VasStates State)
		{
			// NextState is set before the switch, so it changes for every state type, including
			// cases that do nothing further.
			GlobalArea_VAS.getInstance().vas_States_Manager.NextState= State.GetVasStateType();
            
            
			// In most cases, when the flag for a state is true the service handles that state
			// itself, usually by publishing it as the current state, and when the flag is false
			// the matching PpzStates command goes to the autopilot. Directed is the exception: it
			// calls PpzStates only when its flag is true.
			switch(State.GetVasStateType())
			{


				case VirtualAutopilotInterface.VasStateType.Auto_Land:
					if(globalArea_VAS.vassettings.statesResponsabilities.Auto_Land_Responsibility==true)
					{

					}
					else
					{
						PpzStates.LAND();
					}	
					break;



				case VirtualAutopilotInterface.VasStateType.Auto_Take_Off:

					if(globalArea_VAS.vassettings.statesResponsabilities.Auto_Take_Off_Responsibility==true)
					{
						
					}
					else
					{
						PpzStates.TAKEOFF();
					}
					break;

				case VirtualAutopilotInterface.VasStateType.Auto_Taxi:
					if(globalArea_VAS.vassettings.statesResponsabilities.Auto_Taxi_Responsibility==true)
					{
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Auto_Taxi, null));
					}
					else
					{
						PpzStates.TAXI();
					}
                    
					break;
				
                case VirtualAutopilotInterface.VasStateType.Configure_Check:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Confiure_Check_Responsibility == true)
                    {
                        this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Configure_Check, null));
                    }
                    else
                    {
                        PpzStates.CONFIGURE_CHECK();
                    }
                    break;


                case VirtualAutopilotInterface.VasStateType.Directed:
					if(globalArea_VAS.vassettings.statesResponsabilities.Directed_Responsibility==true)
					{
                        PpzStates.DIRECTED();
                    }
					else
					{
					}
					
					break;

				// With the flag on, a new Hold is built and Run_Hold is called in place of
				// publishing the state.
				case VirtualAutopilotInterface.VasStateType.Hold_At:
					if(globalArea_VAS.vassettings.statesResponsabilities.Hold_Responsibility==true)
					{
                        Hold hold = new Hold();
                        hold.Run_Hold();
					}
					else
					{
                        PpzStates.HOLD_AT();
					}
					break;


				case VirtualAutopilotInterface.VasStateType.Land_Abort:
					if(globalArea_VAS.vassettings.statesResponsabilities.Land_Abort_Responsibility==true)
					{
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Land_Abort, null));
					}
					else
					{
						PpzStates.LAND_ABORT();
					}
					break;




				// Land pattern maps to the autopilot's approach command.
				case VirtualAutopilotInterface.VasStateType.Land_Pattern:
					if(globalArea_VAS.vassettings.statesResponsabilities.Land_Pattern_Responsibility==true)
					{
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Land_Pattern, null));
					}
					else
					{
                        PpzStates.APPROACH();
					}
					break;
				case VirtualAutopilotInterface.VasStateType.Manual:
					if(globalArea_VAS.vassettings.statesResponsabilities.Manual_Responsibility==true)
					{
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Manual, null));
					}
					else
					{
					}
					
					break;
			
				// Manual land, manual navigation and manual take-off reuse the LAND, WAYPOINT_NAV
				// and TAKEOFF commands when the flag is off.
				case VirtualAutopilotInterface.VasStateType.Manual_Land:
					if(globalArea_VAS.vassettings.statesResponsabilities.Manual_Land_Responsibility==true)
					{
					}
					else
					{
                        PpzStates.LAND();
					}
					break;
				case VirtualAutopilotInterface.VasStateType.Manual_Navitagion:
					if(globalArea_VAS.vassettings.statesResponsabilities.Manual_Navitagion_Responsibility==true)
					{
					}
					else
					{
                        PpzStates.WAYPOINT_NAV();
					}
					break;

				case VirtualAutopilotInterface.VasStateType.Manual_Take_Off:
					if(globalArea_VAS.vassettings.statesResponsabilities.Manual_Take_Off_Responsibility==true)
					{
					}
					else
					{
                        PpzStates.TAKEOFF();
					}
					break;

				case VirtualAutopilotInterface.VasStateType.Manual_Taxi:
					if(globalArea_VAS.vassettings.statesResponsabilities.Manual_Taxi_Responsibility==true)
					{
						ManualTaxi manTaxi = new ManualTaxi();
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Manual_Taxi, null));
					}
					else
					{
                        PpzStates.TAXI();
					}
					break;

				case VirtualAutopilotInterface.VasStateType.Parking_Check:
					if(globalArea_VAS.vassettings.statesResponsabilities.Parking_Responsibility==true)
					{
						this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Parking_Check, null));
					}
					else
					{
                        PpzStates.PARKING_CHECK();
					}
					
					break;

				// For Safe_Hold, Safe_Land, Safe_Reaction and Stop, the state is published as
				// current after the if whatever the flag is, and no PpzStates command is sent.
				case VirtualAutopilotInterface.VasStateType.Safe_Hold:
					if(globalArea_VAS.vassettings.statesResponsabilities.Safe_Hold_Responsibility==true)
					{

					}
					else
					{
					}
					this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Safe_Hold, null));
					break;


				case VirtualAutopilotInterface.VasStateType.Safe_Land:
					if(globalArea_VAS.vassettings.statesResponsabilities.Safe_Land_Responsibility==true)
					{
					}
					else
					{
					}
					this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Safe_Land, null));
					break;
				case VirtualAutopilotInterface.VasStateType.Safe_Reaction:
					if(globalArea_VAS.vassettings.statesResponsabilities.Safe_Reaction_Responsibility==true)
					{
						
					}
					else
					{
					}
					
					this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Safe_Reaction, null));
					break;

				// Safe_Return sends nothing and publishes nothing, so only NextState records it.
				case VirtualAutopilotInterface.VasStateType.Safe_Return:
					if(globalArea_VAS.vassettings.statesResponsabilities.Safe_Return_Responsibility==true)
					{

						
					}
					else
					{
					}
					break;

				case VirtualAutopilotInterface.VasStateType.Stop:
					if(globalArea_VAS.vassettings.statesResponsabilities.Stop_Responsibility==true)
					{
					}
					else
					{
					}
					this.VAS.publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.Stop, null));
					break;

				case VirtualAutopilotInterface.VasStateType.Waypoint_Navigation:
					if(globalArea_VAS.vassettings.statesResponsabilities.Waypoint_Navigation_Responsibility==true)
					{
					}
					else
					{
						PpzStates.WAYPOINT_NAV();
					}
					break;
                default:
                    break;
			}
		}
		
		
	}	
}//namespace
