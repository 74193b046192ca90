/*
 * Converts a target status enum to and from a single octet whose value is the enum's declaration
 * position, 0 to 5.
 */
using System;

namespace AsterixTranscoder
{
    public class TargetStatus : FixedLengthDataField
    {
        public enum eTargetStatus
        {
            NO_EMERGENCY_NOT_REPORTED,
            GENERAL_EMERGENCY,
            LIFEGUARD_MEDICAL,
            MINIMUM_FUEL,
            NO_COMMUNICATIONS,
            UNLAWFUL_INTERFERNCE
        }

        protected eTargetStatus?             targetStatus;

        public TargetStatus(byte[] data) : base(data) { }
        
        public TargetStatus(params Object[] b): base (b){}

        public override void SetBytes(byte[] b)
        {
            // Values above 5 match no case and leave the field null, so GetTargetStatus then
            // returns false.
            switch((ushort)Tools.ProcessOctet(b, 1, 0, false))
            {
                case 0: targetStatus = eTargetStatus.NO_EMERGENCY_NOT_REPORTED; break;
                case 1: targetStatus = eTargetStatus.GENERAL_EMERGENCY; break;
                case 2: targetStatus = eTargetStatus.LIFEGUARD_MEDICAL; break;
                case 3: targetStatus = eTargetStatus.MINIMUM_FUEL; break;
                case 4: targetStatus = eTargetStatus.NO_COMMUNICATIONS; break;
                case 5: targetStatus = eTargetStatus.UNLAWFUL_INTERFERNCE; break;
            }
        }

        public override void SetObject(params Object[] p)
        {
            targetStatus = (eTargetStatus)p[0];
            // p[0] must be an eTargetStatus; its position, for example 3 for MINIMUM_FUEL, is
            // written as the 8-bit value.
            data = Tools.GetBytes((int)targetStatus.Value, 8, 0, 1, false);
        }
        
        public bool GetTargetStatus(out eTargetStatus targetStatus)
        {
            // NO_EMERGENCY_NOT_REPORTED is also the out value on failure, so only the return value
            // shows whether a status was decoded.
            targetStatus = eTargetStatus.NO_EMERGENCY_NOT_REPORTED;
            try { targetStatus = this.targetStatus.Value; }
            catch(Exception)
            { return false; }
            return true;
        }
        
        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
