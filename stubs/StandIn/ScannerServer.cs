// Stand-in for a TCP barcode scanner: pushes codes to connected clients.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn;

public class ScannerServer : IDisposable
{
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();

    public ScannerServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public int Clients
    {
        get
        {
            lock (clients)
            {
                clients.RemoveAll(Closed);
                return clients.Count;
            }
        }
    }

    static bool Closed(TcpClient c)
    {
        bool gone;
        try { gone = c.Client.Poll(0, SelectMode.SelectRead) && c.Client.Available == 0; }
        catch (Exception) { gone = true; }
        if (gone) c.Close();
        return gone;
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                var c = listener.AcceptTcpClient();
                lock (clients) clients.Add(c);
            }
        }
        catch (Exception) { }
    }

    public void Send(string code)
    {
        var data = Encoding.ASCII.GetBytes(code + "\r\n");
        lock (clients)
        {
            clients.RemoveAll(c =>
            {
                try { c.GetStream().Write(data, 0, data.Length); return false; }
                catch (Exception) { c.Close(); return true; }
            });
        }
    }

    public void Dispose()
    {
        listener.Stop();
        lock (clients)
        {
            foreach (var c in clients) c.Close();
            clients.Clear();
        }
    }
}
