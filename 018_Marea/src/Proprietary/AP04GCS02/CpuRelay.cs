using System;
using log4net;

namespace Marea.Proprietary.AP04GCS02
{
	/// <summary>
	/// Abstract class Packet - represents a generic packet.
	/// </summary>
	public abstract class Packet {
		/// <summary>
		/// A Packet is composed by the type of the packet (defined in PacketType) and some optional data.
		/// </summary>
		public byte[] data;

		/// <summary>
		/// Each subclass casts to its own enum, so passing a value of another family throws
		/// InvalidCastException. A boxed byte is not unboxed as the enum and throws as well.
		/// </summary>
		public abstract void SetType(Object o);
	}
	
	// each of these classes represent a packet family...
	public class LowLevelTMCTC : Packet {
		public LowLevelTMCTCPacket type;
		public override void SetType(Object type)
        {
            this.type = (LowLevelTMCTCPacket)type;
        }

	}

	public class ServoControl : Packet {
        public ServoControlPacket type;
		public override void SetType(Object type)
        {
            this.type = (ServoControlPacket)type;
        }

	}

	public class HighLevelTMTC : Packet {
        public HighLevelTMTCPacket type;
		public override void SetType(Object type)
        {
            this.type = (HighLevelTMTCPacket)type;
        }
    }

	public class Guidance : Packet
    {
        public GuidancePacket type;
		public override void SetType(Object type)
		{
			this.type = (GuidancePacket)type;
		}
    }

	public class Payload : Packet {
        public PayloadPacket type;
		public override void SetType(Object type)
		{
			this.type = (PayloadPacket)type;
		}

	}

	public class GCS : Packet {
		public GCSPacket type;
		public override void SetType(Object type)
		{
			this.type = (GCSPacket)type;
		}
    }

	// This is a MAREA-generic packet, and does not follow the CPU Packet layouts...
	public class MareaMessage : Packet {
        public MareaMessagePacket type;
		public override void SetType(Object o) {
			// MareaMessage uses the same casting rule as the CPU families, even though its data
			// does not follow their layout.
			type = (MareaMessagePacket)o;
		}
    }
}
