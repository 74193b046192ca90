/*
 * Decodes and encodes a two-octet report descriptor. SetBytes reads seven flags from the first
 * octet and two coded values (address type and altitude resolution) from the second. SetObject
 * takes those nine values in the same order, stores them and packs them back into two bytes. Each
 * getter returns false while its value is still null.
 */
using System;
using System.Text;

namespace AsterixTranscoder
{
    public class TargetReportDescriptor: FixedLengthDataField
    {
        #region Constructors
        public TargetReportDescriptor(Byte[] data)
            : base(data)
        {
        }

        public TargetReportDescriptor(params Object[] b)
            :base(b)
        {

        }
        #endregion

        /// <summary>
        /// b must hold at least two bytes, or indexing b[1] throws. The first octet's masks run
        /// from 0x80 for DCR down to 0x02 for SPI; bit 0x01 is not read.
        /// </summary>
        public override void SetBytes(Byte[] b)
        {
            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 128, false) == 128)
                this.DCR = true;
            else
                this.DCR = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 64, false) == 64)
                this.GBS = true;
            else
                this.GBS = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 32, false) == 32)
                this.SIM = true;
            else
                this.SIM = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 16, false) == 16)
                this.TST = true;
            else
                this.TST = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 8, false) == 8)
                this.RAB = true;
            else
                this.RAB = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 4, false) == 4)
                this.SAA = true;
            else
                this.SAA = false;

            if ((Int32)Tools.ProcessOctet(new Byte[1] { b[0] }, 1, 2, false) == 2)
                this.SPI = true;
            else
                this.SPI = false;

            // Mask 224 (0xE0) keeps the top three bits of the second octet, and the cases are the
            // masked values unshifted. For example, 0x38 masks to 0x20 and gives
            // _24_BIT_ICAO_ADDRESS. Codes 0x80 through 0xE0 all become RESERVED, so which reserved
            // code arrived is lost.
            switch ((UInt16)Tools.ProcessOctet(new Byte[1] { b[1] }, 1, 224, false))
            {
                case 0x00:
                    this.atp = eATP.NO_UNIQUE_ADDRESS;
                    break;
                case 0x20:
                    this.atp = eATP._24_BIT_ICAO_ADDRESS;
                    break;
                case 0x40:
                    this.atp = eATP.SURFACE_VEHICLE_ADDRESS;
                    break;
                case 0x60:
                    this.atp = eATP.ANONYMUS_ADDRESS;
                    break;
                case 0x80:
                    this.atp = eATP.RESERVED;
                    break;
                case 0xA0:
                    this.atp = eATP.RESERVED;
                    break;
                case 0xC0:
                    this.atp = eATP.RESERVED;
                    break;
                case 0xE0:
                    this.atp = eATP.RESERVED;
                    break;
            }

            // Mask 0x18 keeps bits 4 and 3; for example, 0x28 masks to 0x08 and gives _25_FT. The
            // value 0x18 matches no case, so arc keeps its previous value, which is null on a
            // fresh instance.
            switch ((UInt16)Tools.ProcessOctet(new Byte[1] { b[1] }, 1, 0x18, false))
            {
                case 0x00:
                    this.arc = eARC.UNKNOWN;
                    break;
                case 0x08:
                    this.arc = eARC._25_FT;
                    break;
                case 0x10:
                    this.arc = eARC._100_FT;
                    break;
            }
        }

        /// <summary>
        /// p must hold exactly the boxed types in this order: seven Booleans, then an eATP, then an
        /// eARC. Any other type throws InvalidCastException on unboxing.
        /// </summary>
        public override void SetObject(params Object[] p)
        {
            this.DCR = (Boolean)p[0];
            this.GBS = (Boolean)p[1];
            this.SIM = (Boolean)p[2];
            this.TST = (Boolean)p[3];
            this.RAB = (Boolean)p[4];
            this.SAA = (Boolean)p[5];
            this.SPI = (Boolean)p[6];
            this.atp = (eATP)p[7];
            this.arc = (eARC)p[8];

            // Bit positions 7 to 1 mirror the masks SetBytes tests; bit 0 stays clear.
            Byte firstOctet = (Byte)(Tools.GetBytes((Boolean)this.DCR, 7) |
                                     Tools.GetBytes((Boolean)this.GBS, 6) |
                                     Tools.GetBytes((Boolean)this.SIM, 5) |
                                     Tools.GetBytes((Boolean)this.TST, 4) |
                                     Tools.GetBytes((Boolean)this.RAB, 3) |
                                     Tools.GetBytes((Boolean)this.SAA, 2) |
                                     Tools.GetBytes((Boolean)this.SPI, 1));
            // atp goes into the top three bits and arc into bits 4 and 3, matching the 0xE0 and
            // 0x18 masks. RESERVED (4) therefore packs as 0x80 whichever reserved code was
            // decoded.
            Byte secondOctet = (Byte)(Tools.GetBytes((UInt32)this.atp, 3, 5, 1)[1] |
                                      Tools.GetBytes((UInt32)this.arc, 2, 3, 1)[1] );
            
            // Overwrites any bytes held from earlier decoding with the newly packed pair.
            this.data = new Byte[2] { firstOctet, secondOctet};
        }

        /// <summary>
        /// Returns false, with DCR false, when the flag was never set, because casting a null
        /// Nullable throws.
        /// </summary>
        public Boolean GetDCR(out Boolean DCR)
        {
            DCR = false;
            try
            {
                DCR = (Boolean)this.DCR;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetGBS(out Boolean GBS)
        {
            GBS = false;
            try
            {
                GBS = (Boolean)this.GBS;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetSIM(out Boolean SIM)
        {
            SIM = false;
            try
            {
                SIM = (Boolean)this.SIM;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTST(out Boolean TST)
        {
            TST = false;
            try
            {
                TST = (Boolean)this.TST;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetRAB(out Boolean RAB)
        {
            RAB = false;
            try
            {
                RAB = (Boolean)this.RAB;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetSAA(out Boolean SAA)
        {
            SAA = false;
            try
            {
                SAA = (Boolean)this.SAA;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetSPI(out Boolean SPI)
        {
            SPI = false;
            try
            {
                SPI = (Boolean)this.SPI;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// arc defaults to 0, which is UNKNOWN, so a caller has to check the return value to tell
        /// "unset" from "unknown".
        /// </summary>
        public Boolean GetARC(out eARC arc)
        {
            arc = 0;
            try
            {
                arc = (eARC)this.arc;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// atp defaults to 0, NO_UNIQUE_ADDRESS, when unset; only the return value shows the
        /// difference.
        /// </summary>
        public Boolean GetATP(out eATP atp)
        {
            atp = 0;
            try
            {
                atp = (eATP)this.atp;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #region Static methods
        /// <summary>
        /// The field is required in a message.
        /// </summary>
        public static Boolean IsCompulsory()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Values are the three-bit codes after shifting down by five: 0x20 in the octet
        /// corresponds to 1.
        /// </summary>
        [Serializable]
        public enum eATP
        {
            NO_UNIQUE_ADDRESS = 0x00,
            _24_BIT_ICAO_ADDRESS = 0x01,
            SURFACE_VEHICLE_ADDRESS = 0x02,
            ANONYMUS_ADDRESS = 0x03,
            RESERVED = 0x04
        };

        /// <summary>
        /// Values are the two-bit codes after shifting down by three: 0x10 in the octet corresponds
        /// to 2.
        /// </summary>
        [Serializable]
        public enum eARC
        {
            UNKNOWN = 0x00,
            _25_FT = 0x01,
            _100_FT = 0x02
        };

        /// <summary>
        /// All values stay null until SetBytes or SetObject runs; the getters rely on that to
        /// report absence.
        /// </summary>
        protected Nullable<Boolean> DCR = null;
        protected Nullable<Boolean> GBS = null;
        protected Nullable<Boolean> SIM = null;
        protected Nullable<Boolean> TST = null;
        protected Nullable<Boolean> RAB = null;
        protected Nullable<Boolean> SAA = null;
        protected Nullable<Boolean> SPI = null;
        protected Nullable<eATP> atp = null;
        protected Nullable<eARC> arc = null;

    }
}
