/*
 * Prepares shared connection data and synchronized-mode management, then runs the same named
 * synchronous service on each sub-device and combines their outcomes into one flag. DoExecute
 * first ensures the "DriveConnectionTools" and "SynchronizedModeManager" entries exist, passing
 * creators that build them from the kernel and the owner's protocols manager. If starting
 * synchronized mode management succeeds, each sub-device offering this service gets Init, Execute
 * and End in that order. Element 0 of each reply is ANDed into the result, and a single-element
 * array holding that flag is returned.
 */
using log4net;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools;
using ATV71Dtm.Services.Common.Common.DtmStorage;
using ATV71Dtm.Drive.DeviceServices.Common.Tools;
using ATV71Dtm.Drive.DeviceServices.Common.Connect;

namespace ATV71ModbusSystemServices.Connect
{
    /// <summary>
    /// This service is used to execute a synchronous service
    /// </summary>
    internal class BeforeConnectedMode
        : SynchronousService
    {
        #region class constants

        /// <summary>
        /// Name of the service
        /// </summary>
        private const string _BeforeConnectedModeServiceId = "BeforeConnectedMode";

        /// <summary>
        /// Index of the returned result.
        /// </summary>
        private const int _ServiceReturnResultIndex = 0;

        #endregion 

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">Must be an instance of a <see cref="SystemDeviceModule"/></param>
        public BeforeConnectedMode(IDeviceBrick serviceOwner)
            : base(_BeforeConnectedModeServiceId, serviceOwner)
        {
            // Cached so DoExecute can reach the owner's ProtocolsManager and SubDevices.
            systemDevice = serviceOwner;
        }

        #endregion

        /// <summary>
        /// Execute a synchronous service.
        /// </summary>
        /// <returns>
        /// Syschronous service executed result.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            SynchronizedModeManager synchronizedModeManager;

            // The return value is not used; the call is made only so the "DriveConnectionTools"
            // entry is obtained or created through ConnectionToolsCreator.
            ServiceTools._GetDtmDataWithCreate(
                    kernel,
                    "DriveConnectionTools",
                    new ConnectionToolsCreator(kernel, systemDevice.ProtocolsManager));

            // Retrieve the synchronized mode manager
            synchronizedModeManager = ServiceTools._GetDtmDataWithCreate(
                    kernel,
                     "SynchronizedModeManager",
                    new SynchronizedModeManagerCreator(kernel)) as SynchronizedModeManager;

            // If starting fails, no sub-device is visited and false is returned.
            bool synch = synchronizedModeManager.StartSynchronizedModeManagement();
            if (synch)
            {
                foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                {
                    // Sub-devices without this service are skipped and leave synch unchanged.
                    if (device.SynchronousServiceExists(_BeforeConnectedModeServiceId))
                    {
                        // A failed Init leaves synch unchanged, but End is still called below.
                        if (device.InitSynchronousDeviceService(_BeforeConnectedModeServiceId, arguments))
                        {
                            object[] returned = device.ExecuteSynchronousDeviceService(_BeforeConnectedModeServiceId, arguments);

                            if (returned != null)
                            {
                                if (returned.Length > 0)
                                {
                                    // Only element 0 is read, and it must be a bool or the cast
                                    // throws. The loop carries on after a failure: replies true,
                                    // false, true give false, because the &= keeps it false.
                                    bool ret = (bool)returned[_ServiceReturnResultIndex];
                                    if (ret)
                                    {
                                        synch &= (bool)returned[_ServiceReturnResultIndex];
                                    }
                                    else
                                    {
                                        synch = false;
                                        // Only an explicit false reply ends synchronized mode
                                        // management; a null or empty reply sets synch to false
                                        // without ending it.
                                        synchronizedModeManager.EndSynchronizedModeManagement();
                                    }
                                }
                                else
                                {
                                    synch = false;
                                }
                            }
                            else
                                synch = false;

                        }

                        // Runs for every sub-device that has the service, pairing with the Init
                        // call above.
                        device.EndSynchronousDeviceService(_BeforeConnectedModeServiceId, arguments);
                    }
                }

            }

            // Index 0 matches _ServiceReturnResultIndex, the index read from sub-device replies.
            return new object[] { synch };
        }

        #region private classes

        /// <summary>
        /// Stores the kernel and protocols manager so a ConnectionToolsModbus can be built when
        /// CreateData is called.
        /// </summary>
        private class ConnectionToolsCreator : IDataParameterLessCreator
        {
            private readonly IKernel kernel;
            private readonly IProtocolsManagerPort protocolsManager;

            public ConnectionToolsCreator(IKernel kernel, IProtocolsManagerPort protocolsManager)
            {
                this.kernel = kernel;
                this.protocolsManager = protocolsManager;
            }

            public object CreateData()
            {
                return new ConnectionToolsModbus(kernel, protocolsManager);
            }
        }

        /// <summary>
        /// Stores the kernel so a SynchronizedModeManager can be built when CreateData is called.
        /// </summary>
        private class SynchronizedModeManagerCreator : IDataParameterLessCreator
        {
            readonly IKernel kernel;

            public SynchronizedModeManagerCreator(IKernel kernel)
            {
                this.kernel = kernel;
            }

            public object CreateData()
            {
                return new SynchronizedModeManager(kernel);
            }
        }

        #endregion

        private IDeviceBrick systemDevice;
    }
}
