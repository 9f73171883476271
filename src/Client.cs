/*
 * Runs the client side of a TCP connection: Connect opens the socket and stream, Main is a polling
 * loop meant for its own thread, Send packages and writes messages, and Disconnect shuts the
 * socket down. Incoming and outgoing payloads go through Packet using the shared hash field, so
 * both ends must hold the same hash. Global.ClientOn is the flag these methods share: Connect sets
 * it, Disconnect clears it, and Main only keeps looping while it stays true. Connect must succeed
 * before Main or Send do anything.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

namespace IMS_v2
{
    public delegate void ClientConnected();
    public delegate void ClientDataRecieved(byte[] Data);
    public delegate void ClientDisconnected();

    public class Client
    {
        #region Defintions
        public event ClientConnected Connected;
        public event ClientDataRecieved DataRecieved;
        public event ClientDisconnected Disconnected;
        public TcpClient client;
        NetworkStream stream;
        public double PingStart;
        public string hash = string.Empty;
        public double LastPing = 2.5;
        #endregion

        #region Functions

        /// <summary>
        /// Connects to a server.
        /// </summary>
        public void Connect(string HostIP, int port)
        {
            try
            {
                this.client = new TcpClient(HostIP, port);
                this.stream = client.GetStream();
                Global.ClientOn = true;
                if (client.Connected)
                {
                    this.Connected.Invoke();
                }
            }
            catch (SocketException e)
            {
                // Only a message exactly equal to this text gets the host-name prompt; any other
                // socket failure shows its error code and message.
                if (e.Message == "No such host is known")
                {
                    MessageBox.Show(HostIP + " is not known Host name");
                }
                else
                {
                    MessageBox.Show(string.Format("{0}:{1}", e.ErrorCode, e.Message));
                }
                // Clearing the flag here means a later Main call will not enter its read loop.
                Global.ClientOn = false;
            }
        }

        /// <summary>
        /// This is the heart beat of the client, all events get ran from this thread.
        /// if this thread stops then the clients connection will be terminated
        /// </summary>
        public void Main()
        {
            if (client != null)
            {
                // Disconnect clears Global.ClientOn, so this loop ends within one 25 ms sleep of a
                // disconnect.
                while (client.Connected && Global.ClientOn)
                {
                    try
                    {
                        if (stream.DataAvailable)
                        {
                            // Packet.Read pulls one packet from the stream, and UnPackage decodes
                            // it with the current hash before handlers see the payload.
                            this.DataRecieved.Invoke(Packet.UnPackage(Packet.Read(stream),hash));
                        }
                    }
                    catch (Exception e)
                    {
                        // An error while the socket still reports connected is ignored, and
                        // polling goes on.
                        if (client.Connected == false)
                        {
                            MessageBox.Show(e.Message+"\n Unrecoverable error, not aborting thread");
                            client.Close();
                            stream.Dispose();
                            Thread.CurrentThread.Abort();
                        }
                    }
                    // Polling every 25 ms keeps the loop from spinning on an idle stream.
                    Thread.Sleep(25);
                }
                client.Close();
                stream.Dispose();
                Thread.CurrentThread.Abort();
            }
            else
            {
                // Without a connection from Connect, the thread ends at once.
                Thread.CurrentThread.Abort();
            }
        }

        /// <summary>
        /// Tries to write to a client and checks if connection is still alive.
        /// </summary>
        public void Send(byte[] Data)
        {
            if (client != null)
            {
                if (client.Connected)
                {
                    try
                    {
                        // The payload is packaged with the same hash that Main uses to unpackage
                        // replies.
                        Byte[] main = Packet.Package(Data,hash);
                        stream.Write(main, 0, main.Length);
                        stream.Flush();
                    }
                    catch (Exception)
                    {
                        if (client.Connected == false)
                        {
                            // Passing false skips sending the disconnect message, so a failed
                            // write does not loop back into Send.
                            Disconnect(false);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Error: Client is no longer connected.\nClosing now");
                    Global.frmclient.Close();
                }
            }
        }

        /// <summary>
        /// Disconnects from a host machine.
        /// </summary>
        public void Disconnect(bool Self = true)
        {
            // The "<disconect>" text must match the exact string the server compares against
            // before it drops this client.
            if (this.client != null && Self != false)
            {
                //Sends the disconnect message and disconnects.
                this.Send(Encoding.UTF8.GetBytes("<disconect>"));
                this.client.Client.Disconnect(reuseSocket : false);
                Global.ClientOn = false;
            }
            else
            {
                try
                {
                    // The socket may already be closed, so a disposed error is ignored and the
                    // flag is still cleared.
                    this.client?.Client.Disconnect(reuseSocket : false);
                }
                catch (ObjectDisposedException) { }
                Global.ClientOn = false;
            }
            // Both branches raise Disconnected, whether this side or a failed write ended the
            // connection.
            this.Disconnected.Invoke();
        }

        /// <summary>
        /// gets the ip address of the machine connected to.
        /// </summary>
        public string ConnectedTo()
        {
            return client.Client.RemoteEndPoint.ToString();
        }
        #endregion
    }
}
