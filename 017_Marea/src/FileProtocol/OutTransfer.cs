using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Marea;

namespace Marea.FileProtocol
{
    // Outgoing file transfer.
    public class OutTransfer : Transfer
    {
        internal List<RemoteFileConsumer> subscribers;
        private List<SimpleNack> retransmissions;
        private List<RemoteFileConsumer> stalledConsumers;
        private bool gateway;
        private uint total_dtu;
        private object retransmissionsMonitor, subscribersMonitor;
        public uint retransmissionsCount;
        private volatile bool end;
        private volatile bool end_wanted;
        private Thread run;
        private FileIdPublisher_ fi;

        // Returns the pass number we are currently transmitting.
        public ushort CurrentPass
        {
            get
            {
                return Pass;
            }
        }

        // Returns true if may be safely deleted.
        public bool isFinished
        {
            get
            {
                // Deletion needs both a stop request and no remaining subscribers; either one
                // alone keeps the transfer alive.
                return (end_wanted && subscribers.Count == 0);
            }
        }

        // When created from the application. Data is available.
        internal OutTransfer(int FileID,
                            byte ProductID,
                            Stream stream,
                            string transferName,
                            TransportAddress destination,
                            FileIdPublisher_ fi)
        {
            retransmissionsMonitor = new object();
            subscribersMonitor = new object();
            
            // calculate total number of DTUs in 'data'
            total_dtu = (uint)Math.Ceiling((double)stream.Length / (double)Default.DtuLength);

            // setup its fields
            this.FileID = FileID;
            this.ProductID = ProductID;
            retransmissionsCount = 0;
            this.transferName = transferName;
            this.destination = destination;
            this.fi = fi;
            Data = stream;
            ProductSize = (uint)Data.Length;

            // select the number of blocks (ensuring no zeros and no more than 255)
            Blocks = new Block[Math.Max(Math.Min(255, (int)(total_dtu / Default.MinDtu_Block)), 1)];

            // iterate each block, and create it (ensure last is complete)
            byte i;
            ushort size_last_dtu;
            // For example, 1000 DTUs over 3 blocks gives 334 per block, and the last block holds
            // 1000 - 668 = 332.
            ushort dtus_per_block = (ushort)Math.Ceiling((double)total_dtu / (double)Blocks.Length);
            for (i = 0; i < Blocks.Length-1; ++i)
            {
                Blocks[i] = new Block(
                    dtus_per_block,
                    i * dtus_per_block * Default.DtuLength,
                    Default.DtuLength, // block dtu size ALWAYS MAX
                    Default.DtuLength, // we will read until this final DTU
                    true);
            }
            // Bytes in the final DTU of the final block: the stream length minus everything before
            // it. For example, length 10 with DtuLength 4 gives 3 DTUs and a last DTU of 2 bytes.
            size_last_dtu = (ushort)(stream.Length - i * dtus_per_block * Default.DtuLength - ((total_dtu - dtus_per_block * i - 1) * Default.DtuLength));
            Blocks[i] = new Block(
                (ushort)(total_dtu - dtus_per_block * i),
                i * dtus_per_block * Default.DtuLength,
                Default.DtuLength, // block dtu size ALWAYS MAX
                size_last_dtu, // we will read until this final DTU
                true);

            // rply
            this.fi._size = (int)stream.Length;
            this.fi._clients = 0;
            this.fi._packets = (int)total_dtu;
            this.fi.txID = ProductID;
            this.fi._retransmissions = 0;
            this.fi._rounds = 0;
            this.fi._transfers++;

            // latch
            end = false;
            end_wanted = false;

            // list of subscribers of this product
            subscribers = new List<RemoteFileConsumer>();

            // list of pending retransmissions
            retransmissions = new List<SimpleNack>();

            // see if this is a gateway transfer
            if (links.IsLocalNetwork(destination))
                gateway = false;
            else
                gateway = true;

            // dispatcher thread
            run = new Thread(new ThreadStart(Run));
            // The thread starts at the end of construction, so every field Run reads is already
            // set.
            run.Start();

            // done
            log.Debug("Created outgoing transfer " + transferName + " with ID " + ProductID + " (already configured)");
        }

