/*
 * Tests the chat end to end, with two windows on localhost port 2071 where Ann hosts and both
 * connect. They also check Packet's length prefix and scrambling, and that key generators built
 * from the same seed repeat their keys. Until pumps window messages, because the log only changes
 * when queued BeginInvoke calls run.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IMS_v2.Tests
{
    public class Tests
    {
        /// <summary>
        /// Runs the window's messages until the condition holds, for ten seconds at most.
        /// </summary>
        static void Until(Func<bool> Done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!Done() && DateTime.Now < end)
            {
                // Without DoEvents, the Log calls queued by BeginInvoke never run on this thread
                // and txtLog stays empty.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(Done());
        }

        static frmClient Window(string Username)
        {
            frmClient window = new frmClient();
            // Showing the window creates its handle, which BeginInvoke in Log needs.
            window.Show();
            window.txtServer.Text = "localhost";
            window.txtPort.Text = "2071";
            window.txtUsername.Text = Username;
            return window;
        }

        static void Say(frmClient Window, string Message)
        {
            Window.txtMessage.Text = Message;
            Window.btnSend.PerformClick();
        }

        [Fact]
        public void TwoWindowsChatThroughAHostedServerAndOneDisconnects()
        {
            frmClient ann = Window("Ann"), bob = Window("Bob");
            ann.btnHost.PerformClick();
            ann.btnConnect.PerformClick();
            bob.btnConnect.PerformClick();
            // The test expects each client to receive its own hash and the two hashes to differ.
            Until(() => ann.client.hash != "" && bob.client.hash != "");
            Assert.NotEqual(ann.client.hash, bob.client.hash);

            Say(ann, "hi");
            Assert.Equal("", ann.txtMessage.Text);
            Say(bob, "yo");
            Say(bob, "ok");
            string all = string.Join(Environment.NewLine, "Ann: hi", "Bob: yo", "Bob: ok");
            // Both logs are expected to hold all three lines, in the order they were sent.
            Until(() => ann.txtLog.Text.Contains(all) && bob.txtLog.Text.Contains(all));
            Assert.Contains("Connected to 127.0.0.1:2071", bob.txtLog.Text);
            Assert.Contains("Client connected from 127.0.0.1:", ann.txtLog.Text);

            bob.btnDisconnect.PerformClick();
            Until(() => bob.txtLog.Text.Contains("Disconnected") && ann.server.clients.Count == 1);
            Assert.False(Global.ClientOn);
            bob.Close();
            ann.Close();
            // Closing Ann's window stops her server, after which it is expected to list no
            // clients.
            Assert.Empty(ann.server.clients);
        }

        [Fact]
        public void PacketCarriesItsLengthAndScramblesWithTheHash()
        {
            byte[] data = Encoding.UTF8.GetBytes("Ann: hi");
            byte[] plain = Packet.Package(data, "");
            Assert.Equal(data.Length + 4, plain.Length);
            Assert.Equal(data.Length, BitConverter.ToInt32(plain, 0));
            Assert.Equal(data, plain.Skip(4).Take(data.Length));

            byte[] hidden = Packet.Package(data, "k3!");
            // Byte 5 is data[1], since the first 4 bytes hold the length. Index 1 % 3 = 1 picks
            // '3' from "k3!".
            Assert.Equal((byte)(data[1] ^ '3'), hidden[5]);
            Assert.Equal(data, Packet.UnPackage(hidden, "k3!"));
            // Unscrambling with a different hash yields different bytes.
            Assert.NotEqual(data, Packet.UnPackage(hidden, "other"));
        }

        [Fact]
        public void KeyGenGivesNewKeysThatTheSeedRepeats()
        {
            UnquieKeyGen one = new UnquieKeyGen(7), same = new UnquieKeyGen(7);
            string key = one.GenerateKey();
            Assert.Equal(key, same.GenerateKey());
            Assert.NotEqual(key, one.GenerateKey());
            Assert.Equal(59, key.Length);
            Assert.Equal(19, key.Count(c => c == '!'));
        }
    }
}
