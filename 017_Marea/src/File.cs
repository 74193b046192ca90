/*
 * Keeps, for one named file, the lists of local and remote publishers and consumers and the upload
 * and download transfers between them, and decides for each event which transfer to start, join,
 * stop or abort. A local consumer copies straight from a local publisher, or joins or starts a
 * download from the first remote publisher. With no publisher at all, it starts a periodic
 * Discover broadcast that runs until one appears. Incoming messages such as transfer descriptions,
 * data units, nacks, status requests, done and quit notices are routed to the matching transfer by
 * its id and, for uploads, also by the sender's network. Publishing a new version stops the
 * current uploads and starts one multicast upload per consumer network, all under one new id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Marea.FileProtocol;

namespace Marea
{
    /// <summary>
    /// Shares one named file with local and remote peers. Tracks publishers and consumers, and runs
    /// the multicast uploads and downloads for them. Each list has its own lock; where two are
    /// taken together, the publisher lock is taken before the consumer lock in AddLocalPublisher,
    /// AddLocalConsumer, UpdatePublisherFile, AddRemoteConsumer and IsEmpty.
    /// </summary>
    public class File : DoubleKeyElement
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Marea.Primitive.File");
        /// <summary>
        /// Holds local and remote producers. When no local producer is listed, index 0 is the
        /// remote publisher that local consumers subscribe to, as AddLocalConsumer,
        /// RemoveLocalPublisher and RemoveRemotePublisher use it.
        /// </summary>
        protected List<FileProducer> publishers;
        /// <summary>
        /// Local consumers are streams of this process; remote ones are peers known by their
        /// control address, at most one per address as NeedsNewRemoteConsumer checks.
        /// </summary>
        protected List<FileConsumer> consumers;
        /// <summary>
        /// Outgoing multicast transfers; those of one update share a ProductID, one per destination
        /// network.
        /// </summary>
        protected List<OutTransfer> uploads;
        /// <summary>
        /// Incoming transfers, newest last: AddLocalConsumer, UpdateConsumerFile and
        /// AddRemoteConsumer join the last one, and SubscribeNotification configures the newest
        /// unconfigured one.
        /// </summary>
        protected List<InTransfer> downloads;

        protected object monitorPublishers;
        protected object monitorConsumers;
        /// <summary>
        /// Write lock for any change to the list, read lock for lookups that only find a transfer
        /// and call into it. Created with the default no-recursion policy, so code holding one of
        /// these locks must not enter it again.
        /// </summary>
        protected ReaderWriterLockSlim monitorUploads;
        protected ReaderWriterLockSlim monitorDownloads;

        /// <summary>
        /// Static, so shared by every File instance; each constructor fetches the same singletons
        /// again.
        /// </summary>
        protected static ServiceContainer container;
        protected static Scheduler scheduler;
        protected static LaneManager lanes;
        protected static ILinkManager links;

        /// <summary>
        /// Non-null only while discovery runs; StartDiscovering and StopDiscovering use it as the
        /// running flag.
        /// </summary>
        protected System.Threading.Timer discoverTimer;
        /// <summary>
        /// Folder handed to downloads in SubscribeNotification and deleted with its contents by the
        /// finalizer.
        /// </summary>
        protected String tmpPath;
        /// <summary>
        /// Id for the next new set of uploads; UpdatePublisherFile and AddRemoteConsumer increment
        /// it once a new upload is made, so lastId - 1 is the id of the newest one.
        /// </summary>
        protected Byte lastId;

        public File(String name)
        {
            container = ServiceContainer.GetInstance();
            scheduler = Scheduler.GetInstance();
            lanes = LaneManager.GetInstance();
            links = ILinkManager.GetInstance();
            publishers = new List<FileProducer>();
            consumers = new List<FileConsumer>();
            uploads = new List<OutTransfer>();
            downloads = new List<InTransfer>();
            monitorConsumers = new object();
            monitorPublishers = new object();
            monitorDownloads = new ReaderWriterLockSlim();
            monitorUploads = new ReaderWriterLockSlim();
            this.name = name;
            // Example: a TmpPath of C:\tmp and the name a:b give C:\tmp\files\a.b; colons are
            // replaced because Windows folder names cannot hold them.
            tmpPath = container.TmpPath + @"\files\" + name.Replace(':', '.');
            lastId = 0;
            discoverTimer = null;
            // CreateDirectory also makes missing parent folders, so the files folder under TmpPath
            // need not exist yet.
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
        }

        ~File() 
        {
            // The folder may still hold the data of transfers.
            Directory.Delete(tmpPath, true);
        }
        
        /// <summary>
        /// Publishes a stream from this process and stops discovery, since a publisher now exists.
        /// The returned id is what RemoveLocalPublisher and UpdateFile later match on.
        /// </summary>
        public FileId AddLocalPublisher(IService s, Stream f, Boolean closeStream) 
        {
            LocalFileProducer lfp = new LocalFileProducer(f, name, closeStream);
            // Publish is broadcast before any lock is taken, and also when another local publisher
            // is already listed.
            container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.File, Transport.Control));
            lock (monitorPublishers)
            {
                StopDiscovering();
                publishers.Add(lfp);
                // Local consumers are filled only when this is the sole publisher; when another
                // publisher was already listed, nothing is copied here.
                if (publishers.Count == 1 && consumers.Count > 0)
                {
                    // The consumer lock is taken inside the publisher lock, the order every method
                    // taking both keeps.
                    lock (monitorConsumers)
                    {
                        foreach (FileConsumer fc in consumers)
                        {
                            if (fc is LocalFileConsumer)
                            {
                                LocalFileConsumer lfc = (LocalFileConsumer)fc;
                                // Each local consumer gets a copy of the new stream, tagged with
                                // its own consumer id.
                                Transfer.CopyLocally(f, lfc.file, (FileIdConsumer_)lfc.fileId);
                            }
                        }

                    }
                }
            }
            
            return lfp.fileId;
        }

        /// <summary>
        /// Opens the path for reading and hands the stream over with closeStream true, so the
        /// stream is closed when the publisher is removed.
        /// </summary>
        public FileId AddLocalPublisher(IService s, String f) 
        {
            try{
                return AddLocalPublisher(s, new FileStream(f, FileMode.Open, FileAccess.Read), true);
            }
            catch (FileNotFoundException fnfe)
            {
                log.Error("File not found when creating new File publisher: " + f, fnfe);
            }
            catch (IOException ioe)
            {
                log.Error("Unable to open file when creating new File publisher: " + f , ioe);
            }
            return null;
        }

        /// <summary>
        /// Registers a stream to receive the file. Three cases: a local publisher exists and its
        /// stream is copied at once; only remote publishers exist and the stream joins a download;
        /// or no publisher exists, discovery starts and an unconfigured download waits for a
        /// transfer description.
        /// </summary>
        public FileId AddLocalConsumer(Stream file, Boolean closeStream)
        {
            LocalFileConsumer lfc = new LocalFileConsumer(file, name, closeStream);
      
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    consumers.Add(lfc);

                    if (publishers.Count > 0)
                    {
                        LocalFileProducer lfp;
                        // With publishers but none of them local, publishers[0] is a remote
                        // producer, which makes the cast below hold.
                        if (!TryGetLocalPublisher(out lfp))
                        {
                            monitorDownloads.EnterWriteLock();
                            try
                            {
                                // The first consumer of a download subscribes to the remote
                                // publisher; later consumers join the newest download, so one
                                // transfer feeds them all.
                                if (downloads.Count == 0)
                                {
                                    ((RemoteFileProducer)publishers[0]).Subscribe(name);
                                    InTransfer it = new InTransfer(name);
                                    it.AddConsumer(file, lfc.fileId);
                                    downloads.Add(it);
                                }
                                else
                                {
                                    downloads[downloads.Count - 1].AddConsumer(file, lfc.fileId);
                                }
                            }
                            finally
                            {
                                monitorDownloads.ExitWriteLock();
                            }
                        }
                        else
                        {
                            // A local publisher exists, so the new stream is filled by a local
                            // copy and no network transfer is made.
                            Transfer.CopyLocally(lfp.file, file, (FileIdConsumer_)lfc.fileId);
                        }
                    }
                    else
                    {
                        // Discover is broadcast every three seconds until a publisher is added;
                        // the download created here stays unconfigured until SubscribeNotification
                        // configures it.
                        StartDiscovering();
                        monitorDownloads.EnterWriteLock();
                        try
                        {
                            InTransfer it = new InTransfer(name);
                            it.AddConsumer(file, lfc.fileId);
                            downloads.Add(it);
                        }
                        finally
                        {
                            monitorDownloads.ExitWriteLock();
                        }
                    }
                }
            }
            return lfc.fileId;
        }

        public FileId AddLocalConsumer(String f)
        {
            // FileMode.Create makes a new file or truncates an existing one, so earlier contents
            // are lost before any data arrives.
            return AddLocalConsumer(new FileStream(f, FileMode.Create, FileAccess.ReadWrite), true);
        }

        /// <summary>
        /// Removes the local publisher with this id and handles what is left. Unpublish goes out
        /// only when no local publisher remains. The loop runs backwards so RemoveAt leaves the
        /// unvisited indices unchanged, and it stops after the first match.
        /// </summary>
        public void RemoveLocalPublisher(FileId fi)
        {
            lock (monitorPublishers)
            {
                for (int i = publishers.Count - 1 ; i > -1 ; i-- )
                {
                    FileProducer fp = publishers[i];
                    if (fp is LocalFileProducer && (((LocalFileProducer)fp).fileId).Equals(fi))
                    {
                        publishers.RemoveAt(i);
                        if (!HasLocalPublisher()) container.SendMessage(Transport.Broadcast, new Unpublish(name, Primitive.File, Transport.Control));
                        FileIdPublisher_ fip = (FileIdPublisher_)fi;
                        // The stream is closed only when the id records closeStream, as set when
                        // the publisher was added.
                        if (fip.closeStream) ((LocalFileProducer)fp).file.Close();
                        if (HasLocalConsumer())
                        {
                            // With no publisher left, discovery starts; with only remote
                            // publishers left, local consumers subscribe to the first of them.
                            if (publishers.Count == 0)
                            {
                                StartDiscovering();
                            }
                            else if (!HasLocalPublisher())
                            {
                                ((RemoteFileProducer)publishers[0]).Subscribe(name);
                            }
                        }

                        // Uploads that read this publisher's stream are aborted and dropped, since
                        // that stream may have just been closed.
                        monitorUploads.EnterWriteLock();
                        try
                        {
                            for (int j = uploads.Count - 1; j > -1; j--)
                            {
                                OutTransfer ot = uploads[j];
                                if (ot.OwnedBy((LocalFileProducer)fp))
                                {
                                    ot.Abort();
                                    uploads.RemoveAt(j);
                                }
                            }
                        }
                        finally
                        {
                            monitorUploads.ExitWriteLock();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the local consumer with this id and trims the downloads. When it was the last
        /// consumer, discovery stops, a remote publisher in use is unsubscribed and every download
        /// is aborted; otherwise only downloads whose RemoveConsumer returns true are looked at.
        /// </summary>
        public void RemoveLocalConsumer(FileId fi)
        {
            lock (monitorConsumers)
            {
                for (int i = consumers.Count - 1; i > -1; i--)
                {
                    FileConsumer fc = consumers[i];
                    
                    if (fc is LocalFileConsumer && (((LocalFileConsumer)fc).fileId).Equals(fi))
                    {
                        consumers.RemoveAt(i);
                        if (consumers.Count == 0)
                        {
                            StopDiscovering();
                            // Only when no local publisher exists is publishers[0] remote and
                            // subscribed to, so only then is it unsubscribed.
                            if (publishers.Count > 0 && !HasLocalPublisher())
                            {
                                ((RemoteFileProducer)publishers[0]).Unsuscribe(name);
                            }
                        }
                        monitorDownloads.EnterWriteLock();
                        try
                        {
                            if (consumers.Count == 0)
                            {
                                foreach (InTransfer it in downloads)
                                {
                                    it.Abort();
                                }
                                downloads.Clear();
                            }
                            else
                            {
                                // Backward loop for the same reason as in RemoveLocalPublisher.
                                for (int j = downloads.Count - 1; j > -1; j--)
                                {
                                    InTransfer it = downloads[j];
                                    if (it.RemoveConsumer(fi))
                                    {
                                        // A download whose RemoveConsumer returns true is kept
                                        // only when it is the newest and completed. Example: with
                                        // downloads [A, B], dropping a consumer of A aborts A,
                                        // while dropping one of B keeps B only if B is completed.
                                        if (j != downloads.Count - 1 || !it.Completed)
                                        {
                                            it.Abort();
                                            downloads.RemoveAt(j);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            monitorDownloads.ExitWriteLock();
                        }
                        // The stream is closed after the downloads holding it have been released
                        // or aborted.
                        if (((FileIdConsumer_)fi).closeStream) ((LocalFileConsumer)fc).file.Close();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a local publisher's stream with a new version. Uploads of the old version are
        /// stopped, and one new multicast upload is built per network that has remote consumers.
        /// Each of those consumers gets the description of the upload for its network, and local
        /// consumers get a new-update task.
        /// </summary>
        private void UpdatePublisherFile(FileIdPublisher_ fi, Stream s)
        {
            lock (monitorPublishers)
            {
                foreach (FileProducer fp in publishers)
                {
                    if (fp is LocalFileProducer && (((LocalFileProducer)fp).fileId).Equals(fi))
                    {

                        LocalFileProducer lfp = (LocalFileProducer)fp;
                        Stream old = lfp.file;
                        // The new stream is set before the uploads are rebuilt, so every
                        // OutTransfer built below reads from it.
                        lfp.file = s;
                        monitorUploads.EnterWriteLock();
                        try
                        {
                            bool oldRead = false;
                            for (int i = uploads.Count - 1; i > -1; i--)
                            {
                                OutTransfer ot = uploads[i];

                                if (ot.OwnedBy(lfp))
                                {
                                    // Finished uploads are dropped; unfinished ones are stopped
                                    // and stay in the list.
                                    if (ot.isFinished)
                                    {
                                        uploads.RemoveAt(i);
                                    }
                                    else
                                    {
                                        ot.Stop();
                                        // isFinished is read again after Stop, so only uploads
                                        // still unfinished at that point count.
                                        oldRead |= !ot.isFinished;
                                    }
                                }
                            }
                            // A stream the container opened is closed, as RemoveLocalPublisher does,
                            // unless an upload of the old content still reads it.
                            if (fi.closeStream && old != s && !oldRead) old.Close();

                            // One multicast address per network: a consumer on the same network as
                            // one already handled adds nothing. Example: consumers on networks N1,
                            // N1 and N2 give two addresses and two uploads, both with the id
                            // lastId.
                            List<TransportAddress> taList = new List<TransportAddress>();
                            lock (monitorConsumers)
                            {
                                foreach (FileConsumer fc in consumers)
                                {
                                    if (fc is RemoteFileConsumer)
                                    {
                                        bool addr = false;
                                        TransportAddress ta = ((RemoteFileConsumer)fc).control;
                                        foreach (TransportAddress taddr in taList)
                                        {
                                            if (ta.IsSameNetwork(taddr))
                                            {
                                                addr = true;
                                                break;
                                            }
                                        }
                                        if (!addr)
                                        {
                                            taList.Add(links.GetNextMulticast(ta));
                                        }
                                    }
                                }
                                foreach (TransportAddress ta in taList)
                                {
                                    // A UDP transport for the multicast address is added to the
                                    // default lane for the upload built next.
                                    lanes.GetLane("default").AddTransport(new UDPTransport((IpTransportAddress)ta));
                                    OutTransfer ot = new OutTransfer(id, lastId, lfp.file, name, ta, fi);
                                    uploads.Add(ot);
                                    foreach (FileConsumer fc in consumers)
                                    {
                                        if (fc is RemoteFileConsumer)
                                        {
                                            RemoteFileConsumer rfc = (RemoteFileConsumer)fc;
                                            if (rfc.control.IsSameNetwork(ta))
                                            {
                                                rfc.SendTransferDescription(ot.GetTransferDescription(true));
                                            }
                                        }
                                    }
                                }
                                // Incremented once after all networks, so the uploads of one
                                // update share an id and AddRemoteConsumer finds them as lastId -
                                // 1.
                                lastId++;
                                foreach (FileConsumer fc in consumers)
                                {
                                    if (fc is LocalFileConsumer)
                                    {
                                        // Each local consumer's id is queued on the scheduler with
                                        // InTransfer.DispatchNewUpdate as the callback.
                                        scheduler.AddTask(new WaitCallback(InTransfer.DispatchNewUpdate), ((LocalFileConsumer)fc).fileId);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            monitorUploads.ExitWriteLock();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Points a local consumer at a new stream. With no local publisher the stream joins the
        /// newest download, which requires at least one download in the list; with a local
        /// publisher, that publisher's stream is copied straight into the new one.
        /// </summary>
        private void UpdateConsumerFile(FileIdConsumer_ fi, Stream s)
        {
            lock (monitorConsumers)
            {
                foreach (FileConsumer fc in consumers)
                {
                    if (fc is LocalFileConsumer && (((LocalFileConsumer)fc).fileId).Equals(fi))
                    {
                        LocalFileProducer lfp;
                        if (!TryGetLocalPublisher(out lfp))
                        {
                            LocalFileConsumer lfc = (LocalFileConsumer)fc;
                            monitorDownloads.EnterWriteLock();
                            try
                            {
                                downloads[downloads.Count - 1].AddConsumer(s, ((LocalFileConsumer)fc).fileId);
                            }
                            finally
                            {
                                monitorDownloads.ExitWriteLock();
                            }
                            return;
                        }
                        Transfer.CopyLocally(lfp.file, s, fi);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the path to fit the id's role: read only for a publisher's new version, created or
        /// truncated for a consumer's new target.
        /// </summary>
        public void UpdateFile(FileId fi, String filename)
        {
            Stream stream;
            if (fi is FileIdPublisher_)
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            }
            else
            {
                stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);
            }
            UpdateFile(fi, stream);
        }

        public void UpdateFile(FileId fi, Stream stream)
        {
            // The id type picks the path; any id that is not a FileIdPublisher_ is cast to
            // FileIdConsumer_.
            if (fi is FileIdPublisher_)
            {
                UpdatePublisherFile((FileIdPublisher_)fi, stream);
            }
            else
            {
                UpdateConsumerFile((FileIdConsumer_)fi, stream);
            }
        }

        // Remote
        internal void AddRemotePublisher(RemoteFileProducer s)
        {
            // A remote publisher is ignored when one with the same control address is already
            // listed.
            if (!NeedsNewRemotePublisher(s.control)) return;
            lock (monitorPublishers)
            {
                StopDiscovering();
                publishers.Add(s);
                // Subscribing happens only for the first publisher and only when consumers exist;
                // later remote publishers stay listed, and RemoveRemotePublisher moves to the next
                // one.
                if (publishers.Count == 1 && consumers.Count > 0)
                {
                    s.Subscribe(name);
                }
            }
        }

        /// <summary>
        /// Adds a remote consumer and gives it an upload. The newest upload to the consumer's
        /// network is reused when there is one; otherwise a new upload reads from the local
        /// publisher or, with only remote publishers, comes from the newest download's Forward.
        /// With no publisher, a gateway consumer is still listed but gets a dialogue error.
        /// </summary>
        internal void AddRemoteConsumer(RemoteFileConsumer s)
        {
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    // Rejected without a reply when the control address is already listed, or for
                    // a non-gateway consumer when no local or gateway publisher exists. The
                    // consumer lock is entered again inside, which C# lock allows on the same
                    // thread.
                    if (!NeedsNewRemoteConsumer(s)) return;
                    consumers.Add(s);
                    if (publishers.Count > 0)
                    {
                        OutTransfer ot = null;
                        monitorUploads.EnterWriteLock();
                        try
                        {
                            for (int i = uploads.Count - 1; i > -1; i--)
                            {
                                OutTransfer uploadingOt = uploads[i];
                                // lastId - 1 is the id of the newest upload set; older uploads to
                                // the same network are not reused.
                                if (uploadingOt.ProductID == lastId - 1 && s.control.IsSameNetwork(uploadingOt.destination))
                                {
                                    ot = uploadingOt;
                                    break;
                                }
                            }

                            if (ot == null)
                            {
                                LocalFileProducer lfp;
                                if (TryGetLocalPublisher(out lfp))
                                {
                                    TransportAddress ta = links.GetNextMulticast(s.control);
                                    // A UDP transport is added only for non-TCP addresses; TCP
                                    // addresses go to the OutTransfer as they are.
                                    if (!(ta.transportMode == TransportMode.TCP)) lanes.GetLane("default").AddTransport(new UDPTransport((IpTransportAddress)ta));
                                    ot = new OutTransfer(id, lastId, lfp.file, name, ta, (FileIdPublisher_)lfp.fileId);
                                }
                                else
                                {
                                    monitorDownloads.EnterWriteLock();
                                    InTransfer it;
                                    try
                                    {
                                        // With no download yet, one is started by subscribing to
                                        // the first remote publisher, as in AddLocalConsumer.
                                        if (downloads.Count == 0)
                                        {
                                            ((RemoteFileProducer)publishers[0]).Subscribe(name);
                                            it = new InTransfer(name);
                                            downloads.Add(it);
                                        }
                                        else
                                        {
                                            it = downloads[downloads.Count - 1];
                                        }
                                        // Forward returns the new upload through ot, given the
                                        // current lastId and the consumer.
                                        it.Forward(out ot, lastId, s);
                                    }
                                    finally
                                    {
                                        monitorDownloads.ExitWriteLock();
                                    }
                                }
                                uploads.Add(ot);
                                // The counter moves on only when a new upload was made; a reused
                                // upload keeps its id.
                                lastId++;
                            }
                            // The consumer is added to the upload in every case, reused or new.
                            ot.AddConsumer(s);
                        }
                        finally
                        {
                            monitorUploads.ExitWriteLock();
                        }
                    }
                    else
                    {
                        s.SendDialogueError(name);
                    }
                }                
            }
        }

        /// <summary>
        /// A due time of 0 sends the first Discover at once, then every 3000 ms; the same Discover
        /// object is the state of every callback. A call while a timer runs does nothing.
        /// </summary>
        internal void StartDiscovering()
        {
            if (discoverTimer == null)
            {
                discoverTimer = new Timer(new TimerCallback(DiscoverRetransmission), new Discover(name, Primitive.File), 0, 3000);
            }
        }

        internal void StopDiscovering()
        {
            // Interlocked.Exchange hands the timer to only one of two concurrent callers, so it is
            // stopped once.
            Timer t = Interlocked.Exchange(ref discoverTimer, null);
            if (t != null)
            {
                // Setting both times to Infinite stops further callbacks. The field is swapped to
                // null first, so StartDiscovering can create a new one.
                t.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Timer callback: rebroadcasts the Discover message the timer was created with.
        /// </summary>
        internal void DiscoverRetransmission(object stateObject)
        {
            container.SendMessage(Transport.Broadcast, stateObject);
        }

        /// <summary>
        /// Matches remote producers by control address only; local producers never match.
        /// </summary>
        private Boolean NeedsNewRemotePublisher(TransportAddress ta)
        {
            foreach (FileProducer fp in publishers)
            {
                if (fp is RemoteFileProducer)
                {
                    RemoteFileProducer rfp = (RemoteFileProducer)fp;
                    if (rfp.control.Equals(ta))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two rules: a non-gateway consumer is taken only while a local or gateway publisher
        /// exists, and any consumer whose control address is already listed is refused.
        /// </summary>
        private Boolean NeedsNewRemoteConsumer(RemoteFileConsumer rfc)
        {
            if (!(rfc is GatewayFileConsumer) && !HasPublisher()) return false;
            lock (monitorConsumers)
            {
                foreach (FileConsumer fc in consumers)
                {
                    if (fc is RemoteFileConsumer && ((RemoteFileConsumer)fc).control.Equals(rfc.control))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes a remote publisher, aborts the downloads that came from its control address, and
        /// moves local consumers to the next publisher or back to discovery.
        /// </summary>
        internal void RemoveRemotePublisher(RemoteFileProducer s)
        {
            lock (monitorPublishers)
            {
                foreach (FileProducer fp in publishers)
                {
                    if (fp is RemoteFileProducer && ((RemoteFileProducer)fp).Equals(s))
                    {
                        // s is the subscribed publisher only when no local publisher exists and it
                        // is first in the list, the rule AddLocalConsumer and AddRemotePublisher
                        // follow.
                        bool subscribed = !HasLocalPublisher() && publishers[0].Equals(s);
                        if (subscribed)
                        {
                            // Unsubscribing happens before the removal, while s is still the
                            // publisher in use.
                            s.Unsuscribe(name);
                        }
                        // The list changes inside the foreach; the break below leaves the loop
                        // before the enumerator moves on, which would otherwise throw.
                        publishers.Remove(s);
                        // As in RemoveLocalPublisher, local consumers go on with the next remote
                        // publisher.
                        if (subscribed && publishers.Count > 0 && HasLocalConsumer())
                        {
                            ((RemoteFileProducer)publishers[0]).Subscribe(name);
                        }
                        monitorDownloads.EnterWriteLock();
                        try
                        {
                            for (int i = downloads.Count - 1; i > -1; i--)
                            {
                                InTransfer it = downloads[i];
                                // Downloads are matched by the publisher's control address, so
                                // every download from s is aborted, old or newest.
                                if (it.PublisherEquals(s.control))
                                {
                                    it.Abort();
                                    downloads.RemoveAt(i);
                                }
                            }
                        }
                        finally
                        {
                            monitorDownloads.ExitWriteLock();
                        }
                        break;
                    }
                }
                // Checked even when s was not found, so discovery also starts when s was not
                // listed.
                if (publishers.Count == 0 && HasLocalConsumer())
                {
                    StartDiscovering();
                }
            }
        }

        /// <summary>
        /// Removes the first listed consumer equal to s; as in RemoveRemotePublisher, break follows
        /// the change to the list. Uploads that carry the consumer are left as they are.
        /// </summary>
        internal void RemoveRemoteConsumer(FileConsumer s)
        {
            lock (monitorConsumers)
            {
                foreach (FileConsumer fc in consumers)
                {
                    if (fc is RemoteFileConsumer && ((RemoteFileConsumer)fc).Equals(s))
                    {
                        consumers.Remove(s);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a peer leaving a transfer. A download with the quit id is aborted, and the peer
        /// is removed from the upload with that id on its network. The consumer object is rebuilt
        /// from the control address, as a gateway consumer outside the local networks, the same way
        /// ConfirmGetUpdate and DoneReceived build theirs.
        /// </summary>
        public void QuitReceived(Quit q)
        {
            monitorDownloads.EnterWriteLock();
            try
            {
                for (int i = downloads.Count - 1; i > -1; i--)
                {
                    InTransfer tr = downloads[i];
                    // Only the first download with the id is aborted.
                    if (tr.ProductID == q.TransferId)
                    {
                        tr.Abort();
                        downloads.RemoveAt(i);
                        break;
                    }
                }
            }
            finally
            {
                monitorDownloads.ExitWriteLock();
            }

            // Only a read lock is taken, since the uploads list itself is not changed; the upload
            // stays listed here even with no consumer left.
            monitorUploads.EnterReadLock();
            try
            {
                RemoteFileConsumer rfc;
                if (links.IsLocalNetwork(q.Control)) rfc = new RemoteFileConsumer(q.Control);
                else rfc = new GatewayFileConsumer(q.Control);

                for (int i = uploads.Count - 1; i > -1; i--)
                {
                    OutTransfer ot = uploads[i];
                    if (ot.ProductID == q.TransferId && q.Control.IsSameNetwork(ot.destination))
                    {
                        ot.RemoveConsumer(rfc , false);
                        break;
                    }
                }
            }
            finally
            {
                monitorUploads.ExitReadLock();
            }
        }

        /// <summary>
        /// Handles a peer finishing an upload. The upload is dropped from the list only when
        /// RemoveConsumer returns true, unlike in QuitReceived, which never drops it; hence the
        /// write lock here.
        /// </summary>
        public void DoneReceived(Done d)
        {
            monitorUploads.EnterWriteLock();
            try
            {
                for (int i = uploads.Count - 1; i > -1; i--)
                {
                    OutTransfer ot = uploads[i];
                    // Uploads of one update share an id, one per network, as in QuitReceived.
                    if (ot.ProductID == d.TransferId && d.Control.IsSameNetwork(ot.destination))
                    {
                        RemoteFileConsumer rfc;
                        if (links.IsLocalNetwork(d.Control)) rfc = new RemoteFileConsumer(d.Control);
                        else rfc = new GatewayFileConsumer(d.Control);

                        if (ot.RemoveConsumer(rfc, true))
                        {
                            uploads.RemoveAt(i);
                        }
                        break;
                    }
                }
            }
            finally
            {
                monitorUploads.ExitWriteLock();
            }
        }

        /// <summary>
        /// Each data unit goes to the first configured download with its id; units for an
        /// unconfigured or unknown transfer are dropped. Several calls can hold the read lock
        /// together, since the list itself is not changed.
        /// </summary>
        public void ReceiveData(DTU dtu)
        {
            monitorDownloads.EnterReadLock();
            try
            {
                foreach (InTransfer tr in downloads)
                {
                    if (tr.ProductID == dtu.TransferId && tr.Configured)
                    {
                        tr.WriteDTU(dtu);
                        break;
                    }
                }
            }
            finally
            {
                monitorDownloads.ExitReadLock();
            }
        }

        /// <summary>
        /// Matched by id and by the sender's network, since uploads of one update share an id.
        /// </summary>
        public void NackProcess(Nack n, TransportAddress ta)
        {
            monitorUploads.EnterReadLock();
            try
            {
                foreach (OutTransfer tr in uploads)
                {
                    if (tr.ProductID == n.TransferId && ta.IsSameNetwork(tr.destination))
                    {
                        // Lost blocks reported in the Nack are queued for retransmission on the
                        // upload to the network the Nack came from.
                        tr.AddRetransmission(n);
                        break;
                    }
                }
            }
            finally
            {
                monitorUploads.ExitReadLock();
            }
        }
        /// <summary>
        /// Asks the download with this id to handle nacks for blocks FirstBlock to LastBlock;
        /// unlike in ReceiveData, an unconfigured download also matches.
        /// </summary>
        public void StatusRequest(StatusRequest sr)
        {
            monitorDownloads.EnterReadLock();
            try
            {
                foreach (InTransfer tr in downloads)
                {
                    if (tr.ProductID == sr.TransferId)
                    {
                        tr.ManageNacks(sr.FirstBlock, sr.LastBlock);
                        break;
                    }
                }
            }
            finally
            {
                monitorDownloads.ExitReadLock();
            }
        }

        /// <summary>
        /// Configures a download from a transfer description. An update description first appends a
        /// new download. Then the newest unconfigured download, found by scanning from the end, is
        /// configured: the new one for an update, otherwise the one left waiting by
        /// AddLocalConsumer or AddRemoteConsumer.
        /// </summary>
        public void SubscribeNotification(TransferDescription td)
        {
            // The downloads are changed under their write lock, as ReceiveData and StatusRequest
            // read them under its read lock; the consumer lock is taken first, as in
            // AddLocalConsumer and RemoveLocalConsumer.
            lock (monitorConsumers)
            {
                monitorDownloads.EnterWriteLock();
                try
                {
                    InTransfer it;
                    // it is assigned here or in the loop below, and read only after the loop
                    // assigns it.
                    if (td.Update)
                    {
                        it = new InTransfer(name);
                        downloads.Add(it);
                    }

                    for (int i = downloads.Count - 1; i > -1; i--)
                    {
                        it = downloads[i];
                        if (!it.Configured)
                        {
                            // As in AddRemoteConsumer, a UDP transport is added only for non-TCP
                            // multicast addresses.
                            if (!(td.Multicast.transportMode == TransportMode.TCP)) lanes.GetLane("default").AddTransport(new UDPTransport((IpTransportAddress)td.Multicast));
                            it.Configure(td, tmpPath);
                            // On an update, local consumers get a new-update task and remote
                            // consumers have their data address set to the new multicast address.
                            if (td.Update)
                            {
                                foreach (FileConsumer fc in consumers)
                                {
                                    if (fc is LocalFileConsumer)
                                    {
                                        scheduler.AddTask(new WaitCallback(InTransfer.DispatchNewUpdate), ((LocalFileConsumer)fc).fileId);
                                    }
                                    else
                                    {
                                        ((RemoteFileConsumer)fc).data = td.Multicast;
                                    }
                                }
                            }
                            // Only one download is configured per description.
                            break;
                        }
                    }
                }
                finally
                {
                    monitorDownloads.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Adds the requesting peer to the first upload with the id, whatever its destination
        /// network; a gateway consumer is made for a control address outside the local networks.
        /// </summary>
        public void ConfirmGetUpdate(GetUpdate gu)
        {
            monitorUploads.EnterReadLock();
            try
            {
                foreach (OutTransfer ot in uploads)
                {
                    if (ot.ProductID == gu.TransferId)
                    {
                        if (links.IsLocalNetwork(gu.Control)) ot.AddConsumer(new RemoteFileConsumer(gu.Control));
                        else ot.AddConsumer(new GatewayFileConsumer(gu.Control));
                        break;
                    }
                }
            }
            finally
            {
                monitorUploads.ExitReadLock();
            }
        }

        /// <summary>
        /// Answers a Discover: only a process with a local publisher rebroadcasts Publish.
        /// </summary>
        public void DiscoverPublisher()
        {
            if (HasLocalPublisher())
            {
                container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.File, Transport.Control));
            }
        }

        /// <summary>
        /// Takes no lock of its own.
        /// </summary>
        private Boolean HasLocalPublisher()
        {
            foreach (FileProducer fp in publishers)
            {
                if (fp is LocalFileProducer)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Local and gateway producers count here, plain remote ones do not; NeedsNewRemoteConsumer
        /// uses this to decide whether a non-gateway consumer can be served.
        /// </summary>
        private Boolean HasPublisher()
        {
            foreach (FileProducer fp in publishers)
            {
                if (fp is LocalFileProducer || fp is GatewayFileProducer)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first local producer in list order, or null with false.
        /// </summary>
        private Boolean TryGetLocalPublisher(out LocalFileProducer lfc)
        {
            foreach (FileProducer fp in publishers)
            {
                if (fp is LocalFileProducer)
                {
                    lfc = (LocalFileProducer)fp;
                    return true;
                }
            }
            lfc = null;
            return false;
        }

        private Boolean HasLocalConsumer()
        {
            foreach (FileConsumer fc in consumers)
            {
                if (fc is LocalFileConsumer)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both locks in the usual order, so the two counts are read together.
        /// </summary>
        public Boolean IsEmpty()
        {
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    return publishers.Count == 0 && consumers.Count == 0;
                }
            }
        }

        /// <summary>
        /// Prints counts of local and remote publishers and consumers, then one line per upload and
        /// per configured download. Each list is read under its own lock in turn, so the four parts
        /// are not one snapshot.
        /// </summary>
        public void ShowFileInfo()
        {
            lock (monitorPublishers)
            {
                Int32 local = 0, remote = 0;
                foreach (FileProducer fp in publishers)
                {
                    if (fp is LocalFileProducer) local++;
                    else remote++;
                }
                if (local > 0 || remote > 0)
                {
                    Console.WriteLine("Publishers:");
                    Console.ForegroundColor = ConsoleColor.Green;
                    if (local > 0) Console.WriteLine(local + " local");
                    if (remote > 0) Console.WriteLine(remote + " remote");
                    Console.ResetColor();
                }
            }
            lock (monitorConsumers)
            {
                Int32 local = 0, remote = 0;
                foreach (FileConsumer fc in consumers)
                {
                    if (fc is LocalFileConsumer) local++;
                    else remote++;
                }
                if (local > 0 || remote > 0)
                {
                    Console.WriteLine("Consumers:");
                    Console.ForegroundColor = ConsoleColor.Red;
                    if (local > 0) Console.WriteLine(local + " local");
                    if (remote > 0) Console.WriteLine(remote + " remote");
                    Console.ResetColor();
                }
            }

            monitorUploads.EnterReadLock();
            try
            {
                if (uploads.Count > 0)
                {
                    Console.WriteLine("Uploads:");
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    foreach (OutTransfer ot in uploads)
                    {
                        // Example line: out(3): pass -> 2 {5 retransmissions}.
                        Console.WriteLine("out(" + ot.ProductID + "): pass -> " + ot.CurrentPass + " {" + ot.retransmissionsCount + " retransmissions}");
                    }
                    Console.ResetColor();
                }
            }
            finally
            {
                monitorUploads.ExitReadLock();
            }

            monitorDownloads.EnterReadLock();
            try
            {
                if (downloads.Count > 0)
                {
                    Console.WriteLine("Downloads:");
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    foreach (InTransfer it in downloads)
                    {
                        if (it.Configured)
                        {
                            Console.WriteLine("in(" + it.ProductID + "): completed -> " + it.Completed);
                        }
                    }
                    Console.ResetColor();
                }
            }
            finally
            {
                monitorDownloads.ExitReadLock();
            }

        }
    }
}
