using System;
using System.Collections.Generic;
using System.Collections;

namespace Marea.FileProtocol
{
    [Serializable]
    public class FileMessage : Message
    {
        /// <summary>
        /// The derived message constructors fill this from their ProductId parameter.
        /// </summary>
        public byte TransferId;
        public int FileId;
    }

    /// <summary>
    /// This class represents one data transfer unit (DTU) of the protocol.
    /// </summary>
    [Serializable]
    public class DTU : FileMessage
    {
        public byte[] Data;
        public ushort Pass;
        public byte Block;
        public ushort Dtu;

        public DTU()
        { }

        /// <summary>
        /// The ProductId argument is stored in TransferId, inherited from FileMessage.
        /// </summary>
        public DTU(int FileId, byte ProductId, ushort Pass, byte Block, ushort Dtu, byte[] Data)
        {
            this.Pass = Pass;
            this.Block = Block;
            this.Dtu = Dtu;
            this.Data = Data;
            this.FileId = FileId;
            this.TransferId = ProductId;
        }
    }

    /// <summary>
    /// This class represents the StatusRequest message of the protocol.
    /// </summary>
    [Serializable]
    public class StatusRequest : FileMessage
    {
        public ushort Pass;
        public byte FirstBlock;
        public byte LastBlock;
        public string TransferName;

        public StatusRequest()
        { }

        /// <summary>
        /// The ProductId argument is stored in TransferId.
        /// </summary>
        public StatusRequest(int FileId, byte ProductId, ushort Pass, byte FirstBlock, byte LastBlock, string TransferName)
        {
            this.FileId = FileId;
            this.TransferId = ProductId;
            this.Pass = Pass;
            this.FirstBlock = FirstBlock;
            this.LastBlock = LastBlock;
            this.TransferName = TransferName;       
        }
    }

    /// <summary>
    /// A class with information about the transfer which is to be sent.
    /// </summary>
    [Serializable]
    public class TransferDescription : FileMessage
    {
        public ushort DtuPerBlock;
        public uint NumberOfDtu;
        public byte NumberOfBlocks;
        public ushort DtuLength;
        public uint ProductSize;
        public TransportAddress Multicast;
        public TransportAddress Control;
        public string TransferName;
        public bool Update;

        public TransferDescription()
        { }

        /// <summary>
        /// The ProductId argument is stored in TransferId, and name is stored in TransferName.
        /// </summary>
        public TransferDescription(int FileId, byte ProductId, ushort DtuPerBlock, uint NumberOfDtu,
            byte NumberOfBlocks, ushort DtuLength, uint ProductSize, TransportAddress Multicast,
            TransportAddress Control, string name, bool Update)
        {
            this.DtuPerBlock = DtuPerBlock;
            this.NumberOfDtu = NumberOfDtu;
            this.NumberOfBlocks = NumberOfBlocks;
            this.DtuLength = DtuLength;
            this.ProductSize = ProductSize;
            this.Multicast = Multicast;
            this.Control = Control;
            this.TransferName = name;
            this.Update = Update;
            this.FileId = FileId;
            this.TransferId = ProductId;
        }
    }

    /// <summary>
    /// This class represents the Nack message of the protocol
    /// </summary>
    [Serializable]
    public class Nack : FileMessage
    {
        public BitArray[] Bitmap;
        public byte FirstBlock;
        public ushort Pass;
        public string TransferName;

        public Nack()
        { }

        /// <summary>
        /// Constructor of the Nack messages. It defines a bitmap for the speciefied blocks of a receiver, not including the received
        /// data units. The blocks not included a completely "received" are going to have a retrasmision request bit on the bitmap.
        /// </summary>
        /// <param name="FileId">The Id of the file the block contains.</param>
        /// <param name="ProductId">The Id of the product the block contains.</param>
        /// <param name="Pass">The pass index of the current transmission.</param>
        /// <param name="FirstBlock">The first block to include in the bitmap.</param>
        /// <param name="LastBlock">The last block to include in the bitmap.</param>
        /// <param name="Blocks">All the blocks of the file.</param>
        /// <param name="TransferName">The name of the transfer the file belongs to.</param>
        public Nack(int FileId, byte ProductId, ushort Pass, byte FirstBlock, byte LastBlock, Block[] Blocks, string TransferName)
        {
            // Rejects an inverted range before any indexing, so the bitmap size computed below is
            // never zero or negative.
            if (FirstBlock > LastBlock)
                throw new ArgumentOutOfRangeException("FirstBlock");
            // Both bounds are checked against the block array, so every Blocks[FirstBlock + i]
            // read in the loop below stays in range.
            if (FirstBlock >= Blocks.Length)
                throw new ArgumentOutOfRangeException("FirstBlock");
            if (LastBlock >= Blocks.Length)
                throw new ArgumentOutOfRangeException("LastBlock");

            this.FileId = FileId;
            this.TransferId = ProductId;
            this.FirstBlock = FirstBlock;
            this.Pass = Pass;
            this.TransferName = TransferName;

            // One bitmap per block, inclusive of both ends: blocks 2 to 4 give 4 - 2 + 1 = 3
            // entries.
            Bitmap = new BitArray[LastBlock - FirstBlock + 1];
            // The byte counter cannot overflow, because Bitmap.Length is at most 256 (LastBlock -
            // FirstBlock + 1 with byte bounds) and the loop stops at that length.
            for (byte i = 0; i < Bitmap.Length; i++)
            {
                // Entry i holds the bitmap of block FirstBlock + i, so readers must add FirstBlock
                // back to recover the block number.
                Bitmap[i] = Blocks[FirstBlock + i].GetNack();
            }
        }

