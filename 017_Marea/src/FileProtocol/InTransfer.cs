/*
 * Receives one file as numbered data units into a temporary file and hands it to local consumers.
 * An InTransfer starts unconfigured: consumers can be added with AddConsumer and onward
 * out-transfers parked with Forward before Configure supplies the block layout from a
 * TransferDescription. WriteDTU then stores each unit and counts finished blocks until all are in,
 * when EndTransfer copies the file to every subscribed stream, sends Done to the producer and
 * stops. ManageNacks reports missing units to the producer, and RemoveConsumer stops or aborts the
 * transfer when the last consumer leaves. The subscribers dictionary also serves as the lock for
 * consumer statistics and the configured flag.
 */
using System;
using System.IO;
using System.Threading;
using log4net;
using System.Collections.Generic;

namespace Marea.FileProtocol 
{


    public class InTransfer : Transfer 
    {


        /// <summary>
        /// Runs as a WaitCallback taking a FileIdConsumer_. The thread-pool maximum is raised by
        /// one while the completion handlers run and lowered again afterwards.
        /// </summary>
        internal static void DispatchComplete(object o)
        {
            FileIdConsumer_ id = (FileIdConsumer_)o;
            scheduler.IncreaseThreads();
            id.SetComplete();
            scheduler.DecreaseThreads();
        }




        /// <summary>
        /// Same pattern as DispatchComplete, but raises the update-available event.
        /// </summary>
        internal static void DispatchNewUpdate(object o)
        {
            FileIdConsumer_ id = (FileIdConsumer_)o;
            scheduler.IncreaseThreads();
            id.SetUpdateAvailable();
            scheduler.DecreaseThreads();
        }

    
        // PROPERTIES
        ////////////////////////////////

        public bool Completed{
            get{
                // The transfer is complete when Progress has counted every block. This is false
                // before Configure, while Blocks is null.
                if (Blocks != null && Progress == Blocks.Length)
                    return true;

                return false;
            }
        }

        public bool HalfClosed
        {
            get
            {
                // Stop sets this whether the transfer finished or was aborted, and only Configure
                // clears it.
                return HalfClosed_;
            }
        }

        public bool Configured
        {
            get 
            {
                bool lockTaken = false;
                try
                {
                    // Read under the subscribers lock, which Configure holds while setting the
                    // flag, so a reader sees true only after the subscribers' statistics are
                    // filled.
                    Monitor.Enter(subscribers, ref lockTaken);

                    return Configured_;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(subscribers);
                }
            }
        }

        public bool HasSubscribers
        {
            get
            {
                if (subscribers.Count == 0)
                    return false;

                return true;
            }
        }


        // INIT
        ///////////////////////////////////

        private Dictionary<FileId, Stream> subscribers;
        /// <summary>
        /// Out-transfers created by Forward before configuration; Configure configures them and
        /// empties this list.
        /// </summary>
        private List<OutTransfer> stalledOutTransfers;
        /// <summary>
        /// Producer that receives Done, Nack, GetUpdate and Quit. It is null until Configure
        /// chooses a local-network or gateway producer.
        /// </summary>
        private RemoteFileProducer master;

        /// <summary>
        /// Number of fully received blocks, compared with Blocks.Length by Completed.
        /// </summary>
        private byte Progress;
        

        private bool HalfClosed_;
        private bool Configured_;

        private string DataPath;

        private uint NumOfDTU;

        /// <summary>
        /// WriteDTU takes this in read mode, so units are written concurrently. ManageNacks takes
        /// it in write mode, so a Nack is built from block state that no write is changing.
        /// </summary>
        private ReaderWriterLockSlim blocksMonitor;
        

        public InTransfer(string transferName) 
        {
            subscribers = new Dictionary<FileId, Stream>();
            stalledOutTransfers = new List<OutTransfer>();
            Configured_ = false;
            this.transferName = transferName;
            blocksMonitor = new ReaderWriterLockSlim();

            log.Debug("Created incoming transfer " + transferName + " with ID " + ProductID + " (pending to configure)");
        }


