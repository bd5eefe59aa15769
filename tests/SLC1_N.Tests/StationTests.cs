using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using StandIn;
using Xunit;
using static SLC1_N.Tests.Hosts;

namespace SLC1_N.Tests
{
    /// <summary>
    /// Each test opens the real main window (its load reads this project's App.config) against the
    /// stand-ins, and drives it only through its controls and the hosts.
    /// </summary>
    [Collection("station")]
    public sealed class StationTests : IDisposable
    {
        private readonly Hosts hosts;
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own form.
        /// </summary>
        private readonly Form1 form = new Form1();

        public StationTests(Hosts hosts)
        {
            this.hosts = hosts;
            hosts.Clear();
            form.Show();
            // Send writes only to clients already accepted, so a code sent before the form
            // connects would be lost. The constructor therefore waits for one client on each
            // scanner, and Clients first drops connections that have closed.
            WaitFor(() => hosts.Scanner1.Clients == 1 && hosts.Scanner2.Clients == 1 && Text("lb_CH4_Status") == "待机", "the station to start");
        }

        /// <summary>
        /// Closing a form removes it from Application.OpenForms, so the loop walks a copy. It also
        /// closes dialogs a test left open, such as Form_Activate.
        /// </summary>
        public void Dispose()
        {
            // Under Mono a disabled form ignores Close, so it is enabled first.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                open.Enabled = true;
                open.Close();
            }
        }

        private T Get<T>(string name) where T : Control
        {
            // Searches all nested controls. A missing name throws IndexOutOfRangeException and a
            // control of another type throws InvalidCastException; either one fails the test.
            return (T)form.Controls.Find(name, true)[0];
        }

        private string Text(string name)
        {
            return Get<Control>(name).Text;
        }

        private static int Read(ModbusServer server, int register)
        {
            // Takes the same lock as ModbusServer.Handle, so the value is read between requests.
            lock (server) return server.Registers[register];
        }

        private void Scan(ScannerServer scanner, string code, string label)
        {
            scanner.Send(code);
            // Waiting on one label also shows which channel took the code. A scanner feeds two
            // channels: scanner 2 feeds CH2 and then CH4.
            WaitFor(() => Text(label) == code, code + " in " + label);
        }

        /// <summary>Runs one test on the tester of channel ch up to coil 2 dropping with the given result.</summary>
        private void Cycle(int ch, int result, float smallLeak)
        {
            // Registers 6 and 7 feed the progress bar's maximum, and register 41 picks the result
            // (1 gives OK, 2 NG and 0 neither, per the tests below). The floats fill the labels:
            // 48 the present pressure, 57 the test pressure, 35 the big leak and 38 the small
            // leak.
            ModbusServer tester = hosts.Testers[ch - 1];
            // One lock writes the integer registers and raises coil 2 together, so a request
            // answered meanwhile sees none or all of them.
            lock (tester)
            {
                tester.Registers[6] = 25;
                tester.Registers[7] = 35;
                tester.Registers[27] = 1;
                tester.Registers[28] = 2;
                tester.Registers[34] = 4;
                tester.Registers[41] = result;
                tester.Coils[2] = true;
            }
            tester.SetFloat(48, 101.5f);
            tester.SetFloat(57, 200.25f);
            tester.SetFloat(35, 0.5f);
            tester.SetFloat(38, smallLeak);
            // Waiting for 检测 shows the form has seen coil 2 high before it falls, and by then
            // every float is also in place for the form to read.
            WaitFor(() => Text($"lb_CH{ch}_Status") == "检测", "testing");
            lock (tester) tester.Coils[2] = false;
            // Standby again shows the form has finished with the drop, so callers can assert
            // straight after.
            WaitFor(() => Text($"lb_CH{ch}_Status") == "待机", "standby after the test");
        }

