/*
 * Contract between the VAS and an autopilot back end, implemented by Ap04Layer: Start comes first,
 * ListenAP receives until Stop, and each other member turns one request into autopilot commands.
 */
using VirtualAutopilotInterface;
using USAL;
using Marea.Proprietary.AP04GCS02;

namespace VirtualAutopilot
{
    interface IAutopilot
    {
        void Start(VirtualAutopilotService VAS);

        void ListenAP();

        int SendWP(Waypoint wp);

        void SendRWY(Runway rwy);

        void ASKState();

        void ChangeState(VasStates state);

        void ManualNavigation(SetDeflecSurfCont deflecSurfCont);

        void ClearAllWP();

        void RemoveWP(USAL.id_wp WP_id);

        void SendIAS(float ias);

        void SendALT(float alt);

        void SendBRG(float brg);

        void Stop();
        

    }
}
