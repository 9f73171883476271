/*
 * Builds a fixed-layout chat window whose boxes start from saved settings. Host starts a Server
 * that passes each packet it receives straight back to server.Send. Connect points the shared
 * Client at the given address and, if Global.ClientOn is then set, saves the fields and runs
 * client.Main on a background thread. Received text either becomes client.hash or goes to the log,
 * which any thread can write to through BeginInvoke.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IMS_v2.Properties;

namespace IMS_v2
{
    /// <summary>
    /// The program's one window: hosts a server, connects to one and chats through it.
    /// </summary>
    public class frmClient : Form
    {
        #region Defintions
        /// <summary>
        /// The tests fill these boxes, click these buttons and read client, server and the log
        /// directly.
        /// </summary>
        public TextBox txtServer = new TextBox(), txtPort = new TextBox(), txtUsername = new TextBox();
        public TextBox txtLog = new TextBox(), txtMessage = new TextBox();
        public Button btnHost = new Button(), btnConnect = new Button(), btnDisconnect = new Button(), btnSend = new Button();
        public Client client = new Client();
        /// <summary>
        /// Null until Host is clicked, and the closing handler checks for that.
        /// </summary>
        public Server server;
        #endregion

        public frmClient()
        {
            Text = "IMS_v2";
            Width = 440;
            Height = 370;
            Place(new Label(), "Server", 10, 10, 60);
            // Each start restores the server, port and username that the last successful connect
            // saved.
            Place(txtServer, Settings.Default.LastServer, 70, 10, 160);
            Place(new Label(), "Port", 240, 10, 40);
            Place(txtPort, Settings.Default.LastPort.ToString(), 280, 10, 60);
            Place(new Label(), "Username", 10, 40, 60);
            Place(txtUsername, Settings.Default.LastUsername, 70, 40, 160);
            Place(btnHost, "Host", 10, 70, 80).Click += btnHost_Click;
            Place(btnConnect, "Connect", 95, 70, 80).Click += btnConnect_Click;
            Place(btnDisconnect, "Disconnect", 180, 70, 80).Click += (s, e) => client.Disconnect();
            txtLog.Multiline = txtLog.ReadOnly = true;
            // Place sets every height to 23, so the log is made taller afterwards on the returned
            // box; setting Multiline first lets the new height hold.
            Place(txtLog, "", 10, 100, 400).Height = 180;
            txtLog.ScrollBars = ScrollBars.Vertical;
            Place(txtMessage, "", 10, 290, 320);
            Place(btnSend, "Send", 335, 290, 75).Click += btnSend_Click;
            AcceptButton = btnSend;
            client.Connected += () => Log("Connected to " + client.ConnectedTo());
            client.DataRecieved += client_DataRecieved;
            client.Disconnected += () => Log("Disconnected");
            FormClosing += frmClient_FormClosing;
        }

        /// <summary>
        /// Sets a control's text and place and adds it to the window.
        /// </summary>
        T Place<T>(T Item, string Text, int X, int Y, int Width) where T : Control
        {
            Item.Text = Text;
            Item.SetBounds(X, Y, Width, 23);
            Controls.Add(Item);
            return Item;
        }

        /// <summary>
        /// Adds a line to the log, from any thread.
        /// </summary>
        void Log(string Text)
        {
            // BeginInvoke queues the append on the window's own thread and returns without
            // waiting, so handlers raised elsewhere can call this.
            BeginInvoke((MethodInvoker)delegate { txtLog.AppendText(Text + Environment.NewLine); });
        }

        void btnHost_Click(object sender, EventArgs e)
        {
            server = new Server();
            server.ClientConnected += NewClient => Log("Client connected from " + NewClient.Client.RemoteEndPoint);
            // Each packet the server receives goes straight back to server.Send, whoever sent it.
            server.DataRecived += (data, from) => server.Send(data);
            server.Stopped += () => Log("Server stopped");
            server.Start(int.Parse(txtPort.Text));
        }

        void btnConnect_Click(object sender, EventArgs e)
        {
            int port = int.Parse(txtPort.Text);
            // Drops the hash of any earlier connection before a new one starts.
            client.hash = string.Empty;
            client.Connect(txtServer.Text, port);
            // Only when Global.ClientOn is set after Connect are the fields saved and client.Main
            // started.
            if (Global.ClientOn)
            {
                Settings.Default.LastServer = txtServer.Text;
                Settings.Default.LastPort = port;
                Settings.Default.LastUsername = txtUsername.Text;
                Settings.Default.Save();
                // A background thread does not keep the process running after the window closes.
                new Thread(client.Main) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Comes on the client's heart beat: a hash is kept for the packets to come, any other text is logged.
        /// </summary>
        void client_DataRecieved(byte[] Data)
        {
            string text = Encoding.UTF8.GetString(Data);
            // For "<hash>abc", Substring(6) skips the six characters of the marker and keeps
            // "abc".
            if (text.StartsWith("<hash>"))
            {
                client.hash = text.Substring(6);
            }
            else
            {
                Log(text);
            }
        }

        void btnSend_Click(object sender, EventArgs e)
        {
            // The sent text is "Username: message", for example "Ann: hi".
            client.Send(Encoding.UTF8.GetBytes(txtUsername.Text + ": " + txtMessage.Text));
            txtMessage.Clear();
        }

        void frmClient_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Global.ClientOn)
            {
                client.Disconnect();
            }
            if (server != null)
            {
                server.Stop();
            }
        }
    }
}