        [Fact]
        public void OnePartThroughCH1_ChecksInTestsOkAndReports()
        {
            Scan(hosts.Scanner1, "A000000001", "lb_CH1Code");
            // PLC register 10 belongs to CH1, as 11 belongs to CH2 and 13 to CH4 in the tests
            // below. A value of 10 releases the part, and the test expects it back at 0 once the
            // cycle ends.
            WaitFor(() => Text("lb_CH1MES_INstatus") == "PASS" && Read(hosts.Plc, 10) == 10, "check-in and release");

            // 2500.37 is the small leak: the label and the MES item are expected to show 2000,
            // while the CSV line keeps 2500.37.
            Cycle(1, 1, 2500.37f);

            Assert.Equal(new[] { "OK", "kPa", "mL/min", "101.50", "200.25", "0.50", "2000" },
                new[] { "lb_CH1_Result", "lb_CH1PUnit", "lb_CH1LUnit", "lb_CH1nowPressure", "lb_CH1_TestPressure", "lb_CH1BigLeak", "lb_CH1_SmallLeak" }.Select(Text));
            // Registers 6 and 7 (25 and 35) round half to even: 2 + 4, so Maximum is (6 + 1) * 10.
            ProgressBar bar = Get<ProgressBar>("pb_CH1progressBar");
            Assert.Equal(new[] { 70, 70 }, new[] { bar.Maximum, bar.Value });
            // One OK out of one part gives the rate 100.00%, with two decimals.
            Assert.Equal(new[] { "1", "1", "0", "100.00%" }, new[] { "lb_TotalNum", "lb_OKNum", "lb_NGNum", "lb_OKRate" }.Select(Text));
            DataGridViewRow row = Get<DataGridView>("DataGridView1").Rows.Cast<DataGridViewRow>().Last();
            // Skip(1) passes over the row's first cell, whose value is not checked, to compare
            // channel, code and result.
            Assert.Equal(new object[] { "CH1", "A000000001", "OK" }, row.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
            // The CSV is named after today's date under Data in the base directory. Only its last
            // line is checked, so earlier lines from the same day do not matter.
            string csv = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", DateTime.Now.ToString("yyyy-MM-dd") + ".csv");
            Assert.EndsWith(",CH1,A000000001,OK,200.25,2500.37", File.ReadAllLines(csv).Last());
            Assert.Equal(0, Read(hosts.Plc, 10));
            Assert.Equal("", Text("lb_CH1Code"));
            Assert.Equal("PASS", Text("lb_CH1MES_OUTstatus"));
            lock (hosts.Mes)
            {
                Assert.Equal("OK", hosts.Mes.Results["A000000001"]);
                // Single holds because Clear emptied Items before the test, so exactly one
                // AutoSubmitTestItem call was stored.
                Assert.Contains("\"itemname\":\"CH1_Ant7_L\"", hosts.Mes.Items.Single());
                Assert.Contains("\"Testvalue1\":\"2000\"", hosts.Mes.Items.Single());
            }
        }

        [Fact]
        public void NgIsCountedAndAnUnknownResultGoesBackToStandby()
        {
            Cycle(4, 2, 3.5f);
            Assert.Equal("NG", Text("lb_CH4_Result"));
            Assert.Equal(new[] { "1", "0", "1", "0.00%" }, new[] { "lb_TotalNum", "lb_OKNum", "lb_NGNum", "lb_OKRate" }.Select(Text));
            // CH4's rows are expected in DataGridView2, with the result in cell 3.
            Assert.Equal("NG", Get<DataGridView>("DataGridView2").Rows[0].Cells[3].Value);
            Assert.Equal(0, Read(hosts.Plc, 13));
            // No code was scanned, so the stand-in refuses the check-out.
            Assert.Equal("NG", Text("lb_CH4MES_OUTstatus"));
            // Messages of CH4 are expected in tb_CH2MainMessage, as those of CH3 appear in
            // tb_CH1MainMessage in the length test.
            Assert.StartsWith("CH4 出站NG:", Text("tb_CH2MainMessage"));

            // Result 0 is neither OK nor NG: the result label empties, the bar drops to 0, and
            // neither the total nor the grid grows.
            Cycle(4, 0, 3.5f);
            Assert.Equal("", Text("lb_CH4_Result"));
            Assert.Equal(0, Get<ProgressBar>("pb_CH4progressBar").Value);
            Assert.Equal("1", Text("lb_TotalNum"));
            Assert.Single(Get<DataGridView>("DataGridView2").Rows.Cast<DataGridViewRow>());
        }

        [Fact]
        public void StartAndResetButtonsWriteCoilsZeroAndOne()
        {
            // Testers[1] is CH2's tester. Its coils were cleared by the constructor, so the waits
            // can only succeed on writes made by the buttons.
            ModbusServer tester = hosts.Testers[1];
            Get<Button>("bt_CH2Start").PerformClick();
            WaitFor(() => { lock (tester) return tester.Coils[0]; }, "coil 0");
            WaitFor(() => Text("lb_CH2_Status") == "准备", "prepare");
            Get<Button>("bt_CH2Reset").PerformClick();
            WaitFor(() => { lock (tester) return tester.Coils[1]; }, "coil 1");
            WaitFor(() => Text("lb_CH2_Status") == "待机", "standby");
        }

        [Fact]
        public void ScannedCodesAreCheckedInOrRefused()
        {
            lock (hosts.Mes) hosts.Mes.Results["B0000OK002"] = "OK";
            lock (hosts.Plc) hosts.Plc.Registers[13] = 99;

            Scan(hosts.Scanner2, "B000000001", "lb_CH2Code");
            WaitFor(() => Text("lb_CH2MES_INstatus") == "PASS" && Read(hosts.Plc, 11) == 10, "CH2 released");
            // CH2 holds a code, so the next code of scanner 2 goes to CH4; it already passed here,
            // and the OK inside the code that the refusal names does not pass it.
            Scan(hosts.Scanner2, "B0000OK002", "lb_CH4Code");
            WaitFor(() => Text("lb_CH4MES_INstatus") == "NG" && Read(hosts.Plc, 13) == 0, "CH4 blocked");
            Assert.StartsWith("CH4 入站NG:", Text("tb_CH2MainMessage"));
        }

        [Fact]
        public void WrongLengthAndRepeatedCodesAreRejectedWithoutMes()
        {
            // The limit of 8 is set for CH3 only, and CH1 still takes the 10-character code.
            Get<TextBox>("tb_CH3codeLeng").Text = "8";
            Scan(hosts.Scanner1, "C000000001", "lb_CH1Code");
            WaitFor(() => Text("lb_CH1MES_INstatus") == "PASS", "CH1 check-in");

            // CH1 now holds a code, so this one is meant for CH3 and meets its limit: 10
            // characters against 8 gives the message.
            hosts.Scanner1.Send("C000000002");
            WaitFor(() => Text("tb_CH1MainMessage") == "[CH3]当前条码长度10,限定8", "the length message");
            Get<TextBox>("tb_CH3codeLeng").Text = "10";
            // With the limit back at 10, the repeat of CH1's code is refused as a duplicate.
            hosts.Scanner1.Send("C000000001");
            WaitFor(() => Text("tb_CH1MainMessage") == "[CH3]当前条码重复", "the repeat message");

            Assert.Equal("", Text("lb_CH3Code"));
            // Only CH1's check-in reached MES, so both refusals happened without any MES call.
            lock (hosts.Mes) Assert.Equal(new[] { "AutoVerificationTestSN C000000001" }, hosts.Mes.Calls);
        }

        [Fact]
        public void CodeLengthBoxSetsTheScannersLength()
        {
            // A box text that is not a number comes first, and the test then expects 12 to apply.
            Get<TextBox>("tb_CH2codeLeng").Text = "1a";
            Get<TextBox>("tb_CH2codeLeng").Text = "12";
            // This 10-character code must be dropped under the limit of 12: the 12-character code
            // has to land in CH2, and CH4 must stay empty.
            hosts.Scanner2.Send("D000000001");
            Scan(hosts.Scanner2, "D00000000002", "lb_CH2Code");
            Assert.Equal("", Text("lb_CH4Code"));
        }

        [Fact]
        public void TestButtonCountsEveryTenthPressAsNg()
        {
            // Eleven presses are expected to give 2 NG and 9 OK; 9 of 11 is 0.81818, shown as
            // 81.82%.
            for (int i = 0; i < 11; i++)
            {
                Get<Button>("bt_test").PerformClick();
            }
            Assert.Equal(new[] { "11", "9", "2", "81.82%" }, new[] { "lb_TotalNum", "lb_OKNum", "lb_NGNum", "lb_OKRate" }.Select(Text));
        }

        [Fact]
        public void MessageBoxesClearAfterTheTimer()
        {
            Get<TextBox>("tb_CH1MainMessage").Text = "left";
            Get<TextBox>("tb_CH2MainMessage").Text = "right";
            // The boxes are expected to empty within WaitFor's default ten seconds.
            WaitFor(() => Text("tb_CH1MainMessage") == "" && Text("tb_CH2MainMessage") == "", "both boxes cleared");
        }

        [Fact]
        public void WithoutActivationTheWindowIsDisabledAndCodesAreRefused()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation.ini"));
            // Deleting the file takes the activation away, and this wait allows 70 seconds for the
            // dialog instead of the default ten.
            WaitFor(() => Application.OpenForms.OfType<Form_Activate>().Any(), "the activation dialog", 70);
            Assert.False(form.Enabled);
            Form_Activate dialog = Application.OpenForms.OfType<Form_Activate>().Single();
            dialog.Controls.Find("tb_ActivateCode", true)[0].Text = "ANY-CODE-1234";
            ((Button)dialog.Controls.Find("bt_Activate", true)[0]).PerformClick();
            Assert.Equal("激活码无效", dialog.Controls.Find("lb_ActivateMessage", true)[0].Text);
            Assert.False(form.Enabled);
            // ReadAllText requires the file to exist again, and it must not record status=True
            // after the refused code.
            Assert.DoesNotContain("status=True", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation.ini")));
        }
    }
}
