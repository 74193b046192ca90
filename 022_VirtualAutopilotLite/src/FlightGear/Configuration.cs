/*
 * Builds the FlightGear launch settings once per process. The private constructor reads
 * FlightGear.config: its first line picks a ground or airborne start, and a default table of
 * options is filled, with extra airport or position entries depending on the start mode. Each
 * further "key value" line then overrides a known key or sets the executable path. GetInstance
 * returns the single object, the port and address getters serve the UDP links, and GetConfig turns
 * the table into a command-line argument string.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using log4net;
using System.Reflection;

namespace VirtualAutopilotLite.FlightGear
{
    public class Configuration {

        /// <summary>
        /// ONGROUND is the first member, so origState keeps that value when the first line matches
        /// neither word.
        /// </summary>
        public enum OriginState { ONGROUND, AIR};
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
        protected static Configuration instance;
        private Dictionary<string, string> settings;
        private string fgExePath = String.Empty;
        private OriginState origState;
		
        private Configuration(){
			
            // The path is relative, so the file is looked up in the process's current working
            // directory.
            StreamReader reader = new StreamReader("FlightGear.config");
			
            //Origin state
            string line = reader.ReadLine();
            // The first line needs a space after its first token. A line like "start AIR" selects
            // AIR, while a line with no space makes Split return one element, and indexing [1]
            // throws.
            if (line.Split(' ')[1] == "ONGROUND")
                origState = OriginState.ONGROUND;
            else if (line.Split(' ')[1] == "AIR")
                origState = OriginState.AIR;
            else
                log.Warn("Default configuration not recognized. Using ONGROUND default conf.");

            //Valores de configuracion por defecto.
            settings = new Dictionary<string, string>();
            settings.Add("telemetry-port", "5506");
            settings.Add("autopilot-port", "5500");
            settings.Add("fg-ip", "127.0.0.1");
            settings.Add("fg-root", "c:\\PROGRA~1\\FlightGear\\data");
            settings.Add("fg-scenery", @"c:\PROGRA~1\FlightGear\data\Scenery;c:\PROGRA~1\FlightGear\scenery");
            settings.Add("aircraft", "b1900d");
            settings.Add("control", "keyboard");
            settings.Add("fullscreen", "disable");
            settings.Add("splash-screen", "disable");
            settings.Add("intro-music", "disable");
            settings.Add("mouse-pointer", "disable");
            settings.Add("random-objects", "disable");
            settings.Add("freeze", "disable");
            settings.Add("fuel-freeze", "enable");
            settings.Add("clock-freeze", "disable");
            settings.Add("auto-coordination", "enable");
            settings.Add("units", "feet");
            settings.Add("panel", "enable");
            settings.Add("sound", "disable");
            settings.Add("hud", "enable");
            settings.Add("anti-alias-hud", "enable");
            // A null value marks an option left unset: CheckConfig logs it and GetConfig leaves it
            // out of the arguments, unless the config file supplies a value.
            settings.Add("fdm", null);
            settings.Add("aero-model", null);
            settings.Add("wind", "0@0");
            settings.Add("turbulence", "0.0");

            settings.Add("prop:/autopilot/locks/heading", "HDG");
            settings.Add("prop:/autopilot/locks/speed", "IAS");
            settings.Add("prop:/autopilot/locks/altitude", "ALT");
            // Keys added only in one mode are unknown in the other, so a file line for, say, lat
            // in ground mode is warned about and ignored.
            if (origState == OriginState.ONGROUND)
            {
                settings.Add("airport", "LEZG");
                settings.Add("runway", "17L");
            }
            else if (origState == OriginState.AIR)
            {
                settings.Add("airport", "LEZG");
                settings.Add("vor", null);
                settings.Add("ndb", null);
                settings.Add("fix", null);
                settings.Add("airport-id", null);
                settings.Add("offset-distance", null);
                settings.Add("offset-azimuth", null);

                settings.Add("lon", "1");
                settings.Add("lat", "41");
                settings.Add("altitude", "10000");
                settings.Add("heading", null);
                settings.Add("roll", null);
                settings.Add("pitch", null);
                settings.Add("uBody", null);
                settings.Add("vBody", null);
                settings.Add("wBody", null);
                settings.Add("vc", "100");
                settings.Add("mach", null);
                settings.Add("glidescope", null);
                settings.Add("roc", null);
                settings.Add("prop:bool:/engines/engine/running", "true");
                settings.Add("prop:int:/engines/engine/rpm", "2400");
            }

            settings.Add("bpp", null);
            settings.Add("fog", "disable");
            settings.Add("horizon-effect", "disable");
            settings.Add("enhanced-lighting", "disable");
            settings.Add("season", "summer");
            settings.Add("distance-attenuation", "disable");
            settings.Add("specular-highlight", "disable");
            settings.Add("clouds", "disable");
            settings.Add("clouds3d", "disable");
            settings.Add("fov", null);
            settings.Add("shading", "flat");
            settings.Add("skyblend", "disable");
            settings.Add("textures", "disable");
            settings.Add("wireframe", null);
            settings.Add("geometry", "800x600");
            settings.Add("view-offset", null);
            settings.Add("visibility", null);
            settings.Add("timeofday", null);
            settings.Add("time-match-local", null);
            settings.Add("time-match-real", null);
            settings.Add("callsign", "ecmpb1");
            settings.Add("real-weather-fetch", null);
            settings.Add("random-wind", null);
            settings.Add("log-level", "alert");

            // Only the first two space-separated tokens are used. Anything after a second space is
            // dropped, and a line without a space throws on tokens[1].
            while ((line = reader.ReadLine()) != null)
            {
                string[] tokens = line.Split(' ');
                // Remove returns true for any existing key, including those whose default is null,
                // so the override replaces it; keys outside the table are rejected.
                if(settings.Remove(tokens[0])){
                    settings.Add(tokens[0], tokens[1]);
                }else{
                    if (tokens[0] == "exe-path")
                        fgExePath = tokens[1];
                    else
                        log.Warn(tokens[0] + " config parameter no recognized. IGNORED");
                }
            }

            CheckConfig();
        }

        /// <summary>
        /// Creates the object on the first call, reading the file at that point; later calls return
        /// the same object.
        /// </summary>
        public static Configuration GetInstance() {
            if (instance == null)
                instance = new Configuration();
            return instance;
        }

        //Method that prints status of settings.
        private void CheckConfig() {
            foreach (KeyValuePair<string, string> kvp in settings) {
                if (kvp.Value == null)
                    log.Debug(kvp.Key + " not configured properly. IGNORED");                                                         
            }
        }

        //Methods to get config settings.
        public int GetTelemetryPort() {
            // int.Parse throws FormatException if the file set a non-numeric port.
            return int.Parse(settings["telemetry-port"]);
        }

        public int GetAutopilotPort() {
            return int.Parse(settings["autopilot-port"]);
        }

        public IPAddress GetFgIpAddress() {
            // IPAddress.Parse throws FormatException for a value that is not an address.
            return IPAddress.Parse(settings["fg-ip"]);
        }

        public string GetExePath() {
            return fgExePath;
        }

        //Method to return config arguments string
        public string GetConfig() {
            // Example of the mapping below: aircraft=b1900d gives "--aircraft=b1900d ",
            // sound=disable gives "--disable-sound ", fog=disable gives "--fog-disable ", and a
            // null value adds nothing. Every piece ends with a space, so the result has a trailing
            // space.
            string str = string.Empty;

            foreach (KeyValuePair<string, string> kvp in settings) {
                // Port and address keys are skipped here. The ports are appended below as socket
                // arguments, and fg-ip is not passed.
                if (kvp.Key == "telemetry-port" || kvp.Key == "autopilot-port" || kvp.Key == "fg-ip")
                    continue;
                else if (kvp.Value == null)
                    continue;
                else if (kvp.Key == "fog" || kvp.Key == "shading" || kvp.Key == "units")
                    str = str + "--" + kvp.Key + "-" + (string)kvp.Value + " ";
                else if (kvp.Value != "disable" & kvp.Value != "enable")
                    str = str + "--" + kvp.Key + "=" + (string)kvp.Value + " ";
                else
                    str = str + "--" + (string)kvp.Value + "-" + kvp.Key + " ";
            }

            // Both sockets name localhost rather than the fg-ip setting, and take their ports from
            // the table.
            str = str + "--generic=socket,out,20,localhost," + int.Parse(settings["telemetry-port"]) + ",udp,telemetry ";
            str = str + "--generic=socket,in,20,localhost," + int.Parse(settings["autopilot-port"]) + ",udp,autopilot ";

            return str;
        }
    }
}
