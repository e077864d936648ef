// Stand-in for the host's system-device framework (DD.SysDev): the device brick that owns services, its
// sub-devices, and the base of the periodic presence check with the one run the host makes of it.
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// A device: its protocols manager, its sub-devices and the synchronous services it offers.
    /// </summary>
    public interface IDeviceBrick : IServiceOwner
    {
        /// <summary>
        /// The port to the drive.
        /// </summary>
        IProtocolsManagerPort ProtocolsManager { get; }

        /// <summary>
        /// The sub-devices, by name.
        /// </summary>
        Dictionary<string, IDeviceBrick> SubDevices { get; }

        /// <summary>
        /// True when the device offers the synchronous service.
        /// </summary>
        bool SynchronousServiceExists(string serviceId);

        /// <summary>
        /// Inits the synchronous service.
        /// </summary>
        bool InitSynchronousDeviceService(string serviceId, params object[] arguments);

        /// <summary>
        /// Executes the synchronous service.
        /// </summary>
        object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments);

        /// <summary>
        /// Ends the synchronous service.
        /// </summary>
        void EndSynchronousDeviceService(string serviceId, params object[] arguments);
    }
}

namespace DD.SysDev.System
{
    using DD.SysDev.Architecture;

    /// <summary>
    /// A device that the host builds.
    /// </summary>
    public class DeviceBrick : IDeviceBrick
    {
        /// <summary>
        /// The port to the drive, under the name the system device's code reads.
        /// </summary>
        public readonly IProtocolsManagerPort protocolsManager;

        private readonly Dictionary<string, SynchronousService> synchronousServices = new Dictionary<string, SynchronousService>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceBrick(IKernel kernel, IProtocolsManagerPort protocolsManager)
        {
            Kernel = kernel;
            this.protocolsManager = protocolsManager;
        }

        #region IDeviceBrick

        /// <inheritdoc/>
        public IKernel Kernel { get; private set; }

        /// <inheritdoc/>
        public IProtocolsManagerPort ProtocolsManager
        {
            get { return protocolsManager; }
        }

        /// <inheritdoc/>
        public Dictionary<string, IDeviceBrick> SubDevices { get; } = new Dictionary<string, IDeviceBrick>();

        /// <inheritdoc/>
        public bool SynchronousServiceExists(string serviceId)
        {
            return synchronousServices.ContainsKey(serviceId);
        }

        /// <inheritdoc/>
        public bool InitSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            return synchronousServices[serviceId].Init(arguments);
        }

        /// <inheritdoc/>
        public object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            return synchronousServices[serviceId].Execute(arguments);
        }

        /// <inheritdoc/>
        public void EndSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            synchronousServices[serviceId].End(arguments);
        }

        #endregion

        /// <summary>
        /// Offers a synchronous service under its id.
        /// </summary>
        public void AddSynchronousService(SynchronousService service)
        {
            synchronousServices[service.ServiceId] = service;
        }
    }

    /// <summary>
    /// Base of the periodic check that tells whether the drive is present.
    /// </summary>
    public abstract class CheckForDrivePresenceService : Service
    {
        /// <summary>
        /// The system device that owns the check.
        /// </summary>
        protected DeviceBrick m_systemDevice;

        /// <summary>
        /// Time-out of one run of the check's thread, in milliseconds.
        /// </summary>
        protected int m_TimeOutValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CheckForDrivePresenceService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
            m_systemDevice = (DeviceBrick)serviceOwner;
        }

        /// <summary>
        /// Before a run; false when the check cannot run.
        /// </summary>
        public virtual bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        /// <summary>
        /// After a run.
        /// </summary>
        public virtual object[] AfterRun(bool interupted, params object[] arguments)
        {
            return arguments;
        }

        /// <summary>
        /// Interval between two runs, in milliseconds.
        /// </summary>
        public abstract int GetCheckInterval();

        /// <summary>
        /// The identifier of the drive that answers.
        /// </summary>
        public abstract string GetDriveIdentifier();

        /// <summary>
        /// The run the host makes at each interval: the identifier, or null when the check could not run.
        /// </summary>
        public string Run()
        {
            string driveIdentifier = null;
            if (BeforeRun())
            {
                driveIdentifier = GetDriveIdentifier();
            }
            AfterRun(false);
            return driveIdentifier;
        }
    }
}
