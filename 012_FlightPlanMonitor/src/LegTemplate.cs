using System;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Handler signature carrying a LegId from FlightPlanManagerInterface.
    /// </summary>
    public delegate void CurrentLeg(FlightPlanManagerInterface.LegId legId);

    /// <summary>
    /// Delegate, a subscribir al que se le dará el status de la actualizacion
    /// </summary>
    /// <param name="code"></param>
    public delegate void FlightPlanManagerACK(int code);
    
    /// <summary>
    /// Template generico de un Leg, para pintar en la GUI
    /// </summary>
    public interface LegTemplate
    {
        event EventHandler NewUpdate;

        string GetUpdateString();

        string LegID { get; }

        string StageID { get; }

    }

    /// <summary>
    /// Raised with the leg id chosen in the update list so the map layer can highlight that leg.
    /// </summary>
    public delegate void NewLegSelected(string id);
}
