using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Turn indicator with an extension bit
    /// </summary>
    public class RateOfTurn : ExtendedLengthDataField
    {
        /// <summary>
        /// Members equal the two-bit code held in bits 8–7 of the octet.
        /// </summary>
        public enum TurnIndicator
        {
            NOT_AVAILABLE = 0,
            LEFT = 1,
            RIGHT = 2,
            STRAIGHT = 3
        }

        /// <summary>
        /// TI sits in the top two bits (0xC0). FX in bit 1 (0x01) signals that a secondary item
        /// follows.
        /// </summary>
        protected TurnIndicator? TI;
        protected bool? FX;

        /// <summary>
        /// Constructor Method
        /// Constructs RateOfTurn object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of RateOfTurn</param>
        public RateOfTurn(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="secondaries">secondary items</param>
        /// <param name="b">The RateOfTurn</param>
        public RateOfTurn(System.Collections.Generic.List<DataFields> secondaries, params Object[] b) : base(secondaries, b) { }



        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            byte[] d = new byte[1] { b[0] };
            // Masking with 0xC0 and shifting by 6 leaves 0–3, so every case is covered and TI is
            // always set.
            switch ((ushort)((int)Tools.ProcessOctet(d, 1, 0xC0, false) >> 6))
            {
                case 0:
                    TI = TurnIndicator.NOT_AVAILABLE;
                    break;
                case 1:
                    TI = TurnIndicator.LEFT;
                    break;
                case 2:
                    TI = TurnIndicator.RIGHT;
                    break;
                case 3:
                    TI = TurnIndicator.STRAIGHT;
                    break;
            }
            d = new byte[1] { b[0] };
            // FX comes from the lowest bit; bits 6–2 are ignored.
            if ((int)Tools.ProcessOctet(d, 1, 0x01, false) == 1)
                FX = true;
            else
                FX = false;
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            TI = (TurnIndicator)p[0];
            FX = (bool)p[1];
            // With FX set, p[2] must be present and castable to TrajectoryIntentStatus. Each such
            // call appends another entry to secondaries without removing earlier ones.
            if (FX.GetValueOrDefault())
                secondaries.Add((DataFields)(TrajectoryIntentStatus)p[2]);
            // A 2-bit value with offset 6 comes back as two octets with the shifted bits in [1].
            // For example, RIGHT (2) gives 0x80, and adding FX gives 0x81.
            data = new byte[1] { (byte)(Tools.GetBytes((int)TI, 2, 6, 1, false)[1] | Tools.GetBytes(FX.Value, 0)) };
        }

        /// <summary>
        /// Returns the transcoded TI
        /// </summary>
        /// <param name="TI">the TI</param>
        /// <returns></returns>
        public bool GetTurnIndicator(out TurnIndicator TI)
        {
            // Value on a null nullable throws, giving a false return.
            TI = TurnIndicator.NOT_AVAILABLE;
            try
            {
                TI = this.TI.Value;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transcoded FX
        /// </summary>
        /// <param name="FX">the FX</param>
        /// <returns></returns>
        public bool GetFX(out bool FX)
        {
            FX = false;
            try
            {
                FX = this.FX.Value;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns True if the DataItem is compulsory
        /// </summary>
        /// <returns></returns>
        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
