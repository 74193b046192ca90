/*
 * Decodes and encodes a repeated trajectory-intent item in which each of rep records takes 15
 * bytes. SetBytes splits the buffer evenly among rep records and unpacks flags, scaled positions,
 * point codes and times into a private per-record holder. SetObject takes twelve values per
 * record, fills the holders and writes a leading count byte followed by the packed records.
 * Indexed getters read record i and report false when the index is out of range or a value is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    public class TrajectoryIntentData : RepetitiveDataField
    {
        #region Constructors
        /// <summary>
        /// The base constructor stores rep before calling SetBytes, which needs it to divide the
        /// buffer.
        /// </summary>
        public TrajectoryIntentData(Int32 rep, Byte[] data)
            : base(data, rep)
        {

        }

        public TrajectoryIntentData(Int32 rep, params Object[] b)
            :base(rep, b)
        {
            this.trajectoryIntentAttributes = new TrajectoryIntentAttributes[this.rep];
        }
        #endregion

        /// <summary>
        /// One record; each member stays null until decoded or set, which is how the getters detect
        /// absence.
        /// </summary>
        private class TrajectoryIntentAttributes
        {
            public Nullable<Boolean> TCA;
            public Nullable<Boolean> NC;
            public Nullable<UInt16> tcpNumber;
            public Nullable<Int32> altitude;
            public Nullable<Double> latitude;
            public Nullable<Double> longitude;
            public Nullable<ePointType> pointType;
            public Nullable<eTurnDirection> turnDirection;
            public Nullable<Boolean> TRA;
            public Nullable<Boolean> TOA;
            public Nullable<UInt32> TOV;
            public Nullable<Double> TTR;
        }

        /// <summary>
        /// The array always gets Math.Max(rep, 0) slots. A null buffer or a rep of zero or less
        /// returns with every slot null.
        /// </summary>
        public override void SetBytes(Byte[] b)
        {
            this.trajectoryIntentAttributes = new TrajectoryIntentAttributes[Math.Max(rep, 0)];
            if (b == null || rep <= 0)
                return;
            // num is the bytes per record, by integer division. For example, 31 bytes with rep 2
            // gives 15. With 32 bytes, num is 16, record 1 starts at byte 16, and bytes 15 and 31
            // are never read.
            int num = b.Length / rep;
            // Fewer than 15 bytes per record leaves every slot null, so all indexed getters return
            // false.
            if (num < 15)
                return;
            for (Int32 j = 0; j < rep; j++)
            {
                this.trajectoryIntentAttributes[j] = new TrajectoryIntentAttributes();
                // Byte 0 of a record: 0x80 is TCA, 0x40 is NC, and the low six bits (mask 63) are
                // the point number.
                if ((Int32)Tools.ProcessOctet(new Byte[1] { b[num * j] }, 1, 128, false) == 128)
                    this.trajectoryIntentAttributes[j].TCA = true;
                else
                    this.trajectoryIntentAttributes[j].TCA = false;

                if ((Int32)Tools.ProcessOctet(new Byte[1] { b[num * j] }, 1, 64, false) == 64)
                    this.trajectoryIntentAttributes[j].NC = true;
                else
                    this.trajectoryIntentAttributes[j].NC = false;

                this.trajectoryIntentAttributes[j].tcpNumber = (UInt16)Tools.ProcessOctet(new Byte[1] { b[num * j] }, 1, 63, false);

                // Record layout by offset: 1-2 altitude, 3-5 latitude, 6-8 longitude, 9 point
                // flags, 10-12 TOV, 13-14 TTR.
                Byte[] bAltitude = new Byte[2] { b[num * j + 1], b[num * j + 2] };
                // Signed count times ALTITUDE_RES; for example, a raw 350 gives 3500.
                this.trajectoryIntentAttributes[j].altitude = (Int32)Tools.ProcessOctet(bAltitude, ALTITUDE_RES, 0, true);

                Byte[] bLatitude = new byte[3] { b[num * j + 3], b[num * j + 4], b[num * j + 5] };
                // Signed 24-bit count times LATITUDE_RES; for example, a raw 0x200000 (2097152)
                // gives 45.0.
                this.trajectoryIntentAttributes[j].latitude = Tools.ProcessOctet(bLatitude, LATITUDE_RES, 0, true);

                Byte[] bLongitude = new byte[3] { b[num * j + 6], b[num * j + 7], b[num * j + 8] };
                this.trajectoryIntentAttributes[j].longitude = Tools.ProcessOctet(bLongitude, LONGITUDE_RES, 0, true);

                // Mask 240 (0xF0) keeps the top nibble, compared unshifted; 0x10 gives
                // FLY_BY_WAYPOINT. Nibbles 0xC0 to 0xF0 match no case, so pointType stays null and
                // GetPointType returns false.
                switch ((UInt16)Tools.ProcessOctet(new Byte[1] { b[num * j + 9] }, 1, 240, false))
                {
                    case 0x00:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.UNKNOWN;
                        break;
                    case 0x10:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.FLY_BY_WAYPOINT;
                        break;
                    case 0x20:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.FLY_OVER_WAYPOINT;
                        break;
                    case 0x30:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.HOLD_PATTERN;
                        break;
                    case 0x40:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.PROCEDURE_HOLD;
                        break;
                    case 0x50:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.PROCEDURE_TURN;
                        break;
                    case 0x60:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.RF_LEG;
                        break;
                    case 0x70:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.TOP_OF_CLIMB;
                        break;
                    case 0x80:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.TOP_OF_DESCENT;
                        break;
                    case 0x90:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.START_LEVEL;
                        break;
                    case 0xA0:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.CROSS_OVER_LATITUDE;
                        break;
                    case 0xB0:
                        this.trajectoryIntentAttributes[j].pointType = ePointType.TRANSITION_ALTITUDE;
                        break;
                };

                // Mask 0x0C keeps bits 3 and 2, and all four possible values have a case; for
                // example, 0x08 gives TURN_LEFT.
                switch ((UInt16)Tools.ProcessOctet(new Byte[1] { b[num * j + 9] }, 1, 0x0C, false))
                {
                    case 0x00:
                        this.trajectoryIntentAttributes[j].turnDirection = eTurnDirection.NA;
                        break;
                    case 0x04:
                        this.trajectoryIntentAttributes[j].turnDirection = eTurnDirection.TURN_RIGHT;
                        break;
                    case 0x08:
                        this.trajectoryIntentAttributes[j].turnDirection = eTurnDirection.TURN_LEFT;
                        break;
                    case 0x0C:
                        this.trajectoryIntentAttributes[j].turnDirection = eTurnDirection.NO_TURN;
                        break;
                };

                // The two low bits of byte 9: 0x02 is TRA and 0x01 is TOA.
                if ((Int32)Tools.ProcessOctet(new Byte[1] { b[num * j + 9] }, 1, 2, false) == 2)
                    this.trajectoryIntentAttributes[j].TRA = true;
                else
                    this.trajectoryIntentAttributes[j].TRA = false;

                if ((Int32)Tools.ProcessOctet(new Byte[1] { b[num * j + 9] }, 1, 1, false) == 1)
                    this.trajectoryIntentAttributes[j].TOA = true;
                else this.trajectoryIntentAttributes[j].TOA = false;


                Byte[] bTOV = new Byte[3] { b[num * j + 10], b[num * j + 11], b[num * j + 12] };
                // Unsigned three-byte count with resolution 1.
                this.trajectoryIntentAttributes[j].TOV = (UInt32)Tools.ProcessOctet(bTOV, 1, 0, false);

                Byte[] bTTR = new byte[2] { b[num * j + 13], b[num * j + 14] };
                // Unsigned two-byte count in hundredths.
                this.trajectoryIntentAttributes[j].TTR = Tools.ProcessOctet(bTTR, 0.01f, 0, false);

            }
        }

        /// <summary>
        /// p holds twelve values per record in holder order, and num = p.Length / rep, so rep 0
        /// throws DivideByZeroException. Unboxing needs the exact types: UInt16 for the point
        /// number, Int32 for altitude, UInt32 for TOV, Double for latitude, longitude and TTR,
        /// Boolean for the flags, and the enums for the codes. Any mismatch throws
        /// InvalidCastException.
        /// </summary>
        public override void SetObject(params Object[] p)
        {
            Int32 num = p.Length / rep;
            this.trajectoryIntentAttributes = new TrajectoryIntentAttributes[rep];
            List<Byte> l = new List<Byte>();
            // A single count byte holding rep comes before all records in data.
            l.Add(Tools.GetBytes(rep, 8, 0, 1, false)[0]);
            for (Int32 j = 0; j < rep; j++)
            {
                this.trajectoryIntentAttributes[j] = new TrajectoryIntentAttributes();
                this.trajectoryIntentAttributes[j].TCA = (Boolean)p[num * j];
                this.trajectoryIntentAttributes[j].NC = (Boolean)p[num * j + 1];
                this.trajectoryIntentAttributes[j].tcpNumber = (UInt16)p[num * j + 2];
                this.trajectoryIntentAttributes[j].altitude = (Int32)p[num * j + 3];
                this.trajectoryIntentAttributes[j].latitude = (Double)p[num * j + 4];
                this.trajectoryIntentAttributes[j].longitude = (Double)p[num * j + 5];
                this.trajectoryIntentAttributes[j].pointType = (ePointType)p[num * j + 6];
                this.trajectoryIntentAttributes[j].turnDirection = (eTurnDirection)p[num * j + 7];
                this.trajectoryIntentAttributes[j].TRA = (Boolean)p[num * j + 8];
                this.trajectoryIntentAttributes[j].TOA = (Boolean)p[num * j + 9];
                this.trajectoryIntentAttributes[j].TOV = (UInt32)p[num * j + 10];
                this.trajectoryIntentAttributes[j].TTR = (Double)p[num * j + 11];

                // TCA at bit 7, NC at bit 6 and the point number in the low six bits, mirroring
                // the masks SetBytes reads.
                Byte firstOctet = (Byte)(Tools.GetBytes((Boolean)this.trajectoryIntentAttributes[j].TCA, 7) |
                                         Tools.GetBytes((Boolean)this.trajectoryIntentAttributes[j].NC, 6) |
                                         Tools.GetBytes((UInt16)this.trajectoryIntentAttributes[j].tcpNumber, 6, 0, 1)[0]);
                l.Add(firstOctet);

                // The widths 16, 24 and 24 here give the 2-, 3- and 3-byte spans that SetBytes
                // reads at offsets 1, 3 and 6.
                l.AddRange(Tools.GetBytes((Int32)trajectoryIntentAttributes[j].altitude, 16, 0, ALTITUDE_RES, true));

                l.AddRange(Tools.GetBytes((Double)trajectoryIntentAttributes[j].latitude, 24, 0, LATITUDE_RES, true));

                l.AddRange(Tools.GetBytes((Double)trajectoryIntentAttributes[j].longitude, 24, 0, LONGITUDE_RES, true));

                // Point type uses four bits and turn direction two, placed to match the 0xF0 and
                // 0x0C masks; TRA is bit 1 and TOA is bit 0. For example, FLY_BY_WAYPOINT with
                // TURN_LEFT packs as 0x10 | 0x08.
                Byte fifthOctet = (Byte)(Tools.GetBytes((UInt32)this.trajectoryIntentAttributes[j].pointType, 4, 4, 1)[1] |
                                         Tools.GetBytes((UInt32)this.trajectoryIntentAttributes[j].turnDirection, 2, 2, 1)[1] |
                                         Tools.GetBytes((Boolean)this.trajectoryIntentAttributes[j].TRA, 1) |
                                         Tools.GetBytes((Boolean)this.trajectoryIntentAttributes[j].TOA, 0));
                l.Add(fifthOctet);

                // TOV is packed in 24 bits with resolution 1, matching the three bytes SetBytes
                // reads.
                l.AddRange(Tools.GetBytes((Int32)trajectoryIntentAttributes[j].TOV, 24, 0, 1, false));

                // TTR is packed in 16 bits in steps of TTR_RES.
                l.AddRange(Tools.GetBytes((Double)trajectoryIntentAttributes[j].TTR, 16, 0, TTR_RES, false));
            }
            // Replaces data with the count byte followed by every packed record.
            this.data = l.ToArray();
        }
        #region Getters
        public Boolean GetRep(out Int32 rep)
        {
            rep = 0;
            try
            {
                rep = this.rep;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false, with TCA false, when i is outside the array, the slot is null or TCA is
        /// null; each exception is caught.
        /// </summary>
        public Boolean GetTCA(Int32 i, out Boolean TCA)
        {
            TCA = false;
            try
            {
                TCA = (Boolean)this.trajectoryIntentAttributes[i].TCA;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetNC(Int32 i, out Boolean NC)
        {
            NC = false;
            try
            {
                NC = (Boolean)this.trajectoryIntentAttributes[i].NC;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTcpNumber(Int32 i, out UInt16 tcpNumber)
        {
            tcpNumber = 0;
            try
            {
                tcpNumber = (UInt16)this.trajectoryIntentAttributes[i].tcpNumber;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetAltitude(Int32 i, out Int32 altitude)
        {
            altitude = 0;
            try
            {
                altitude = (Int32)this.trajectoryIntentAttributes[i].altitude;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetLatitude(Int32 i, out Double latitude)
        {
            latitude = 0;
            try
            {
                latitude = (Double)this.trajectoryIntentAttributes[i].latitude;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetLongitude(Int32 i, out Double longitude)
        {
            longitude = 0;
            try
            {
                longitude = (Double)this.trajectoryIntentAttributes[i].longitude;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetPointType(Int32 i, out ePointType pointType)
        {
            pointType = 0;
            try
            {
                pointType = (ePointType)this.trajectoryIntentAttributes[i].pointType;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTD(Int32 i, out eTurnDirection TD)
        {
            TD = 0;
            try
            {
                TD = (eTurnDirection)this.trajectoryIntentAttributes[i].turnDirection;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTRA(Int32 i, out Boolean TRA)
        {
            TRA = false;
            try
            {
                TRA = (Boolean)this.trajectoryIntentAttributes[i].TRA;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTOA(Int32 i, out Boolean TOA)
        {
            TOA = false;
            try
            {
                TOA = (Boolean)this.trajectoryIntentAttributes[i].TOA;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTOV(Int32 i, out UInt32 TOV)
        {
            TOV = 0;
            try
            {
                TOV = (UInt32)this.trajectoryIntentAttributes[i].TOV;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public Boolean GetTTR(Int32 i, out Double TTR)
        {
            TTR = 0;
            try
            {
                TTR = (Double)this.trajectoryIntentAttributes[i].TTR;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion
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
        /// Values are the top-nibble codes shifted down by four: 0x10 corresponds to
        /// FLY_BY_WAYPOINT (1), and 0xB0 to TRANSITION_ALTITUDE (11).
        /// </summary>
        [Serializable]
        public enum ePointType
        {
            UNKNOWN = 0,
            FLY_BY_WAYPOINT = 1,
            FLY_OVER_WAYPOINT = 2,
            HOLD_PATTERN = 3,
            PROCEDURE_HOLD = 4,
            PROCEDURE_TURN = 5,
            RF_LEG = 6,
            TOP_OF_CLIMB = 7,
            TOP_OF_DESCENT = 8,
            START_LEVEL = 9,
            CROSS_OVER_LATITUDE = 10,
            TRANSITION_ALTITUDE = 11
        }

        /// <summary>
        /// Values are the bit 3-2 codes shifted down by two: 0x04 corresponds to TURN_RIGHT (1).
        /// </summary>
        [Serializable]
        public enum eTurnDirection
        {
            NA = 0x00,
            TURN_RIGHT = 0x01,
            TURN_LEFT = 0x02,
            NO_TURN = 0x03
        }

        /// <summary>
        /// 180 / 8388608 is about 0.0000215 degrees per count, so a 24-bit signed count spans about
        /// ±180.
        /// </summary>
        private static readonly Double LATITUDE_RES = 180.0 / (1 << 23);
        private static readonly Double LONGITUDE_RES = 180.0 / (1 << 23);
        /// <summary>
        /// Each altitude count is worth 10.
        /// </summary>
        private static readonly Double ALTITUDE_RES = 10;
        private static readonly Double TTR_RES = 0.01;

        /// <summary>
        /// Indexed by record number, with length rep; a slot is null when decoding stopped early.
        /// </summary>
        private TrajectoryIntentAttributes[] trajectoryIntentAttributes;
    }
}
