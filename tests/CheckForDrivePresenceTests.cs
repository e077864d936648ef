/*
 * Checks CheckForDrivePresence against a recording Host: every Run must connect, ask for
 * identification and disconnect, standard mode must answer ATV71 without asking the drive, and a
 * timed-out drive or an empty reference must give an empty string.
 */
using ATV71ModbusSystemServices.Connect;
using Xunit;

namespace Tests
{
    public class CheckForDrivePresenceTests
    {
        [Fact]
        public void EachRunIdentifiesTheDriveOnItsOwnConnection()
        {
            Host host = new Host();
            CheckForDrivePresence service = new CheckForDrivePresence(host.SystemDevice);

            // The expected identifier is the three values Host gives its Drive, joined by slashes;
            // one instance runs twice to show that each run opens and closes its own connection.
            Assert.Equal("Zallanex/ATV71HU15M3/V1.2", service.Run());
            Assert.Equal("Zallanex/ATV71HU15M3/V1.2", service.Run());
            Assert.Equal(new[] { "CONNECT", "ZALLANEX_IDENTIFICATION", "DISCONNECT", "CONNECT", "ZALLANEX_IDENTIFICATION", "DISCONNECT" }, host.Sent);
        }

        [Fact]
        public void StandardModeIsATV71WithoutAskingTheDrive()
        {
            Host host = new Host(standardMode: "yes");

            Assert.Equal("ATV71", new CheckForDrivePresence(host.SystemDevice).Run());
            Assert.DoesNotContain("ZALLANEX_IDENTIFICATION", host.Sent);
        }

        [Fact]
        public void NoIdentifierInTimeoutOrWithoutDrive()
        {
            Host inTimeout = new Host();
            inTimeout.Drive.InTimeout = true;
            Host withoutDrive = new Host(reference: "");

            Assert.Equal("", new CheckForDrivePresence(inTimeout.SystemDevice).Run());
            Assert.Equal("", new CheckForDrivePresence(withoutDrive.SystemDevice).Run());
        }
    }
}
