using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    public class RateOfTurnValue : FixedLengthDataField
    {
        /// <summary>
        /// Resolution of one step of the seven-bit value held in bits 8–2.
        /// </summary>
        private static readonly double RATE_TURN_RES = 0.25;
        protected double? rateOfTurn;
        /// <summary>
        /// FX is bit 1 of the same octet.
        /// </summary>
        protected bool? FX;

        /// <summary>
        /// Constructor Method
        /// Constructs RateOfTurnValue object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of RateOfTurnValue</param>
        public RateOfTurnValue(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The RateOfTurnValue</param>
        public RateOfTurnValue(params Object[] b) : base(b) { }

        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            byte[] d = new byte[1];
            d[0] = b[0];
            // Mask 0xFE keeps the value bits in place, so the raw octet is twice the field and
            // half the resolution compensates. Octet 0x08 gives 1.0 and 0xFE gives -0.25.
            rateOfTurn = Tools.ProcessOctet(d, RATE_TURN_RES / 2, 0xFE, true);
            // Positive results are capped at 15 (0x7E would give 15.75). Negative results are left
            // as decoded.
            if (rateOfTurn > 15) rateOfTurn = 15;
            d = new byte[1];
            d[0] = b[0];
            // FX is read independently of the value bits.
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
            rateOfTurn = (double)p[0];
            FX = (bool)p[1];
            // floor(value / 0.25) in 7 bits shifted up by one, with [1] holding the shifted octet.
            // For example, 1.0 with FX gives 0x09.
            data = new byte[1] { (byte)(Tools.GetBytes((double)rateOfTurn, 7, 1, RATE_TURN_RES, true)[1] | Tools.GetBytes((bool)FX, 0)) };
        }

        /// <summary>
        /// Returns the transcoded rateOfTurn
        /// </summary>
        /// <param name="rateOfTurn">the rateOfTurn</param>
        /// <returns></returns>
        public bool GetRateOfTurn(out double rateOfTurn)
        {
            // Returns false when no rate has been set.
            rateOfTurn = 0;
            try
            {
                rateOfTurn = (double)this.rateOfTurn;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transcoded fX
        /// </summary>
        /// <param name="fX">the fX</param>
        public bool GetFX(out bool FX)
        {
            // Returns false when FX was never set.
            FX = false;
            try
            {
                FX = (bool)this.FX;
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
