/*
 * Checks that ModbusTCP_28 turns two registers, written high word first by SetFloat, back into the
 * float. It also checks that the client links up again: the first server is disposed, which closes
 * its clients, and a second one on the same port must then be read within WaitFor's ten seconds.
 */
using System.Threading;
using StandIn;
using Xunit;
using static SLC1_N.Tests.Hosts;

namespace SLC1_N.Tests
{
    [Collection("station")]
    public class ModbusTCP_28Tests
    {
        [Fact]
        public void ReadsFloatsHighWordFirstAndReconnectsAfterTheLinkDrops()
        {
            var cts = new CancellationTokenSource();
            // The client is built before anything listens on 15029, a port no Hosts server uses.
            // The first WaitFor therefore also covers the time until it gets a link.
            var tester = new ModbusTCP_28("127.0.0.1:15029", cts.Token);
            using (var server = new ModbusServer("T", 15029))
            {
                server.SetFloat(21, 12.5f);
                server.SetFloat(38, -0.75f);
                // readFloatF2 gives two decimals (3.5f reads as "3.50"), while readFloat gives
                // "12.5" for 12.5f.
                WaitFor(() => tester.readFloatF2(38) == "-0.75", "the first link");
                Assert.Equal("12.5", tester.readFloat(21));
            }
            using (var server = new ModbusServer("T", 15029))
            {
                server.SetFloat(38, 3.5f);
                WaitFor(() => tester.readFloatF2(38) == "3.50", "the link again");
            }
            cts.Cancel();
        }
    }
}
