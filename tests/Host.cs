/*
 * Builds what the system device needs from its host, a kernel holding a registered topology, then
 * passes itself to the device as its protocols port, so the device's service requests reach
 * ExecuteCommunicationService, are logged in Sent and go on to Drive.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using DD.ProtMgr.Architecture;
using DD.SysDev.System;
using ParametersManager.Architecture;

namespace Tests
{
    /// <summary>
    /// Does the host's part for a test: kernel, topology, drive and system device, and records the
    /// communication services sent to the drive.
    /// </summary>
    internal class Host : IProtocolsManagerPort
    {
        public readonly Drive Drive;
        public readonly DeviceBrick SystemDevice;
        public readonly List<string> Sent = new List<string>();

        public Host(string reference = "ATV71HU15M3", string standardMode = "NO")
        {
            Kernel kernel = new Kernel("Domain1");
            ParametersManagerBrick topology = new ParametersManagerBrick();
            // Drive_IsStandardMode sits on the
            // Topology/System_Current/Drive_Current/Drive_Identification node and takes the
            // standardMode argument exactly as given.
            topology.Add("Topology").Add("System_Current").Add("Drive_Current").Add("Drive_Identification").SetAttribute("Drive_IsStandardMode", standardMode);
            kernel.ElementsProvider.Register("Domain1#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", topology);
            // An empty reference is how the tests model a missing drive.
            Drive = new Drive("Zallanex", reference, "V1.2");
            SystemDevice = new DeviceBrick(kernel, this);
        }

        public bool IsInTimeout()
        {
            return Drive.IsInTimeout();
        }

        public object[] ExecuteCommunicationService(string serviceId, object[] arguments)
        {
            // The id is recorded before forwarding, so it appears in Sent even if the drive call
            // throws.
            Sent.Add(serviceId);
            return Drive.ExecuteCommunicationService(serviceId, arguments);
        }
    }
}
