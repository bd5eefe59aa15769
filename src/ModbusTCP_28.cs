using System;
using System.Threading;
using EasyModbus;

namespace SLC1_N
{
    /// <summary>
    /// One LL28 leak tester on Modbus TCP. Its coils and holding registers 0..59 are polled into
    /// ArrCoil and ArrRegister on a thread of its own, which reconnects when the link drops.
    /// </summary>
    public class ModbusTCP_28
    {
        public bool[] ArrCoil = new bool[16];
        public int[] ArrRegister = new int[60];
        private readonly ModbusClient client;
        private readonly string address;

        /// <param name="address">ip:port</param>
        public ModbusTCP_28(string address, CancellationToken token)
        {
            string[] ipPort = address.Split(':');
            this.address = address;
            client = new ModbusClient(ipPort[0], Convert.ToInt32(ipPort[1]));
            new Thread(() => Poll(token)) { IsBackground = true }.Start();
        }

        private void Poll(CancellationToken token)
        {
            bool linked = true;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    lock (client)
                    {
                        if (!client.Connected)
                        {
                            client.Connect();
                            mxlLog.Instance.Info("LL28 " + address + " 连接成功");
                        }
                        ArrCoil = client.ReadCoils(0, ArrCoil.Length);
                        ArrRegister = client.ReadHoldingRegisters(0, ArrRegister.Length);
                    }
                    linked = true;
                }
                catch (Exception ex)
                {
                    // Logged once when the link drops, then retried every second.
                    if (linked)
                    {
                        mxlLog.Instance.Info("LL28 " + address + " 未连接: " + ex.Message);
                    }
                    linked = false;
                    token.WaitHandle.WaitOne(1000);
                }
                token.WaitHandle.WaitOne(100);
            }
            lock (client)
            {
                client.Disconnect();
            }
        }

        public void writeCoil(string address, bool value)
        {
            lock (client)
            {
                client.WriteSingleCoil(Convert.ToInt32(address), value);
            }
        }

        /// <summary>
        /// The float in register address (high word) and address+1 (low word), as text.
        /// </summary>
        public string readFloat(int address)
        {
            return ToFloat(address).ToString();
        }

        public string readFloatF2(int address)
        {
            return ToFloat(address).ToString("F2");
        }

        private float ToFloat(int address)
        {
            int[] registers = ArrRegister;
            return BitConverter.ToSingle(BitConverter.GetBytes(registers[address] << 16 | (registers[address + 1] & 0xFFFF)), 0);
        }
    }
}
