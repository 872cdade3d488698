/*
 * Exercises NiVisaCOM against a simulated power source run by the class fixture, covering
 * connecting over each kind of line, identifying, writing and reading, the error queue and
 * remote/local switching. The constructor calls Restore and then points the serial, GPIB and USB
 * resource names at the simulator's TCP port through VISA_STUB_RESOURCES. The stub resource
 * manager reads that setting each time it opens or lists resources, so every kind of line reaches
 * the same simulator.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stubs;
using Xunit;

namespace AteTest.Tests
{
    public class ConnectionTests : IClassFixture<AcSourceFixture>
    {
        /// <summary>
        /// DeviceInfo is compared with this exact string, so it has to equal the identity reply the
        /// fixture's simulator gives.
        /// </summary>
        private const string Identity = "Northwind Power,MX45-3Pi,NW1001,2.31";
        private readonly AcSourceFixture fixture;

        public ConnectionTests(AcSourceFixture fixture)
        {
            this.fixture = fixture;
            fixture.Restore();
            string address = "=127.0.0.1:" + fixture.Source.Port;
            Environment.SetEnvironmentVariable("VISA_STUB_RESOURCES",
                "ASRL3::INSTR" + address + ";GPIB0::5::2::INSTR" + address + ";USB0::0x1234::0x0042::NW1001::INSTR" + address);
        }

        private ConnectionParam Line(CommunicatonProtocol protocol)
        {
            switch (protocol)
            {
                // These values have to make up the names registered in the constructor: COM 3
                // gives ASRL3::INSTR, board 0 with addresses 5 and 2 gives GPIB0::5::2::INSTR, and
                // the USB fields give USB0::0x1234::0x0042::NW1001::INSTR. Any other name is
                // rejected by the stub resource manager as unknown.
                case CommunicatonProtocol.SERIAL:
                    return new SerialParams() { COMportNo = 3, BaudRate = 9600 };
                case CommunicatonProtocol.GPIB:
                    return new GPIBParam() { BoardId = 0, PrimaryAddress = 5, SecondaryAddress = 2 };
                case CommunicatonProtocol.USB:
                    return new USBParam() { BoardNo = "0", ManufacturerID = "0x1234", ModelCode = "0x0042", SerialNo = "NW1001" };
                default:
                    // Any other protocol, here TCPIP, goes straight to the fixture's port on the
                    // loopback address and needs no configured entry.
                    return new TCPIPParam() { IpAddress = "127.0.0.1", TcpPortNo = this.fixture.Source.Port };
            }
        }

        [Fact]
        public void ConnectsIdentifiesAndDisconnects()
        {
            NiVisaCOM visa = this.fixture.Connect(this.Line(CommunicatonProtocol.TCPIP));

            Assert.True(visa.IsConnected);
            Assert.Equal(CommunicatonProtocol.TCPIP, visa.CommunicationProtocol);
            Assert.Equal(Identity, visa.DeviceInfo);
            // The identity is expected back even though the TCPIPParam passed carries no address.
            Assert.Equal(Identity, visa.GetDeviceInfoOfConnectedDevice(new TCPIPParam()));
            Assert.True(visa.DisConnect());
            Assert.False(visa.IsConnected);
        }

        [Theory]
        [InlineData(CommunicatonProtocol.SERIAL)]
        [InlineData(CommunicatonProtocol.GPIB)]
        [InlineData(CommunicatonProtocol.USB)]
        public void ConnectsOverEachKindOfLine(CommunicatonProtocol protocol)
        {
            NiVisaCOM visa = this.fixture.Connect(this.Line(protocol));

            Assert.Equal(protocol, visa.CommunicationProtocol);
            Assert.Equal(Identity, visa.DeviceInfo);
        }

        [Fact]
        public void ConnectFailsWhenNothingListens()
        {
            // Binding port 0 lets the system pick a free port, and stopping the listener at once
            // leaves nothing listening there. Connect is therefore expected to return false and
            // leave IsConnected false rather than throw.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            NiVisaCOM visa = new NiVisaCOM();

            Assert.False(visa.Connect(new TCPIPParam() { IpAddress = "127.0.0.1", TcpPortNo = freePort }));
            Assert.False(visa.IsConnected);
        }

        [Fact]
        public void AddressedSerialLineReadsUpToCarriageReturn()
        {
            // The simulator ends its replies with a carriage return instead of a newline once it
            // gets a command starting with *adr. This test expects the addressed serial settings
            // to lead to that, and expects the reply still to be read as "150".
            SerialParams serialParams = new SerialParams() { COMportNo = 3, BaudRate = 9600, IsAddrOneApplicable = true, AddressNo = 1 };
            NiVisaCOM visa = this.fixture.Connect(serialParams);

            Assert.Equal(Identity, visa.DeviceInfo);
            Assert.Equal("150", visa.QueryString("volt:rang?"));
        }

        [Fact]
        public void BlankIdentityIsAskedAgain()
        {
            // The state file has no identity entry, so each *IDN? gets an empty reply and queues
            // -113. DeviceInfo therefore stays empty, and the two -113 errors found below show
            // that the identity was asked twice.
            string stateFile = Path.GetTempFileName();
            File.WriteAllText(stateFile, "outp=0\n");
            using (SimulatedPowerSource source = new SimulatedPowerSource(0, stateFile))
            {
                source.Start();
                NiVisaCOM visa = this.fixture.Connect(new TCPIPParam() { IpAddress = "127.0.0.1", TcpPortNo = source.Port });

                Assert.Equal(string.Empty, visa.DeviceInfo);
                // QueryString returns the replies without the quotes the simulator puts around the
                // message and without the line end. The three replies answered in one line come
                // back joined by ';'.
                Assert.Equal("-113,Undefined header;-113,Undefined header;0,No error", visa.QueryString("syst:err?;syst:err?;syst:err?"));
            }
            File.Delete(stateFile);
        }

        [Fact]
        public void WritesCommandsAndReadsReplies()
        {
            NiVisaCOM visa = this.fixture.Visa;

            // The simulator stores "300" under the header volt:rang, and the query volt:rang?
            // reads it back.
            visa.WriteString("volt:rang 300");
            Assert.Equal("300", visa.QueryString("volt:rang?"));
            visa.WriteString("lim:freq?");
            // A query sent with WriteString leaves its reply waiting, and ReadString returns that
            // reply raw, newline included, unlike QueryString.
            Assert.Equal("45,1000\n", visa.ReadString());
        }

        [Theory]
        [InlineData(CommunicatonProtocol.TCPIP, "-113,Undefined header")]
        [InlineData(CommunicatonProtocol.SERIAL, "0,No error")]
        public void ErrorQueueIsDrainedOnlyOffTcpip(CommunicatonProtocol protocol, string errorLeft)
        {
            // The query nosuch? queues -113 in the simulator. A checked query is then expected to
            // drain that error on a serial line, leaving 0,No error, but to leave it in place over
            // TCP/IP.
            NiVisaCOM visa = this.fixture.Connect(this.Line(protocol));

            visa.QueryString("nosuch?");
            Assert.Equal("150", visa.QueryString("volt:rang?", true));
            Assert.Equal(errorLeft, visa.QueryString("syst:err?"));
        }

        [Theory]
        [InlineData(CommunicatonProtocol.TCPIP, ";;0,No error")]
        [InlineData(CommunicatonProtocol.GPIB, ";;-113,Undefined header")]
        public void SwitchesRemoteAndLocal(CommunicatonProtocol protocol, string reply)
        {
            // The simulator answers empty both for a header stored without a value and for an
            // unknown header, but only the unknown one queues -113. No error over TCP/IP therefore
            // means both headers were sent as commands there, and over GPIB they were not.
            NiVisaCOM visa = this.fixture.Connect(this.Line(protocol));

            Assert.True(visa.EnableLocalRemote(true));
            Assert.True(visa.EnableLocalRemote(false));
            Assert.Equal(reply, visa.QueryString("syst:rem?;syst:loc?;syst:err?"));
        }

        [Fact]
        public void RemoteSwitchFailsOnAClosedSession()
        {
            // After DisConnect, EnableLocalRemote is expected to report false rather than throw.
            NiVisaCOM visa = this.fixture.Connect(this.Line(CommunicatonProtocol.TCPIP));
            visa.DisConnect();

            Assert.False(visa.EnableLocalRemote(true));
        }

        [Fact]
        public void ListsOnlySerialResources()
        {
            // The setting also names GPIB and USB resources, yet only the serial one is expected
            // back.
            Assert.Equal(new[] { "ASRL3::INSTR" }, new NiVisaCOM().GetSerialResources());
        }
    }
}
