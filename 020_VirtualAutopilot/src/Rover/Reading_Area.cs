/*
 * Receives fixed-layout binary status datagrams from the Rover over UDP and copies position,
 * attitude and airspeed into the shared parameters object. It also tracks which waypoint the Rover
 * is heading to. Listen_Reflection_Arch loops forever on a blocking Receive, so it needs its own
 * thread. For each datagram it first updates the shared state and the current waypoint, then calls
 * the publisher. Waypoint slots in GlobalArea_Rover's listap are indexed by the Rover's own
 * waypoint index.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;

namespace VirtualAutopilot.Rover
{
    class Reading_Area
    {
        //RECEIVING FROM GUNSLINGER
        public UdpClient Input_UDP_Connection; //SOCKET THAT RECEIVES THE DATA IN BYTE FROM GUNSLINGER

        /// <summary>
        /// Receive replaces this array with a new one on every datagram, so its initial size does
        /// not limit datagram length.
        /// </summary>
        byte[] data = new byte[4096]; //ARRAY OF BYTE THAT COMES FROM GUNSLINGER
        
        /// <summary>
        /// Shared parameters object fetched once at construction; the writes below change it for
        /// every other holder of the same object.
        /// </summary>
        Parameters param = GlobalArea_VAS.getInstance().parameters;

        Publisher publisher = Publisher.getInstance();

        /// <summary>
        /// -1 means no waypoint index has been seen yet, so the first change of index removes
        /// nothing.
        /// </summary>
        int rover_wp_index_old = -1;
        int rover_wp_index = 0; //FOR CURRENT WAYPOINT
        bool publishwp = false;

        GlobalArea_Rover GA = GlobalArea_Rover.getInstance();

        ListAP listAP = GlobalArea_Rover.getInstance().listap;

        /// <summary>
        /// Receive overwrites this with the sender of each datagram; datagrams from any source are
        /// accepted.
        /// </summary>
        IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0); //IP AND IN PORT OF GUSNLINGER

        /***************** CONSTRUCTOR ************************************/

        public Reading_Area(UdpClient newsock)
        {
            Input_UDP_Connection = newsock;
        }

        public void Listen_Reflection_Arch()
        {
            while (true)
            {
                // Fields are read at fixed offsets up to byte 202, so a datagram shorter than 203
                // bytes makes BitConverter throw and ends the loop. Values are decoded in the
                // machine's byte order.
                data = Input_UDP_Connection.Receive(ref sender); //MESSAGE RECEIVED

                    // Decoding starts at offset 6; the first six bytes are not read.
                    param.uavPosition.Latitude = BitConverter.ToDouble(data, 6); //ROVER LAT
                    param.uavPosition.Longitude = BitConverter.ToDouble(data, 14); //ROVER LON
                    param.uavPosition.Altitude = 0; //ROVER ALTTITUDE

                    double Dxe = BitConverter.ToDouble(data, 22);

                    double Dye = BitConverter.ToDouble(data, 30);

                    double Dze = BitConverter.ToDouble(data, 38);

                    double Dax = BitConverter.ToDouble(data, 46);

                    double Day = BitConverter.ToDouble(data, 54);

                    double Byn = BitConverter.ToDouble(data, 62); //ROVER ROLL
                    param.uavAngles.Roll = Convert.ToSingle(Byn);
                    
                    double Bxn = BitConverter.ToDouble(data, 70); //ROVER PITCH
                    param.uavAngles.Pitch = Convert.ToSingle(Bxn);
                    
                    double Bzn = BitConverter.ToDouble(data, 78); //ROVER YAW
                    param.uavAngles.Yaw= Convert.ToSingle(Bzn);
                    
                    double Vr = BitConverter.ToDouble(data, 86); //ROVER AIR SPEED
                    // Scaled by 0.3048, the feet-to-metres factor, so Vr = 10 stores 3.048.
                    param.airSpeed.True_speed = Convert.ToSingle(0.3048*Vr);
                    
                    double Wrx = BitConverter.ToDouble(data, 94);

                    double Wry = BitConverter.ToDouble(data, 102);

                    double Wrn = BitConverter.ToDouble(data, 110);

                    double Wn = BitConverter.ToDouble(data, 118);

                    double We = BitConverter.ToDouble(data, 126);

                    double WP_Desired_Xn = BitConverter.ToDouble(data, 134);
                    double WP_Desired_Ye = BitConverter.ToDouble(data, 142);

                    int Sn = BitConverter.ToInt32(data, 150);

                    int Se = BitConverter.ToInt32(data, 154);
                    
                    int Status = BitConverter.ToInt32(data, 158);
                    
                    double Power_Consumption = BitConverter.ToDouble(data, 162);

                    double Time = BitConverter.ToDouble(data, 170);

                    int ID = BitConverter.ToInt32(data, 178);

                    // An index of -1 also sets rover_wp_index_old to -1 below, so the next real
                    // index counts as a change but removes nothing.
                    rover_wp_index = BitConverter.ToInt32(data, 182);

                    // LL: CURRENT WAYPOINT
                    if (rover_wp_index == -1)
                    {
                        //normal
                    }
                    else if (!(rover_wp_index_old == rover_wp_index))
                    {
                        // On a change between real indices, the waypoint just left is removed from
                        // vasArray: going from 0 to 1 removes the entry in slot 0 and publishes
                        // slot 1 as current.
                        if (rover_wp_index_old != -1)
                        {
                            USAL.id_wp rover_wp_id_old;
                            rover_wp_id_old = GA.listap.get_id_VAS(rover_wp_index_old);
                            GlobalArea_VAS.getInstance().vasArray.Remove_wp(rover_wp_id_old);
                        }
                        GlobalArea_VAS.getInstance().currentinfoWP.wp_id = GA.listap.get_id_VAS(rover_wp_index);
                        Publisher.getInstance().CurrentWaypoint();
                    }
                    rover_wp_index_old = rover_wp_index;

                    double Ti = BitConverter.ToDouble(data, 186);

                    double AW_diff = BitConverter.ToDouble(data, 194);

                    bool Start_Stop = BitConverter.ToBoolean(data, 202);

                     // Published on every datagram, after the shared parameters have been
                     // refreshed.
                     publisher.Uavangles();
                     publisher.Uavposition();
                     publisher.Airspeed();


            }
        }
    } 
}
