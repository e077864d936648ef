// Stand-in for the host's protocols manager port (DD.ProtMgr) and for the drive behind it, a device that
// cannot be had here: it answers the communication services that the services send, from the data its
// caller gives it.
using System.Collections.Generic;

namespace DD.ProtMgr.Architecture
{
    /// <summary>
    /// The port through which services talk to the drive.
    /// </summary>
    public interface IProtocolsManagerPort
    {
        /// <summary>
        /// True while the protocols manager is in time-out.
        /// </summary>
        bool IsInTimeout();

        /// <summary>
        /// Sends a communication service to the drive; null when there is no reply.
        /// </summary>
        object[] ExecuteCommunicationService(string serviceId, object[] arguments);
    }

    /// <summary>
    /// A drive on the other end of the port, with its identification.
    /// </summary>
    public class Drive : IProtocolsManagerPort
    {
        #region private fields

        private readonly string vendor;
        private readonly string reference;
        private readonly string version;
        private readonly HashSet<int> openConnections = new HashSet<int>();
        private int lastConnectionId;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor. An empty reference means that no drive answers.
        /// </summary>
        public Drive(string vendor, string reference, string version)
        {
            this.vendor = vendor;
            this.reference = reference;
            this.version = version;
        }

        #endregion

        /// <summary>
        /// Puts the protocols manager in time-out, or takes it out.
        /// </summary>
        public bool InTimeout { get; set; }

        /// <inheritdoc/>
        public bool IsInTimeout()
        {
            return InTimeout;
        }

        /// <inheritdoc/>
        public object[] ExecuteCommunicationService(string serviceId, object[] arguments)
        {
            if (InTimeout)
            {
                return null;
            }
            switch (serviceId)
            {
                case "CONNECT":
                    openConnections.Add(++lastConnectionId);
                    return new object[] { lastConnectionId };
                case "DISCONNECT":
                    return openConnections.Remove((int)arguments[0]) ? new object[0] : null;
                case "ZALLANEX_IDENTIFICATION":
                    if (string.IsNullOrEmpty(reference) || !(arguments[0] is int connectionId && openConnections.Contains(connectionId)))
                    {
                        return null;
                    }
                    List<string[]> table = new List<string[]>
                    {
                        new string[] { "vendor", vendor },
                        new string[] { "reference", reference },
                        new string[] { "version", version }
                    };
                    return new object[] { arguments[0], null, null, null, null, null, table };
                default:
                    return null;
            }
        }
    }
}
