/*
 * Reads four 16-bit control values from a received frame: aileron, elevator, rudder and throttle
 * at offsets 2, 4, 6 and 8, right after the two header bytes.
 */
using System;

namespace AP04_Gateway
{
    class CONTROL
    {
        public short aileron;
        public short elevator;
        public short rudder;
        public short throttle;

        public CONTROL() { }
        
        public void Create(byte[] buffer)
        {
            // A frame shorter than 10 bytes leaves the previous values in place.
            if (buffer == null || buffer.Length < 10)
                return;
            this.aileron = BitConverter.ToInt16(buffer, 2);
            this.elevator = BitConverter.ToInt16(buffer, 4);
            this.rudder = BitConverter.ToInt16(buffer, 6);
            this.throttle = BitConverter.ToInt16(buffer, 8);
        }
    }
}
