namespace Marea.Proprietary.AP04GCS02
{
    /// <summary>
    /// The underlying type is byte, so each value is the family byte as sent on the wire; 0x00 is
    /// left unused on purpose.
    /// </summary>
    public enum PacketFamily : byte
    {
        // no packet will be sent with a value of 0x00 -> disable TM/TC packets
        // AP03 packets
        LowLevelTMTC = 0xA0,
        ServoControl = 0x3A,
        HighLevelTMTC = 0xA5,
        Guidance = 0xAA,
        Payload = 0x5A,
        GCS = 0xE1,
        // MAREA packets
        MareaMessage = 0xC9
    }

    /// <summary>
    /// The values are not in numeric order, and UNKNOWN_1 is 7; each member keeps its explicit byte
    /// code.
    /// </summary>
    public enum LowLevelTMCTCPacket : byte
    {
        ACK = 0x01,
        IDLE = 0x02,
        SET_TIME = 0x04,
        SYSTEM = 0x05,
        COMM_ON = 0x0C,
        COMM_OFF = 0x0D,
        CLR_ALARMS = 0x0E,
        SET_QNH = 0x18,
        GET_QNH = 0x19,
        GET_LCL_MAG_FIELD = 0x13,
        GET_VERSION = 0x1A,
        TUNNEL_COM_TX = 0x1B,
        TUNNEL_COM_RX = 0x1C,
        SET_TUNNEL_CFG = 0x1D,
        GET_TUNNEL_CFG = 0x1E,
        PROBE = 0x14,	// mission planning and setup tool
        USER1_ACTION = 0x15,
        USER2_ACTION = 0x16,
        USER3_ACTION = 0x17,
        SET_GND_LEVEL = 0x27,
        UTC_TODS = 0x29,
        UNKNOWN_1 = 7
    
    }

    public enum ServoControlPacket : byte // responses -> only GET_SERVO_CAL with data
    {
        SET_SERVO_CAL = 0x01,
        GET_SERVO_CAL = 0x02
    }

    /// <summary>
    /// The members are packet codes, not rates; the rate appears only in the name.
    /// </summary>
    public enum HighLevelTMTCPacket : byte // responses -> TM_20Hz; TM_5Hz_(A,B,C); TM_1Hz
    {
        T20Hz_A = 0x0D,
        T5Hz_A = 0x09,
        T5Hz_B = 0x0A,
        T5Hz_C = 0x0B,
        T5Hz_D = 0x0C,
        T1Hz_A = 0x05,
        CONTROL = 0x12,
        SITUATION = 0x14
    }

    public enum GuidancePacket : byte // responses -> only GET_WP and GET_IAS_MODE with data
    {
        SET_WP = 0x01,
        GET_WP = 0x02,
        SET_RWY = 0x03,
        GET_RWY = 0x04,
        GOTO_WP = 0x05,
        WHERE_TO = 0x06,
        SET_IAS = 0x07,
        SET_ALT = 0x08,
        SET_BRG = 0x09,
        GET_DIRECTION = 0x0A, // Get_DIR responses are 1Hz messages...
        SET_MODE = 0x0B,
        GET_MODE = 0x0C,
        CLEAR_FP = 0x0E,
        GUIDANCE_5HZ = 0x11,
        GUIDANCE_1HZ = 0x12
 }

    /// <summary>
    /// The SET and GET codes do not pair up in sequence here: SET_AIM_MODE is 0x0A and GET_AIM_MODE
    /// is 0x07.
    /// </summary>
    public enum PayloadPacket : byte
    {
        SET_AIM_AIR = 0x01, // indexed
        GET_AIM_AIR = 0x02, // applicable to all green packets
        SET_AIM_GND = 0x03, // indexed
        GET_AIM_GND = 0x04, // applicable to all green packets
        SET_GEO = 0x05, // indexed
        GET_GEO = 0x06,
        SET_AIM_MODE = 0x0A,
        GET_AIM_MODE = 0x07,
        SET_ZOOM = 0x08,
        GET_ZOOM = 0x09,
        PAYLOAD_RESET = 0x0B,
        DELTA_AIR = 0x0C  // AP03 proprietary command.
    }

    /// <summary>
    /// Codes 0x09 to 0x0B and 0x0E are not in order; they are mapped by value, not by position.
    /// </summary>
    public enum GCSPacket : byte
    {
        AUTO_AIM_OFF = 0x03,
        AUTO_AIM_ON = 0x04,
        SET_ANTAIM = 0x09, // indexed - does nothing
        GET_ANTAIM = 0x0E,
        SET_ANTCAL = 0x0A, // indexed - aims the antenna
        GET_ANTCAL = 0x0B,  // calibrates the antenna but outputs nothing
        GCS_STATUS = 0x0C,
        GCS_VOLTAGE = 0x0F
    }
    /// <summary>
    /// FAST is 0xD2, far from SAFE, so the two cannot be told apart by adding one to the other.
    /// </summary>
    public enum MareaMessagePacket : byte // response -> received_ack_safe
    {
        SAFE = 0x01,
        FAST = 0xD2
    }
}
