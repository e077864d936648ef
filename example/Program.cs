/*
 * Runs three drive services the way their host would: a log4net console setup, a kernel with a
 * registered parameter tree, a system device and one sub-device that share a simulated drive, then
 * one call to each service with its result printed. Arguments 0 to 2 build the drive's vendor,
 * reference and version, argument 3 fills the standard-mode attribute, and argument 4 is the
 * reference the identification check expects. Fewer than five arguments throw an index error.
 */
using System;
using System.Reflection;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ATV71Dtm.Drive.DeviceServices.Common.Tools;
using DD.ProtMgr.Architecture;
using DD.SysDev.System;
using ParametersManager.Architecture;

namespace Example
{
    /// <summary>
    /// Does the host's part: builds the stand-ins, creates the three services and runs each job.
    /// Arguments: vendor, reference, version, Drive_IsStandardMode, expected reference.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Configured first so the services' loggers have an appender before they write.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(Assembly.GetEntryAssembly()));

            Kernel kernel = new Kernel("Domain1");
            ParametersManagerBrick topology = new ParametersManagerBrick();
            // The value is stored as a string attribute at the end of the Topology,
            // System_Current, Drive_Current, Drive_Identification chain.
            topology.Add("Topology").Add("System_Current").Add("Drive_Current").Add("Drive_Identification").SetAttribute("Drive_IsStandardMode", args[3]);
            // With the domain "Domain1" the path is
            // "Domain1#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel".
            kernel.ElementsProvider.Register(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", topology);

            Drive drive = new Drive(args[0], args[1], args[2]);
            DeviceBrick systemDevice = new DeviceBrick(kernel, drive);
            DeviceBrick subDevice = new DeviceBrick(kernel, drive);
            // The device offers the service under its ServiceId, so the sub-device answers
            // "BeforeConnectedMode".
            subDevice.AddSynchronousService(new AcceptingService(subDevice));
            systemDevice.SubDevices["SubDevice1"] = subDevice;

            Assembly services = typeof(ServiceTools).Assembly;
            SynchronousService beforeConnectedMode = (SynchronousService)Create(services, "ATV71ModbusSystemServices.Connect.BeforeConnectedMode", systemDevice);
            CheckForDrivePresenceService checkForDrivePresence = (CheckForDrivePresenceService)Create(services, "ATV71ModbusSystemServices.Connect.CheckForDrivePresence", systemDevice);
            SynchronousService checkPhysicalReference = (SynchronousService)Create(services, "ATV71ModbusSystemServices.Identification.CheckPhysicalReference", systemDevice);

            // Index 0 of the reply holds the result.
            Console.WriteLine("BeforeConnectedMode: " + beforeConnectedMode.Execute()[0]);
            Console.WriteLine("CheckForDrivePresence: " + checkForDrivePresence.Run());
            // The second run prints what a repeat gives after the state left by the first.
            Console.WriteLine("CheckForDrivePresence: " + checkForDrivePresence.Run());
            // The check compares element 1 of the drive's identification with this argument, so an
            // empty reference in argument 1 prints False.
            Console.WriteLine("CheckPhysicalReference: " + checkPhysicalReference.Execute(args[4])[0]);
        }

        /// <summary>
        /// Creates a service of the services assembly by its full name, as the host does.
        /// </summary>
        private static object Create(Assembly services, string typeName, DeviceBrick owner)
        {
            // Passing true makes a missing type name throw. The type also needs a public
            // constructor that accepts the device.
            return Activator.CreateInstance(services.GetType(typeName, true), owner);
        }

        /// <summary>
        /// The sub-device's BeforeConnectedMode, which accepts.
        /// </summary>
        private class AcceptingService : SynchronousService
        {
            public AcceptingService(IServiceOwner owner)
                : base("BeforeConnectedMode", owner)
            {
            }

            protected override object[] DoExecute(params object[] arguments)
            {
                return new object[] { true };
            }
        }
    }
}
