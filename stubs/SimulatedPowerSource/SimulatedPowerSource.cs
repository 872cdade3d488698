// Stand-in for the power source itself, which cannot be had here: a console program that listens on
// TCP and answers SCPI lines from a table of values loaded from a state file (lines "key=value").
// Usage: SimulatedPowerSource <port> <state file> [address, 127.0.0.1 by default]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// A simulated power source that stores what it is sent and answers queries from its table.
    /// </summary>
    public class SimulatedPowerSource : IDisposable
    {
        private readonly string stateFile;
        private readonly TcpListener listener;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly Queue<string> errors = new Queue<string>();
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public SimulatedPowerSource(int port, string stateFile, string address = "127.0.0.1")
        {
            this.stateFile = stateFile;
            this.LoadState();
            this.listener = new TcpListener(IPAddress.Parse(address), port);
        }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            SimulatedPowerSource source = new SimulatedPowerSource(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "127.0.0.1");
            source.Start();
            Console.WriteLine("Simulated power source listening on port {0}", source.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.AcceptClients) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Stop();
            lock (this.clients)
            {
                this.clients.ForEach(x => x.Close());
            }
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient client = this.listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (this.clients)
                    {
                        this.clients.Add(client);
                    }
                    new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            string lineEnd = "\n";
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Console.WriteLine(line);
                    List<string> replies = new List<string>();
                    foreach (string part in line.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0))
                    {
                        if (part.Contains('?'))
                            replies.Add(this.Query(part.ToLower()));
                        else if (part.ToLower().StartsWith("*adr"))
                            lineEnd = "\r";
                        else
                            this.Set(part);
                    }
                    if (replies.Count > 0)
                    {
                        byte[] reply = Encoding.ASCII.GetBytes(string.Join(";", replies) + lineEnd);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        private string Query(string query)
        {
            lock (this.values)
            {
                if (query == "syst:err?" || query == "syst:error?")
                    return this.errors.Count > 0 ? this.errors.Dequeue() : "0,\"No error\"";

                string value;
                // Only an exact lowercased header matches a stored key, so volt? does not find a
                // value stored under voltage. SCPI instruments differ here, because they accept
                // both the short form and the long form of a header.
                if (this.values.TryGetValue(query.EndsWith("?") ? query.TrimEnd('?') : query, out value))
                    return value;
                this.errors.Enqueue("-113,\"Undefined header\"");
                return string.Empty;
            }
        }

        private void Set(string command)
        {
            int space = command.IndexOf(' ');
            string header = (space < 0 ? command : command.Substring(0, space)).ToLower();
            string value = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            lock (this.values)
            {
                // Any header other than *rst and *cls is stored as sent and queues no error. A
                // SCPI instrument would instead queue -113 for a command header it does not
                // define.
                if (header == "*rst")
                    this.LoadState();
                else if (header == "*cls")
                    this.errors.Clear();
                else
                    this.values[header] = value;
            }
        }

        private void LoadState()
        {
            this.values.Clear();
            foreach (string line in File.ReadAllLines(this.stateFile))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    this.values[line.Substring(0, equals).Trim().ToLower()] = line.Substring(equals + 1).Trim();
            }
        }
    }
}
