using ATV71ModbusSystemServices.Identification;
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
    }
}
