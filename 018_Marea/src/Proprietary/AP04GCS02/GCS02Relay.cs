using System;
using System.Collections.Generic;
using System.Threading;
using log4net;

namespace Marea.Proprietary.AP04GCS02
{
    /// <summary>
    /// Singleton class - provides methods for sending and receiving packets from/to RF
    /// </summary>
    public class GCS02Relay
    {
        /// <summary>
        /// Maximum pending RF packets
        /// </summary>
        private static int MAX_RF_IN_QUEUE_SIZE = 20;
        /// <summary>
        /// Log4net instance for logging function calls
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger("Marea.AP04Relay");

        /// <summary>
        /// Singleton pattern attribute
        /// </summary>
        private static GCS02Relay instance;

        /// <summary>
        /// Monitor for getting exclusive access to the inbound RF queue
        /// </summary>
        private object inQueueMonitor;
        /// <summary>
        /// Inbound RF Packets queue, containing packets received from RF, but which wait to be retrieved
        /// </summary>
        private Queue<Packet> inQueue;

        /// <summary>
        /// Monitor for getting exclusive access to the outbound buffer
        /// </summary>
        private object outBufferMonitor;
        /// <summary>
        /// Buffer which holds Packets that wait to be sent to RF
        /// </summary>
        private Packet outBuffer;

        /// <summary>
        /// Semaphore for waiting for data in the inbound RF queue
        /// </summary>
        private AutoResetEvent outFromSemaphore;
        /// <summary>
        /// Semaphore for waiting for space in the outbound buffer
        /// </summary>
        private AutoResetEvent inToSemaphore;
        /// <summary>
        /// Semaphore for waiting for data in the outbound buffer
        /// </summary>
        private AutoResetEvent outToSemaphore;

        /// <summary>
        /// Singleton pattern GetInstance method
        /// </summary>
        /// <returns>A GCS02Relay instance</returns>
        public static GCS02Relay GetInstance()
        {
            // The check and the creation are not under a lock, so the first call should come
            // before the threads start.
            if (instance == null) {
                instance = new GCS02Relay();
            }

            return instance;
        }

        /// <summary>
        /// GCS02Relay constructor - initialize semaphores and queue
        /// </summary>
        private GCS02Relay()
        {
            inQueue = new Queue<Packet>();
            inQueueMonitor = new Object();
            outBufferMonitor = new Object();
            outFromSemaphore = new AutoResetEvent(false);
            inToSemaphore = new AutoResetEvent(false);
            outToSemaphore = new AutoResetEvent(false);
        }

        /// <summary>
        /// Send packet to RF by placing the packet into the outbound buffer
        /// </summary>
        /// <param name="packet">Packet to be sent to RF</param>
        public void SendPacketToRF(Packet packet)
        {
            // Works like AP04Relay.SendPacketToRF: one packet at a time, and the sender blocks
            // while the previous packet has not been taken.
            while (true) {
                lock (outBufferMonitor)
                {
                    if (outBuffer == null)
                    {
                        outBuffer = packet;
                        outToSemaphore.Set();
                        return;
                    }
                }
                // The wait is outside the lock so that GetRFPacket can free the buffer and signal
                // this event.
                inToSemaphore.WaitOne(); // Outbound buffer is full so wait...
            }
        }

        /// <summary>
        /// Receive packet from RF by retrieving a packet from the inbound RF queue
        /// </summary>
        /// <returns>Packet that contains data received from RF</returns>
        public Packet ReceivePacketFromRF()
        {
            // Checks again after every wake-up, because one Set may wake a reader that then finds
            // the queue already emptied.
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
                outFromSemaphore.WaitOne(); // Inbound RF queue is empty, so we have to wait.
            }
        }

        /// <summary>
        /// Set RF packet by adding it to the inbound RF queue
        /// </summary>
        /// <param name="packet">Packet with data received from RF</param>
        public void SetRFPacket(Packet packet)
        {
            lock (inQueueMonitor)
            {
                // Drops the oldest RF packet at 20 entries, so the bridge never blocks and the
                // queue holds at most 20 packets.
                if (inQueue.Count >= MAX_RF_IN_QUEUE_SIZE)
                {
                    inQueue.Dequeue();
                }
                inQueue.Enqueue(packet);
                // Signals on every packet; a reader that dequeues and still sees packets passes the
                // signal on, so several waiting readers are each woken.
                outFromSemaphore.Set(); // Queue is no longer empty
            }
        }

        /// <summary>
        /// Get RF packet by retrieving a packet from the outbound buffer
        /// </summary>
        /// <returns>A Packet which contains data to be sent to RF</returns>
        public Packet GetRFPacket()
        {
            while (true) {
                lock (outBufferMonitor)
                {
                    if (outBuffer != null)
                    {
                        Packet buffer = outBuffer;
                        outBuffer = null;
                        // Wakes a sender that is blocked because the single buffer slot was full.
                        inToSemaphore.Set();
                        return buffer;
                    }
                }
                outToSemaphore.WaitOne();
            }
        }
    }
}
