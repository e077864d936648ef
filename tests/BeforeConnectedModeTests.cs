/*
 * Checks BeforeConnectedMode against two sub-devices whose services answer as each test sets them
 * and count their Execute and End calls. xUnit builds a new instance for each test, so every test
 * starts with its own host and fresh counts. Together, the tests pin down acceptance, refusal,
 * failed init and empty replies.
 */
using ArchitectureLayer.Services;
using ATV71ModbusSystemServices.Connect;
using DD.SysDev.System;
using Xunit;

namespace Tests
{
    public class BeforeConnectedModeTests
    {
        /// <summary>
        /// A sub-device's BeforeConnectedMode, which answers as it is told and counts its calls.
        /// </summary>
        private class SubDeviceService : SynchronousService
        {
            /// <summary>
            /// These defaults accept: Init succeeds and the reply is { true }.
            /// </summary>
            public bool InitAnswer = true;
            public object[] Reply = { true };
            public int Executed;
            public int Ended;

            public SubDeviceService(IServiceOwner owner)
                : base("BeforeConnectedMode", owner)
            {
            }

            public override bool Init(params object[] arguments)
            {
                return InitAnswer;
            }

            protected override object[] DoExecute(params object[] arguments)
            {
                Executed++;
                return Reply;
            }

            public override void End(params object[] arguments)
            {
                Ended++;
            }
        }

        private readonly Host host = new Host();
        private readonly SubDeviceService first;
        private readonly SubDeviceService second;

        public BeforeConnectedModeTests()
        {
            first = AddSubDevice("First");
            second = AddSubDevice("Second");
        }

        private SubDeviceService AddSubDevice(string name)
        {
            // The sub-device shares the system device's kernel and uses the host as its port.
            DeviceBrick subDevice = new DeviceBrick(host.SystemDevice.Kernel, host);
            SubDeviceService service = new SubDeviceService(subDevice);
            subDevice.AddSynchronousService(service);
            host.SystemDevice.SubDevices[name] = subDevice;
            return service;
        }

        private object[] Execute()
        {
            // A new service is made on each call, so the false of a repeated call comes from state
            // kept outside the instance.
            return new BeforeConnectedMode(host.SystemDevice).Execute();
        }

        [Fact]
        public void AllAcceptThenManagementRunsUntilEnded()
        {
            Assert.Equal(new object[] { true }, Execute());
            Assert.Equal(new object[] { false }, Execute());
            // Counts of 1 show that the refused second call ran no sub-device service.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { first.Executed, first.Ended, second.Executed, second.Ended });
        }

        [Fact]
        public void ARefusalEndsManagementAndTheOthersStillRun()
        {
            first.Reply = new object[] { false };

            Assert.Equal(new object[] { false }, Execute());
            // The refusal from the first sub-device does not stop the second from being executed
            // and ended.
            Assert.Equal(new[] { 1, 1 }, new[] { second.Executed, second.Ended });

            first.Reply = new object[] { true };
            // True here shows that the refusal ended management, so a new start succeeds.
            Assert.Equal(new object[] { true }, Execute());
        }

        [Fact]
        public void AFailedInitIsEndedWithoutExecution()
        {
            first.InitAnswer = false;

            Assert.Equal(new object[] { true }, Execute());
            // A failed Init skips Execute but still calls End, and it does not count as a refusal.
            Assert.Equal(new[] { 0, 1 }, new[] { first.Executed, first.Ended });
        }

        [Fact]
        public void AnEmptyReplyIsARefusal()
        {
            // A reply with no first element is treated as a refusal.
            second.Reply = new object[0];

            Assert.Equal(new object[] { false }, Execute());
        }
    }
}
