/*
 * Holds a one-octet flag field that says which weather sub-items follow. SetBytes reads four
 * presence flags and the extension flag from the first byte. SetObject takes the same five flags
 * and, when FX is set, one sub-item object per set flag in flag order; it adds those objects to
 * secondaries and rebuilds the flag octet. Each getter reports false while its flag has never been
 * set by either path.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AsterixTranscoder
{
    public class MetInformation : ExtendedLengthDataField
    {
        #region Constructors
        public MetInformation(Byte[] data)
            : base(data)
        {
        }

        public MetInformation(List<DataFields> secondaries, params Object[] b)
            :base(secondaries, b)
        {
        }
        #endregion

        public override void SetBytes(Byte[] b)
        {
            // Tests masks 0x80, 0x40, 0x20, 0x10 and 0x01 of the first byte; bits 0x08 to 0x02 are
            // not read.
            if ((Int32)Tools.ProcessOctet(b, 1, 128, false) == 128)
                this.WS = true;
            else
                this.WS = false;

            if ((Int32)Tools.ProcessOctet(b, 1, 64, false) == 64)
                this.WD = true;
            else
                this.WD = false;

            if ((Int32)Tools.ProcessOctet(b, 1, 32, false) == 32)
                this.TMP = true;
            else
                this.TMP = false;

            if ((Int32)Tools.ProcessOctet(b, 1, 16, false) == 16)
                this.TRB = true;
            else
                this.TRB = false;

            if ((Int32)Tools.ProcessOctet(b, 1, 1, false) == 1)
                this.FX = true;
            else
                this.FX = false;
        }

        public override void SetObject(params Object[] p)
        {
            this.WS = (Boolean)p[0];
            this.WD = (Boolean)p[1];
            this.TMP = (Boolean)p[2];
            this.TRB = (Boolean)p[3];
            this.FX = (Boolean)p[4];
            // b points at the first sub-item after the five flags. For example, with WS false and
            // WD and TMP true, p[5] must be a WindDirection and p[6] a Temperature.
            Int32 b = 5;
            // Sub-item objects are consumed only when FX is true; with FX false, set flags add
            // nothing to secondaries.
            if ((Boolean)this.FX)
            {
                if ((Boolean)this.WS)
                {
                    this.secondaries.Add((WindSpeed)p[b]);
                    b++;
                };
                if ((Boolean)this.WD)
                {
                    this.secondaries.Add((WindDirection)p[b]);
                    b++;
                };
                if ((Boolean)this.TMP)
                {
                    this.secondaries.Add((Temperature)p[b]);
                    b++;
                };
                if ((Boolean)this.TRB)
                {
                    this.secondaries.Add((Turbulence)p[b]);
                    b++;
                };
            }
            // data holds only the flag octet, with bit positions 7, 6, 5, 4 and 0 mirroring the
            // masks SetBytes tests; sub-item bytes are not included.
            this.data = new Byte[1] { (Byte)(Tools.GetBytes((Boolean)this.WS, 7) |
                                      Tools.GetBytes((Boolean)this.WD, 6) |
                                      Tools.GetBytes((Boolean)this.TMP, 5) |
                                      Tools.GetBytes((Boolean)this.TRB, 4) |
                                      Tools.GetBytes((Boolean)this.FX, 0)) };
        }

        /// <summary>
        /// Casting a null Nullable throws InvalidOperationException, which is caught so the method
        /// returns false and WS stays false.
        /// </summary>
        public Boolean GetWS(out Boolean WS)
        {
            WS = false;
            try
            {
                WS = (Boolean)this.WS;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetWD(out Boolean WD)
        {
            WD = false;
            try
            {
                WD = (Boolean)this.WD;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTMP(out Boolean TMP)
        {
            TMP = false;
            try
            {
                TMP = (Boolean)this.TMP;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTRB(out Boolean TRB)
        {
            TRB = false;
            try
            {
                TRB = (Boolean)this.TRB;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetFX(out Boolean FX)
        {
            FX = false;
            try
            {
                FX = (Boolean)this.FX;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #region Static Methods
        /// <summary>
        /// The field is optional in a message.
        /// </summary>
        public static Boolean IsCompulsory()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Each flag stays null until SetBytes or SetObject assigns it.
        /// </summary>
        protected Nullable<Boolean> WS;
        protected Nullable<Boolean> WD;
        protected Nullable<Boolean> TMP;
        protected Nullable<Boolean> TRB;
        protected Nullable<Boolean> FX;
    }
}
