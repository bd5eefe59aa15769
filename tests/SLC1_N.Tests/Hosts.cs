using System;
using System.Threading;
using System.Windows.Forms;
using StandIn;
using Xunit;

namespace SLC1_N.Tests
{
    /// <summary>
    /// The stand-ins of stubs/StandIn on the ports of this project's App.config, shared by the tests
    /// of the "station" collection and cleared before each of them.
    /// </summary>
    public sealed class Hosts : IDisposable
    {
        public readonly ModbusServer Plc = new ModbusServer("PLC", 15020);
        public readonly ModbusServer[] Testers = { new ModbusServer("CH1", 15021), new ModbusServer("CH2", 15022), new ModbusServer("CH3", 15023), new ModbusServer("CH4", 15024) };
        /// <summary>
        /// Scanners keep their connected clients across Clear; a client drops out only when it has
        /// closed and Clients or Send notices.
        /// </summary>
        public readonly ScannerServer Scanner1 = new ScannerServer(15031);
        public readonly ScannerServer Scanner2 = new ScannerServer(15032);
        public readonly MesServer Mes = new MesServer(18080);

        public void Clear()
        {
            // Each server object is locked, as ModbusServer.Handle and SetFloat and
            // MesServer.Serve lock it. A request being answered therefore sees the tables either
            // before or after the reset, never halfway through it.
            foreach (ModbusServer server in new[] { Plc, Testers[0], Testers[1], Testers[2], Testers[3] })
            {
                lock (server)
                {
                    Array.Clear(server.Coils, 0, server.Coils.Length);
                    Array.Clear(server.Registers, 0, server.Registers.Length);
                }
            }
            lock (Mes)
            {
                Mes.CheckedIn.Clear();
                Mes.Results.Clear();
                Mes.Calls.Clear();
                Mes.Items.Clear();
            }
        }

        /// <summary>
        /// xUnit calls this once, after the last test of the collection, and it stops every
        /// listener.
        /// </summary>
        public void Dispose()
        {
            Plc.Dispose();
            Array.ForEach(Testers, t => t.Dispose());
            Scanner1.Dispose();
            Scanner2.Dispose();
            Mes.Dispose();
        }

        /// <summary>Pumps the message loop until done() holds, failing after the given seconds.</summary>
        public static void WaitFor(Func<bool> done, string what, int seconds = 10)
        {
            // The limit counts wall time, including the time done() and the pumped events take.
            // Because done() is tested before the limit, a condition that already holds returns at
            // once.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                // DoEvents runs the pending messages of this thread, where the tests show the
                // form, so its timers and invoked updates can fire. Without it, conditions that
                // wait on the form's UI could never come true while the loop spins.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// Classes marked [Collection("station")] share the one Hosts instance, and their tests do not
    /// run in parallel. The single listener on each fixed port requires that.
    /// </summary>
    [CollectionDefinition("station")]
    public class StationCollection : ICollectionFixture<Hosts>
    {
    }
}
