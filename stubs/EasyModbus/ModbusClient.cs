// Small replacement for the EasyModbus library (not served by any package registry): a Modbus TCP
// client with only the members SLC1_N calls (function codes 1, 3, 5 and 6).
using System;
using System.IO;
using System.Net.Sockets;

namespace EasyModbus
{
    public class ModbusClient
    {
        private readonly string ipAddress;
        private readonly int port;
        private TcpClient tcpClient;
        private ushort transactionId;

        public ModbusClient(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }

        public bool Connected
        {
            get { return tcpClient != null && tcpClient.Connected; }
        }

        public void Connect()
        {
            Disconnect();
            tcpClient = new TcpClient { ReceiveTimeout = 2000, SendTimeout = 2000 };
            tcpClient.Connect(ipAddress, port);
        }

        public void Disconnect()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        public bool[] ReadCoils(int startingAddress, int quantity)
        {
            byte[] data = Request(1, startingAddress, quantity);
            bool[] coils = new bool[quantity];
            for (int i = 0; i < quantity; i++)
            {
                coils[i] = (data[1 + i / 8] >> (i % 8) & 1) == 1;
            }
            return coils;
        }

        public int[] ReadHoldingRegisters(int startingAddress, int quantity)
        {
            byte[] data = Request(3, startingAddress, quantity);
            int[] registers = new int[quantity];
            for (int i = 0; i < quantity; i++)
            {
                registers[i] = data[1 + 2 * i] << 8 | data[2 + 2 * i];
            }
            return registers;
        }

        public void WriteSingleCoil(int startingAddress, bool value)
        {
            Request(5, startingAddress, value ? 0xFF00 : 0);
        }

        public void WriteSingleRegister(int startingAddress, int value)
        {
            Request(6, startingAddress, value);
        }

        /// <summary>Sends one request (address and one 16-bit word) and returns the reply after its function code.</summary>
        private byte[] Request(byte function, int address, int value)
        {
            // Calling before Connect throws IOException here, where EasyModbus throws its own
            // ConnectionException. An exception reply below gives an InvalidOperationException
            // instead of one of the library's exception types.
            if (!Connected)
            {
                throw new IOException("Modbus 未连接 " + ipAddress + ":" + port);
            }
            try
            {
                transactionId++;
                byte[] frame = { (byte)(transactionId >> 8), (byte)transactionId, 0, 0, 0, 6, 1, function,
                    (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
                NetworkStream stream = tcpClient.GetStream();
                stream.Write(frame, 0, frame.Length);
                byte[] header = ReadExactly(stream, 7);
                byte[] pdu = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                if (pdu[0] != function)
                {
                    throw new InvalidOperationException("Modbus 异常码 " + pdu[1]);
                }
                byte[] data = new byte[pdu.Length - 1];
                Array.Copy(pdu, 1, data, 0, data.Length);
                return data;
            }
            catch (IOException)
            {
                // A broken link is dropped; the caller connects again.
                Disconnect();
                throw;
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("Modbus 连接已断开");
                }
                read += n;
            }
            return buffer;
        }
    }
}