        /// <summary>
        /// This function scans the bitmaps to see if it should ask for retrasmissions.
        /// </summary>
        /// <returns>True if some bit of its bitmaps has the retransmission request bit, false otherwise.</returns>
        public bool SendRequiered()
        {
            // Stops at the first set bit; an empty Bitmap array or all-clear bitmaps give false.
            for (int i = 0; i < Bitmap.Length; i++)
            {
                for (int j = 0; j < Bitmap[i].Count; j++)
                {
                    if (Bitmap[i].Get(j))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This function pupulates a list with the dtu numbers on the nack bitmaps with they retransmision request.
        /// </summary>
        /// <returns>A list with objects of type SimpleNack</returns>
        public List<SimpleNack> GetRetransmisions()
        {
            List<SimpleNack> result = new List<SimpleNack>();

            // The byte index j limits this scan to 256 bitmaps, which matches the most the
            // constructor can build.
            for (byte j = 0; j < Bitmap.Length; j++)
            {
                // A ushort index wraps at 65535, so a bitmap longer than that would never end this
                // loop.
                for (ushort i = 0; i < Bitmap[j].Length; i++)
                {
                    // A set bit is treated as a retransmission request for DTU i of that block.
                    if (Bitmap[j][i])
                        result.Add(new SimpleNack((byte)(j + FirstBlock), i));
                }
            }

            return result;
        }
    }

    /// <summary>
    /// This class contains the information for the Done message
    /// </summary>
    [Serializable]
    public class Done : FileMessage
    {
        public string TransferName;
        public TransportAddress Control;

        public Done()
        { }

        public Done(int FileId, byte ProductId, string TransferName, TransportAddress control)
        {
            this.FileId = FileId;
            this.TransferId = ProductId;
            this.TransferName = TransferName;
            this.Control = control;
        }
    }

    /// <summary>
    /// This class contains the information for the Quit message
    /// </summary>
    [Serializable]
    public class Quit : FileMessage
    {
        public CancelReason CancelReason;
        public string TransferName;
        public TransportAddress Control;

        public Quit()
        { }

        public Quit(int FileId, byte ProductId, CancelReason CancelReason, string TransferName, TransportAddress control)
        {
            this.TransferName = TransferName;
            this.CancelReason = CancelReason;
            this.FileId = FileId;
            this.TransferId = ProductId;
            this.Control = control;
        }
    }

    /// <summary>
    /// This class contains the information for the GetUpdate message
    /// </summary>
    [Serializable]
    public class GetUpdate : FileMessage
    {
        public string TransferName;
        public TransportAddress Control;

        public GetUpdate()
        { }

        public GetUpdate(int FileId, byte ProductId, string TransferName, TransportAddress Control)
        {
            this.TransferName = TransferName;
            this.FileId = FileId;
            this.TransferId = ProductId;
            this.Control = Control;
        }
    }

    /// <summary>
    /// A simple nack is a nack that a receiver initializes with its missing bits.
    /// </summary>
    public class SimpleNack
    {
        /// <summary>
        /// Block and DTU number together form the identity used by Equals and GetHashCode.
        /// </summary>
        public byte block;
        public ushort dtu_number;

        /// <summary>
        /// Creates a SimpleNack with the specified values, to be used and send as a retransmission request message.
        /// </summary>
        /// <param name="block">The block which has the DTU which is going to be retrasmited.</param>
        /// <param name="dtu_number">The DTU number in that block which is going to be retrasmited.</param>
        public SimpleNack(byte block, ushort dtu_number)
        {
            this.block = block;
            this.dtu_number = dtu_number;
        }

        /// <summary>
        /// Allows to compare between SimpleNack structures.
        /// </summary>
        /// <param name="obj">A SimpleNack.</param>
        /// <returns>True if they are equal.</returns>
        public override bool Equals(object obj)
        {
            // Instances of other types are never equal, including null.
            if (obj is SimpleNack)
            {
                SimpleNack sn = (SimpleNack)obj;
                return (sn.block == this.block) && (sn.dtu_number == this.dtu_number);
            }
            else
                return false;
        }

        /// <summary>
        /// A sum is enough here because it stays consistent with Equals; different pairs can
        /// collide, for example block 1, dtu 0 and block 0, dtu 1.
        /// </summary>
        public override int GetHashCode()
        {
            return block.GetHashCode() + dtu_number.GetHashCode();
        }
    }
}