        /// <summary>
        /// Must run before WriteDTU, which uses Blocks without a null check; ManageNacks returns
        /// early until this has run.
        /// </summary>
        public void Configure(TransferDescription td, string tmpPath)
        {
            
            bool lockTaken = false;
            try
            {
                // Holding the subscribers lock keeps AddConsumer from slipping a consumer in
                // between the statistics loop below and the flag.
                Monitor.Enter(subscribers, ref lockTaken);

                Pass = 0;
                Progress = 0;
                HalfClosed_ = false;

                FileID = td.FileId;
                ProductID = td.TransferId;
                destination = td.Multicast;
                if (links.IsLocalNetwork(td.Control))
                    master = new RemoteFileProducer(td.Control);
                else
                    master = new GatewayFileProducer(td.Control);
                
                NumOfDTU = td.NumberOfDtu;
                ProductSize = td.ProductSize;

                // FileMode.Create truncates any earlier file left with the same product ID in the
                // temporary folder.
                DataPath = tmpPath + "\\" + ProductID + ".tmp";
                Data = new FileStream(DataPath, FileMode.Create, FileAccess.ReadWrite);

                Blocks = new Block[td.NumberOfBlocks];

                int i = 0;
                for (; i < td.NumberOfBlocks - 1; i++)
                {
                    // Every block except the last holds DtuPerBlock full-length units and starts
                    // right after the previous block.
                    Blocks[i] = new Block(td.DtuPerBlock, (i * td.DtuPerBlock * td.DtuLength), td.DtuLength, td.DtuLength, false);
                }

                // The last block takes the remaining units, and its final unit is given whatever
                // size is left. With 3 blocks, 4 units per block, 100-byte units, 10 units and 950
                // bytes, blocks 0 and 1 start at 0 and 400. Block 2 starts at 800 with 10 - 8 = 2
                // units, the last one 950 - 800 - 1 * 100 = 50 bytes.
                Blocks[i] = new Block((ushort)(td.NumberOfDtu - td.DtuPerBlock * i),
                                        i * td.DtuPerBlock * td.DtuLength,
                                        td.DtuLength,
                                        (ushort)(td.ProductSize -
                                                          i * td.DtuPerBlock * td.DtuLength -
                                                          (td.NumberOfDtu - td.DtuPerBlock * i - 1) * td.DtuLength)
                                       , false);

     
                // Consumers added before configuration only now get the size, the unit count and
                // the transfer ID that WriteDTU and ManageNacks match on.
                foreach (KeyValuePair<FileId, Stream> pair in subscribers)
                {
                    FirstFileIDUpdate((FileIdConsumer_)pair.Key);
                }

                // Set last and under the lock, so Configured never reports true for a half-built
                // layout.
                Configured_ = true;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(subscribers);
            }

            lockTaken = false;
            try
            {
                Monitor.Enter(stalledOutTransfers, ref lockTaken);

                foreach (OutTransfer ot in stalledOutTransfers)
                {
                    TransportAddress add_;

                    // A serial control address is served on the local serial address. Any other
                    // gets the next multicast address, switched to UDP and registered as a UDP
                    // transport on the default lane.
                    if (ot.subscribers[0].control is SerialTransportAddress)
                    {
                        add_ = links.GetLocalAddress(ot.subscribers[0].control);                       
                    }
                    else
                    {
                        add_ = links.GetNextMulticast(ot.subscribers[0].control);
                        add_.transportMode = TransportMode.UDP;
                        lanes.GetLane("default").AddTransport(new UDPTransport((IpTransportAddress)add_));
                    }

                    // Parked out-transfers share this transfer's blocks, data stream and size.
                    ot.Configure(Blocks, NumOfDTU, transferName, add_, Data, ProductSize);
                }

                stalledOutTransfers.Clear();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(stalledOutTransfers);
            }

            log.Debug("Configured incoming transfer " + transferName + " with ID " + ProductID);
        }