        // When created from a receiving FileRequest. Data is not available.
        internal OutTransfer(FileIdPublisher_ fi, byte TransmissionID)
        {
            subscribersMonitor = new object();
            retransmissionsMonitor = new object();
            
            // set the properties we already know; the rest undefined yet
            ProductID = TransmissionID;
            this.fi = fi;
            retransmissionsCount = 0;

            // latch
            end = false;
            end_wanted = false;

            // list of stalled consumers
            stalledConsumers = new List<RemoteFileConsumer>();

            // list of subscribers of this product
            subscribers = new List<RemoteFileConsumer>();

            // list of pending retransmissions
            retransmissions = new List<SimpleNack>();

            // done
            log.Debug("Created outgoing transfer " + transferName + " with ID " + ProductID + " (pending to configure)");
        }

        // This is called by our parent RemoteFileProducer_ when the calls the upper layer.
        // Called when first subscriber says yes.
        internal void Configure(Block[] b, uint total_dtu, string transferName, TransportAddress multicast, Stream Data, uint ProductSize)
        {
            // set fields
            Blocks = b;
            this.Data = Data;
            this.total_dtu = total_dtu;
            this.transferName = transferName;
            destination = multicast;
            this.ProductSize = ProductSize;

            // see if this is a gateway transfer
            if (links.IsLocalNetwork(multicast))
                gateway = false;
            else
                gateway = true;

            // start thread
            run = new Thread(new ThreadStart(Run));
            run.Start();

            // send configuration to all subscribers stalled by now
            lock (subscribersMonitor)
            {
                foreach (RemoteFileConsumer rfc in stalledConsumers)
                {
                    rfc.SendTransferDescription(GetTransferDescription(false));
                }
                // Set to null under the lock, so later consumers cannot be added to the list once
                // Configure has run.
                stalledConsumers = null; // new stalled subscribers will go directly
            }

            // done
            log.Debug("Configured outgoing transfer " + transferName + " with ID " + ProductID);
        }

        // Add a subscriber
        internal void AddConsumer(RemoteFileConsumer rfc)
        {
            // add
            lock (subscribersMonitor)
            {
                subscribers.Add(rfc);

                // start transfer if was waiting
                if (subscribers.Count == 1 && end)
                {
                    end = false;
                    if (run != null)
                    {
                        run = new Thread(new ThreadStart(Run));
                        run.Start();
                    }
                }

                // Statistics in fi are updated only while fi tracks this transmission ID.
                if (fi.txID == ProductID)
                    fi._clients++;
            }

            // send configuration
            lock (subscribersMonitor)
            {
                if (stalledConsumers != null)
                {
                    stalledConsumers.Add(rfc);
                }
                else
                {
                    rfc.SendTransferDescription(GetTransferDescription(false));
                }
            }
        }

        // Remove a subscriber
        internal bool RemoveConsumer(RemoteFileConsumer rfc, bool done)
        {
            lock (subscribersMonitor)
            {
                if (subscribers.Contains(rfc))
                {
                    subscribers.Remove(rfc);

                    if (fi.txID == ProductID)
                        fi._clients--;

                    if (done)
                    {
                        fi._completed++;
                        log.Debug("A remote consumer finished: " + rfc.control.ToString());
                    }
                    else
                    {
                        log.Debug("A remote consumer quit: " + rfc.control.ToString());
                    }
                }

                // stop current thread
                if (subscribers.Count == 0)
                {
                    // With no subscribers left the transfer ends for good only if Stop was already
                    // called; otherwise just the thread stops, and a new subscriber can start it
                    // again.
                    end = true;
                    if (end_wanted)
                    {
                        Abort();
                        return true;
                    }
                    else
                    {
                        if (run != null)
                            run.Abort();
                    }
                }

                return false;
            }
        }

        // Encodes a string version of the properties.
        internal TransferDescription GetTransferDescription(bool update)
        {
            // Blocks[0].Length is sent as the per-block DTU count; only the last block may be
            // shorter.
            return new TransferDescription(FileID, ProductID, Blocks[0].Length, total_dtu, (byte)Blocks.Length, Default.DtuLength, ProductSize, destination, Transport.Control, transferName, update);
        }

        // Generates a data message from the original file contents.
        private DTU GetDTUMessage(byte block, ushort dtu)
        {
            DataTransferUnit DTU = Blocks[block].GetDTU(dtu);
            byte[] buffer = new byte[DTU.Length];
            // Seeking and reading the shared Data stream is not locked here.
            Data.Position = DTU.Offset;
            Data.Read(buffer, 0, (int)DTU.Length);
            return new DTU(FileID, ProductID, Pass, block, dtu, buffer);
        }

