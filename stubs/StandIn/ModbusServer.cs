// Stand-in for an LL28 leak tester or the line PLC:
// a Modbus TCP server over plain coil and register tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn;

public class ModbusServer : IDisposable
{
    public readonly bool[] Coils = new bool[100];
    public readonly int[] Registers = new int[100];

    readonly string name;
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();
    volatile bool stopped;

    public ModbusServer(string name, int port)
    {
        this.name = name;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void SetFloat(int address, float value)
    {
        uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        lock (this)
        {
            Registers[address] = (int)(bits >> 16);
            Registers[address + 1] = (int)(bits & 0xFFFF);
        }
    }

    void Accept()
    {
        try
        {
            while (!stopped)
            {
                var c = listener.AcceptTcpClient();
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    void Serve(TcpClient c)
    {
        try
        {
            var s = c.GetStream();
            var head = new byte[7];
            while (!stopped)
            {
                if (!ReadAll(s, head, 7)) break;
                int len = (head[4] << 8) | head[5];
                if (len < 2) break;
                var pdu = new byte[len - 1];
                if (!ReadAll(s, pdu, pdu.Length)) break;
                var reply = Handle(pdu);
                int n = reply.Length + 1;
                var frame = new byte[] { head[0], head[1], 0, 0, (byte)(n >> 8), (byte)n, head[6] }.Concat(reply).ToArray();
                s.Write(frame, 0, frame.Length);
            }
        }
        catch (Exception) { }
        finally
        {
            lock (clients) clients.Remove(c);
            c.Close();
        }
    }

    static bool ReadAll(NetworkStream s, byte[] buf, int count)
    {
        for (int got = 0, n; got < count; got += n)
            if ((n = s.Read(buf, got, count - got)) <= 0) return false;
        return true;
    }

    byte[] Handle(byte[] p)
    {
        byte fc = p[0];
        if (p.Length < 5 || (fc != 1 && fc != 3 && fc != 5 && fc != 6))
            return new byte[] { (byte)(fc | 0x80), 1 };
        int a = (p[1] << 8) | p[2], v = (p[3] << 8) | p[4];
        lock (this)
        {
            switch (fc)
            {
                case 1:
                {
                    // A quantity below 1 gets exception 2 in this stub, here and for register
                    // reads, while the Modbus standard answers exception 3 to a quantity out of
                    // range.
                    if (v < 1 || a + v > Coils.Length) break;
                    var r = new byte[2 + (v + 7) / 8];
                    r[0] = 1; r[1] = (byte)(r.Length - 2);
                    for (int i = 0; i < v; i++)
                        if (Coils[a + i]) r[2 + i / 8] |= (byte)(1 << (i % 8));
                    return r;
                }
                case 3:
                {
                    if (v < 1 || a + v > Registers.Length) break;
                    var r = new byte[2 + 2 * v];
                    r[0] = 3; r[1] = (byte)(2 * v);
                    for (int i = 0; i < v; i++)
                    {
                        r[2 + 2 * i] = (byte)(Registers[a + i] >> 8);
                        r[3 + 2 * i] = (byte)Registers[a + i];
                    }
                    return r;
                }
                case 5:
                    if (a >= Coils.Length) break;
                    // Any value other than 0xFF00 turns the coil off in this stub, while the
                    // Modbus standard answers exception 3 to any value besides 0xFF00 and 0x0000.
                    Coils[a] = v == 0xFF00;
                    Console.WriteLine($"{name} coil {a} = {Coils[a]}");
                    return p.Take(5).ToArray();
                case 6:
                    if (a >= Registers.Length) break;
                    Registers[a] = v;
                    Console.WriteLine($"{name} reg {a} = {v}");
                    return p.Take(5).ToArray();
            }
        }
        return new byte[] { (byte)(fc | 0x80), 2 };
    }

    public void Dispose()
    {
        stopped = true;
        listener.Stop();
        lock (clients)
        {
            foreach (var c in clients) c.Close();
            clients.Clear();
        }
    }
}