        public bool WriteDTU(DTU message) 
        {


            // Units outside the configured layout throw. A payload whose length differs from the
            // expected unit length returns false. Anything else returns true, including units
            // already received.
            if (message.Block >= Blocks.Length)
                throw new ArgumentOutOfRangeException("message.Block");
            if (message.Dtu >= Blocks[message.Block].Length)
                throw new ArgumentOutOfRangeException("message.Dtu");

            blocksMonitor.EnterReadLock();

            try
            {
            

                if (!Blocks[message.Block].isDTUComplete(message.Dtu))
                {
                    // The stored unit gives the file offset and the length the payload must match.
                    // For the final unit of the last block this is the shorter remainder computed
                    // in Configure.
                    DataTransferUnit d = Blocks[message.Block].GetDTU(message.Dtu);

                    if (d.Length != message.Data.Length)
                        return false;

                    bool lockTaken = false;
                    try
                    {
                        // Setting Position and writing form one step on the shared stream, so both
                        // are done under one lock against other writers.
                        Monitor.Enter(Data, ref lockTaken);

                        Data.Position = d.Offset;
                        Data.Write(message.Data, 0, (int)d.Length);

                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(Data);
                    }



                    // The DTU is put and its block counted under one lock, so of two DTUs of one
                    // block written at once only the one that completes it counts it, and only the
                    // block that completes the transfer ends it.
                    bool ended = false;
                    lock (Blocks)
                    {
                        bool blockWasComplete = Blocks[message.Block].Complete;
                        Blocks[message.Block].PutDTU(message.Dtu);

                        //Has Block completed?
                        if (!blockWasComplete && Blocks[message.Block].Complete)
                        {
                            Progress++;
                            ended = Completed;
                        }
                    }

                    // Pass is raised to the highest round number seen. Subscribers whose txID
                    // matches this transfer get it as their round count.
                    if (message.Pass > Pass)
                    {
                        Pass = message.Pass;

                        lockTaken = false;
                        try
                        {
                            Monitor.Enter(subscribers, ref lockTaken);

                            foreach (KeyValuePair<FileId, System.IO.Stream> pair in subscribers)
                            {
                                FileIdConsumer_ fi = (FileIdConsumer_)pair.Key;
                                if (fi.txID == ProductID)
                                    fi._rounds = Pass;
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                                Monitor.Exit(subscribers);
                        }
                    }


                    //Is Transfer complete?
                    if(ended)
                        EndTransfer();
                }
                else
                {
                    // A repeated unit writes nothing but can still advance the round number.
                    if (message.Pass > Pass)
                        Pass = message.Pass;
                }
            }
            finally
            {
                blocksMonitor.ExitReadLock();
            }   
        
            return true;

        }

        /// <summary>
        /// Called by the WriteDTU call that completed the last block, while that call still holds
        /// the read lock.
        /// </summary>
        private void EndTransfer()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(subscribers, ref lockTaken);

                foreach (KeyValuePair<FileId, Stream> pair in subscribers)
                {
                    // Each subscriber gets a copy of the temporary file, and the list is then
                    // cleared. A consumer added later is served by AddConsumer from Data, which
                    // stays open.
                    CopyLocally(Data, pair.Value, (FileIdConsumer_)pair.Key);
                    log.Debug("Copied file " + transferName + " with ID " + ProductID + " to a local service consumer.");
                }

                subscribers.Clear();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(subscribers);
            }

            // Done is sent after the local copies are made and outside the subscribers lock.
            master.SendDone(new Done(FileID, ProductID, transferName, Transport.Control));

            log.Debug("Finished incoming transfer " + transferName + " with ID " + ProductID);
            // Stop marks the transfer half closed and drops the multicast receive transport; Data
            // is not closed here.
            Stop();
        }


