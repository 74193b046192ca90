/*
 * Decodes fixed-offset binary telemetry into the shared parameters and builds short request
 * packets that start with the byte 0xAA. GlobalArea_AP04 is a lazily created singleton holding the
 * autopilot state, the current waypoint index and a waypoint list. Telemetry1Hz reads and updates
 * that singleton when the reported mode changes. Each request class copies two header bytes, plus
 * any payload, into a single array. Takeoff declares only a constructor.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;

using USAL;

using Microsoft.Win32;

using VirtualAutopilotInterface;

namespace VirtualAutopilot
{
    class GlobalArea_AP04
    {
       public AP04States ap04state;
       public int wp_index;
       public ListAP listap;
       protected static GlobalArea_AP04 instance;
       private GlobalArea_AP04()
       {
           ap04state = new AP04States();
           // -1 marks no current waypoint. Telemetry1Hz resets the index to this value whenever
           // the mode leaves AUTOMATIC.
           wp_index = -1;
           listap = new ListAP(3);
       }

       /// <summary>
       /// The first call constructs the instance, and later calls return that same object.
       /// </summary>
       public static GlobalArea_AP04 getInstance()
       {
           if (instance == null)
           {
               instance = new GlobalArea_AP04();
           }
           return instance;
       }
    }

    class Telemetry1Hz
    {
        Parameters param = GlobalArea_VAS.getInstance().parameters;
        bool publishmode = false;
        int ap04stateint = 0;
        public Telemetry1Hz()
        {}
        /// <summary>
        /// Needs at least 17 bytes, read in host byte order. Wind north, east and down are floats
        /// at 0, 4 and 8, the mode is the byte at 12, and mission time is an Int32 at 13. A shorter
        /// buffer throws.
        /// </summary>
        public void Create(byte[] buffer)
        {
            // apstate is the object the singleton holds, so the comparison below and the writes
            // through getInstance act on one state.
            AP04States apstate = GlobalArea_AP04.getInstance().ap04state;
            param.windEstimated.North = BitConverter.ToSingle(buffer, 0);
            param.windEstimated.East = BitConverter.ToSingle(buffer, 4);
            param.windEstimated.Down = BitConverter.ToSingle(buffer, 8);
            param.missionTime.Timef = BitConverter.ToInt32(buffer, 13);
            ap04stateint = (int)buffer[12];

            AP04StateType auxState = apstate.ReturnAP04StateType(ap04stateint);
            // Work happens only when the mode changes. The new mode is stored, the waypoint index
            // is cleared for any mode other than AUTOMATIC, and CheckAPStateEquivalence runs after
            // the mode is stored.
            if (auxState != apstate.currentAPmode)
            {
                GlobalArea_AP04.getInstance().ap04state.currentAPmode = auxState;
                if (GlobalArea_AP04.getInstance().ap04state.currentAPmode != AP04StateType.AUTOMATIC)
                {
                    GlobalArea_AP04.getInstance().wp_index = -1;
                }
                GlobalArea_AP04.getInstance().ap04state.CheckAPStateEquivalence();
            }
        }
    }

    class GET_WP
    {
        public byte WaypointIndex; public byte[] id1; public byte[] id2;
        public GET_WP()
        {
        }
        /// <summary>
        /// Produces three bytes: 0xAA, 0x02 and the index. The byte cast keeps the low 8 bits, so
        /// 256 becomes 0.
        /// </summary>
        public byte[] Create(int index)
        {
            WaypointIndex = (byte)index;
            byte[] byte1; byte[] byte4;
            byte[] tempByte1 = new byte[] { WaypointIndex };
            byte1 = tempByte1;
            byte4 = new byte[create_Id1().Length + create_Id2().Length + byte1.Length];
            int i = 0;

            for (int j = 0; j < create_Id1().Length; j++)
                byte4[i++] = create_Id1()[j];
            for (int j = 0; j < create_Id2().Length; j++)
                byte4[i++] = create_Id2()[j];
            for (int j = 0; j < byte1.Length; j++)
                byte4[i++] = byte1[j];

            return byte4;
        }
        private byte[] create_Id1()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0xAA }; byte5 = tempByte5;
            this.id1 = byte5;
            return byte5;
        }
        private byte[] create_Id2()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x02 }; byte5 = tempByte5;
            this.id2 = byte5;
            return byte5;
        }
    }
    class CLEAR_FP
    {
        public byte[] id1, id2;
        public CLEAR_FP()
        {
        }
        /// <summary>
        /// Produces two bytes, 0xAA then 0x0E, with no payload.
        /// </summary>
        public byte[] Create()
        {
            byte[] byte4;
            byte4 = new byte[create_Id1().Length + create_Id2().Length];
            int i = 0;

            for (int j = 0; j < create_Id1().Length; j++)
                byte4[i++] = create_Id1()[j];
            for (int j = 0; j < create_Id2().Length; j++)
                byte4[i++] = create_Id2()[j];

            return byte4;
        }
        private byte[] create_Id1()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0xAA }; byte5 = tempByte5;
            this.id1 = byte5;
            return byte5;
        }
        private byte[] create_Id2()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x0E }; byte5 = tempByte5;
            this.id2 = byte5;
            return byte5;
        }
    }
    class Telemetry20Hz
    {
        Parameters param = GlobalArea_VAS.getInstance().parameters;

        public Telemetry20Hz()
        { }
        /// <summary>
        /// Reads nine floats at offsets 0 to 32: roll, pitch and yaw, then acceleration X/Y/Z, then
        /// turn rate X/Y/Z. Mission time is the Int32 at 76, so the buffer needs at least 80 bytes;
        /// bytes 36 to 75 are not read.
        /// </summary>
        public void Create(byte[] buffer)
        {
            param.uavAngles.Roll = BitConverter.ToSingle(buffer, 0);
            param.uavAngles.Pitch = BitConverter.ToSingle(buffer, 4);
            param.uavAngles.Yaw = BitConverter.ToSingle(buffer, 8);
            param.uavAcceleration.X = BitConverter.ToSingle(buffer, 12);
            param.uavAcceleration.Y = BitConverter.ToSingle(buffer, 16);
            param.uavAcceleration.Z = BitConverter.ToSingle(buffer, 20);
            param.uavRateTurn.X = BitConverter.ToSingle(buffer, 24);
            param.uavRateTurn.Y = BitConverter.ToSingle(buffer, 28);
            param.uavRateTurn.Z = BitConverter.ToSingle(buffer, 32);
            param.missionTime.Timef = BitConverter.ToInt32(buffer, 76);
        }

        public void Print20HzPacket()
        {
        }

    }
    /// <summary>
    /// Two-byte runway request, 0xAA 0x04.
    /// </summary>
    class GET_RWY
    {
        public byte[] id1, id2;
        public GET_RWY()
        {
        }
        /// <summary>
        /// The header helpers are called again for the size and on every loop pass, each call
        /// replacing id1 or id2 with a new array.
        /// </summary>
        public byte[] Create()
        {
            byte[] byte4;
            byte4 = new byte[create_Id1().Length + create_Id2().Length];
            int i = 0;

            for (int j = 0; j < create_Id1().Length; j++)
                byte4[i++] = create_Id1()[j];
            for (int j = 0; j < create_Id2().Length; j++)
                byte4[i++] = create_Id2()[j];

            return byte4;
        }
        private byte[] create_Id1()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0xAA }; byte5 = tempByte5;
            this.id1 = byte5;
            return byte5;
        }
        private byte[] create_Id2()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x04 }; byte5 = tempByte5;
            this.id2 = byte5;
            return byte5;
        }
    }

}


namespace VirtualAutopilot.VASStatesImplementation
{
    class Takeoff
    {
        public Takeoff()
        {
        }
    }
}
