/*
 * Decodes a speed setpoint, a float at bytes 2 to 5 of a frame, and pushes it into the shared
 * current autopilot parameters as the fixed speed.
 */
using System;

namespace AP04_Gateway
{
    public class SET_IAS
    {
        public float value;

        public SET_IAS()
        {
            value = 0.0f;
        }

        public void Create(byte[] buffer)
        {
            // A frame shorter than 6 bytes keeps the old value, and a later Actualize still sends
            // that old value.
            if (buffer == null || buffer.Length < 6)
                return;
            this.value = BitConverter.ToSingle(buffer, 2);
        }

        public void Actualize() //actualize directly for current ap parameters
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(value);
        }

        public void Actualize(float f) //override to actualize any value we want
        {
            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(f);
        }
    }
}
