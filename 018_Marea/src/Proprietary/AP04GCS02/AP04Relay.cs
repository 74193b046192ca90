using System;
using System.Collections.Generic;

// Useful for debug
using System.Threading;
using log4net;

namespace Marea.Proprietary.AP04GCS02
{
    /// <summary>
    /// Singleton class - provides the Java bridge with methods for interfacing with the C# code
    /// Provides methods for sending and receiving packets from/to the CPU
    /// </summary>
    public class AP04Relay
    {
        /// <summary>
        /// Maximum pending packets, currently set to 20 packets
        /// </summary>
        public static int MAX_CPU_IN_QUEUE_SIZE = 20;
        /// <summary>
        /// Log4net instance for logging function calls
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger("Marea.AP04Relay");

        /// <summary>
        /// Singleton pattern attribute
        /// </summary>
        private static AP04Relay instance;

        /// <summary>
        /// Monitor for getting exclusive access to the inbound Queue, which contains packets received from the CPU
        /// </summary>
        private object inQueueMonitor;
        /// <summary>
        /// Inbound CPU Packets queue, containing packets received from the CPU, but which wait to be retrieved by marea2
        /// </summary>
        private Queue<Packet> inQueue;

        public int inQueueCount 
        { 
            get 
            {
                return inQueue.Count;
            } 
        }

        /// <summary>
        /// Monitor for getting exclusive access to the outbound buffer, which holds Packets that wait to be sent to the CPU
        /// </summary>
        private object outBufferMonitor;
        /// <summary>
        /// Buffer which holds Packets that wait to be sent to the CPU, since it cannot accept more data
        /// </summary>
        private Packet outBuffer;

        /// <summary>
        /// Semaphore for waiting for data in the Inbound CPU Packets queue (outFromSemaphore)
        /// </summary>
        private AutoResetEvent outFromSemaphore;
        /// <summary>
        /// Semaphore for waiting for space in the outbound buffer (inToSemaphore)
        /// </summary>
        private AutoResetEvent inToSemaphore;
        /// <summary>
        /// Semaphore for waiting for data in the outbound buffer (outToSemaphore)
        /// </summary>
        private AutoResetEvent outToSemaphore;

        /// <summary>
        /// Singleton pattern GetInstance method
        /// </summary>
        /// <returns>A AP04Relay instance</returns>
        public static AP04Relay GetInstance()
        {
            // The check and the creation are not under a lock, so this should be called before
            // other threads use the relay.
            if (instance == null) {
                instance = new AP04Relay();
            }

            return instance;
        }

        private GCS02Relay gcs02Relay;

        /// <summary>
        /// AP04Relay constructor - initialize semaphores and queue
        /// Can only be called from within the class, due the Singleton pattern
        /// </summary>
        private AP04Relay()
        {
            inQueue = new Queue<Packet>();
            inQueueMonitor = new Object();
            outBufferMonitor = new Object();
            outFromSemaphore = new AutoResetEvent(false);
            inToSemaphore = new AutoResetEvent(false);
            outToSemaphore = new AutoResetEvent(false);
            
            // Creates the GCS02Relay singleton or gets the one that exists; the RF methods below
            // depend on it.
            gcs02Relay = GCS02Relay.GetInstance();
        }


        /// <summary>
        /// Send packet to CPU by placing the packet into the outbound buffer (should only be called by marea2)
        /// </summary>
        /// <param name="packet">Packet to be sent to the CPU</param>
        public void SendPacketToCPU(Packet packet)
        {
			// Loops because the event can be set while another sender fills the buffer first;
			// after waking, the buffer is checked again under the lock.
			while (true) {
                lock (outBufferMonitor)
                {
                    if (outBuffer == null)
                    {
                        outBuffer = packet;
                        // Allow the next thread to either retrieve the outbuffer or let it be overwritten
                        outToSemaphore.Set();
						return;
                    }
                }
                // The wait happens outside the lock so that GetCPUPacket can take the monitor,
                // empty the buffer and signal this event.
                inToSemaphore.WaitOne(); // Outbound buffer is full so wait...
            }
        }

