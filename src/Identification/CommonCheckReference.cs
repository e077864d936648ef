using ArchitectureLayer.Services;
using ATV71Dtm.Drive.DeviceServices.Common.Tools;
using DD.SysDev.Architecture;
using log4net;

namespace ATV71SystemCommonServices.CommonIdentification
{
    /// <summary>
    /// Checks that the drive physically connected has the reference expected.
    /// </summary>
    public abstract class CommonCheckReference : SynchronousService
    {
        #region class constants

        /// <summary>
        /// Index of the expected reference in the arguments.
        /// </summary>
        private const int _ExpectedReferenceArgumentIndex = 0;

        /// <summary>
        /// Index of the reference in what ZallanexIdentification reads: vendor, reference, version.
        /// </summary>
        private const int _ReferenceIndex = 1;

        #endregion

        /// <summary>
        /// Logs the communication with the drive.
        /// </summary>
        protected static readonly ILog CommunicationDebugLogger = LogManager.GetLogger(typeof(CommonCheckReference));

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CommonCheckReference(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        #endregion

        /// <summary>
        /// The communication tools that the subclass sets.
        /// </summary>
        protected ServiceTools CommunicationServiceTools { get; set; }

        /// <summary>
        /// Reads vendor, reference and version of the drive; null when it gives no reply.
        /// </summary>
        protected abstract string[] ZallanexIdentification();

        /// <summary>
        /// Checks the reference read against the expected one, given as argument 0.
        /// </summary>
        /// <returns>{ true } when they are equal, else { false }.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool connectedHere = !CommunicationServiceTools.IsConnected;
            if (connectedHere)
            {
                CommunicationServiceTools.Connect();
            }

            string[] physicalDriveReference = ZallanexIdentification();

            if (connectedHere)
            {
                CommunicationServiceTools.Disconnect();
            }

            bool sameReference = physicalDriveReference != null
                && physicalDriveReference[_ReferenceIndex] == (string)arguments[_ExpectedReferenceArgumentIndex];
            return new object[] { sameReference };
        }
    }
}
