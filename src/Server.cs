using System.Net.Sockets;
using System.Windows.Forms;

namespace IMS_v2
{
    public delegate void ServerClientConnected(TcpClient NewClient);
    public delegate void ServerDataRecived(byte[] data, Clients sender);
    public delegate void ServerStop();
}
