/*
 * Bridges a serial link to an AP04 CPU and the shared AP04Relay. A receive thread reads DLE-framed
 * packets from the port, checks their CRC and hands them to the relay. A send thread takes packets
 * from the relay, encodes them with RawData and writes them to the port. Start must run before
 * Stop, because Start creates the two threads that Stop aborts. The volatile end flag tells both
 * loops to finish, and the port object is the lock shared by Send and Stop.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using log4net;
using Marea.Proprietary.AP04GCS02;

namespace Marea {
	class AP04Processor : ITransport {
		
		protected static readonly ILog log = LogManager.GetLogger("Marea.Transport.AP04Processor");
		
		private SerialTransportAddress address;
		private AP04Relay relay;

		private SerialPort port;
		private Thread receive;
		private Thread send;
		/// <summary>
		/// Written by Stop and read by both worker threads; volatile so that each loop sees the
		/// change.
		/// </summary>
		protected volatile bool end;
		
		public AP04Processor(SerialTransportAddress sta, int baudRate) {
			port = new SerialPort(sta.serialport, baudRate, Parity.None, 8, StopBits.One);
			address = sta;
			port.ReadBufferSize = 64*1024;
			// ISO-8859-1 maps each byte to exactly one char, so any text-based use of the port
			// keeps a one-to-one byte mapping.
			port.Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
			// The receive thread deposits CPU packets into this relay and the send thread takes
			// packets from it.
			relay = AP04Relay.GetInstance();
		}

		public void Start(ICoder coder) {
			ThreadStart ts = new ThreadStart(Receive);
			this.receive = new Thread(ts);
			ts = new ThreadStart(Send);
			this.send = new Thread(ts);
			this.end = false;
			// The port is opened before the threads start, so their first Read and Write calls
			// find it open.
			port.Open();
			receive.Start();
			send.Start();
		}

		public void Stop() {
			this.end = true;
			// Closing under the port lock waits for any Write in progress in Send. Both loops
			// catch ThreadAbortException, so the aborts produce no error log.
			lock(port) port.Close();
			send.Abort();
			receive.Abort();
		}

		/// <summary>
		/// Handles frames of the form DLE, family byte, type byte, payload, four CRC bytes, then
		/// DLE ETX, with any DLE inside the body sent doubled. A framing, size or CRC failure drops
		/// the packet, and the loop goes back to waiting for a start DLE.
		/// </summary>
		public void Receive() {
			// Assembly buffer: bytes[0] holds the family, bytes[1] the type, then payload and CRC.
			// No body longer than 65535 bytes is accepted.
			byte[] bytes = new byte[65535];
			while (!end) {
				try {
					Packet packet;
					int bytesRead = 0;

					do {
						bytesRead += port.Read(bytes, 0, 1);
					} while(bytesRead < 1);
					// Bytes other than DLE are skipped one at a time until a start DLE appears,
					// which resynchronises after noise or a dropped packet.
					if (bytes[0] != (byte)MagicBytes.DLE) {
						//Synch error
						if (log.IsDebugEnabled) log.Debug("Expected start of packet, but didn't get DLE byte: "+bytes[0].ToString("X"));
						continue;
					}
					//DLE read OK

				//Read first two bytes to be able to know if the packet exists and what type of packet it is
					bytesRead = 0;
					// Reading into index 0 overwrites the DLE, so the family byte lands in
					// bytes[0], where RawData.CreatePacket reads it.
					do {
						bytesRead += port.Read(bytes, 0, 1);
					} while(bytesRead < 1);
				//Factory method                    -- IT CREATES THE PACKET ACCORDING TO THE FAMILY
					packet = RawData.CreatePacket(bytes);
					if (packet == null) {
					//Unknown family type
						log.Debug("Discarded packet with unkown family type: "+bytes[0].ToString("X"));
						continue;
					}
					// bytesRead is 1 here, so this fills bytes[1] with the type byte.
					do {
						bytesRead += port.Read(bytes, bytesRead, 2-bytesRead);
					} while(bytesRead < 2);
				//Set the Packet type passing an array of two elements
					packet = RawData.SetPacketType(packet, bytes);
					if (packet == null) {
					//Unknown packet type
						log.Debug("Discarded packet "+bytes[0].ToString("X")+" with unkown packet type: "+bytes[1].ToString("X"));
						continue;
					}
				// Packet type known, read the rest of the packet until we hit packet end DLE ETX or there is an error
					byte b;
					// Set after a DLE. The next byte then means a literal DLE (another DLE), the
					// end of the packet (ETX) or a framing error (anything else).
					bool expectingEtx = false;
					while (true) {
						b = (byte) port.ReadByte();
						if (b == (byte)MagicBytes.DLE) {
							// A second DLE in a row stores one literal DLE and returns to normal
							// data; for example, DLE DLE in the stream stores a single DLE.
							if (expectingEtx) { // should never happen
								if (bytesRead >= bytes.Length) {
									log.Warn("Packet longer than receive buffer, waiting for packet start DLE");
									packet = null;
									break;
								}
								bytes[bytesRead++] = b;
								expectingEtx = false;
							}
							// expecting ETX
							else expectingEtx = true;
						}
						else if ( ! expectingEtx) {
							// Checking before each store keeps writes inside the buffer; an
							// oversized packet is dropped.
							if (bytesRead >= bytes.Length) {
								log.Warn("Packet longer than receive buffer, waiting for packet start DLE");
								packet = null;
								break;
							}
							bytes[bytesRead++] = b;
						}
						else {
							if (b != (byte)MagicBytes.ETX) {
								log.Warn("DLE unexpected, waiting for packet start DLE");
								packet = null; // means error, start waiting for packet start DLE
							}
							break;
						}
					}
					// Six bytes is the minimum: two header bytes plus four CRC bytes, which leaves
					// an empty payload.
					if (packet != null && bytesRead < 6) {
						log.Warn("Packet too short, packet discarded while recieving from AP04 CPU");
						packet = null;
					}
					if (packet != null) {
						// The CRC covers everything before the last four bytes, which hold the
						// received CRC in the machine's byte order. For example, with bytesRead 10
						// the CRC covers bytes 0–5, the stored CRC is in bytes 6–9, and payload
						// bytes 2–5 become a 4-byte data array.
						uint crcValue = SerialCRC.Calculate(bytes, (uint) bytesRead-4);
						uint receivedCrc = BitConverter.ToUInt32(bytes, bytesRead-4);
						if (crcValue == receivedCrc) {
							packet.data = new byte[bytesRead-6];
							Buffer.BlockCopy(bytes, 2, packet.data, 0, packet.data.Length);
							if (log.IsDebugEnabled) log.Debug("Received AP04 CPU packet "+packet.GetType());
							relay.SetCPUPacket(packet);
						}
						else {
							log.Warn("Wrong CRC, packet discarded while recieving from AP04 CPU");
						}
					}
				}
				catch (ThreadAbortException) {}
				catch (IOException) {}
				catch (Exception e) {
					// IOException is ignored above and reading continues. Other exceptions after
					// Stop are ignored; before Stop they are logged and rethrown as
					// TransportException, which leaves the receive loop.
					if ( ! end) {
						log.Error("Got exception while receiving in AP04Processor serial transport", e);
						throw new TransportException("Got exception while receiving in AP04Processor serial transport", e);
					}
				}
			}
		}

		/// <summary>
		/// Takes each packet from the relay and writes its encoded bytes to the port; a packet that
		/// RawData cannot encode is logged and skipped.
		/// </summary>
		public void Send() {
			while (!end) {
				try {
					Packet packet;
					byte[] serialData;

					packet = relay.GetCPUPacket();
					serialData = RawData.GetBytes(packet);
					if (serialData == null) {
						log.Error("Wrong packet type was tried to be sent to the AP04 CPU: "+packet.GetType().ToString());
						continue;
					}
					bool lockTaken = false;
					try {
						// Holding the port lock keeps Stop from closing the port in the middle of
						// a write.
						Monitor.Enter(port, ref lockTaken);
						port.Write(serialData, 0, serialData.Length);
					}
					finally {
						if (lockTaken) Monitor.Exit(port);
					}
					if (log.IsDebugEnabled) {
						log.Debug("Sent "+serialData.Length+ " bytes to AP04 CPU");
					}
				}
				catch (ThreadAbortException) {}
				catch (Exception e) {
					// Any other exception, including one raised during shutdown, is logged and
					// rethrown as TransportException, which ends the send loop.
					log.Error("Got exception while sending in AP04Processor serial transport", e);
					throw new TransportException("Got exception while sending in AP04Processor serial transport", e);
				}
			}
		}
		
		/// <summary>
		/// Always throws: this transport carries only AP04 CPU packets through the relay, not Marea
		/// messages.
		/// </summary>
		public void Send(TransportAddress t, byte[] data) {
			throw new Exception("Marea messages are not meant to be sent here! Please revise your network configuration.");
		}

		public TransportAddress GetTransportAddress() {
			return address;
		}
	}
}