        /// <summary>
        /// Does nothing until configured. Builds a Nack for the inclusive block range FirstBlock to
        /// LastBlock and sends it only when the Nack reports something is missing.
        /// </summary>
        public void ManageNacks(byte FirstBlock, byte LastBlock)
        {
            if (!Configured)
                return;

            if (FirstBlock > LastBlock)
                throw new ArgumentOutOfRangeException("FirstBlock");
            if (LastBlock >= Blocks.Length)
                throw new ArgumentOutOfRangeException("LastBlock");

            blocksMonitor.EnterWriteLock();

            Nack nack;
            try
            {

                nack = new Nack(FileID, ProductID, Pass, FirstBlock, LastBlock, Blocks, transferName);
            }
            finally
            {
                blocksMonitor.ExitWriteLock();
            }
            
            if (nack.SendRequiered())
            {
                master.SendNack(nack);
                
                bool lockTaken = false;
                try
                {
                    int retransmissions;
                    Monitor.Enter(subscribers, ref lockTaken);

                        // The number of units requested again is added to each subscriber bound to
                        // this transfer ID.
                        retransmissions = nack.GetRetransmisions().Count;
                        foreach (KeyValuePair<FileId, System.IO.Stream> pair in subscribers)
                        {
                            FileIdConsumer_ fi = (FileIdConsumer_)pair.Key;

                            if (fi.txID == ProductID)
                                fi._retransmissions += retransmissions;
                        }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(subscribers);
                }
            }
        
        }

