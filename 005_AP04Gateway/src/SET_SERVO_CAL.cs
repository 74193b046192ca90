/*
 * Decodes one servo calibration from a frame. The fields are the servo index at byte 2, minimum,
 * centre and maximum PWM as 16-bit values at 3, 5 and 7, range as a float at 9 to 12, and a config
 * byte at 13.
 */
using System;

namespace AP04_Gateway
{
    class SET_SERVO_CAL
    {
        public byte ServoIndex;
        public short minPWM;
        public short ctrPWM;
        public short maxPWM;
        public float range;
        public byte cfg;

        public SET_SERVO_CAL() { }

        public void Create(byte[] buffer)
        {
            // A shorter frame leaves every field unchanged.
            if (buffer == null || buffer.Length < 14)
                return;
            this.ServoIndex = buffer[2];
            this.minPWM = BitConverter.ToInt16(buffer, 3);
            this.ctrPWM = BitConverter.ToInt16(buffer, 5);
            this.maxPWM = BitConverter.ToInt16(buffer, 7);
            this.range = BitConverter.ToSingle(buffer, 9);
            this.cfg = buffer[13];
        }
    }
}
