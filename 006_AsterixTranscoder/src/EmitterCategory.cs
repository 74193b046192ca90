using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// One octet holding a category code. The enum member values equal the codes, which both the
    /// switch in SetBytes and the cast in SetObject rely on.
    /// </summary>
    public class EmitterCategory : FixedLengthDataField
    {
        /// <summary>
        /// Specifications of the possible emitter categories
        /// </summary>
        [Serializable]
        public enum eEmitterCategory
        {
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED1 = 0,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            LIGHT_AIRCRAFT = 1,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED2 = 2,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            MEDIUM_AIRCRAFT = 3,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED3 = 4,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            HEAVY_AIRCRAFT = 5,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            HIGHLY_MANOEUVRABLE = 6,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED4 = 7,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED5 = 8,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED6 = 9,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            ROTOCRAFT = 10,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            GLIDER_SAILPLANE = 11,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            LIGHTER_THAN_AIR = 12,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            UAV = 13,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            SPACE_TRANSATMOSPHERIC_VEHICLE = 14,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            ULTRALIGHT_HANDGLIDER_PARAGLIDER = 15,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            PARACHUTIST_SKYDIVER = 16,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED7 = 17,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED8 = 18,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED9 = 19,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            SURFACE_EMERGENCY_VEHICLE = 20,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            SURFACE_SERVICE_VEHICLE = 21,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            FIXED_GROUND_TETHERED_OBSTRUCTION = 22,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED10 = 23,
            /// <summary>
            /// Specifications of the possible emitter categories
            /// </summary>
            RESERVED11 = 24
        };

        /// <summary>
        /// Stays null until a decode matches a case or SetObject assigns it.
        /// </summary>
        protected eEmitterCategory? emitterCategory = null;



        /// <summary>
        /// Constructor Method
        /// Constructs EmitterCategory object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of EmitterCategory</param>
        public EmitterCategory(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The EmitterCategory</param>
        public EmitterCategory(params Object[] b) : base(b) { }



        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // Only the first octet is read; any further octets are ignored.
            byte[] temp = new byte[1] { b[0] };

            // Codes 25–255 match no case, so emitterCategory keeps its earlier value. On a fresh
            // object that is null, and getEmitterCategory then returns false.
            switch ((ushort)Tools.ProcessOctet(temp, 1, 0, false))
            {
                // Each case maps a code to the member of the same numeric value. Reserved codes
                // (0, 2, 4, 7, 8, 9, 17–19, 23, 24) decode to RESERVEDn members and count as
                // success.
                case 0:
                    emitterCategory = eEmitterCategory.RESERVED1;
                    break;
                case 1:
                    emitterCategory = eEmitterCategory.LIGHT_AIRCRAFT;
                    break;
                case 2:
                    emitterCategory = eEmitterCategory.RESERVED2;
                    break;
                case 3:
                    emitterCategory = eEmitterCategory.MEDIUM_AIRCRAFT;
                    break;
                case 4:
                    emitterCategory = eEmitterCategory.RESERVED3;
                    break;
                case 5:
                    emitterCategory = eEmitterCategory.HEAVY_AIRCRAFT;
                    break;
                case 6:
                    emitterCategory = eEmitterCategory.HIGHLY_MANOEUVRABLE;
                    break;
                // Codes 7, 8 and 9 are three separate reserved members, kept apart so that
                // re-encoding returns the same code.
                case 7:
                    emitterCategory = eEmitterCategory.RESERVED4;
                    break;
                case 8:
                    emitterCategory = eEmitterCategory.RESERVED5;
                    break;
                case 9:
                    emitterCategory = eEmitterCategory.RESERVED6;
                    break;
                case 10:
                    emitterCategory = eEmitterCategory.ROTOCRAFT;
                    break;
                case 11:
                    emitterCategory = eEmitterCategory.GLIDER_SAILPLANE;
                    break;
                case 12:
                    emitterCategory = eEmitterCategory.LIGHTER_THAN_AIR;
                    break;
                case 13:
                    emitterCategory = eEmitterCategory.UAV;
                    break;
                case 14:
                    emitterCategory = eEmitterCategory.SPACE_TRANSATMOSPHERIC_VEHICLE;
                    break;
                case 15:
                    emitterCategory = eEmitterCategory.ULTRALIGHT_HANDGLIDER_PARAGLIDER;
                    break;
                case 16:
                    emitterCategory = eEmitterCategory.PARACHUTIST_SKYDIVER;
                    break;
                // Codes 17–19 are likewise distinct reserved members.
                case 17:
                    emitterCategory = eEmitterCategory.RESERVED7;
                    break;
                case 18:
                    emitterCategory = eEmitterCategory.RESERVED8;
                    break;
                case 19:
                    emitterCategory = eEmitterCategory.RESERVED9;
                    break;
                case 20:
                    emitterCategory = eEmitterCategory.SURFACE_EMERGENCY_VEHICLE;
                    break;
                case 21:
                    emitterCategory = eEmitterCategory.SURFACE_SERVICE_VEHICLE;
                    break;
                case 22:
                    emitterCategory = eEmitterCategory.FIXED_GROUND_TETHERED_OBSTRUCTION;
                    break;
                // Codes 23 and 24 are the last mapped values; anything above falls through the
                // switch.
                case 23:
                    emitterCategory = eEmitterCategory.RESERVED10;
                    break;
                case 24:
                    emitterCategory = eEmitterCategory.RESERVED11;
                    break;
            }
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {

            // p[0] is unboxed as eEmitterCategory.
            emitterCategory = (eEmitterCategory)p[0];
            // The enum's numeric value is written as one unsigned octet at resolution 1. A value
            // cast in from outside the enum keeps only its low octet.
            data = Tools.GetBytes((int)emitterCategory, 8, 0, 1, false);
        }

        /// <summary>
        /// Returns the transcoded emitterCategory
        /// </summary>
        /// <param name="emcat">the received emitterCategory</param>
        /// <returns>If the transcoding was a success or not</returns>
        public bool getEmitterCategory(out eEmitterCategory emcat)
        {
            // RESERVED1 is both the fallback and a real decoded value (code 0). Callers must check
            // the return value rather than the out value to tell the two apart.
            emcat = eEmitterCategory.RESERVED1;
            try
            {
                // Casting a null nullable enum throws, which turns into a false return.
                emcat = (eEmitterCategory)emitterCategory;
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
            // Optional item.
            return false;
        }

    }
}
