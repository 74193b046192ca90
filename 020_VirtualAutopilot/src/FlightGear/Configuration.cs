/*
 * Holds the simulator's startup settings in one lazily built instance and turns them into a
 * command line. The constructor reads FlightGear.config. Its first line picks a ground or airborne
 * start, and the defaults for that start are seeded. Each later "key value" line then overrides a
 * seeded key or sets the executable path. GetConfig formats the non-null settings as double-dash
 * options and appends two UDP generic sockets built from the port settings.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace VirtualAutopilot.FlightGear
{
    public class Configuration
    {
        private static readonly log4net.ILog log = 
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public enum OriginState { ONGROUND, AIR };

        // **************** VARIABLES MIEMBRO ****************
        protected static Configuration instance;
        // pares (clave, valor) que contienen todos los parametros
        // configurables de FlightGear
        private Dictionary<String,String> settings;
        /// <summary>
        /// When the first line names neither mode, this field keeps its default, ONGROUND, so an
        /// unrecognised first line still gets the ground defaults.
        /// </summary>
        private OriginState origState;
        /// <summary>
        /// Stays empty unless the file has an "exe-path" line.
        /// </summary>
        private String fgExePath = String.Empty;


        // **************** CONSTRUCTOR ****************
        private Configuration()
        {
            // The file is opened relative to the working directory. If the file is missing, the
            // constructor throws before instance is assigned, so the next GetInstance call tries
            // again.
            System.IO.StreamReader sr = new System.IO.StreamReader("FlightGear.config");

            // la primera linea del fichero de configuracion ha contener
            // el origen del estado (dentro o fuera del aire)
            string line = sr.ReadLine();
            // The first line is split on single spaces and its second word is tested; for example,
            // "origin AIR" selects AIR. A first line with no space gives a one-element array, so
            // the [1] index throws.
            char[] separator = new char[] { (char)' ' };
            if (line.Split(separator)[1] == "ONGROUND")
                origState = OriginState.ONGROUND;
            else if (line.Split(separator)[1] == "AIR")
                origState = OriginState.AIR;
            else
                log.Warn("Default configuration not recognized. Using ONGROUND default conf.");


            // valores por defecto
            settings = new Dictionary<string, string>();
            // arrancamos FG en un estado normal
            settings.Add("telemetry-port", "5506");
            settings.Add("autopilot-port", "5500");
            settings.Add("fg-ip", "127.0.0.1");
            settings.Add("fg-root", "c:\\PROGRA~1\\FlightGear\\data");
            settings.Add("fg-scenery", "c:\\PROGRA~1\\FlightGear\\data\\Scenery;c:\\PROGRA~1\\FlightGear\\scenery");
            settings.Add("aircraft", "j3cub");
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
            settings.Add("fdm", null);              // FlightModel
            settings.Add("aero-model", null);
            settings.Add("wind", "0@0");
            settings.Add("turbulence", "0.0");

            // Only one branch runs, so "airport" is added once; adding a key twice would throw. An
            // AIR start also seeds position, speed and engine keys, many of them null.
            if (origState == OriginState.ONGROUND)
            {
                settings.Add("airport", "LEBL");
                settings.Add("runway", "25R");
            }
            else if (origState == OriginState.AIR)
            {
                settings.Add("airport", "LEBL");
                settings.Add("vor", null);
                settings.Add("ndb", null);
                settings.Add("fix", null);
                settings.Add("airport-id", null);
                settings.Add("offset-distance", null);
                settings.Add("offset-azimuth", null);
                settings.Add("lon", "2");
                settings.Add("lat", "42");
                settings.Add("altitude", "10000");
                settings.Add("heading", null);
                settings.Add("roll", null);         // fuselage inclination
                settings.Add("pitch", null);        // pitch angle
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
            settings.Add("callsign", null);
            settings.Add("multiplay", null); 
            settings.Add("real-weather-fetch", null); 
            settings.Add("random-wind", null);
            settings.Add("log-level", "alert");
            


            // Only the first two words of each line count, so a value containing a space is cut at
            // that space, and a line with no space throws on param[1].
            while((line = sr.ReadLine()) != null)
            {
                string[] param = line.Split(separator);
                // Remove succeeds only for seeded keys, so the file can change defaults but not
                // add options; for example, "aircraft c172" replaces j3cub. A key from the other
                // start mode, such as "lat" in a ground start, goes to the warning branch instead.
                if (settings.Remove(param[0]))
                {
                    settings.Add(param[0], param[1]);
                }
                else
                {
                    if (param[0] == "exe-path")
                        fgExePath = param[1];
                    else
                        log.Warn(param[0] + " config parameter no recognized. IGNORED");
                }
            }

            // Runs after the overrides, so it warns only about keys that are still null, which
            // GetConfig will then leave out.
            CheckConfig();
        }


        // **************** METODOS PUBLICOS ****************
        // para asegurarse de obtener la unica instancia de la configuracion
        public static Configuration GetInstance()
        {
            // The first call reads the file; later calls return the same object, so edits made to
            // the file afterwards are not seen.
            if (instance == null)
                instance = new Configuration();
            return instance;
        }

        void CheckConfig()
        {
            foreach (KeyValuePair<string, string> s in settings)
            {
                if (s.Value == null)
                    log.Warn(s.Key + " not configured properly. IGNORED");
            }
        }

        public int GetTelemetryPort()
        {
            // The value is parsed on every call, so a non-numeric override throws FormatException
            // here and again in GetConfig.
            return int.Parse(settings["telemetry-port"]);
        }

        public int GetAutopilotPort()
        {
            return int.Parse(settings["autopilot-port"]);
        }

        public IPAddress GetFgIpAddress()
        {
            return IPAddress.Parse(settings["fg-ip"]);
        }

        /// <summary>
        /// Returns absolute path of FlightGear executable
        /// </summary>
        /// <returns></returns>
        public string GetExePath()
        {
            return fgExePath;
        }


        /// <summary>
        /// Formats all params for FlightGear process
        /// </summary>
        /// <returns>FG startup configuration</returns>
        public string GetConfig()
        {
            // construccion de la configuracion al formato FlightGear
            String conf = String.Empty;     // no hay conf inicial
            foreach (KeyValuePair<string, string> s in settings)
            {
                // The ports and fg-ip are not simulator options, and null values mean unset, so
                // both kinds are skipped rather than written.
                if ((s.Key == "telemetry-port") | (s.Key == "autopilot-port") | 
                    (s.Key == "fg-ip"))         // sin estos parametros
                    continue;
                if (s.Value == null)            // si no esta configurado, salta
                    continue;

                // por algun motivo, algunos parametros han de ir invertidos
                // ej:      --shading=flat, --fog-disable
                if ((s.Key == "fog") | (s.Key == "shading")
                    | (s.Key == "units"))
                    conf += "--" + s.Key + "-" + s.Value + " ";
                else
                {
                    // For keys other than fog, shading and units, an enable or disable value comes
                    // first; for example, sound=disable gives --disable-sound. Any other value is
                    // assigned, so aircraft=j3cub gives --aircraft=j3cub. The three keys tested
                    // above instead give --fog-disable, --shading-flat and --units-feet.
                    if ((s.Value != "disable") & (s.Value != "enable"))
                        conf += "--" + s.Key + "=" + s.Value + " ";
                    else
                        conf += "--" + s.Value + "-" + s.Key + " ";
                }
            }
            // These sockets are added last and always use localhost, not fg-ip. With the default
            // ports this gives --generic=socket,out,20,localhost,5506,udp,telemetry.
            conf += "--generic=socket,out,20,localhost," +
                int.Parse(settings["telemetry-port"]) + ",udp,telemetry ";
            conf += "--generic=socket,in,20,localhost," +
                int.Parse(settings["autopilot-port"]) + ",udp,autopilot";

            return conf;
        }
    }

}
