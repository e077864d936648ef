using ArchitectureLayer.Architecture;
using DD.ProtMgr.Architecture;

namespace ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools
{
    /// <summary>
    /// The Modbus connection tools that the services of one DTM share: they open and close connections
    /// through the protocols manager.
    /// </summary>
    public class ConnectionToolsModbus
    {
        #region class constants

        private const string _ConnectServiceId = "CONNECT";
        private const string _DisconnectServiceId = "DISCONNECT";

        #endregion

        private readonly IProtocolsManagerPort protocolsManager;

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="kernel">The kernel of the DTM that shares the tools.</param>
        /// <param name="protocolsManager">The port to the drive.</param>
        public ConnectionToolsModbus(IKernel kernel, IProtocolsManagerPort protocolsManager)
        {
            this.protocolsManager = protocolsManager;
        }

        #endregion

        /// <summary>
        /// Opens a connection for a service.
        /// </summary>
        /// <returns>The new connection's id, or null when there is no reply.</returns>
        public object OpenConnection(string serviceId)
        {
            object[] reply = protocolsManager.ExecuteCommunicationService(_ConnectServiceId, new object[] { serviceId });
            return reply == null ? null : reply[0];
        }

        /// <summary>
        /// Closes a connection.
        /// </summary>
        public void CloseConnection(object connectionId)
        {
            protocolsManager.ExecuteCommunicationService(_DisconnectServiceId, new object[] { connectionId });
        }
    }
}
