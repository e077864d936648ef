using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using DD.SysDev.System;

using ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools;
using ParametersManager.Architecture;
using ATV71Dtm.Drive.DeviceServices.Common.Tools;

namespace ATV71ModbusSystemServices.Connect
{

    #region service declaration

    /// <summary>
    /// Service that regularly checks whether the drive answers and returns an identifier for it.
    /// Each run opens the communication link in BeforeRun and closes it again in AfterRun.
    /// </summary>
    [DefaultService(false)]
    internal class CheckForDrivePresence
        : CheckForDrivePresenceService
    {

        #region private fields

        // the communication tools to manage the communication
        private ServiceTools communicationServiceTools;

        private bool isStandardMode;

        // used to recognize ATV71 in standard mode without answer the communication service
        private StandardMode standardModeStatus;
        /// <summary>
        /// Cache of the standard-mode lookup. None means the topology has not been read yet; after
        /// the first read it stays Yes or No for the life of the instance.
        /// </summary>
        private enum StandardMode
        {
            None, Yes, No
        };

        private ParametersManagerBrick systemBrick;

        #endregion

        /// <summary>
        /// Starts true, so the first AfterRun disconnects even if BeforeRun found the link already
        /// open. After that it is true only when BeforeRun opened the link itself.
        /// </summary>
        private bool bConnected = true;
        #region const fields
        /// <summary>
        /// (const) Interval between two executions
        /// </summary>
        private const int _CHECK_INTERVAL = 1000;

        /// <summary>
        /// Timeout in milliseconds passed to each identification request. It is well under
        /// THREAD_TIME_OUT, so a request can time out before the service thread does.
        /// </summary>
        protected const int REQUEST_TIME_OUT = 3000;

        protected const int THREAD_TIME_OUT = 10000;

        #endregion

        #region constructor

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="serviceOwner">The device</param>
        public CheckForDrivePresence(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {

            // creation of communication tools
            communicationServiceTools = new ServiceToolsModbusATV71("CheckForDrivePresence", serviceOwner as DD.SysDev.Architecture.IDeviceBrick);

            // Allows 10 s for one run of the service thread, against a 1 s check interval.
            m_TimeOutValue = THREAD_TIME_OUT;

        }
        #endregion

        #region services methods

        /// <summary>
        /// Define the action realized before the run of the <see cref="CheckForDrivePresence"/>  service.
        /// </summary>
        /// <returns>
        /// Return false if the service cannot run, else true.
        /// </returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Connects only when the link is not already open, and records that this run opened
            // it, so AfterRun closes only what was opened here.
            if (!communicationServiceTools.IsConnected)
            {
                communicationServiceTools.Connect();
                bConnected = true;
            }

            return base.BeforeRun(arguments);
        }

        /// <summary>
        /// Define the action realized after the run of the <see cref="CheckForDrivePresence"/>  service.
        /// </summary>
        /// <param name='interupted'>The service is interupted</param>
        /// <param name='arguments'>The returned arguments</param>
        /// <returns>Return an array of arguments</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Disconnects only if the flag is set, so a second AfterRun without a new connect does
            // nothing.
            if (bConnected)
            {
                communicationServiceTools.Disconnect();
                bConnected = false;
            }
            return base.AfterRun(interupted, arguments);
        }

        #endregion
        /// <summary>
        /// Return the interval between two executions of the <see cref="CheckForDrivePresence"/> service.
        /// </summary>
        public override int GetCheckInterval()
        {
            return _CHECK_INTERVAL;
        }
        #region protected methods

        /// <summary>
        /// Return the drive identifier used by the service.
        /// </summary>
        public override string GetDriveIdentifier()
        {
            // Stays empty when the protocols manager is in timeout or the drive gives no usable
            // answer, and callers receive the empty string.
            string driveIdentifier = string.Empty;

            // Skips the drive entirely while the protocols manager reports a timeout.
            if (!m_systemDevice.protocolsManager.IsInTimeout())
            {

                // More trusted than the communication service.

                if (this.kernel != null && standardModeStatus.Equals(StandardMode.None))
                {
                    // Try to see if the drive is running in standard mode

                    if (systemBrick == null)
                    {
                        // Looked up once and then kept. The path is the domain id followed by the
                        // fixed parameter-model suffix.
                        systemBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(TOPOLOGY_PROVIDER_PATH, kernel.DomainId));
                    }

                    ParametersManager.Valorizations.Attributes.IAttribute attribute = systemBrick.GetModel("Topology").GetConfiguration("System_Current").GetSubConfiguration("Drive_Current").GetParameter("Drive_Identification").GetAttribute("Drive_IsStandardMode");
                    // Case-insensitive match, so "yes" or "Yes" also counts as standard mode. Any
                    // other value, empty included, means No.
                    if (attribute.AsString().Equals("YES", StringComparison.OrdinalIgnoreCase))
                    {
                        standardModeStatus = StandardMode.Yes;
                    }
                    else
                    {
                        standardModeStatus = StandardMode.No;
                    }
                }


                // In standard mode the identifier is fixed and no request goes to the drive.
                if (standardModeStatus.Equals(StandardMode.Yes))
                {
                    driveIdentifier = "ATV71";
                }
                else
                {

                    // Device id 1 and the 3000 ms timeout make up the request arguments after the
                    // connection id.
                    IProtocolsManagerPort protocolsManager = m_systemDevice.protocolsManager;

                    object[] result = protocolsManager.ExecuteCommunicationService
                            (
                                _ZallanexIdentificationServiceId,
                                new object[] { communicationServiceTools.ConnectionId, (byte)1, REQUEST_TIME_OUT }
                                 );

                    #region interpretation of service results
                    // the protocol send a string table that I convert in string.
                    if (result != null && result.Length > 6)
                    {
                        // Element 6 of the reply holds rows of strings. Column 1 of each row is
                        // the value, and rows 0, 1 and 2 follow the vendor, reference and version
                        // order of eZallanexIdentification.
                        List<string[]> stringTable = (List<string[]>)result[6];


                        // Joins the three values with slashes, for example "V/R/1.0". This assumes
                        // the table has at least three rows of two or more columns.
                        driveIdentifier = new StringBuilder(stringTable[(int)eZallanexIdentification.vendor][1]).Append("/").Append(stringTable[(int)eZallanexIdentification.reference][1]).Append("/").Append(stringTable[(int)eZallanexIdentification.version][1]).ToString();

                    }
                    #endregion
                }
            }            
            return driveIdentifier;

        }

        /// <summary>
        /// Enumeration for the Zallanex Identification
        /// </summary>
        private enum eZallanexIdentification : int
        {
            vendor = 0,
            reference = 1,
            version = 2
        }

        #endregion

        #region private fields

        private const string _ZallanexIdentificationServiceId = "ZALLANEX_IDENTIFICATION";
        private const string TOPOLOGY_PROVIDER_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        #endregion
    }

    #endregion
}
