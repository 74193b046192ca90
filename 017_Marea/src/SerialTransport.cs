using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using log4net;

namespace Marea
{
    /// <summary>
    /// Marea messages over a full-duplex serial line. Each frame is a header (SerialHeader: magic
    /// 0xab, 2-byte length, 4-byte CRC; SafeSerialHeader: magic 0x12 and a sequence byte more)
    /// followed by the payload. The CRC (SerialCRC) covers everything after the magic byte with the
    /// CRC field set to zero. Frames to an address with forceACK are safe: the receiver answers
    /// with an empty safe frame of the same sequence, and the sender repeats the frame every
    /// SafeData.delay ms until that answer comes.
    /// </summary>
    public class SerialTransport : ITransport
    {
        protected static readonly ILog log = LogManager.GetLogger("Marea.Transport.Serial");

        protected SerialPort port;
        protected volatile bool end;
        protected SerialTransportAddress address;
        protected int baudRate;
        protected ICoder coder;

        private Thread receive;
        private Thread resend;
        private byte sequence;
        private int lastSequence = -1;
        private Dictionary<byte, SafeData> pending = new Dictionary<byte, SafeData>();

        public SerialTransport(SerialTransportAddress sta, int baudRate)
        {
            address = sta;
            this.baudRate = baudRate;
        }

        internal virtual SerialPort CreateSerialPort(SerialTransportAddress sta, int baudRate)
        {
            SerialPort p = new SerialPort(sta.serialport, baudRate, Parity.None, 8, StopBits.One);
            p.ReadBufferSize = 65536;
            return p;
        }

        public virtual void Start(ICoder coder)
        {
            this.coder = coder;
            port = CreateSerialPort(address, baudRate);
            port.Open();
            end = false;
            receive = new Thread(new ThreadStart(Receive));
            receive.IsBackground = true;
            receive.Start();
            resend = new Thread(new ThreadStart(Resend));
            resend.IsBackground = true;
            resend.Start();
        }

        public virtual void Stop()
        {
            end = true;
            lock (port) port.Close();
        }

        public virtual void Send(TransportAddress t, byte[] data)
        {
            SerialTransportAddress sta = t as SerialTransportAddress;
            bool safe = sta != null && sta.forceACK;
            SerialHeader header = safe ? new SafeSerialHeader() : new SerialHeader();
            header.length = (UInt16)data.Length;
            byte[] frame;
            lock (pending)
            {
                if (safe) ((SafeSerialHeader)header).sequence = sequence++;
                frame = Frame(header, data);
                if (safe) pending[((SafeSerialHeader)header).sequence] = new SafeData(frame);
            }
            WriteToPort(frame, 0, frame.Length, safe);
        }

        /// <summary>
        /// The frame without its magic byte, CRC filled in.
        /// </summary>
        private static byte[] Frame(SerialHeader header, byte[] data)
        {
            byte[] frame = new byte[header.size - 1 + data.Length];
            Buffer.BlockCopy(header.GetBytes(), 1, frame, 0, header.size - 1);
            Buffer.BlockCopy(data, 0, frame, header.size - 1, data.Length);
            BitConverter.GetBytes(SerialCRC.Calculate(frame, (uint)frame.Length)).CopyTo(frame, 2);
            return frame;
        }

        /// <summary>
        /// Writes a frame built by Send, preceded by the magic byte of its header.
        /// </summary>
        protected virtual void WriteToPort(byte[] buffer, int offset, int count, bool safe)
        {
            byte[] magic = { safe ? new SafeSerialHeader().magic : new SerialHeader().magic };
            lock (port)
            {
                port.Write(magic, 0, 1);
                port.Write(buffer, offset, count);
            }
        }

        public virtual void Receive()
        {
            byte[] data = new byte[UInt16.MaxValue + SafeSerialHeader.Size];
            while (!end)
            {
                try
                {
                    int magic = port.ReadByte();
                    SerialHeader header;
                    if (magic == new SerialHeader().magic) header = new SerialHeader();
                    else if (magic == new SafeSerialHeader().magic) header = new SafeSerialHeader();
                    else continue;

                    int headerLength = header.size - 1;
                    ReadFully(data, 0, headerLength);
                    if (!header.Populate(data, 0)) continue;
                    ReadFully(data, headerLength, header.length);
                    if (SerialCRC.Calculate(data, (uint)(headerLength + header.length)) != header.CRC)
                    {
                        log.Warn("Wrong CRC, frame discarded while receiving from " + address.serialport);
                        continue;
                    }
                    ProcessPacket(header, data, headerLength);
                }
                catch (Exception e)
                {
                    if (end) return;
                    if (!(e is TimeoutException)) log.Error("Error while receiving from " + address.serialport, e);
                    if (e is IOException || e is InvalidOperationException) Thread.Sleep(500);
                }
            }
        }

        private void ReadFully(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = port.Read(buffer, offset, count);
                offset += n;
                count -= n;
            }
        }

        /// <summary>
        /// Handles one checked frame whose payload starts at offset: an empty safe frame
        /// acknowledges a sent one; a safe frame with data is acknowledged, and handed on only the
        /// first time it comes.
        /// </summary>
        protected void ProcessPacket(SerialHeader header, byte[] buffer, int offset)
        {
            SafeSerialHeader safe = header as SafeSerialHeader;
            if (safe != null)
            {
                if (safe.length == 0)
                {
                    lock (pending) pending.Remove(safe.sequence);
                    return;
                }
                SafeSerialHeader ack = new SafeSerialHeader();
                ack.sequence = safe.sequence;
                byte[] frame = Frame(ack, new byte[0]);
                WriteToPort(frame, 0, frame.Length, true);
                if (safe.sequence == lastSequence) return;
                lastSequence = safe.sequence;
            }
            coder.DataReceived(buffer, offset, header.length, address);
        }

        private void Resend()
        {
            while (!end)
            {
                Thread.Sleep(100);
                List<SafeData> due = new List<SafeData>();
                lock (pending)
                    foreach (SafeData sd in pending.Values)
                    {
                        if (sd.count > 100) sd.count -= 100;
                        else
                        {
                            sd.count = sd.delay;
                            due.Add(sd);
                        }
                    }
                try
                {
                    foreach (SafeData sd in due) WriteToPort(sd.data, 0, sd.data.Length, true);
                }
                catch (Exception e)
                {
                    if (!end) log.Warn("Could not repeat a safe frame on " + address.serialport, e);
                }
            }
        }

        public TransportAddress GetTransportAddress()
        {
            return address;
        }
    }
}
