using USAL;

namespace VirtualAutopilot.VASStatesImplementation
{
    /// <summary>
    /// Queues four HOLD waypoints with ids 0 to 3 around the UAV's current position and then
    /// switches the autopilot to AUTOMATIC.
    /// </summary>
    class Hold
    {
        private IAutopilot ap = GlobalArea_VAS.getInstance().autopilot;
        private Parameters param = GlobalArea_VAS.getInstance().parameters;
        private WPAdministrator adminwp = new WPAdministrator();
        private AP04States ap04states = new AP04States();
        /// <summary>
        /// In metres. Every offset is half of this, so with the default of 5000 each step is 2500
        /// m.
        /// </summary>
        private float distance_for_wps = 5000;
      
        public Hold()
        { 
        
        }

        /// <summary>
        /// Each waypoint is the UAV position moved 2500 m along or against the heading, then 2500 m
        /// to the side. The result is the corners of a 5000 m square centred on the UAV.
        /// </summary>
        public void Run_Hold()
        {

            double Wp1Lat, Wp1Lon, Wp2Lat, Wp2Lon, Wp3Lat, Wp3Lon;
            double return_azi1;
            double YawValue = param.uavAngles.Yaw;
            double UavLat = param.uavPosition.Latitude, UavLon = param.uavPosition.Longitude;
            float UavAltitude = param.uavPosition.Altitude;
            float AirSpeed =param.newAirSpeed.True_speed;
            
            //wp inicial y punto medio de hold
 
            Geodesy.geo_direct_wgs_84(0, UavLat, UavLon, YawValue, this.distance_for_wps/2, out Wp1Lat, out Wp1Lon, out return_azi1);  

             // primer waypoint hold
             Wp1Lat = Wp1Lat; Wp1Lon = Wp1Lon;
            // el raw_distance_for_wps / 2 parece inutil, pero es por si luego quiero sacar el degtorad (simplifica codigo)
            Geodesy.geo_direct_wgs_84(0, Wp1Lat, Wp1Lon, YawValue + 90, this.distance_for_wps / 2, out Wp1Lat, out Wp1Lon, out return_azi1);
            // Id 0 lies 2500 m ahead and 2500 m to the right of the heading.
            adminwp.AddWP(new Waypoint(new id_wp(0, GlobalArea_VAS.getInstance().ID_reserved.id_leg, GlobalArea_VAS.getInstance().ID_reserved.id_stage), Wp1Lat, Wp1Lon, UavAltitude, AirSpeed)); //este waypoint estará en el punto medio del primer tramo, y en dirección perpendicular con respecto al uav

            //wp 2
            Geodesy.geo_direct_wgs_84(0, UavLat, UavLon, YawValue + 180, this.distance_for_wps / 2, out Wp1Lat, out Wp1Lon, out return_azi1);  
             Wp2Lat = Wp1Lat; Wp2Lon = Wp1Lon;
            Geodesy.geo_direct_wgs_84(0, Wp2Lat, Wp2Lon, YawValue + 90, this.distance_for_wps / 2, out Wp2Lat, out Wp2Lon, out return_azi1);

            adminwp.AddWP(new Waypoint(new id_wp(1, GlobalArea_VAS.getInstance().ID_reserved.id_leg, GlobalArea_VAS.getInstance().ID_reserved.id_stage), Wp2Lat, Wp2Lon, UavAltitude, AirSpeed));

            //WP target

            Geodesy.geo_direct_wgs_84(0, UavLat, UavLon, YawValue + 180, this.distance_for_wps / 2, out Wp1Lat, out Wp1Lon, out return_azi1);
            Wp3Lat = Wp1Lat; Wp3Lon = Wp1Lon;
            Geodesy.geo_direct_wgs_84(0, Wp3Lat, Wp3Lon, YawValue - 90, this.distance_for_wps / 2, out Wp3Lat, out Wp3Lon, out return_azi1);
            adminwp.AddWP(new Waypoint(new id_wp(2, GlobalArea_VAS.getInstance().ID_reserved.id_leg, GlobalArea_VAS.getInstance().ID_reserved.id_stage), Wp3Lat, Wp3Lon, UavAltitude, AirSpeed));


            //Wp1----------------uav--
            Geodesy.geo_direct_wgs_84(0, UavLat, UavLon, YawValue, this.distance_for_wps/2, out Wp1Lat, out Wp1Lon, out return_azi1);  
            
            Wp3Lat = Wp1Lat; Wp3Lon = Wp1Lon;
            Geodesy.geo_direct_wgs_84(0, Wp3Lat, Wp3Lon, YawValue - 90, this.distance_for_wps / 2, out Wp3Lat, out Wp3Lon, out return_azi1);




            adminwp.AddWP(new Waypoint(new id_wp(3, GlobalArea_VAS.getInstance().ID_reserved.id_leg, GlobalArea_VAS.getInstance().ID_reserved.id_stage), Wp3Lat, Wp3Lon, UavAltitude, AirSpeed));



            //no lo he implementado con la Nav queue porque me interesa si ya estoy en HOLD algun error de IDs no me pueda dejar
            //en un estado el sistema de forma que no salga y me quedo atrapado ida y vuelta HOLD en un loop infinito
            // simplemente si ya estoy en Hold, se me olvidan los antiguos WPs y me inicio uno nuevo a las coordenadas del UAV
            // en ese momento.
            ap04states.AUTOMATIC();
        


        }
    }
}