        // Adds the requests of one NACK message. There's no Data problem as no thread will use it at this moment.
        internal void AddRetransmission(Nack m)
        {
            foreach (SimpleNack sn in m.GetRetransmisions())
            {
                lock (retransmissionsMonitor)
                {
                    // Duplicate NACKs for the same DTU are dropped, so each DTU is resent once per
                    // round.
                    if (!retransmissions.Contains(sn))
                    {
                        retransmissions.Add(sn);
                        retransmissionsCount++;
                    }
                }
            }
        }

        // The body of the dispatch thread.
        private void Run()
        {
            fi._startTime = DateTime.Now;

            // Initial delay before sending, giving subscribers time to join.
            System.Threading.Thread.Sleep(Default.WaitTime);

            Message dtu;
            SimpleNack[] dtus_to_retransmit;

            // transfer original
            for (byte b = 0; b < Blocks.Length; ++b)
            {
                for (ushort d = 0; d < Blocks[b].Length; ++d)
                {
                    // make sure we have this DTU received
                    if (Blocks[b].isDTUComplete(d))
                    {
                        // send the corresponding message if applicable
                        if (gateway)
                            dtu = new GatewayMessage(GetDTUMessage(b, d));
                        else
                            dtu = GetDTUMessage(b, d);
                        container.SendMessage(destination, dtu);
                    }

                    // stop?
                    if (end)
                    {
                        return;
                    }
                }
            }
            // Pass counts completed rounds and is stamped on every DTU, so receivers can tell
            // rounds apart.
            IncPass();

            // dispatch retransmissions
            while (!end)
            {
                // sleep some time before querying (give subscribers time to NACK our status request)
                System.Threading.Thread.Sleep(2 * Default.WaitTime);

                // query about its status
                lock (subscribersMonitor)
                {
                    foreach (RemoteFileConsumer sub in subscribers)
                    {
                        sub.SendStatusRequest(new StatusRequest(FileID, ProductID, Pass, 0, (byte)(Blocks.Length - 1), transferName));
                    }
                }


                // sleep again before collecting the pending retransmissions
                System.Threading.Thread.Sleep(2 * Default.WaitTime);

                lock (retransmissionsMonitor)
                {
                    // The list is copied and cleared under the lock, so NACKs arriving during
                    // resending go into the next round.
                    dtus_to_retransmit = retransmissions.ToArray();
                    retransmissions.Clear();
                }

                byte block_number;
                ushort dtu_number;

                // retransmit
                foreach (SimpleNack sn in dtus_to_retransmit)
                {
                    block_number = sn.block;
                    dtu_number = sn.dtu_number;

                    // make sure this retransmission exists and we have it received
                    if (block_number < Blocks.Length &&
                        dtu_number < Blocks[block_number].Length &&
                        Blocks[block_number].isDTUComplete(dtu_number))
                    {
                        // send the corresponding message
                        if (gateway)
                            dtu = new GatewayMessage(GetDTUMessage(block_number, dtu_number));
                        else
                            dtu = GetDTUMessage(block_number, dtu_number);
                        container.SendMessage(destination, dtu);
                        if (fi.txID == ProductID)
                            fi._retransmissions++;
                    }

                    // stop?
                    if (end)
                    {
                        return;
                    }
                }
            }
            IncPass();
        }

        private void IncPass()
        {
            Pass++;
            if (fi.txID == ProductID)
                fi._rounds++;
        }

        // Called from FileIdPublisher_ when all the subscribers have quit.
        internal void Stop()
        {
            log.Debug("End asked for outgoing transfer " + transferName + " with ID " + ProductID);
            end_wanted = true;
            if (end)
                Abort();
        }

        // Actual termination.
        internal void Abort()
        {
            // beware! we need this method called once...
            // update manager states
            fi.SetComplete();

            // send a quit
            lock (subscribersMonitor)
            {
                end = true;
                foreach (RemoteFileConsumer sub in subscribers)
                {
                    sub.SendQuit(new Quit(FileID, ProductID, CancelReason.TransferCancelation, transferName, Transport.Control));
                }

                // leave multicast
                if ((destination is IpTransportAddress) && Transport.IsMulticastIP(((IpTransportAddress)destination).ipEndPoint.Address))
                {
                    Lane l = LaneManager.GetInstance().GetLane("default");
                    if (l.ContainsTransport(destination))
                        l.RemoveTransport(destination);
                }

                // stop thread
                run.Abort();
            }

            // truly done
            fi._transfers--;
            log.Debug("Stopped outgoing transfer " + transferName + " with ID " + ProductID);
        }

        // Tells if a given LocalFileProducer is the one selected in the identifier.
        internal bool OwnedBy(LocalFileProducer lfc)
        {
            return lfc.fileId.Equals(fi);
        }
    }
}
