/*
 * Holds the sender-side statistics of one file transfer. The properties expose them read-only,
 * while code in the same assembly updates the internal fields. SetComplete turns _startTime into
 * the elapsed Time and then raises OnCompletion.
 */
using System;
using System.Timers;
using Marea.FileProtocol;

namespace Marea.FileProtocol
{
    public class FileIdPublisher_ : FileId
    {
        private string _name;
        internal int _size;
        internal int _packets;
        internal int _retransmissions;
        internal int _clients;
        internal int _rounds;
        internal int _transfers;
        internal int _completed;
        internal DateTime _startTime;
        internal TimeSpan _time;

        internal ushort txID;
        internal bool closeStream;

        public string Name { get { return _name; } }
        public int Size { get { return _size; } }
        public int Packets { get { return _packets; } }
        public int Retransmissions { get { return _retransmissions; } }
        public int Clients { get { return _clients; } }
        public int Rounds { get { return _rounds; } }
        public int Transfers { get { return _transfers; } }
        public int Completed { get { return _completed; } }
        public TimeSpan Time { get { return _time; } }

        internal FileIdPublisher_(string _name, bool closeStream)
        {
            this._name = _name;
            // Size, packet and client counts start at -1. The retransmission, round, transfer and
            // completion counters start at 0, and Time starts at zero length.
            _size = -1;
            _packets = -1;
            _retransmissions = 0;
            _clients = -1;
            _rounds = 0;
            _transfers = 0;
            _completed = 0;
            this.closeStream = closeStream;
            _time = new TimeSpan(0);
        }

        /// <summary>
        /// Declared with new, these events hide the base FileId events. Handlers attached through a
        /// FileId reference go to the base events, which SetComplete does not raise.
        /// </summary>
        public new event OnFileCompletionHandler OnCompletion;

        public new event OnFileUpdateAvailableHandler OnUpdateAvailable;

        public new event OnFileAbortedHandler OnAborted;

        internal void SetComplete()
        {
            // _startTime has to be set before this runs. Until then Time stays at zero length.
            _time = DateTime.Now - _startTime;

            if (OnCompletion != null)
                OnCompletion(this);
        }

    }
}
