using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using Marea.Proprietary.AP04GCS02;

namespace Marea
{
	/// <summary>
	/// SerialTransport represents serial link between two systems.
	/// </summary>
	class AP04_GCS02RadioLink : SerialTransport
	{
		/// <summary>
		/// Packets come from and go to the shared GCS02Relay instance.
		/// </summary>
		private GCS02Relay relay;
        private Thread send;

        public AP04_GCS02RadioLink(SerialTransportAddress sta, int baudRate) : base(sta, baudRate) 
        {
           relay = Proprietary.AP04GCS02.GCS02Relay.GetInstance(); 
        }

        public override void Start(ICoder coder)
        {
            // The sender thread is started only after the base transport has started.
            base.Start(coder);
            
            ThreadStart start = Send;
            send = new Thread(start);
            send.Start();
        }

        public override void Stop()
        {
            base.Stop();
            // Aborting raises ThreadAbortException in Send. The runtime rethrows it at the end of
            // the empty catch, so the loop exits.
            send.Abort();
        }

        // Wanted to add parity checking here to maintain 8 databits however
        // there 'could' be a buffer overflow in the AP04 if we try mix 7 and
        // 8 bits.  Parity doesnt really catch all error problems anyway
		internal override SerialPort CreateSerialPort(SerialTransportAddress sta, int baudRate)
		{
			// 8 data bits, no parity, one stop bit, matching the reasoning in the comment above.
			SerialPort p = new SerialPort(sta.serialport, baudRate, Parity.None, 8, StopBits.One);            
            p.ReadBufferSize = 65536;
			return p;
		}

        /// <summary> 
        /// Connection is only in tx over the C128 rf link...
        /// Codeing is passed through the C128 chipsets
        /// </summary>
        public override void Send(TransportAddress addr, byte[] data)
        {            
           base.Send(addr,data);
        }
        
        /// <summary>
		/// Write to the Serial Port
		/// </summary>
		/// <param name="buffer">Datat to Send</param>
		/// <param name="offset"></param>
        /// <param name="count">Lenght of the Buffer</param>
        /// <param name="safe">Decides if the reliable option must be used</param>
        protected override void WriteToPort(byte[] buffer, int offset, int count, bool safe)
        {         
            Packet p = new MareaMessage();

            if(safe)
                p.SetType(MareaMessagePacket.SAFE);
            else
                p.SetType(MareaMessagePacket.FAST);

            p.data = new byte[count];
            Buffer.BlockCopy(buffer, offset, p.data, 0, count);
            // Receive checks the header CRC over the two type bytes, the header (CRC field
            // zeroed) and the payload: it is computed again over those here.
            byte[] check = new byte[count + 2];
            check[0] = (byte)PacketFamily.MareaMessage;
            check[1] = (byte)((MareaMessage)p).type;
            Buffer.BlockCopy(p.data, 0, check, 2, count);
            Array.Clear(check, 4, 4);
            BitConverter.GetBytes(SerialCRC.Calculate(check, (uint)check.Length)).CopyTo(p.data, 2);
            byte[] b = RawData.GetBytes(p);

            // Shares the port lock with the relay sender thread so writes from the two never
            // interleave.
            lock (port)
            {
                port.Write(b, 0, b.Length);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("Sent " + b.Length + " bytes to AP04_GCS02 RF");
            }
        }

        /// <summary>
        /// Needs to be threaded for sending to occur.
        /// That can be seen in the Start Function above.
        /// </summary>
        public void Send()
        {
               while (!end)
                   {
                     try{
                             Packet p = relay.GetRFPacket();

                             byte[] b = RawData.GetBytes(p);
                                // A null from GetBytes means the packet type has no serial form.
                                // The packet is dropped and the loop goes on.
                                if (b == null)
                                {
                                 log.Error("Wrong packet type was tried to be sent to the AP04_GCS02 RF: " + p.GetType().ToString());
                                continue;
                                }

                                lock (port) { port.Write(b, 0, b.Length); }

                                if (log.IsDebugEnabled) { log.Debug("Sent " + b.Length + " bytes to AP04_GCS02 RF"); }

                     } // try end
                        catch (ThreadAbortException) { } //the user trying to close the program
                        catch (Exception ex){log.Error("Got exception while sending in AP04_GCS02RadioLink serial transport", ex);
                                             // Any other send error ends the sender thread.
                                             throw new TransportException("Got exception while sending in AP04_GCS02RadioLink serial transport", ex);}
                    }                                                                                       // while end

        } // send()
        

