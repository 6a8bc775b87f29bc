using System;
using System.Linq;
using System.Text;

using System.Net; 
using System.Net.Sockets; 
using System.Threading; 
using System.Windows.Forms; 

// State object for reading client data asynchronously 
public class StateObject
{
    //  Client  socket.
    public Socket workSocket;
    // Size of receive buffer.
    public const int BufferSize = 1024;
    // Receive buffer.
    public byte[] buffer = new byte[BufferSize];
    // Received data string.
    public StringBuilder sb = new StringBuilder();
} 

/// <summary>
/// Accepts TCP clients on one port. Only the most recently accepted socket is kept in state, so
/// SendText writes to that single client.
/// </summary>
public class AsynchronousSocketListener
{
    // Thread signal.
    public static ManualResetEvent allDone = new ManualResetEvent(false);

    public StateObject state = new StateObject();

    public AsynchronousSocketListener()
    {
    }

    public void StartListening(int Port)
    {
        // Binds to the first address the host name resolves to. Bind and Listen failures are
        // caught and ignored, so no connection is ever accepted in that case.
        IPHostEntry ipHostInfo = Dns.Resolve(Dns.GetHostName());
        IPAddress addrLocalHost = ipHostInfo.AddressList[0];
        IPEndPoint localEndPoint = new IPEndPoint(addrLocalHost, Port);

        // Create a TCP/IP socket.
        Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        // Bind the socket to the local endpoint and listen for incoming connections.
        try
        {
            listener.Bind(localEndPoint);
            listener.Listen(100);

            // Set the event to nonsignaled state.
            allDone.Reset();

            Console.WriteLine("Waiting for a connection...");
            listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Does nothing until a client has connected.
    /// </summary>
    public void SendText(string s)
    {
        // Retrieve the socket from the state object.
        Socket handler = state.workSocket;

        // Send data to the remote device.
        if (handler != null)
        {
          Send(handler, s);
        }
    }

    public void AcceptCallback(IAsyncResult ar)
    {
        allDone.Set();

        Socket listener = (Socket)ar.AsyncState;
        Socket handler = listener.EndAccept(ar);

        // Keep accepting, so that a client can reconnect; the newest connection gets the output.
        listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);

        // Each connection gets its own buffer and builder. Replacing state also moves SendText's
        // target to the new socket.
        state = new StateObject();
        state.workSocket = handler;

        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None,
            new AsyncCallback(ReadCallback), state);
    }

    /// <summary>
    /// Re-arms the receive only while bytes keep arriving. A zero-byte read (peer closed) or an
    /// EndReceive exception ends the loop for that socket.
    /// </summary>
    public static void ReadCallback(IAsyncResult ar)
    {
        // Retrieve the state object and the handler socket  
        // from the asynchronous state object.
        StateObject state = (StateObject)ar.AsyncState;
        Socket handler = state.workSocket;

        // Read data from the client socket. 
        int bytesRead = 0;
        try
        {
            bytesRead = handler.EndReceive(ar);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }

        if (bytesRead > 0)
        {
            // There  might be more data, so store the data received so far.
            state.sb.Append(Encoding.ASCII.GetString(
                  state.buffer, 0, bytesRead));

                // Get data from remote device
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None,
                new AsyncCallback(ReadCallback), state);
        }
    }

    /// <summary>
    /// Encoding.ASCII turns every character outside 0-127 into '?'.
    /// </summary>
    private static void Send(Socket handler, String data)

    {

        // Convert the string data to byte data using ASCII encoding.

        byte[] byteData = Encoding.ASCII.GetBytes(data);



        // Begin sending the data to the remote device.

        try
        {
            // BeginSend returns before the data is transferred. Failures during the transfer
            // surface in SendCallback's EndSend.
            handler.BeginSend(byteData, 0, byteData.Length, SocketFlags.None,

                new AsyncCallback(SendCallback), handler);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }

    }

    private static void SendCallback(IAsyncResult ar)

    {

        try
        {

            // Retrieve the socket from the state object.

            Socket handler = (Socket)ar.AsyncState;



            // Complete sending the data to the remote device.

            handler.EndSend(ar);

        }

        catch (Exception e)

        {

            Console.WriteLine(e.ToString());

        }

    }

}