        /// <summary>
        /// A consumer arriving after completion gets an immediate copy and is not subscribed.
        /// Otherwise it is subscribed and receives the file at EndTransfer, unless the transfer
        /// already stopped incomplete.
        /// </summary>
        public void AddConsumer(Stream f, FileId id) 
        {
            FileIdConsumer_ fi = (FileIdConsumer_)id;

            fi._startTime = DateTime.Now;

            if (Data != null && Completed)
            {
                fi._transfers++;
                CopyLocally(Data, f, fi);
            }
            else
            {
                if (HalfClosed_)
                {
                    // HalfClosed without Completed means Abort ran, which closed Data and deleted
                    // its file.
                    throw new Exception("Tried to add consumer when transfer was finished and incomplete!");
                }

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(subscribers, ref lockTaken);

                    // Every existing subscriber counts one more client, and the new one gets the
                    // full count in FirstFileIDUpdate. With two subscribers at 2, adding a third
                    // leaves all three at 3.
                    foreach (KeyValuePair<FileId, System.IO.Stream> pair in subscribers)
                    {
                        ((FileIdConsumer_)pair.Key)._clients++;
                    }
               
                    // Dictionary.Add throws if this FileId is already subscribed.
                    subscribers.Add(id, f);

                    // If the consumer took part in a transfer before and is now the only
                    // subscriber, the producer is asked for an update.
                    if (fi._transfers > 0 && subscribers.Count == 1)
                    {
                        master.SendGetUpdate(new GetUpdate(FileID, ProductID, transferName, Transport.Control));
                    }

                    fi._transfers++;


                    // Before Configure, Data is null, and Configure fills the statistics later
                    // instead.
                    if (Data != null)
                        FirstFileIDUpdate(fi);

                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(subscribers);
                }
            }
        }

        /// <summary>
        /// Callers hold the subscribers lock. Binding txID to ProductID lets WriteDTU and
        /// ManageNacks update this consumer's rounds and retransmissions. Size and packets replace
        /// the -1 set by the FileIdConsumer_ constructor.
        /// </summary>
        private void FirstFileIDUpdate(FileIdConsumer_ fi)
        {
            
            fi._clients = subscribers.Count;
            fi._packets = (int)NumOfDTU;
            fi._size = (int)ProductSize;
            fi.txID = ProductID;

            fi._retransmissions = 0;
            fi._rounds = 0;
    
        }


        /// <summary>
        /// Returns true only when the removal left no subscribers. Returns false when the consumer
        /// was not subscribed or others remain.
        /// </summary>
        public bool RemoveConsumer(FileId id) 
        {
            Stream f;
            FileIdConsumer_ fi = (FileIdConsumer_)id;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(subscribers, ref lockTaken);

                if (subscribers.TryGetValue(id, out f))
                {
                    // The loop runs before removal, so it also decrements the leaving consumer,
                    // which is then set to -1.
                    foreach (KeyValuePair<FileId, System.IO.Stream> pair in subscribers)
                    {
                        ((FileIdConsumer_)pair.Key)._clients--;
                    }
                
                    if (fi.closeStream)
                        f.Close();

                    subscribers.Remove(id);
                    fi._clients = -1;
                    fi._transfers--;

                    // With no one left, a finished transfer is only stopped and keeps its data. An
                    // unfinished one tells the producer there is no more interest and deletes its
                    // temporary file.
                    if (subscribers.Count == 0)
                    {
                        if (Completed)
                        {
                            Stop();
                        }
                        else
                        {
                            if (master != null) // never configured: no producer to tell
                                master.SendQuit(new Quit(FileID, ProductID, CancelReason.NO_INTEREST, transferName, Transport.Control));
                            Abort();
                        }

                        return true;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(subscribers);
            }

            return false;
        }

        public bool PublisherEquals(TransportAddress control) 
        {
            // Builds a producer of the kind Configure would choose for this control address and
            // compares it with master, which only Configure sets.
            return master.Equals(links.IsLocalNetwork(control) ? new RemoteFileProducer(control) : new GatewayFileProducer(control));
        }


        private void Stop() 
        {
            // Only a multicast destination has a receive transport of its own to remove from the
            // default lane.
            if (destination != null && destination is IpTransportAddress && Transport.IsMulticastIP(((IpTransportAddress)destination).ipEndPoint.Address))
            {
                Lane l = LaneManager.GetInstance().GetLane("default");

                if (l.ContainsTransport(destination))
                {
                    l.RemoveTransport(destination);
                }
            }

            // Later calls find HalfClosed_ already set and log nothing.
            if(!HalfClosed_){
                HalfClosed_ = true;
                log.Debug("Stopped incoming transfer " + transferName + " with ID " + ProductID);
            }

        }

        public void Abort() 
        {
            Stop();
            if (Data == null) return; // never configured: no data file
            Data.Close();
            // The stream is closed first so that the temporary file can be deleted.
            System.IO.File.Delete(DataPath);
            log.Debug("Aborted incoming transfer " + transferName + " with ID " + ProductID);
        }

        /// <summary>
        /// Creates an out-transfer that re-sends this file to rfc. It is returned unconfigured
        /// while this transfer itself is not configured.
        /// </summary>
        internal void Forward(out OutTransfer t, byte lastId, RemoteFileConsumer rfc) 
        {
            FileIdPublisher_ fp = new FileIdPublisher_(transferName, true);
            t = new OutTransfer(fp, lastId);

            // Before configuration the out-transfer is parked and configured later by Configure.
            // The check and the parking are made under the lock of the parked list, which
            // Configure takes after setting the flag, so none is parked after Configure drained it.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(stalledOutTransfers, ref lockTaken);

                if (Configured)
                {
                    // Unlike Configure, which gives parked out-transfers the next multicast
                    // address, a direct forward uses the local address for rfc's control. A
                    // non-serial address becomes a UDP transport on the default lane.
                    TransportAddress add = links.GetLocalAddress(rfc.control);

                    if (!(add is SerialTransportAddress))
                    {
                        add.transportMode = TransportMode.UDP;
                        LaneManager.GetInstance().GetLane("default").AddTransport(new UDPTransport((IpTransportAddress)add));
                    }

                    t.Configure(Blocks, NumOfDTU, transferName, add, Data, ProductSize);
                }
                else
                {
                    stalledOutTransfers.Add(t);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(stalledOutTransfers);
            }
            log.Debug("Forwarded incoming transfer " + transferName + " with ID " + ProductID + " with 1st consumer: " + rfc.control.ToString());
        }
    }
}
