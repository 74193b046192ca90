/*
 * Holds indicated and true airspeed and packs them into an 8-byte array: the four bytes of
 * Ind_speed, then the four bytes of True_speed.
 */
using System;
using System.Text;

namespace AP04_Gateway
{
    [Serializable]
    class AirSpeed
    {
        public float Ind_speed;
        public float True_speed; 
        
        public AirSpeed(){}

        public AirSpeed(float Ind_speed, float True_speed)
        {
            this.Ind_speed = Ind_speed;
            this.True_speed = True_speed;
        }

        private byte[] concatenate()
        {
            // BitConverter gives the machine's byte order and nothing here swaps it, so the layout
            // is little-endian only on a little-endian host.
            byte[] ind_speed = BitConverter.GetBytes(Ind_speed);
            byte[] true_speed = BitConverter.GetBytes(True_speed);
            byte[] newarr = new byte[ind_speed.Length +
                                     true_speed.Length
                                    ];
            int k = 0;
            for (int i = 0; i < ind_speed.Length; i++)
                newarr[k++] = ind_speed[i];
            for (int i = 0; i < true_speed.Length; i++)
                newarr[k++] = true_speed[i];
            return newarr;
        }
        public byte[] getAirSpeed()
        {
            return concatenate();
        }
    }
}
