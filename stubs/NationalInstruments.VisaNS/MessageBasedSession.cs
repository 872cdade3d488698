// Stand-in for the NI-VISA .NET library: sessions that send and receive text over a TCP connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// A session that exchanges text messages with one instrument.
    /// </summary>
    public class MessageBasedSession : IDisposable
    {
        private const int ReadTimeoutMilliseconds = 2000;
        private readonly TcpClient client;
        private readonly List<byte> received = new List<byte>();
        private readonly byte[] chunk = new byte[4096];
        protected byte termChar = (byte)'\n';

        internal MessageBasedSession(string host, int port)
        {
            try
            {
                this.client = new TcpClient(host, port);
                this.client.NoDelay = true;
                this.client.ReceiveTimeout = ReadTimeoutMilliseconds;
            }
            catch (SocketException e)
            {
                throw new VisaException(string.Format("Cannot open {0}:{1}: {2}", host, port, e.Message));
            }
        }

        public void Write(string data)
        {
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(data);
                this.client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                throw new VisaException("Write failed: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the text up to and including the termination character.
        /// </summary>
        public string ReadString()
        {
            try
            {
                int end;
                while ((end = this.received.IndexOf(this.termChar)) < 0)
                {
                    int count = this.client.GetStream().Read(this.chunk, 0, this.chunk.Length);
                    if (count == 0)
                        throw new VisaException("The connection was closed.");
                    this.received.AddRange(new ArraySegment<byte>(this.chunk, 0, count));
                }
                string text = Encoding.ASCII.GetString(this.received.ToArray(), 0, end + 1);
                this.received.RemoveRange(0, end + 1);
                return text;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                throw new VisaException("Read failed: " + e.Message);
            }
        }

        public string Query(string data)
        {
            this.Write(data);
            return this.ReadString();
        }

        /// <summary>
        /// Drops the input that has arrived and not been read.
        /// </summary>
        public void Clear()
        {
            this.received.Clear();
            NetworkStream stream = this.client.GetStream();
            while (this.client.Available > 0)
                stream.Read(this.chunk, 0, this.chunk.Length);
        }

        public void Terminate()
        {
            this.client.Close();
        }

        public void Dispose()
        {
            this.client.Dispose();
        }
    }

    /// <summary>
    /// A session on a serial line.
    /// </summary>
    public class SerialSession : MessageBasedSession
    {
        internal SerialSession(string host, int port) : base(host, port)
        {
        }

        public int BaudRate { get; set; }

        public void SetAttributeByte(AttributeType attribute, byte value)
        {
            if (attribute == AttributeType.TermChar)
                this.termChar = value;
        }
    }

    /// <summary>
    /// A session on a GPIB bus.
    /// </summary>
    public class GpibSession : MessageBasedSession
    {
        internal GpibSession(string host, int port) : base(host, port)
        {
        }

        public void ControlRen(RenMode mode)
        {
            // No GPIB bus runs here, so there is no REN line to drive.
        }
    }

    public enum AttributeType
    {
        TermChar
    }

    public enum RenMode
    {
        AssertAndAddress,
        Deassert
    }

    public class VisaException : Exception
    {
        public VisaException(string message) : base(message)
        {
        }
    }
}
