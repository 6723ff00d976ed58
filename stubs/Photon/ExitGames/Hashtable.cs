// Stand-in for ExitGames.Client.Photon (the Photon client library under PUN classic): the Hashtable
// of custom properties, ReceiverGroup and the traffic statistics read by the debug overlay.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }

        public Hashtable(IDictionary<object, object> other) : base(other) { }

        public new object this[object key]
        {
            get { return key != null && TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }
    }

    /// <summary>Who receives a RaiseEvent.</summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2,
    }

    /// <summary>Timing statistics of the peer; nothing is sent in process, so the deltas stay 0.</summary>
    public class TrafficStatsGameLevel
    {
        public int LongestDeltaBetweenSending { get; internal set; }
        public int LongestDeltaBetweenDispatching { get; internal set; }
    }
}
