// The classes 022 takes from 020's assembly. It is referenced under the alias v020, so that the FlightGear link
// classes compiled here from 020's files (GlobalArea, ToFGParameters) find 022's Connections and FGParameters.
extern alias v020;

global using FMWA = v020::VirtualAutopilot.FMWA;
global using VASSettings = v020::VirtualAutopilot.VASSettings;
global using ListAP = v020::VirtualAutopilot.FlightGear.ListAP;
global using HeadingLocks = v020::VirtualAutopilot.FlightGear.HeadingLocks;
global using AltitudeLocks = v020::VirtualAutopilot.FlightGear.AltitudeLocks;
global using SpeedLocks = v020::VirtualAutopilot.FlightGear.SpeedLocks;