        /// <summary>
        /// Receives byte data from a serial link and processes that data stream.
        /// </summary>
        public override void Receive()
        {
            // Frame layout is DLE (0x10), family byte, subtype byte, then body and CRC with every
            // 0x10 doubled, ending with DLE ETX (0x10 0x03). The buffer caps an unescaped frame at
            // 65535 bytes.
            byte[] Data = new byte[ushort.MaxValue];
            SerialHeader header = null;

            while (!end)
            {
               try{

                        int length = 0;
                while (length < 1)
                    length += port.Read(Data, 0, 1);
                
                // Bytes outside a frame are dropped one at a time until a DLE arrives.
                if (Data[0] != 0x10)
                {
                  if (log.IsDebugEnabled) log.Debug("Expected start of packet, but didn't get DLE byte: " + Data[0].ToString("X"));
                  continue; // back to start of while loop
                }

                // extract the packet type
                    length = 0;
                // The family byte overwrites the DLE at Data[0], so Data[0] holds the family and
                // Data[1] the subtype.
                while (length < 1)
                    length += port.Read(Data, 0, 1);
                
                Packet p = RawData.CreatePacket(Data);
               
                if (p == null)
                {
                  log.Warn("Discarded packet with unkown family type: " + Data[0].ToString("X"));
                  continue;                  
                }
                
                //and after the type, get the next byte 
                while (length < 2)
	            length += port.Read(Data, length, (2 - length));
               
                //with this, we get the packet subtype
                p = RawData.SetPacketType(p, Data);

                if (p == null)
                {
                    log.Warn("Discarded packet " + Data[0].ToString("X") + " with unkown packet type: " + Data[1].ToString("X"));
                    continue;
                   
                }              

                    //read incoming data in a small loop that stops when we get a packet end or nothing to read
                    bool pre = false;

                    while (true)
                {               

                        Byte value = (Byte)port.ReadByte();

                        // A 0x10 is stored only when it follows a 0x10, and any other byte only
                        // when it does not. The bounds check runs before the write. For example,
                        // 10 10 stores one 0x10, and 10 03 stores nothing and ends the frame.
                        bool stored = (value == 0x10) ? pre : !pre;
                        if (stored && length >= Data.Length)
                        {
                            log.Warn("Packet exceeds receive buffer, discarded while recieving from AP04_GCS02RadioLink");
                            p = null;
                            break;
                        }

                        if (value == 0x10)
                        {
                    if (pre) 
                    {
                        Data[length++] = value;
                        pre = false;
                    }
                    else pre = true; 
                        }
                        else
                        if (!pre)
                        {
                    Data[length++] = value;
                        }
                        else
                        { 
                        // A DLE followed by anything but ETX drops the packet. That byte is
                        // consumed, and the search for a new start DLE resumes with the next byte.
                        if (value != 0x03)
	                    {
	                        log.Warn("DLE unexpected, waiting for packet start DLE");
				                   
	                        p = null;
                        }

                                break;
                        }
                } // while end

                // Six is the two type bytes plus a four-byte CRC, so an empty body is still
                // accepted.
                if (p != null && length < 6)
                {
                    log.Warn("Packet too short, discarded while recieving from AP04_GCS02RadioLink");
                    p = null;
                }

                if (p != null)
                        {
                                uint receivedCRC;
                // check if it is one of the Ap04 generic types
                                if (p is MareaMessage)
                                {

                        switch (((MareaMessage)p).type)
                        {
                            case MareaMessagePacket.FAST:
                                header = new SerialHeader();
                                break;

                            case MareaMessagePacket.SAFE:
                                header = new SafeSerialHeader();
                                break;

                            default:
                                throw new Exception("Got unkown MareaMessage packet type");
                        }
                                    
                                        // For MareaMessage the CRC is taken from the header that
                                        // follows the two type bytes.
                                        header.Populate(Data, 2);
                                        // header is populated with CRC (to be used below)
                                        receivedCRC = header.CRC;
                                }
                                else
                                {
                                    // Other families keep the CRC in the last four stored bytes,
                                    // read in host byte order.
                                    receivedCRC = BitConverter.ToUInt32(Data, length - 4);
                            }//else C128 specific protocol

                        // The CRC covers the type bytes and the body. With length 10 it covers
                        // Data[0..5], and the CRC sits at Data[6..9].
                        uint calculatedCRC = SerialCRC.Calculate(Data, (uint)((length)-(4)));
                           				//the checksum for a error check

                        if (calculatedCRC == receivedCRC)
                        {                           // start if#1
                           
                                // shorten our Byte array to its real size
                           p.data = new byte[length - 6];
                           // The payload is the bytes between the type bytes and the CRC. With
                           // length 10 that is the four bytes Data[2..5].
                           Buffer.BlockCopy(Data, 2, p.data, 0, p.data.Length); 
                            if (log.IsDebugEnabled) log.Debug("Received AP04_GCS02RadioLink packet " + p.GetType());    
                            // Do strcit processing that is specific to the C128 transport
                           // so it doesnt have to be done in Lane.cs
                           if( p is MareaMessage )
                                {
                                    // MareaMessages are handled here. Other families are passed to
                                    // the relay for the sender thread to forward.
                                    ProcessPacket(header, Data, header.size + 1);
                                }
                                else
                                    relay.SetRFPacket(p);

                        }           // end if#1 for crc
                        else
                        {
                            log.Warn("Wrong CRC, packet discarded while recieving from AP04_GCS02RadioLink");
                        } // else for crc if#1
                    }              // packet !null end
                }//try end
                catch (ThreadAbortException) { } //the user trying to close the program
                catch (System.IO.IOException)  {} 
                catch (Exception ex)
                {
                    log.Error("Got exception while receiving in AP04_GCS02RadioLink serial transport", ex);
                    // Any error other than abort or IOException ends the receive loop. An
                    // IOException only abandons the current frame.
                    throw new TransportException("Got exception while receiving in AP04_GCS02RadioLink serial transport", ex);
                }
        }                                                                                                                      // while end
        } // Receive()
        
        
    } // EO CLASS AP04_GCS02RadioLink
} // EO Namespace Marea
