/*
 * Encodes and decodes the file-transfer protocol messages to and from byte buffers, with one
 * From/To pair per message type. Each pair writes or reads fields at a running position. Each From
 * method writes starting at offset and returns the count of bytes written. Each To method starts
 * its cursor at offset and returns, through bytesRead, the absolute position just past the
 * message, not a count. Fields carry no tags, so each pair must use exactly the same field order.
 * Every message ends with the same five-byte trailer: a TransferId byte, then a four-byte FileId.
 */
using System;
using Dalrezo.Coder;

using Marea.FileProtocol;

namespace Marea.Coder
{
    public static class FileProtocolTypes
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Marea.Coder.FileProtocolTypes");

        /// <summary>
        /// Layout is Pass (2), Dtu (2), Block (1), data length (4), the data, TransferId (1) and
        /// FileId (4), so the size is 14 plus the data length; a 1400-byte payload takes 1414
        /// bytes. The caller must pass a non-null Data and a buffer with that much room past
        /// offset.
        /// </summary>
        public static int FromDTU(DTU message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            BasicTypes.FromUShort(message.Pass, buffer, offset + bytesWritten);
            bytesWritten += 2;
            BasicTypes.FromUShort(message.Dtu, buffer, offset + bytesWritten);
            bytesWritten += 2;
            buffer[offset + bytesWritten++] = message.Block;
            // The length prefix is what tells ToDTU how many data bytes to copy back.
            BasicTypes.FromInt(message.Data.Length, buffer, offset + bytesWritten);
            bytesWritten += 4;

            Array.Copy(message.Data, 0, buffer, offset + bytesWritten, message.Data.Length);
            bytesWritten += message.Data.Length;

            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }

        /// <summary>
        /// Reads the FromDTU layout back. Because bytesRead starts at offset, a DTU with 5 data
        /// bytes read from offset 10 leaves bytesRead at 10 + 19 = 29; a caller that wants the size
        /// must subtract offset.
        /// </summary>
        public static DTU ToDTU(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            DTU message = new DTU();

            message.Pass = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;
            message.Dtu = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;

            message.Block = buffer[bytesRead++];

            // The length comes straight from the buffer. A negative value makes the array
            // allocation throw, and a value larger than the remaining bytes makes Array.Copy
            // throw.
            int length = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            message.Data = new byte[length];
            Array.Copy(buffer, bytesRead, message.Data, 0, length);
            bytesRead += length;

            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        /// <summary>
        /// Writes a fixed 14-byte prefix: DtuPerBlock (2), NumberOfDtu (4), NumberOfBlocks (1),
        /// DtuLength (2), ProductSize (4) and Update (1). Then come the two transport addresses and
        /// the name, whose sizes come from their encoders' return values, and finally the trailer.
        /// </summary>
        public static int FromTransferDescription(TransferDescription message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            // Writing at plain offset matches offset + bytesWritten here, because bytesWritten is
            // still zero.
            BasicTypes.FromUShort(message.DtuPerBlock, buffer, offset);
            bytesWritten += 2;
            BasicTypes.FromUInt(message.NumberOfDtu, buffer, offset + bytesWritten);
            bytesWritten += 4;
            buffer[offset + bytesWritten++] = message.NumberOfBlocks;
            BasicTypes.FromUShort(message.DtuLength, buffer, offset + bytesWritten);
            bytesWritten += 2;
            BasicTypes.FromUInt(message.ProductSize, buffer, offset + bytesWritten);
            bytesWritten += 4;

            BasicTypes.FromBoolean(message.Update, buffer, offset + bytesWritten);
            bytesWritten++;

            // Multicast must come before Control, which is the order ToTransferDescription reads
            // them back in.
            bytesWritten += MareaTypes.FromTransportAddress(message.Multicast, buffer, offset + bytesWritten);
            bytesWritten += MareaTypes.FromTransportAddress(message.Control, buffer, offset + bytesWritten);

            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset + bytesWritten);
            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }

