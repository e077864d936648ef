using ATV71Dtm.Drive.DeviceServices.Common.Tools;
using ATV71Dtm.Services.Common.Common.DtmStorage;
using DD.SysDev.Architecture;

namespace ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools
{
    /// <summary>
    /// The communication tools of one service of the drive: its connection is opened and closed through the
    /// connection tools that the DTM shares.
    /// </summary>
    public class ServiceToolsModbusATV71 : ServiceTools, IDataParameterLessCreator
    {
        #region class constants

        /// <summary>
        /// Key of the shared connection tools in the DTM data, the one BeforeConnectedMode creates them under.
        /// </summary>
        private const string _DriveConnectionToolsKey = "DriveConnectionTools";

        #endregion

        #region private fields

        private readonly string serviceId;
        private readonly IDeviceBrick device;
        private ConnectionToolsModbus connectionTools;
        private object connectionId;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceId">Id of the service that the connection is for.</param>
        /// <param name="device">The device that owns the service.</param>
        public ServiceToolsModbusATV71(string serviceId, IDeviceBrick device)
        {
            this.serviceId = serviceId;
            this.device = device;
        }

        #endregion

        /// <inheritdoc/>
        public override object ConnectionId
        {
            get { return connectionId; }
        }

        /// <inheritdoc/>
        public override void Connect()
        {
            connectionTools = (ConnectionToolsModbus)_GetDtmDataWithCreate(device.Kernel, _DriveConnectionToolsKey, this);
            connectionId = connectionTools.OpenConnection(serviceId);
        }

        /// <inheritdoc/>
        public override void Disconnect()
        {
            if (connectionId != null)
            {
                connectionTools.CloseConnection(connectionId);
                connectionId = null;
            }
        }

        /// <summary>
        /// Creates the shared connection tools when BeforeConnectedMode has not created them yet.
        /// </summary>
        public object CreateData()
        {
            return new ConnectionToolsModbus(device.Kernel, device.ProtocolsManager);
        }
    }
}
