/*
 * Connects to a scanner over TCP and decodes its stream as ASCII, one character at a time,
 * splitting it into lines on CR or LF. Connect first closes any earlier connection and waits up to
 * two seconds. It then starts a background reader tied to that one TcpClient, so an old reader
 * ends when its socket is closed. CodeReceived is raised on the reader thread, not the UI thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SLC1_N
{
    /// <summary>
    /// A TCP barcode scanner, read on a thread of its own. Each line (CR or LF ended) whose length
    /// is codeLength goes to CodeReceived; other lines are logged and dropped.
    /// </summary>
    public class SaomaClient
    {
        public int codeLength;
        public event Action<string> CodeReceived;
        private readonly string ip;
        private readonly int port;
        private TcpClient tcpClient;

        /// <param name="address">ip:port</param>
        public SaomaClient(string address)
        {
            string[] ipPort = address.Split(':');
            ip = ipPort[0];
            port = Convert.ToInt32(ipPort[1]);
        }

        public bool Connected
        {
            // Socket.Connected reflects the last I/O operation, so it can stay true for a while
            // after the scanner is gone.
            get { return tcpClient != null && tcpClient.Client != null && tcpClient.Client.Connected; }
        }

        public void Connect()
        {
            Close();
            TcpClient client = new TcpClient();
            // Gives up after two seconds, but a failed attempt, such as a refused connection,
            // surfaces from Wait as an AggregateException instead.
            if (!client.ConnectAsync(ip, port).Wait(2000))
            {
                client.Close();
                throw new TimeoutException("连接超时");
            }
            tcpClient = client;
            new Thread(() => Read(client)) { IsBackground = true }.Start();
        }

        public void Close()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
            }
        }

        private void Read(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                StringBuilder line = new StringBuilder();
                int c;
                while ((c = reader.Read()) >= 0)
                {
                    if (c != '\r' && c != '\n')
                    {
                        line.Append((char)c);
                        continue;
                    }
                    string code = line.ToString();
                    line.Clear();
                    // With a CR LF ending such as "ABC\r\n", the CR yields "ABC" and the LF then
                    // yields an empty line. That empty line is skipped silently, unless codeLength
                    // is 0, when it is raised as an empty code.
                    if (code.Length == codeLength)
                    {
                        CodeReceived?.Invoke(code);
                    }
                    else if (code.Length > 0)
                    {
                        mxlLog.Instance.Info("扫码枪" + ip + ":" + port + " 条码长度" + code.Length + "不符, 丢弃: " + code);
                    }
                }
            }
            catch (Exception ex)
            {
                mxlLog.Instance.Info("扫码枪" + ip + ":" + port + " 读取中断: " + ex.Message);
            }
            client.Close();
        }
    }
}