        public static TransferDescription ToTransferDescription(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            TransferDescription message = new TransferDescription();

            message.DtuPerBlock = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;
            message.NumberOfDtu = BasicTypes.ToUInt(buffer, bytesRead);
            bytesRead += 4;
            message.NumberOfBlocks = buffer[bytesRead++];
            message.DtuLength = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;
            message.ProductSize = BasicTypes.ToUInt(buffer, bytesRead);
            bytesRead += 4;

            message.Update = BasicTypes.ToBoolean(buffer, bytesRead);
            bytesRead += 1;

            // ToTransportAddress reports its end through the out argument, which replaces
            // bytesRead outright instead of being added, so that value is taken as an absolute
            // position. BasicTypes.ToString, used below, instead returns a count that is added.
            message.Multicast = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            message.Control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);


            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);
            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        /// <summary>
        /// Layout is Pass (2), FirstBlock (1), LastBlock (1), the name, then the trailer.
        /// </summary>
        public static int FromStatusRequest(StatusRequest message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            BasicTypes.FromUShort(message.Pass, buffer, offset);
            bytesWritten += 2;

            buffer[offset + bytesWritten++] = message.FirstBlock;
            buffer[offset + bytesWritten++] = message.LastBlock;

            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset + bytesWritten);
            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }

        /// <summary>
        /// Mirrors FromStatusRequest; bytesRead ends as an absolute position, not a size.
        /// </summary>
        public static StatusRequest ToStatusRequest(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            StatusRequest message = new StatusRequest();

            message.Pass = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;

            message.FirstBlock = buffer[bytesRead++];
            message.LastBlock = buffer[bytesRead++];

            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);
            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        /// <summary>
        /// Unlike StatusRequest, FirstBlock comes before Pass here. The bitmap is an array of bit
        /// sets, written as a four-byte count of sets; each set then gets a four-byte bit count
        /// followed by its bits packed into whole bytes.
        /// </summary>
        public static int FromNack(Nack message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            buffer[offset + bytesWritten++] = message.FirstBlock;

            BasicTypes.FromUShort(message.Pass, buffer, offset + bytesWritten);
            bytesWritten += 2;

            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset + bytesWritten);

            int blocks = message.Bitmap.Length;
            BasicTypes.FromInt(blocks, buffer, offset + bytesWritten);
            bytesWritten += 4;

            for (int bitCont = 0; bitCont < blocks; bitCont++)
            {
                int bits = message.Bitmap[bitCont].Count;
                BasicTypes.FromInt(bits, buffer, offset + bytesWritten);
                bytesWritten += 4;

                // Rounds up to whole bytes. For 13 bits, 13 / 8 = 1, plus 1 for the 5 leftover
                // bits, gives 2 bytes; 16 bits gives exactly 2; 0 bits writes no bytes.
                int numBytes = (bits / 8) + ((bits % 8 == 0) ? 0 : 1);
                for (int byteCont = 0; byteCont < numBytes; byteCont++)
                {
                    buffer[offset + bytesWritten++] = message.Bitmap[bitCont].GetByte(byteCont);
                }
            }

            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }
        /// <summary>
        /// Rebuilds each bit set at its stored bit count before filling it byte by byte. It needs
        /// the same rounding as FromNack so that it consumes exactly the bytes that were written.
        /// </summary>
        public static Nack ToNack(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            Nack message = new Nack();

            message.FirstBlock = buffer[bytesRead++];

            message.Pass = BasicTypes.ToUShort(buffer, bytesRead);
            bytesRead += 2;

            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);

            // A zero count yields an empty Bitmap array; a negative count makes the array
            // allocation throw.
            int blocks = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            message.Bitmap = new BitArray[blocks];

            for (int blocksCont = 0; blocksCont < blocks; blocksCont++)
            {
                int bits = BasicTypes.ToInt(buffer, bytesRead);
                bytesRead += 4;
                message.Bitmap[blocksCont] = new BitArray(bits);

                int numBytes = (bits / 8) + ((bits % 8 == 0) ? 0 : 1);
                for (int byteCont = 0; byteCont < numBytes; byteCont++)
                {
                    message.Bitmap[blocksCont].SetByte(byteCont, buffer[bytesRead++]);
                }
            }

            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        /// <summary>
        /// Layout is the name, the Control address, then the trailer. FromGetUpdate writes the
        /// identical layout, so the bytes alone do not tell the two message types apart.
        /// </summary>
        public static int FromDone(Done message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset);
            bytesWritten += MareaTypes.FromTransportAddress(message.Control, buffer, offset + bytesWritten);
            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }


        public static Done ToDone(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            Done message = new Done();

            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);

            message.Control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        /// <summary>
        /// CancelReason is cast to one byte, so only its low eight bits are kept. After that
        /// leading byte, the layout matches FromDone.
        /// </summary>
        public static int FromQuit(Quit message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            buffer[offset + bytesWritten++] = (byte)message.CancelReason;
            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset + bytesWritten);
            bytesWritten += MareaTypes.FromTransportAddress(message.Control, buffer, offset + bytesWritten);
            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }

        public static Quit ToQuit(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            Quit message = new Quit();

            // The cast accepts any byte, including values that match no named CancelReason member.
            message.CancelReason = (CancelReason)buffer[bytesRead++];
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);

            message.Control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }

        public static int FromGetUpdate(GetUpdate message, byte[] buffer, int offset)
        {
            int bytesWritten = 0;

            bytesWritten += BasicTypes.FromString(message.TransferName, buffer, offset);
            bytesWritten += MareaTypes.FromTransportAddress(message.Control, buffer, offset + bytesWritten);
            buffer[offset + bytesWritten++] = message.TransferId;
            BasicTypes.FromInt(message.FileId, buffer, offset + bytesWritten);
            bytesWritten += 4;

            return bytesWritten;
        }

        public static GetUpdate ToGetUpdate(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            GetUpdate message = new GetUpdate();

            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.TransferName);

            message.Control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            message.TransferId = buffer[bytesRead++];
            message.FileId = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;

            return message;
        }
    }
}