        /// <summary>
        /// Receive packet from CPU by retrieving a packet from the inbound CPU queue (should only be called by marea2)
        /// </summary>
        /// <returns>Packet that contains data received from the CPU</returns>
        public Packet ReceivePacketFromCPU()
        {
			// An AutoResetEvent stays set after one Set with no waiter, so a wake-up may find the
			// queue already emptied by another reader; the loop rechecks it.
			while (true) {
                lock (inQueueMonitor)  
                {
                    if (inQueue.Count > 0) 
                    {
                        Packet packet = inQueue.Dequeue();
                        // Packets remain, so pass the wake-up on to another waiting reader
                        if (inQueue.Count > 0)
                            outFromSemaphore.Set();
                        return packet;
                    }
                }
                outFromSemaphore.WaitOne(); // Inbound CPU Packet queue is empty, so we have to wait.
            }
        }

       /// <summary>
        /// Set CPU packet by adding it to the CPU inbound queue (should only be called by Java bridge)
        /// </summary>
        /// <param name="packet">Packet with data received from the CPU</param>
        public void SetCPUPacket(Packet packet)
        {
            lock (inQueueMonitor)
            {
                // When the queue is full the oldest packet is dropped, so a slow reader loses old
                // CPU data and the bridge is never blocked. With 20 queued, the 21st push drops
                // the first packet.
                if (inQueue.Count >= MAX_CPU_IN_QUEUE_SIZE)
                {
					inQueue.Dequeue();
                }
                inQueue.Enqueue(packet);
                // Signals on every packet; a reader that dequeues and still sees packets passes the
                // signal on, so several waiting readers are each woken.
                outFromSemaphore.Set(); // Queue is no longer empty, so we can make data available to the waiting thread 
            }
        }

       /// <summary>
        /// Get CPU packet by retrieving a packet from the outbound buffer (should only be called by the Java bridge)
        /// </summary>
        /// <returns>A Packet which contains data to be sent to the CPU</returns>
        public Packet GetCPUPacket()
        {
			while (true) {
                lock (outBufferMonitor)
                {
                    if (outBuffer != null)
                    {
                        Packet buffer = outBuffer;
                        outBuffer = null;
                        // Outbound buffer is not full, so we can tell the threads waiting for it 
                        inToSemaphore.Set();
                        return buffer;
                    }
                }
                // Blocks the bridge until SendPacketToCPU puts a packet into the buffer.
                outToSemaphore.WaitOne();
            }
        }

		/// <summary>
        /// Send Packet to RF - The packet will be placed in the outbound buffer (outBuffer) and then sent to RF.
		/// Should only be called by marea2..
        /// </summary>
        /// <param name="packet">Packet to be sent to RF </param>
        public void SendPacketToRF(Packet packet)
	    {
			// The RF methods only forward to the GCS02Relay singleton, so both relays share a
			// single RF path.
			gcs02Relay.SendPacketToRF(packet);
		}


		/// <summary>
        /// Receive Packet from RF - The packet will be retrieved from the inbound RF queue, and Packet will be returned to calling method
		/// Should only be called by marea2.
        /// </summary>
        /// <returns>Packet retrieved from the inbound RF queue</returns>
		public Packet ReceivePacketFromRF()
		{
			return gcs02Relay.ReceivePacketFromRF();
		}


		/// <summary>
        /// Set Packet from RF - The packet placed in the inbound RF queue, and then returned to marea2 - called from Java only...
        /// </summary>
        /// <param name="packet">Packet to be placed in the inbound RF queue</param>
		public void SetRFPacket(Packet packet)
		{
			gcs02Relay.SetRFPacket(packet);
		}

		/// <summary>
		/// Get RF Packet - The packet will be retrieved from the outbound buffer, and then sent to RF - Called from Java bridge only...
		/// </summary>
		/// <returns>Packet from outbound buffer - Packet should be sent to RF </returns>
		public Packet GetRFPacket()
		{
			return gcs02Relay.GetRFPacket();
		}
    }


}
