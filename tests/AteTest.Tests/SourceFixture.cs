/*
 * Starts a simulated power source from a state file shipped in the test output directory and opens
 * an NiVisaCOM connection to it. Test classes take it through IClassFixture, with AcSourceFixture
 * or DcSourceFixture choosing the file. CountingLink wraps any IVisaCommunication so a test can
 * check that no write was sent.
 */
using System;
using System.IO;
using Stubs;
using Xunit;

namespace AteTest.Tests
{
    /// <summary>
    /// A simulated power source on a free port, with a TCP/IP connection to it.
    /// </summary>
    public class SourceFixture : IDisposable
    {
        public SourceFixture(string stateFile)
        {
            // Port 0 lets the simulator take a free port, which Source.Port reports once Start has
            // run.
            this.Source = new SimulatedPowerSource(0, Path.Combine(AppContext.BaseDirectory, stateFile));
            this.Source.Start();
            this.Visa = this.Connect(new TCPIPParam() { IpAddress = "127.0.0.1", TcpPortNo = this.Source.Port });
        }

        public SimulatedPowerSource Source { get; private set; }

        public NiVisaCOM Visa { get; private set; }

        public NiVisaCOM Connect(ConnectionParam connectionParam)
        {
            NiVisaCOM visa = new NiVisaCOM();
            // A failed connection fails fixture setup, so no test runs against a dead link.
            Assert.True(visa.Connect(connectionParam));
            return visa;
        }

        /// <summary>
        /// Reloads the state file and empties the error queue.
        /// </summary>
        public void Restore()
        {
            // Sent without error checking and with no delay.
            this.Visa.WriteString("*RST;*CLS", false, 0);
        }

        public void Dispose()
        {
            this.Source.Dispose();
        }
    }

    public class AcSourceFixture : SourceFixture
    {
        public AcSourceFixture() : base("ac-source.txt")
        {
        }
    }

    public class DcSourceFixture : SourceFixture
    {
        public DcSourceFixture() : base("dc-source.txt")
        {
        }
    }

    /// <summary>
    /// Passes everything on to another link and counts the writes.
    /// </summary>
    public class CountingLink : IVisaCommunication
    {
        private readonly IVisaCommunication link;

        public CountingLink(IVisaCommunication link)
        {
            this.link = link;
        }

        public int Writes { get; private set; }

        public void WriteString(string command, bool isErrorcheck = false, int delayinMilisecond = 150, int trial = 1)
        {
            // The count goes up before forwarding, so a write that throws still counts.
            this.Writes++;
            this.link.WriteString(command, isErrorcheck, delayinMilisecond, trial);
        }

        /// <summary>
        /// Queries pass straight through uncounted, which lets settings read current state without
        /// breaking a zero-write check.
        /// </summary>
        public string QueryString(string command, bool isErrorcheck = false, int delayinMilisecond = 100, int trial = 1)
        {
            return this.link.QueryString(command, isErrorcheck, delayinMilisecond, trial);
        }
    }
}
