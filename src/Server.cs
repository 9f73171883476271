using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace IMS_v2
{
    public delegate void ServerClientConnected(TcpClient NewClient);
    public delegate void ServerDataRecived(byte[] data, Clients sender);
    public delegate void ServerStop();

    /// <summary>
    /// One client connected to the server.
    /// </summary>
    public class Clients
    {
        public TcpClient client;
        public string hash = string.Empty;

        public Clients(TcpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Packages data with this client's hash and writes it to the client.
        /// </summary>
        public void Send(byte[] Data)
        {
            Byte[] main = Packet.Package(Data, hash);
            client.GetStream().Write(main, 0, main.Length);
        }
    }

    public class Server
    {
        #region Defintions
        public event ServerClientConnected ClientConnected;
        public event ServerDataRecived DataRecived;
        public event ServerStop Stopped;
        public List<Clients> clients = new List<Clients>();
        TcpListener listener;
        UnquieKeyGen KeyGen = new UnquieKeyGen(Environment.TickCount);
        #endregion

        #region Functions

        /// <summary>
        /// Listens on the port, on all addresses, and starts the server's heart beat.
        /// </summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            new Thread(Main) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The heart beat of the server: takes new clients and reads what each one sends, until the server stops.
        /// </summary>
        public void Main()
        {
            while (true)
            {
                lock (clients)
                {
                    if (listener == null)
                    {
                        return;
                    }
                    while (listener.Pending())
                    {
                        Clients NewClient = new Clients(listener.AcceptTcpClient());
                        string key = KeyGen.GenerateKey();
                        NewClient.Send(Encoding.UTF8.GetBytes("<hash>" + key));
                        NewClient.hash = key;
                        clients.Add(NewClient);
                        ClientConnected?.Invoke(NewClient.client);
                    }
                    foreach (Clients sender in clients.ToArray())
                    {
                        NetworkStream stream = sender.client.GetStream();
                        if (stream.DataAvailable)
                        {
                            Byte[] data = Packet.UnPackage(Packet.Read(stream), sender.hash);
                            if (Encoding.UTF8.GetString(data) == "<disconect>")
                            {
                                clients.Remove(sender);
                                sender.client.Close();
                            }
                            else
                            {
                                DataRecived?.Invoke(data, sender);
                            }
                        }
                    }
                }
                Thread.Sleep(25);
            }
        }

        /// <summary>
        /// Sends data to every client, each packaged with its own hash; a client that can't be written to is dropped.
        /// </summary>
        public void Send(byte[] Data)
        {
            lock (clients)
            {
                foreach (Clients receiver in clients.ToArray())
                {
                    try
                    {
                        receiver.Send(Data);
                    }
                    catch (Exception)
                    {
                        clients.Remove(receiver);
                        receiver.client.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Stops listening and closes every client.
        /// </summary>
        public void Stop()
        {
            lock (clients)
            {
                listener.Stop();
                listener = null;
                foreach (Clients receiver in clients)
                {
                    receiver.client.Close();
                }
                clients.Clear();
            }
            Stopped?.Invoke();
        }
        #endregion
    }
}
