/*
 * Keeps a TCP connection to a game server and turns its byte stream into framed messages. Each
 * frame is an 8-byte header, holding a big-endian body length and a message type, followed by the
 * body. Received frames are passed to the main thread through Dispatcher and fanned out by an
 * ObserverHub that every DeliverData created by fork subscribes to. DeliverData sends requests in
 * the same framing, with a protobuf-serialized message carrying a sequence number. connect must
 * succeed before fork, because fork captures whatever socket _socket holds at that moment.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Net.Sockets;

using mj;

namespace DALROVAN.Network
{
    public class Connection : IDisposable
    {
        private string _host;
        private Socket _socket;
        private Thread _receiveThread;
        private ManualResetEvent _event = new ManualResetEvent(false);

        private int _port = -1;

        private ObserverHub<DataArrivedEventArgs> _dataArrived = new ObserverHub<DataArrivedEventArgs>();
        public event EventHandler connectBroken;
        
        /// <summary>
        /// True only while a socket exists and reports connected; it turns false once the receive
        /// loop clears _socket after the remote side closes.
        /// </summary>
        public bool isConnected {
            get {
                return _socket != null && _socket.Connected;
            }
        }
            
        public Connection (string host, int port)
        {
            this._host = host;
            this._port = port;
        }

        /// <summary>
        /// Clears _socket before closing it. The pending receive callback then sees zero bytes or
        /// an exception, finds _socket null and returns quietly instead of raising a disconnect
        /// prompt. Afterwards it waits for the receive thread if one was set.
        /// </summary>
        public void Dispose ()
        {
            if (_socket != null) {
                Socket socket = _socket;
                _socket = null;
                socket.Close ();
                if (_receiveThread != null) {
                    _receiveThread.Join ();
                }
            }
        }
        
        /// <summary>
        /// Creates a sender bound to the current socket that subscribes to this connection's
        /// arrival hub; callers Dispose it to unsubscribe.
        /// </summary>
        public DeliverData fork ()
        {
            return new DeliverData (_socket, _dataArrived);
        }

        /// <summary>
        /// Resolves the host asynchronously, then connects over IPv4 TCP to the resolved addresses
        /// on _port. callback gets false if a socket already exists, resolution yields no address
        /// or connecting fails. It gets true once connected, and the read loop then starts.
        /// Callbacks run on asynchronous I/O threads, not the Unity main thread.
        /// </summary>
        public void connect (Action<bool> callback)
        {
            if (_socket != null) {
                callback (false);
                return;
            }

            Dns.BeginGetHostAddresses (_host, (connectionAr) => {
                // Starts empty so that a resolution failure falls through to the zero-address
                // check below.
                var addresses = new IPAddress[0];
                try {
                    addresses = Dns.EndGetHostAddresses(connectionAr);
                } catch (Exception e) {
                    UnityEngine.Debug.Log("Cannot resolve server, error is: " + e.Message);
                }
                if (addresses.Length == 0) {
                    callback(false);
                    return;
                }
                var socket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.BeginConnect(addresses, _port, (ar) => {
                    // The socket passed as state is read back here and stored in _socket before
                    // EndConnect, so a failure can reset it to null and connect can be tried
                    // again.
                    _socket = ar.AsyncState as Socket;
                    try {
                        _socket.EndConnect(ar);
                    } catch (Exception e) {
                        UnityEngine.Debug.Log("Cannot connect to server, error is: " + e.Message);
                        _socket = null;
                        callback (false);
                        return;
                    }
                    _event.Set ();
                    callback (true);
                    //begin read message
                    readNextMessage ();
                }, socket);
            }, null);
        }

        /// <summary>
        /// Reads one frame and calls itself again after each one, forming a continuous receive
        /// loop; it stops when _socket is null or disconnected.
        /// </summary>
        private void readNextMessage ()
        {  
            if (_socket == null || !_socket.Connected) {
                return;
            }

            //receive head
            byte[] header = new byte[8];
            int headerBytes = 0;
            SocketError error = SocketError.Success;
            AsyncCallback onHeader = null;
            
            onHeader = (ar) => {
                var socket = ar.AsyncState as Socket;
                int receivedBytes = 0;
                try {
                    receivedBytes = socket.EndReceive (ar);
                } catch (Exception) {
                }
                // Zero bytes means the peer closed the connection or EndReceive threw. If Dispose
                // already cleared _socket, this is expected and ignored. Otherwise a disconnect
                // prompt is queued for the main thread, connectBroken is raised, and the socket is
                // closed and cleared.
                if (receivedBytes == 0) {
                    if (_socket == null) {
                        return;
                    }
                    UnityEngine.Debug.Log("Remote connection end up.");
                    Dispatcher.main.dispatchAsync (() => {
                        Messenger.Broadcast<string,int,float>("show_prompt_3","与服务器连接已断开，请等待重新连接！",(int)PromptType.SystemBroadCast,-1f);
                    });
                    if (connectBroken != null) {
                        connectBroken(this,null);
                    }
                    socket.Close();
                    _socket = null;
                    return;
                }
                headerBytes += receivedBytes;
                // TCP can deliver the header in pieces, so this keeps requesting the remaining
                // bytes into the same buffer; for example, after 3 bytes it asks for 5 more at
                // offset 3.
                if (headerBytes < 8) {
                    socket.BeginReceive (header, headerBytes, 8 - headerBytes, SocketFlags.None, out error, onHeader, socket);
                    return;
                }

                //get body length
                int bodyLength = BitConverter.ToInt32 (header, 0);
                // Both header fields arrive in network byte order; for example, the bytes 00 00 00
                // 10 give a body length of 16 on a little-endian machine.
                bodyLength = IPAddress.NetworkToHostOrder (bodyLength);

                //get type
                uint messageType = BitConverter.ToUInt32(header, 4);
                // The type goes through int because NetworkToHostOrder has no uint overload; the
                // byte swap is the same.
                messageType = (uint)IPAddress.NetworkToHostOrder((int)messageType);
 
                // An empty body still produces an event, with a null message, so handlers must
                // accept null.
                if (bodyLength == 0) {
                    UnityEngine.Debug.Log("package received ,body is null, id = "+messageType+".");
                    Dispatcher.main.dispatchAsync (() => {
                        _dataArrived.fire (new DataArrivedEventArgs{messageType = messageType, message = null}, null);
                    });
                    readNextMessage();
                    return;
                }

                // The body read is started from a main-thread dispatch, so it begins only when
                // Dispatcher runs this action in a later frame.
                Action func = () => {
                    var body = new byte[bodyLength];
                    int bodyBytes = 0;
                    AsyncCallback onBody = null;
                    //receive body
                    onBody = (bodyAr) => {
                        socket = bodyAr.AsyncState as Socket;
                        try {
                            receivedBytes = socket.EndReceive (bodyAr);
                        } catch (Exception) {
                            // If EndReceive throws, the partial body is dropped and a new header
                            // read starts.
                            readNextMessage ();
                            return;
                        }
                        bodyBytes += receivedBytes;
                        // Keeps reading until the body is complete; a zero-byte read ends the loop
                        // early, and the next check then discards the incomplete body.
                        if (receivedBytes > 0 && bodyBytes < bodyLength) {
                            socket.BeginReceive (body, bodyBytes, bodyLength - bodyBytes, SocketFlags.None, out error, onBody, socket);
                            return;
                        }
                        if (bodyBytes < bodyLength) {
                            readNextMessage ();
                            return;
                        }
                        UnityEngine.Debug.Log("package received, id = "+messageType+"., body len =" + bodyLength.ToString());
                        
                        // Observers receive the full body on the main thread, and the next frame
                        // is read right after this is queued.
                        Dispatcher.main.dispatchAsync (() => {
                            _dataArrived.fire (new DataArrivedEventArgs{messageType = messageType, message = body}, null);
                        });
                        readNextMessage ();
                    };
                    _socket.BeginReceive (body, 0, bodyLength, SocketFlags.None, out error, onBody, socket);
                };
                Dispatcher.main.dispatchAsync(func);
            };
            _socket.BeginReceive (header, 0, 8, SocketFlags.None, out error, onHeader, _socket);
        }
    }

    /// <summary>
    /// One received frame: the host-order message type, and the body bytes or null when the body
    /// length was zero.
    /// </summary>
    [Serializable]
    public sealed class DataArrivedEventArgs : EventArgs
    {
        public uint messageType { get; set; }
        public byte[] message { get; set; }

    }

    /// <summary>
    /// Afferent
    /// </summary>
    public class DeliverData : IDisposable
    {

        private Socket _socket;
        
        private ObserverHub<DataArrivedEventArgs> _dataArrivedHub;
        public event EventHandler<DataArrivedEventArgs> dataArrived;

        /// <summary>
        /// Static, so sequence numbers rise across every DeliverData instance; each request takes
        /// the current value and then increments it.
        /// </summary>
        private static int _sequence = 1;

        /// <summary>
        /// Registers onDataArrived with the shared hub, so this instance receives every frame the
        /// connection reads until Dispose removes it.
        /// </summary>
        public DeliverData (Socket socket, ObserverHub<DataArrivedEventArgs> dataArrivedHub)
        {
            this._socket = socket;
            this._dataArrivedHub = dataArrivedHub;
            this._dataArrivedHub.addObserver (this.onDataArrived);
        }

        public void Dispose ()
        {
            this._dataArrivedHub.removeObserver (this.onDataArrived);
        }

        /// <summary>
        /// Serializes data into the message body with protobuf; the body stays unset when data is
        /// null. It wraps the body in an mj.Message with version 1 and the next sequence number,
        /// then prefixes the 8-byte header: the serialized length and messageType, both in network
        /// order. Returns false when the socket is missing or disconnected; true only means the
        /// send was started.
        /// </summary>
        public bool sendRequest(int messageType, object data) 
        {
            UnityEngine.Debug.Log ("==========>send request, messageType : " + messageType.ToString ());
            if(this._socket == null || !this._socket.Connected) {
                return false;
            }
            mj.Message message = new mj.Message ();
            com.dalrovan.ProtobufSerializer serializer = new com.dalrovan.ProtobufSerializer();
            if (data != null) {
                UnityEngine.Debug.Log("data Type:" + data.GetType().ToString());
                using (MemoryStream bodyStream = new MemoryStream ()){
                    serializer.Serialize (bodyStream, data);
                    message.body = bodyStream.ToArray ();
                }
            }
            message.head = new mj.Head ();
            message.head .version = 1;
            message.head .sequence = _sequence++;
            message.head .timestamp = 0 ;
            
            if (!_socket.Connected) {
                return false;
            }
            using (var stream = new MemoryStream ()) {
                if (message != null){
                    using(MemoryStream packetStream = new MemoryStream()){
                       serializer.Serialize(packetStream,message);
                        UnityEngine.Debug.Log("packetStream len: " + packetStream.GetBuffer().Length.ToString());
                        // The length comes from packetStream.Length, not GetBuffer().Length,
                        // because the buffer can hold unused capacity past the written bytes.
                        int netlen = IPAddress.HostToNetworkOrder ((int)packetStream.Length);
                        stream.Write (BitConverter.GetBytes ((uint)netlen), 0, 4);
                        stream.Write (BitConverter.GetBytes ((uint)IPAddress.HostToNetworkOrder (messageType)), 0, 4);
                        packetStream.WriteTo (stream); 
                    }
                }
                UnityEngine.Debug.Log("message len: " + stream.Length.ToString());
                // GetBuffer avoids a copy; only the first stream.Length bytes are sent.
                _socket.BeginSend (stream.GetBuffer (), 0, (int)stream.Length, SocketFlags.None, 
                                  (ar) => {
                    SocketError error = SocketError.Success;
                    int length = _socket.EndSend (ar, out error);
                    // After a play-action request is sent, its sequence number is added to a
                    // shared list under a lock, because this callback runs off the main thread.
                    if(messageType == (int)GameMsgId.MSGID_REQ_PLAY_ACTION) {
                        lock(AppGameData.getInstance()._listForRespone) {
                            AppGameData.getInstance()._listForRespone.Add(message.head.sequence);
                        }
                    }
                }, null);
            }
            return true;
        }
        
        /// <summary>
        /// Raises dataArrived synchronously, then calls completion to tell the hub this observer
        /// has finished with the frame.
        /// </summary>
        private void onDataArrived (DataArrivedEventArgs args, Action completion)
        {
            if (this.dataArrived != null) {
                this.dataArrived (this, args);
            }
            completion();
        }
    }
}
