using System.IO;
using USAL;


namespace CompactVAS
{
    class GlobalArea
    {
        #region Atributos
        public TextWriter telemetrywriter;
        public TextReader telemetryreader;
        public Waypoint_Queue FPqueue = new Waypoint_Queue();
        public int VASoperationalMode;
        public Connections connections;
        public ToFGParameters ToFGparameters;
        public int AutoWPIndex;
        public double latitude, longitude, altitude;
        public float roll, pitch, yaw;
        public Waypoint current_waypoint;   //Waypoint destino actual
        public double distance_toDestWP;
        #endregion Atributos

        //Patrón de diseño Singleton: Sólo un objeto GlobalArea en toda la aplicaciòn
        protected static GlobalArea instance;

        private GlobalArea()        //Constructor privado
        {
            VASoperationalMode = 0;
            connections = new Connections();
            // -999 marks "no data received yet" for position and attitude.
            latitude = longitude = altitude = -999;     //Inicializar en coordenadas fuera del intervalo válido
            roll = pitch = yaw = -999;
            AutoWPIndex = -1;    //No hay WP activos
            // The parameterless constructor leaves ready false.
            ToFGparameters = new ToFGParameters();
            this.FPqueue = new Waypoint_Queue();
            this.current_waypoint = new Waypoint();
            // -999 means no distance has been computed yet.
            this.distance_toDestWP = -999;
        }

        public static GlobalArea getInstance()
        {
            // The instance is created on the first call and reused afterwards.
            if (instance == null) //Si es nulo, crearlo
                instance = new GlobalArea();

            return instance;
        }
    }
}
