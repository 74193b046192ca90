using System;

namespace Marea.FileProtocol {
    /// <summary>
    /// FileProtocol allows you to transfer a file accross a Marea network.
    /// Once FileProtocol has started, the only way to stop it is by closing the current application.
    /// Even if you close/open a namespace, the software will keep running in order to serve incoming
    /// transfer requests.
    /// </summary>
    public class FileIdConsumer_ : FileId {
        /// <summary>
        /// Fields are internal so the transfer classes can fill in the statistics directly; the
        /// public properties only read them.
        /// </summary>
        private string _name;
        internal int _size;
        internal int _packets;
        internal int _retransmissions;
        internal int _clients;
        internal int _rounds;
        internal int _transfers;
        internal int _completed;
        internal TimeSpan _time;
        internal DateTime _startTime;

        /// <summary>
        /// Set from the transfer's ProductID when the consumer is first configured; retransmission
        /// and round counters are updated only for consumers whose txID matches.
        /// </summary>
        internal ushort txID;

        /// <summary>
        /// The name used to identify the outgoing transfer.
        /// Usually matches the file name;
        /// </summary>
        public string Name {
            get { return _name; }
        }

        /// <summary>
        /// The total size of the file being transfered.
        /// Statistic.
        /// </summary>
        public int Size {
            get { return _size; }
        }

        /// <summary>
        /// The number of packets/DTUs that the file is divided into.
        /// Statistic.
        /// </summary>
        public int Packets {
            get { return _packets; }
        }

        /// <summary>
        /// The number of retransmissions for this file during this session (while the app was running)
        /// </summary>
        public int Retransmissions {
            get { return _retransmissions; }
        }
        
        /// <summary>
        /// The number of the transfers this file is subscribed to.
        /// 
        /// One FileId represents the reception of a file.
        /// The transfer is the ongoing process of exchanging data among Marea applications in order to
        /// propagate a file.
        /// 
        /// There can be one or more clients (FileId-s) subscribing to a transfer to receive the file.
        /// 
        /// Typically, each application will have a one-to-one ratio of clients to transfers.
        /// 
        /// However, if a Marea Gateway is used, it creates a single transfer for all remote (Gateway) clients
        /// requesting the same file. Thus, one transfer (GatewayInTransfer) will have from 1 to N
        /// clients (FileId-s).
        /// </summary>
        public int Clients {
            get { return _clients; }
        }

        /// <summary>
        /// The number of retransmission rounds.
        /// One round is composed by the transmission of all blocks, possibly at diferent times and with
        /// the respective retransmissions.
        /// </summary>
        public int Rounds {
            get { return _rounds; }
        }

        /// <summary>
        /// The number of transfers this file spawned.
        /// A transfer is only established once (per file per namespace per application).
        /// </summary>
        public int Transfers {
            get { return _transfers; }
        }

        /// <summary>
        /// The number of completed transfers at this location.
        /// </summary>
        public int Completed {
            get { return _completed; }
        }

        public TimeSpan Time {
            get { return _time; }
        }

        /// <summary>
        /// -1 in size, packets and clients means "not yet known": they stay at -1 until the
        /// transfer receives its description and fills them in.
        /// </summary>
        internal FileIdConsumer_(string _name, bool closeStream) {
            this._name = _name;
            this._size = -1; 
            this._packets = -1; 
            this._retransmissions = 0; 
            this._clients = -1; 
            this._rounds = 0;
            this._transfers = 0;
            this._completed = 0;
            // When true, removing this consumer from a transfer also closes the stream it was
            // given.
            this.closeStream = closeStream;

            this._time = new TimeSpan(0);
        }

        /// <summary>
        /// Read by the transfer when the consumer is removed, to decide whether its stream is
        /// closed.
        /// </summary>
        internal bool closeStream;

        /// <summary>
        /// Called when the file is completly received.
        /// </summary>
        public event OnFileCompletionHandler OnCompletion;

        /// <summary>
        /// A new version of the file is now available.
        /// </summary>
        public event OnFileUpdateAvailableHandler OnUpdateAvailable;

        public event OnFileAbortedHandler OnAborted;

        /// <summary>
        /// Time runs from when the consumer was added to a transfer (_startTime) until completion.
        /// </summary>
        internal void SetComplete() {
            _time = DateTime.Now - _startTime;

            // Handlers run on whatever thread calls this; InTransfer dispatches it through the
            // scheduler.
            if(OnCompletion!=null) OnCompletion(this);
        }

        internal void SetUpdateAvailable() {
            if(OnUpdateAvailable!=null) OnUpdateAvailable(this);
        }

        /// <summary>
        /// Raised only through this method; no statistics are updated on abort.
        /// </summary>
        internal void SetAborted() {
            if(OnAborted!=null) OnAborted(this);
        }
    }

}
