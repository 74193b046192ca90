using USAL;
using VirtualAutopilotInterface;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// Interface that has all the needed methods for a simulator. For now,
    /// it supports only FlightGear.
    /// </summary>
    interface IAutopilot
	{
		/// <summary>
		/// Start receives the hosting service; SendWP returns an int whose meaning the
		/// implementation defines.
		/// </summary>
		void Start(VirtualAutopilotLiteService VAS);
        void ListenAP();
        int SendWP(Waypoint wp);
        void SendRWY(Runway rwy);
        void ASKState();
        void ChangeState(VasStates state);
        void ManualNavigation(SetDeflecSurfCont deflecSurfCont);
        void ClearAllWP();
        void RemoveWP(id_wp WP_id);
        void SendIAS(float ias); 
        void SendALT(float alt); 
        void SendBRG(float brg);
        void Stop();
	}
}
