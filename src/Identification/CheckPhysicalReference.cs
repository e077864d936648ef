/*
 * Reads the connected drive's identification over the protocols manager and returns three strings
 * taken from the reply. ZallanexIdentification sends "ZALLANEX_IDENTIFICATION" with the connection
 * id of CommunicationServiceTools, device byte 1 and TIME_OUT. It logs the request arguments and
 * the reply when debug logging is enabled. The result is null unless the reply has a string table
 * at element 6.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools;
using ATV71SystemCommonServices.CommonIdentification;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using DD.SysDev.System;
using log4net;

namespace ATV71ModbusSystemServices.Identification
{
    /// <summary>
    /// Service used to verify the device in parameters manager file is a True ATV71
    /// and verified it's really connected in physical way for a managed protocol.
    /// </summary>
    [DefaultService(true)]
    internal class CheckPhysicalReference : CommonCheckReference
    {
        #region private fields

        private readonly DeviceBrick device;
        private readonly IProtocolsManagerPort protocolsManager;

        #endregion

        #region Constructors

        /// <summary>
        /// <see cref="CommonCheckReference" />
        /// </summary>
        public CheckPhysicalReference(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            // The cast throws InvalidCastException if the owner is not a DeviceBrick.
            device = (DeviceBrick)serviceOwner;
            protocolsManager = device.ProtocolsManager;
            // Sets the inherited tools whose ConnectionId is sent with the identification request.
            CommunicationServiceTools = new ServiceToolsModbusATV71(SERVICE_ID, serviceOwner);
        }
        #endregion

        /// <summary>
        /// <see cref="SynchronousService"/>
        /// </summary>
        public const string _ExecuteZallanexIdentificationServiceArgumentsDebugFormat = "Call to ExecuteCommunicationService with arguments :\r\n    service id       = \"{0}\"\r\n    connection id    = \"{1}\"\r\n    device id        = \"{2}\"\r\n    time out         = \"{3}\"";
        /// <summary>
        /// <see cref="SynchronousService"/>
        /// </summary>
        public const string _ExecuteReadParameterServiceArgumentsDebugFormat = "Call to ExecuteCommunicationService with arguments :\r\n    service id     = \"{0}\"\r\n    connection id  = \"{1}\"\r\n    modbus address = \"{2}\"\r\n    data size      = \"{3}\"\r\n    time out       = \"{4}\"";
        /// <summary>
        /// <see cref="SynchronousService"/>
        /// </summary>
        public const string _ExecuteCommunicationServiceResultDebugFormat = "Return from ExecuteCommunicationService with data = \"{0}\"";

        #region service constants

        private const string SERVICE_ID = "CheckPhysicalReference";

        private const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// Passed as the request's time-out value and written in the debug log.
        /// </summary>
        protected const int TIME_OUT = 30000;

        private const string _ZallanexIdentificationServiceId = "ZALLANEX_IDENTIFICATION";

        private const string _ReadParameterServiceId = "READ_PARAMETER";

        #endregion

        #region private methods

        /// <summary>
        /// Use to read the physical reference the communication cachet is connected to.
        /// </summary>
        /// <returns>
        /// The string that contains the Zallanex identification.
        /// </returns>
        protected override string[] ZallanexIdentification() 
        {
            // Stays null when the reply is null or has seven or fewer elements.
            string[] physicalDriveReference = null;

            if (CommunicationDebugLogger.IsDebugEnabled)
            {
                CommunicationDebugLogger.DebugFormat(_ExecuteZallanexIdentificationServiceArgumentsDebugFormat, _ZallanexIdentificationServiceId, CommunicationServiceTools.ConnectionId, (byte)1, TIME_OUT);
            }

            object[] result = protocolsManager.ExecuteCommunicationService(
                _ZallanexIdentificationServiceId,
                new object[] { CommunicationServiceTools.ConnectionId, (byte)1, TIME_OUT });

            if (CommunicationDebugLogger.IsDebugEnabled)
            {
                // The reply elements are joined with ", "; a null reply is logged as null.
                CommunicationDebugLogger.DebugFormat( _ExecuteCommunicationServiceResultDebugFormat, result == null ? null : string.Join(", ", result) );
            }
            // At least seven elements are needed because index 6 holds the string table.
            if (result != null && result.Length > 6)
            {
                // Every slot filled with string.Empty here is replaced by the three assignments
                // below.
                physicalDriveReference = new string[3];
                for (int i = 0; i < physicalDriveReference.Length; i++)
                {
                    physicalDriveReference[i] = string.Empty;
                }

                // Element 6 must be a List<string[]>, or the cast throws; it also needs at least
                // three rows of at least two columns each. Example: rows {"a","V"}, {"b","R"},
                // {"c","1"} give the array {"V", "R", "1"}.
                List<string[]> stringTable = (List<string[]>)result[6];

                physicalDriveReference[0] = stringTable[0][1];
                physicalDriveReference[1] = stringTable[1][1];
                physicalDriveReference[2] = stringTable[2][1];
            }

            // The result is either null or three strings, in row order 0, 1, 2.
            return physicalDriveReference;
        }


        #endregion
    }
}
