/*
 * Checks CheckPhysicalReference: Execute must return a one-element array telling whether the
 * connected drive's reference equals the requested one, and must disconnect whatever the result; a
 * second test sends log4net output to memory to inspect the last debug message.
 */
using ATV71ModbusSystemServices.Identification;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Tests
{
    public class CheckPhysicalReferenceTests
    {
        [Theory]
        [InlineData("ATV71HU15M3", true)]
        [InlineData("ATV71HU22N4", false)]
        [InlineData("", false)]
        public void ComparesTheConnectedReferenceAndClosesItsConnection(string driveReference, bool expected)
        {
            Host host = new Host(driveReference);

            object[] result = new CheckPhysicalReference(host.SystemDevice).Execute("ATV71HU15M3");

            Assert.Equal(new object[] { expected }, result);
            Assert.Equal(new[] { "CONNECT", "ZALLANEX_IDENTIFICATION", "DISCONNECT" }, host.Sent);
        }

        [Fact]
        public void TheDebugLogShowsTheWholeReply()
        {
            MemoryAppender appender = new MemoryAppender();
            // Configures the repository of the assembly under test, so its loggers write into this
            // appender.
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(CheckPhysicalReference).Assembly), appender);

            new CheckPhysicalReference(new Host().SystemDevice).Execute("ATV71HU15M3");

            LoggingEvent[] events = appender.GetEvents();
            Assert.EndsWith("data = \"1, , , , , , System.Collections.Generic.List`1[System.String[]]\"", events[events.Length - 1].RenderedMessage);
        }
    }
}
