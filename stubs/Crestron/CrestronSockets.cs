// Stand-in for Crestron's socket classes (namespace Crestron.SimplSharp.CrestronSockets), over .NET
// sockets with real traffic. Not Crestron's code.
using System;
using System.Net;
using System.Net.Sockets;
using Crestron.SimplSharp;

namespace Crestron.SimplSharp.CrestronSockets
{
    public enum SocketErrorCodes
    {
        SOCKET_OK,
        SOCKET_OPERATION_PENDING,
        SOCKET_NOT_CONNECTED,
        SOCKET_CONNECTION_FAILED,
        SOCKET_INVALID_STATE
    }

    public enum SocketStatus
    {
        SOCKET_STATUS_NO_CONNECT,
        SOCKET_STATUS_WAITING,
        SOCKET_STATUS_CONNECTED,
        SOCKET_STATUS_CONNECT_FAILED,
        SOCKET_STATUS_BROKEN_REMOTELY
    }

    public delegate void TCPClientSocketStatusChangeEventHandler(TCPClient client, SocketStatus status);

    public delegate void TCPClientReceiveCallback(TCPClient client, int length);

    public delegate void UDPServerReceiveCallback(UDPServer server, int length);

    /// <summary>
    /// A TCP client: ConnectToServer connects at once and reports the new status on a pool thread;
    /// each ReceiveDataAsync reads once into IncomingDataBuffer and calls back with the count, 0
    /// when the peer closed.
    /// </summary>
    public sealed class TCPClient : IDisposable
    {
        private readonly IPEndPoint endPoint;
        private Socket socket;

        public TCPClient(IPEndPoint endPointToConnectTo, int bufferSize)
        {
            endPoint = endPointToConnectTo;
            IncomingDataBuffer = new byte[bufferSize];
            ClientStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
        }

        public event TCPClientSocketStatusChangeEventHandler SocketStatusChange;

        public byte[] IncomingDataBuffer { get; private set; }

        public SocketStatus ClientStatus { get; private set; }

        public SocketErrorCodes ConnectToServer()
        {
            try
            {
                socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(endPoint);
                SetStatus(SocketStatus.SOCKET_STATUS_CONNECTED);
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (SocketException)
            {
                SetStatus(SocketStatus.SOCKET_STATUS_CONNECT_FAILED);
                return SocketErrorCodes.SOCKET_CONNECTION_FAILED;
            }
        }

        public SocketErrorCodes SendData(byte[] data, int length)
        {
            if (ClientStatus != SocketStatus.SOCKET_STATUS_CONNECTED)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
            try
            {
                socket.Send(data, 0, length, SocketFlags.None);
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                Broken();
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
        }

        public SocketErrorCodes ReceiveDataAsync(TCPClientReceiveCallback callback)
        {
            Socket current = socket;
            if (ClientStatus != SocketStatus.SOCKET_STATUS_CONNECTED || current == null)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
            current.ReceiveAsync(new ArraySegment<byte>(IncomingDataBuffer), SocketFlags.None).ContinueWith(task =>
            {
                int count = task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? task.Result : 0;
                if (count <= 0 && current == socket)
                {
                    Broken();
                }
                if (current == socket)
                {
                    callback(this, Math.Max(count, 0));
                }
            });
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        public SocketErrorCodes DisconnectFromServer()
        {
            CloseSocket();
            SetStatus(SocketStatus.SOCKET_STATUS_NO_CONNECT);
            return SocketErrorCodes.SOCKET_OK;
        }

        public void Dispose()
        {
            CloseSocket();
            ClientStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
        }

        private void Broken()
        {
            if (ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
            {
                SetStatus(SocketStatus.SOCKET_STATUS_BROKEN_REMOTELY);
            }
        }

        private void CloseSocket()
        {
            Socket current = socket;
            socket = null;
            if (current != null)
            {
                try { current.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
                current.Dispose();
            }
        }

        private void SetStatus(SocketStatus status)
        {
            ClientStatus = status;
            TCPClientSocketStatusChangeEventHandler handler = SocketStatusChange;
            if (handler != null)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(state => handler(this, status));
            }
        }
    }

    /// <summary>
    /// A UDP endpoint on the given port of this machine's address. Given a multicast address it
    /// joins that group on any address instead. Each ReceiveDataAsync reads one datagram.
    /// </summary>
    public sealed class UDPServer : IDisposable
    {
        private readonly IPAddress remote;
        private readonly int port;
        private UdpClient client;

        /// <summary>
        /// The adapter argument is ignored in this stub, which always binds to CRESTRON_IP_ADDRESS
        /// (or any address for a multicast group), whereas Crestron's UDPServer uses the adapter it
        /// is given.
        /// </summary>
        public UDPServer(string addressToAcceptConnectionFrom, int portNumber, int bufferSize, EthernetAdapterType adapter)
        {
            remote = IPAddress.Parse(addressToAcceptConnectionFrom);
            port = portNumber;
            IncomingDataBuffer = new byte[bufferSize];
        }

        public byte[] IncomingDataBuffer { get; private set; }

        public string IPAddressLastMessageReceivedFrom { get; private set; }

        public SocketErrorCodes EnableUDPServer()
        {
            bool multicast = remote.GetAddressBytes()[0] >= 224 && remote.GetAddressBytes()[0] <= 239;
            client = new UdpClient(AddressFamily.InterNetwork);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(multicast ? IPAddress.Any : IPAddress.Parse(Settings.IpAddress), port));
            if (multicast)
            {
                client.JoinMulticastGroup(remote);
            }
            return SocketErrorCodes.SOCKET_OK;
        }

        public SocketErrorCodes ReceiveDataAsync(UDPServerReceiveCallback callback)
        {
            UdpClient current = client;
            if (current == null)
            {
                return SocketErrorCodes.SOCKET_INVALID_STATE;
            }
            current.ReceiveAsync().ContinueWith(task =>
            {
                if (task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion || current != client)
                {
                    return;
                }
                int length = Math.Min(task.Result.Buffer.Length, IncomingDataBuffer.Length);
                Array.Copy(task.Result.Buffer, IncomingDataBuffer, length);
                IPAddressLastMessageReceivedFrom = task.Result.RemoteEndPoint.Address.ToString();
                callback(this, length);
            });
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        public SocketErrorCodes SendData(byte[] data, int length, string address, int portNumber)
        {
            UdpClient current = client;
            if (current == null)
            {
                return SocketErrorCodes.SOCKET_INVALID_STATE;
            }
            current.Send(data, length, new IPEndPoint(IPAddress.Parse(address), portNumber));
            return SocketErrorCodes.SOCKET_OK;
        }

        public SocketErrorCodes DisableUDPServer()
        {
            UdpClient current = client;
            client = null;
            if (current != null)
            {
                current.Dispose();
            }
            return SocketErrorCodes.SOCKET_OK;
        }

        public void Dispose()
        {
            DisableUDPServer();
        }
    }
}
