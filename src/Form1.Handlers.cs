/*
 * Handles barcode intake, the MES round trips and the PLC handshake for four test channels on a
 * WinForms station. A code put into a channel label, typed or placed there by Saoma_CodeReceived,
 * raises that label's TextChanged handler. The handler checks the code's length and that no other
 * channel holds the same code. With MESswitch on, it runs ruzhan on a pool thread and writes 10
 * (pass) or 0 (NG) to the channel's PLC register under plcLock; with MESswitch off it writes 10 at
 * once. chuzhan and UpdateItems send results and test items through the same HttpPostWebService
 * overloads, and every MES call judges the reply with one word regex. Worker threads reach
 * controls only through SetLabelText and SetUITextBox, which marshal with Invoke; timers clear
 * messages, reconnect scanners, show the clock and check activation expiry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sunny.UI;
using EasyModbus;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Net;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using System.Data.Odbc;

namespace SLC1_N
{
    public partial class Form1 : Form
    {
        #region 测试用工具

        /// <summary>
        /// Test button that feeds the production counters without a real part, then refreshes the
        /// totals on screen.
        /// </summary>
        private void bt_test_Click(object sender, EventArgs e)
        {
            // testClickCount counts presses: with % 10 == 1, the 1st, 11th and 21st presses record
            // NG and every other press records OK.
            testClickCount++;
            if (testClickCount%10==1)
            {
                m_production.AddNG();
            }
            else
            {
                m_production.AddOK();
            }
            // UploadProductionData only sets the four total labels from m_production's current
            // figures; nothing is sent anywhere.
            UploadProductionData(m_production.GetTotal(), m_production.GetOK(), m_production.GetNG(), m_production.GetOKRate());

        }
        #endregion

        #region CH1

        /// <summary>
        /// Runs on every change of CH1's code label, including the clearing done further down,
        /// which the empty-text guard then ignores.
        /// </summary>
        private void lb_CH1Code_TextChanged(object sender, EventArgs e)
        {
            if (!lb_CH1Code.Text.IsNullOrEmpty())
            {
                // The length is compared as text: a 12-character code passes with " 12 " (trimmed
                // to "12") but not with "012", and a box that holds no number never matches.
                bool codenum = lb_CH1Code.Text.Length.ToString() == tb_CH1codeLeng.Text.Trim();
                // The code is refused when any other channel currently shows the same code, so one
                // part cannot be loaded in two channels at once; an empty label never matches,
                // because this one is not empty.
                bool lianxu = ((lb_CH1Code.Text != lb_CH2Code.Text) && (lb_CH1Code.Text != lb_CH3Code.Text) && (lb_CH1Code.Text != lb_CH4Code.Text));
                if (codenum & lianxu)
                {
                    Console.WriteLine("CH1Code_TextChanged()");

                    // With MES on, the inbound check runs on a pool thread so that the HTTP wait,
                    // bounded by the request timeouts, does not freeze the UI.
                    if (MESswitch)
                    {
                        // The code is copied before Task.Run because the label can change or be
                        // cleared while the request is still pending.
                        string code = lb_CH1Code.Text;
                        Task.Run(() =>
                        {
                            // A failed HTTP call comes back as an empty string, which the regex in
                            // ruzhan judges NG, so the PLC gets 0.
                            var rt1 = ruzhan(1, code);
                            if (rt1.result)
                            {
                                SetLabelText(lb_CH1MES_INstatus, "PASS", Color.Green);
                                // Connected is tested before taking the lock; plcLock keeps this
                                // write from interleaving with other PLC traffic guarded by the
                                // same lock.
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            // CH1's handshake register is 10, and CH2 to CH4 use
                                            // 11 to 13; 10 is written on an MES pass and 0 on NG.
                                            HCPLC_client.WriteSingleRegister(10, 10);
                                            selnoviaLog.Instance.Info("CH1入站 PLC写入10");
                                        }
                                        catch (Exception exx)
                                        {
                                            // A failed write is only logged: the label already
                                            // shows PASS and no retry follows.
                                            selnoviaLog.Instance.Error("CH1入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SetLabelText(lb_CH1MES_INstatus, "NG", Color.Red);
                                // The MES reply body follows the NG text, so the operator sees the
                                // server's reason.
                                SetUITextBox(tb_CH1MainMessage, "CH1 入站NG:" + rt1.data);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            HCPLC_client.WriteSingleRegister(10, 0);
                                            selnoviaLog.Instance.Info("CH1入站 PLC写入0");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH1入站 PLC写入0异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            // Clears the outbound status left from the previous part once the
                            // inbound result is known, on either branch.
                            SetLabelText(lb_CH1MES_OUTstatus, "");
                        });
                    }
                    else
                    {
                        // MES off: every accepted code releases the PLC with 10 straight from the
                        // UI thread, which holds plcLock for the write.
                        if (HCPLC_client.Connected)
                        {
                            lock (plcLock)
                            {
                                try
                                {
                                    HCPLC_client.WriteSingleRegister(10, 10);
                                    selnoviaLog.Instance.Info("CH1入站 PLC写入10");
                                }
                                catch (Exception exx)
                                {
                                    selnoviaLog.Instance.Error("CH1入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The length is reported first, so a code that fails both checks only shows
                    // the length message.
                    if (!codenum)
                        SetUITextBox(tb_CH1MainMessage, string.Format("[CH1]当前条码长度{0},限定{1}", lb_CH1Code.Text.Length, tb_CH1codeLeng.Text));
                    else if (!lianxu)
                        SetUITextBox(tb_CH1MainMessage, "[CH1]当前条码重复");
                    // Clearing frees the channel for the next scan; the change re-enters this
                    // handler, which stops at the empty-text guard.
                    lb_CH1Code.Text = "";
                }
            }
        }

        /// <summary>
        /// Start sets CH1's workstation state to 0 and Reset sets it to 1; each channel below has
        /// the same pair of buttons.
        /// </summary>
        private void bt_CH1Start_Click(object sender, EventArgs e)
        {
            ch1workstation = 0;
        }

        private void bt_CH1Reset_Click(object sender, EventArgs e)
        {
            ch1workstation = 1;
        }

        #endregion

        #region CH2

        /// <summary>
        /// Same flow as CH1 for CH2: register 11, status labels lb_CH2MES_*, and messages in
        /// tb_CH2MainMessage.
        /// </summary>
        private void CH2Code_TextChanged(object sender, EventArgs e)
        {
            if (!lb_CH2Code.Text.IsNullOrEmpty())
            {
                bool codenum = lb_CH2Code.Text.Length.ToString() == tb_CH2codeLeng.Text.Trim();
                // CH2's code must differ from CH1, CH3 and CH4's current codes.
                bool lianxu = ((lb_CH2Code.Text != lb_CH1Code.Text) && (lb_CH2Code.Text != lb_CH3Code.Text) && (lb_CH2Code.Text != lb_CH4Code.Text));
                if (codenum & lianxu)
                {
                    Console.WriteLine("CH2Code_TextChanged()");

                    if (MESswitch)
                    {
                        string code = lb_CH2Code.Text;
                        Task.Run(() =>
                        {
                            var rt1 = ruzhan(2, code);
                            if (rt1.result)
                            {
                                SetLabelText(lb_CH2MES_INstatus, "PASS", Color.Green);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            // Register 11 is CH2's handshake: 10 on pass, 0 on NG
                                            // below.
                                            HCPLC_client.WriteSingleRegister(11, 10);
                                            selnoviaLog.Instance.Info("CH2入站 PLC写入10");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH2入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SetLabelText(lb_CH2MES_INstatus, "NG", Color.Red);
                                SetUITextBox(tb_CH2MainMessage, "CH2 入站NG:" + rt1.data);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            HCPLC_client.WriteSingleRegister(11, 0);
                                            selnoviaLog.Instance.Info("CH2入站 PLC写入0");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH2入站 PLC写入0异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            SetLabelText(lb_CH2MES_OUTstatus, "");
                        });
                    }
                    else
                    {
                        // MES off: CH2 is released with 10 at once on the UI thread.
                        if (HCPLC_client.Connected)
                        {
                            lock (plcLock)
                            {
                                try
                                {
                                    HCPLC_client.WriteSingleRegister(11, 10);
                                    selnoviaLog.Instance.Info("CH2入站 PLC写入10");
                                }
                                catch (Exception exx)
                                {
                                    selnoviaLog.Instance.Error("CH2入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!codenum)
                        SetUITextBox(tb_CH2MainMessage, string.Format("[CH2]当前条码长度{0},限定{1}", lb_CH2Code.Text.Length, tb_CH2codeLeng.Text));
                    else if (!lianxu)
                        SetUITextBox(tb_CH2MainMessage, "[CH2]当前条码重复");
                    // Clearing re-enters this handler, which stops at the empty-text guard.
                    lb_CH2Code.Text = "";
                }
            }
        }

        private void bt_CH2Start_Click(object sender, EventArgs e)
        {
            ch2workstation = 0;
        }

        private void bt_CH2Reset_Click(object sender, EventArgs e)
        {
            ch2workstation = 1;
        }

        #endregion

        #region CH3

        /// <summary>
        /// Same flow as CH1 for CH3 with register 12; CH3's messages go to tb_CH1MainMessage, the
        /// box CH1 also uses, matching the side grouping in Display.
        /// </summary>
        private void lb_CH3Code_TextChanged(object sender, EventArgs e)
        {
            if (!lb_CH3Code.Text.IsNullOrEmpty())
            {
                bool codenum = lb_CH3Code.Text.Length.ToString() == tb_CH3codeLeng.Text.Trim();
                bool lianxu = ((lb_CH3Code.Text != lb_CH1Code.Text) && (lb_CH3Code.Text != lb_CH2Code.Text) && (lb_CH3Code.Text != lb_CH4Code.Text));
                if (codenum & lianxu)
                {
                    Console.WriteLine("CH3Code_TextChanged()");

                    if (MESswitch)
                    {
                        string code = lb_CH3Code.Text;
                        Task.Run(() =>
                        {
                            var rt1 = ruzhan(3, code);
                            if (rt1.result)
                            {
                                SetLabelText(lb_CH3MES_INstatus, "PASS", Color.Green);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            // Register 12 is CH3's handshake: 10 on pass, 0 on NG
                                            // below.
                                            HCPLC_client.WriteSingleRegister(12, 10);
                                            selnoviaLog.Instance.Info("CH3入站 PLC写入10");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH3入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SetLabelText(lb_CH3MES_INstatus, "NG", Color.Red);
                                // The NG reason appears in CH1's message box, prefixed with "CH3"
                                // to tell the channels apart.
                                SetUITextBox(tb_CH1MainMessage, "CH3 入站NG:" + rt1.data);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            HCPLC_client.WriteSingleRegister(12, 0);
                                            selnoviaLog.Instance.Info("CH3入站 PLC写入0");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH3入站 PLC写入0异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            SetLabelText(lb_CH3MES_OUTstatus, "");
                        });
                    }
                    else
                    {
                        if (HCPLC_client.Connected)
                        {
                            lock (plcLock)
                            {
                                try
                                {
                                    HCPLC_client.WriteSingleRegister(12, 10);
                                    selnoviaLog.Instance.Info("CH3入站 PLC写入10");
                                }
                                catch (Exception exx)
                                {
                                    selnoviaLog.Instance.Error("CH3入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Length and duplicate messages for CH3 also land in tb_CH1MainMessage.
                    if (!codenum)
                        SetUITextBox(tb_CH1MainMessage, string.Format("[CH3]当前条码长度{0},限定{1}", lb_CH3Code.Text.Length, tb_CH3codeLeng.Text));
                    else if (!lianxu)
                        SetUITextBox(tb_CH1MainMessage, "[CH3]当前条码重复");
                    lb_CH3Code.Text = "";
                }
            }
        }

        private void bt_CH3Start_Click(object sender, EventArgs e)
        {
            ch3workstation = 0;
        }

        private void bt_CH3Reset_Click(object sender, EventArgs e)
        {
            ch3workstation = 1;
        }

        #endregion

        #region CH4

        /// <summary>
        /// Same flow as CH1 for CH4 with register 13; CH4's messages go to tb_CH2MainMessage,
        /// shared with CH2.
        /// </summary>
        private void lb_CH4Code_TextChanged(object sender, EventArgs e)
        {
            if (!lb_CH4Code.Text.IsNullOrEmpty())
            {
                bool codenum = lb_CH4Code.Text.Length.ToString() == tb_CH4codeLeng.Text.Trim();
                bool lianxu = ((lb_CH4Code.Text != lb_CH1Code.Text) && (lb_CH4Code.Text != lb_CH2Code.Text) && (lb_CH4Code.Text != lb_CH3Code.Text));
                if (codenum & lianxu)
                {
                    Console.WriteLine("CH4Code_TextChanged()");

                    if (MESswitch)
                    {
                        string code = lb_CH4Code.Text;
                        Task.Run(() =>
                        {
                            var rt1 = ruzhan(4, code);
                            if (rt1.result)
                            {
                                SetLabelText(lb_CH4MES_INstatus, "PASS", Color.Green);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            // Register 13 is CH4's handshake: 10 on pass, 0 on NG
                                            // below.
                                            HCPLC_client.WriteSingleRegister(13, 10);
                                            selnoviaLog.Instance.Info("CH4入站 PLC写入10");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH4入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SetLabelText(lb_CH4MES_INstatus, "NG", Color.Red);
                                // The NG reason appears in CH2's message box, prefixed with "CH4".
                                SetUITextBox(tb_CH2MainMessage, "CH4 入站NG:" + rt1.data);
                                if (HCPLC_client.Connected)
                                {
                                    lock (plcLock)
                                    {
                                        try
                                        {
                                            HCPLC_client.WriteSingleRegister(13, 0);
                                            selnoviaLog.Instance.Info("CH4入站 PLC写入0");
                                        }
                                        catch (Exception exx)
                                        {
                                            selnoviaLog.Instance.Error("CH4入站 PLC写入0异常 ,行号" + exx.StackTrace + " ", exx);
                                        }
                                    }
                                }
                            }
                            SetLabelText(lb_CH4MES_OUTstatus, "");
                        });
                    }
                    else
                    {
                        if (HCPLC_client.Connected)
                        {
                            lock (plcLock)
                            {
                                try
                                {
                                    HCPLC_client.WriteSingleRegister(13, 10);
                                    selnoviaLog.Instance.Info("CH4入站 PLC写入10");
                                }
                                catch (Exception exx)
                                {
                                    selnoviaLog.Instance.Error("CH4入站 PLC写入10异常 ,行号" + exx.StackTrace + " ", exx);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!codenum)
                        SetUITextBox(tb_CH2MainMessage, string.Format("[CH4]当前条码长度{0},限定{1}", lb_CH4Code.Text.Length, tb_CH4codeLeng.Text));
                    else if (!lianxu)
                        SetUITextBox(tb_CH2MainMessage, "[CH4]当前条码重复");
                    // Clearing re-enters this handler, which stops at the empty-text guard.
                    lb_CH4Code.Text = "";
                }
            }
        }

        private void bt_CH4Start_Click(object sender, EventArgs e)
        {
            ch4workstation = 0;
        }

        private void bt_CH4Reset_Click(object sender, EventArgs e)
        {
            ch4workstation = 1;
        }

        #endregion


        #region 去掉上方主界面信息

        /// <summary>
        /// Each change restarts timer_ClearMainMessage, so messages stay up one full interval after
        /// the latest change in either box.
        /// </summary>
        private void tb_CH1MainMessage_TextChanged(object sender, EventArgs e)
        {
            timer_ClearMainMessage.Stop();
            timer_ClearMainMessage.Start();
        }

        private void tb_CH2MainMessage_TextChanged(object sender, EventArgs e)
        {
            timer_ClearMainMessage.Stop();
            timer_ClearMainMessage.Start();
        }

        /// <summary>
        /// Stopping first makes each run fire once; both boxes are cleared together, whichever one
        /// changed.
        /// </summary>
        private void timer_ClearMainMessage_Tick(object sender, EventArgs e)
        {
            timer_ClearMainMessage.Stop();
            tb_CH1MainMessage.Clear();
            tb_CH2MainMessage.Clear();
        }

        #endregion

        #region 界面更新

        /// <summary>
        /// Callable from any thread: off the UI thread it re-invokes itself through Invoke, which
        /// blocks the caller until the UI thread has set the text.
        /// </summary>
        public void SetLabelText(Label label, string text)
        {
            if (label.InvokeRequired)
            {
                label.Invoke(new Action<Label, string>(SetLabelText), label, text);
                return;
            }
            label.Text = text;
        }

        /// <summary>
        /// Same marshalling as the two-argument overload, and it also sets the text colour.
        /// </summary>
        public void SetLabelText(Label label, string text, Color color)
        {
            if (label.InvokeRequired)
            {
                label.Invoke(new Action<Label, string, Color>(SetLabelText), label, text, color);
                return;
            }
            label.Text = text;
            label.ForeColor = color;
        }

        /// <summary>
        /// Same Invoke pattern for Sunny.UI text boxes, so worker threads can post messages.
        /// </summary>
        public void SetUITextBox(UITextBox textBox, string text)
        {
            if (textBox.InvokeRequired)
            {
                textBox.Invoke(new Action<UITextBox, string>(SetUITextBox), textBox, text);
                return;
            }
            textBox.Text = text;
        }

        /// <summary>
        /// Pressure unit codes: 0 Pa, 1 kPa, 2 MPa, 3 bar, 4 psi. Another code is shown as the number.
        /// </summary>
        private void SetPUnit(int ch, int code)
        {
            // ch is 1-based and must be 1 to 4, or the labels lookup throws
            // IndexOutOfRangeException; ch 2 with code 1 sets lb_CH2PUnit to "kPa".
            string[] units = { "Pa", "kPa", "MPa", "bar", "psi" };
            Label[] labels = { lb_CH1PUnit, lb_CH2PUnit, lb_CH3PUnit, lb_CH4PUnit };
            SetLabelText(labels[ch - 1], code >= 0 && code < units.Length ? units[code] : code.ToString());
        }

        /// <summary>
        /// Leak unit codes: 0 Pa, 1 Pa/s, 2 mL/min, 3 mL/s. Another code is shown as the number.
        /// </summary>
        private void SetLUnit(int ch, int code)
        {
            // Same indexing as SetPUnit: ch 4 with code 2 sets lb_CH4LUnit to "mL/min".
            string[] units = { "Pa", "Pa/s", "mL/min", "mL/s" };
            Label[] labels = { lb_CH1LUnit, lb_CH2LUnit, lb_CH3LUnit, lb_CH4LUnit };
            SetLabelText(labels[ch - 1], code >= 0 && code < units.Length ? units[code] : code.ToString());
        }

        /// <summary>
        /// Adds the result to the grid of the channel's side: CH1/CH3 DataGridView1, CH2/CH4
        /// DataGridView2.
        /// </summary>
        private void Display(int CH, bool pass, string code)
        {
            // CH 3 gives 3 % 2 == 1, so its row goes to DataGridView1. Rows are added without
            // Invoke, so this has to run on the UI thread.
            UIDataGridView grid = CH % 2 == 1 ? DataGridView1 : DataGridView2;
            // Columns in order: timestamp, channel name such as "CH3", code, and OK or NG.
            grid.Rows.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "CH" + CH, code, pass ? "OK" : "NG");
        }

        /// <summary>
        /// Appends the result to Data\yyyy-MM-dd.csv beside the program, with a header in a new file.
        /// </summary>
        private void CreateFile(int CH, bool pass, string code)
        {
            // clients[CH - 1] picks the channel's Modbus client, so CH must be 1 to 4.
            ModbusTCP_28[] clients = { LL28CH1client, LL28CH2client, LL28CH3client, LL28CH4client };
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            // The file name comes from the current day, so each new day starts a new file with its
            // own header.
            string path = Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".csv");
            // The fifth and sixth columns are readFloatF2(57) and readFloatF2(38) in the header's
            // order; both reads finish before the lock is taken, so the Modbus wait is not held
            // under fileLock.
            string line = string.Join(",", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "CH" + CH, code, pass ? "OK" : "NG",
                clients[CH - 1].readFloatF2(57), clients[CH - 1].readFloatF2(38));
            // fileLock turns the exists check and both appends into one step, so two channels
            // finishing together cannot both write a header or interleave their lines.
            lock (fileLock)
            {
                // CreateDirectory does nothing when Data already exists.
                Directory.CreateDirectory(dir);
                if (!File.Exists(path))
                {
                    File.AppendAllText(path, "时间,通道,条码,结果,测试压力,小泄漏" + Environment.NewLine, Encoding.UTF8);
                }
                File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Shows the production figures on the main window.
        /// </summary>
        private void UploadProductionData(int total, int ok, int ng, double rate)
        {
            // Every label goes through SetLabelText, so this can be called from worker threads.
            SetLabelText(lb_TotalNum, total.ToString());
            SetLabelText(lb_OKNum, ok.ToString());
            SetLabelText(lb_NGNum, ng.ToString());
            // rate is printed as given, with two decimals and a percent sign: 95.456 shows
            // "95.46%", and a fraction such as 0.95 would show "0.95%".
            SetLabelText(lb_OKRate, rate.ToString("F2") + "%");
        }

        #endregion

        private void tb_CH1codeLeng_TextChanged(object sender, EventArgs e)
        {
            // The length is passed on only when TCP scanning is on and scanner 1 exists; an empty
            // box leaves the scanner's length as it was.
            if (tcpSaoma_Enabled && saomaClient1 != null && !tb_CH1codeLeng.Text.IsNullOrEmpty() && int.TryParse(tb_CH1codeLeng.Text, out int codeLength))
            {
                // A text that is not a number, such as "1a", keeps the scanner's length as it was.
                saomaClient1.codeLength = codeLength;
            }
        }

        /// <summary>
        /// Scanner 2 takes CH2's length under the same conditions as scanner 1.
        /// </summary>
        private void tb_CH2codeLeng_TextChanged(object sender, EventArgs e)
        {
            if (tcpSaoma_Enabled && saomaClient2 != null && !tb_CH2codeLeng.Text.IsNullOrEmpty() && int.TryParse(tb_CH2codeLeng.Text, out int codeLength))
            {
                saomaClient2.codeLength = codeLength;
            }
        }

        /// <summary>
        /// Periodic reconnect: each tick tries both scanners, and Slot_SaomaStart returns at once
        /// for any scanner that is still connected.
        /// </summary>
        private void timer_SaomaStart_Tick(object sender, EventArgs e)
        {
            Slot_SaomaStart(1, false);
            Slot_SaomaStart(2, false);
        }

        /// <summary>
        /// Connects scanner index when it is not connected, or always when restart is set.
        /// </summary>
        private void Slot_SaomaStart(int index, bool restart)
        {
            // Any index other than 1 selects scanner 2.
            SaomaClient saomaClient = index == 1 ? saomaClient1 : saomaClient2;
            if (saomaClient.Connected && !restart)
            {
                return;
            }
            try
            {
                saomaClient.Connect();
                mxlLog.Instance.Info($"扫码枪{index}连接成功");
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed; the next timer tick tries again.
                mxlLog.Instance.Info($"扫码枪{index}未连接: {ex.Message}");
            }
        }

        /// <summary>
        /// Puts a scanned code in the first empty code label of the scanner's side (scanner 1: CH1
        /// then CH3; scanner 2: CH2 then CH4).
        /// </summary>
        private void Saoma_CodeReceived(Label first, Label second, string code)
        {
            // Filling a label raises its TextChanged handler, which checks the length and
            // duplicates; a rejected code is cleared there, which frees the label for the next
            // scan.
            if (first.Text.IsNullOrEmpty())
            {
                SetLabelText(first, code);
            }
            else if (second.Text.IsNullOrEmpty())
            {
                SetLabelText(second, code);
            }
            else
            {
                // With both labels taken, the code is dropped and only logged, so a label has to
                // be cleared before that side can take another part.
                mxlLog.Instance.Info($"条码{code}没有空闲通道, 丢弃");
            }
        }

        private void timer_nowTime_Tick(object sender, EventArgs e)
        {
            // Shows the time of day with seconds, refreshed on each tick.
            lb_NowTime.Text = DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Returns the first IPv4 address in the DNS order for this host, so on a machine with
        /// several adapters the one reported to MES depends on that order.
        /// </summary>
        private string GetLocalIPv4()
        {
            // 获取本机所有可用的网络接口
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                // 判断是否为 IPv4 地址
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // The MES methods call this outside HttpPostWebService's try, so this exception
            // reaches their callers.
            throw new Exception("No IPv4 address found.");
        }

        #region MES入站

        /// <summary>
        /// Builds the SN verification request from the configured MES fields, this machine's name
        /// and address, and the current time as intime.
        /// </summary>
        private RtValue ruzhan(int CH, string code, string mode = null)
        {
            RtValue rt = new RtValue(false, "##");
            DataUp.SNVerification _info = new DataUp.SNVerification();
            _info.barcode = code;
            _info.partno = mes_partno;
            _info.station = mes_station;
            _info.workorder = mes_workorder;
            _info.equipmentno = mes_equipmentno;
            _info.computerName = Environment.MachineName;
            _info.computerIP = GetLocalIPv4();
            _info.intime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Blocks for the HTTP round trip, bounded by the request timeouts; the TextChanged
            // handlers call this inside Task.Run.
            var _strvalue = HttpPostWebService(_info, "AutoVerificationTestSN");
            Console.WriteLine("AutoVerificationTestSN 返回 result:" + _strvalue);
            // A response passes when it holds OK, TRUE or PASS in upper or lower case as a word of
            // its own, not inside a longer run of letters and digits such as a code ("B0OK02"). A
            // body that mentions one of these words on its own inside an error text also passes.
            // Mixed case such as "Ok" does not pass, and an empty string from a failed call counts
            // as NG.
            if (
                Regex.IsMatch(_strvalue, "(?<![A-Za-z0-9])(OK|ok|TRUE|true|PASS|pass)(?![A-Za-z0-9])")
                )
            {
                rt.result = true;
                rt.data = _strvalue;
            }
            else
            {
                rt.result = false;
                rt.data = _strvalue;
            }
            return rt;
        }
        #endregion
        #region MES出站
        /// <summary>
        /// Sends the overall result: faildescribe is "1" on a pass, and otherwise the given error,
        /// which may be null.
        /// </summary>
        private RtValue chuzhan(int CH, string code, bool result, string error = null)
        {
            RtValue rt = new RtValue(false, "##");
            DataUp.SubmitTestResults info2 = new DataUp.SubmitTestResults();
            info2.barcode = code;
            info2.partno = mes_partno;
            info2.station = mes_station;
            info2.workorder = mes_workorder;
            info2.equipmentno = mes_equipmentno;
            info2.fixturecode = mes_fixturecode;
            info2.computerName = Environment.MachineName;
            info2.computerIP = GetLocalIPv4();
            // Both duration fields are sent as the fixed text "1".
            info2.bootdurationm = "1";
            info2.downduration = "1";
            info2.result = result ? "OK" : "NG";
            info2.faildescribe = result ? "1" : error;
            info2.outtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var _strvalue2 = HttpPostWebService(info2, "AutoSubmitTestResults");
            Console.WriteLine("AutoSubmitTestResults 返回 result:" + _strvalue2);
            // A passing reply chains on to UpdateItems, and the caller gets its RtValue, so a pass
            // here still comes back false if the item upload fails; a failing reply returns this
            // call's own body.
            if (
                Regex.IsMatch(_strvalue2, "(?<![A-Za-z0-9])(OK|ok|TRUE|true|PASS|pass)(?![A-Za-z0-9])")
                )
            {
                rt.result = true;
                rt.data = _strvalue2;
                return UpdateItems(CH, code, result);
            }
            else
            {
                rt.result = false;
                rt.data = _strvalue2;
                return rt;
            }
        }

        #endregion

        /// <summary>
        /// Gives the time min minutes before now: at 10:30:00 with min 15 it returns 10:15:00 of
        /// that day, and a negative min gives a later time.
        /// </summary>
        public string GetStartTime(int min)
        {
            return DateTime.Now.AddMinutes(-min).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Uploads one test item for channel CH, with the limits and the measured value read from
        /// that channel's Modbus client and the times from its TestTime.
        /// </summary>
        private RtValue UpdateItems(int CH, string code, bool result, string mode = null)
        {
            RtValue rt = new RtValue(false, "##");
            TestTime tt;
            string upper = "";
            string down = "";
            string testvalue = "";
            switch (CH)
            {
                case 1:
                    tt = CH1TestTime;
                    // The upper and lower limits come from readFloat at 21 and 23, and the
                    // measured value from readFloatF2 at 38; each channel repeats this with its
                    // own client.
                    upper = LL28CH1client.readFloat(21);
                    down = LL28CH1client.readFloat(23);
                    testvalue = LL28CH1client.readFloatF2(38);
                    // Values above 2000 are capped: "2345.67" is sent as "2000", while "1999.90"
                    // passes through unchanged.
                    if (testvalue.ToDouble() > 2000)
                    {
                        testvalue = "2000";
                    }
                    break;
                case 2:
                    tt = CH2TestTime;
                    upper = LL28CH2client.readFloat(21);
                    down = LL28CH2client.readFloat(23);
                    testvalue = LL28CH2client.readFloatF2(38);
                    if (testvalue.ToDouble() > 2000)
                    {
                        testvalue = "2000";
                    }
                    break;
                case 3:
                    tt = CH3TestTime;
                    upper = LL28CH3client.readFloat(21);
                    down = LL28CH3client.readFloat(23);
                    testvalue = LL28CH3client.readFloatF2(38);
                    if (testvalue.ToDouble() > 2000)
                    {
                        testvalue = "2000";
                    }
                    break;
                case 4:
                    tt = CH4TestTime;
                    upper = LL28CH4client.readFloat(21);
                    down = LL28CH4client.readFloat(23);
                    testvalue = LL28CH4client.readFloatF2(38);
                    if (testvalue.ToDouble() > 2000)
                    {
                        testvalue = "2000";
                    }
                    break;
                // For CH outside 1 to 4 the times come from a new TestTime, and the limits and the
                // value stay empty strings.
                default:
                    tt = new TestTime();
                    break;
            }

            DataUp _info = new DataUp();
            _info.barcode = code;
            _info.partno = mes_partno;
            _info.starttime = tt.startTime;
            _info.stoptime = tt.stopTime;
            _info.totalresult = result ? "OK" : "NG";
            _info.computerName = Environment.MachineName;
            _info.computerIP = GetLocalIPv4();
            _info.fixturecode = mes_fixturecode;
            _info.station = mes_station;
            // The window title is sent as the software version field.
            _info.poftwareversion = this.Text;
            _info.plan = mes_plan;
            _info.outtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // exvalue must already exist on a new DataUp, because only its itemlist is assigned
            // here.
            _info.exvalue.itemlist = new List<DataUp.ItemList>();
            //添加当前对象到列表


            DataUp.ItemList item = new DataUp.ItemList();
            // The item name follows the channel: CH 3 gives "CH3_Ant7_L".
            item.itemname = $"CH{CH}_Ant7_L";
            item.itemvalue = new DataUp._item_value();
            item.itemvalue.Strattime = tt.startTime;
            item.itemvalue.Stoptime = tt.stopTime;
            item.itemvalue.Uplimit = upper;
            item.itemvalue.Dnlimit = down;
            item.itemvalue.Result = result ? "OK" : "NG";
            item.itemvalue.Testvalue1 = testvalue;
            _info.exvalue.itemlist.Add(item);



            // The whole DataUp is serialized and carried as a string inside SubmitTestItem, which
            // is serialized again, so the body holds JSON inside JSON.
            string _data = JsonConvert.SerializeObject(_info);
            SubmitTestItem info = new SubmitTestItem();
            info.josnData = _data;
            var _strvalue = HttpPostWebService(info, "AutoSubmitTestItem");
            Console.WriteLine("AutoSubmitTestItem 返回 result:" + _strvalue);
            if (
                Regex.IsMatch(_strvalue, "(?<![A-Za-z0-9])(OK|ok|TRUE|true|PASS|pass)(?![A-Za-z0-9])")
                )
            {
                rt.result = true;
                rt.data = _strvalue;
            }
            else
            {
                rt.result = false;
                rt.data = _strvalue;
            }
            return rt;
        }

        /// <summary>
        /// Every failure, including timeouts, connection errors and non-2xx statuses raised by
        /// GetResponse, is logged here and yields an empty string. Callers therefore never see
        /// an exception and treat the empty string as NG.
        /// </summary>
        public string HttpPostWebService(DataUp.SNVerification info, string method)
        {
            // Serialization runs before the try, so only failures from building the URL onward
            // become an empty string.
            string jsonPara = JsonConvert.SerializeObject(info);
            try
            {
                var url = "http://" + mes_urlip + ":" + mes_urlport + "/TestWebService.asmx";

                selnoviaLog.Instance.MESDebug(url + "/" + method + ", " + jsonPara);
                HttpWebResponse response = CreatePostHttpResponse(url + "/" + method, jsonPara);
                var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                var text = streamReader.ReadToEnd();
                // The body has already been read into text when the response, and with it its
                // stream, is closed.
                response.Close();
                Console.WriteLine(method + " 返回 value:" + text);
                selnoviaLog.Instance.MESDebug(method + " 返回 value:" + text + "\n");
                return text;
            }
            catch (Exception ex)
            {
                selnoviaLog.Instance.MESDebug(method + " 调用异常: " + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same steps as the SNVerification overload; only the serialized request type differs.
        /// </summary>
        public string HttpPostWebService(DataUp.SubmitTestResults info, string method)
        {
            string jsonPara = JsonConvert.SerializeObject(info);
            try
            {
                var url = "http://" + mes_urlip + ":" + mes_urlport + "/TestWebService.asmx";
                selnoviaLog.Instance.MESDebug(url + "/" + method + ", " + jsonPara);
                HttpWebResponse response = CreatePostHttpResponse(url + "/" + method, jsonPara);
                var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                var text = streamReader.ReadToEnd();
                response.Close();
                Console.WriteLine(method + " 返回 value:" + text);
                selnoviaLog.Instance.MESDebug(method + " 返回 value:" + text + "\n");
                return text;
            }
            catch (Exception ex)
            {
                selnoviaLog.Instance.MESDebug(method + " 调用异常: " + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same steps again for the item upload, whose payload is already a JSON string inside
        /// SubmitTestItem.
        /// </summary>
        public string HttpPostWebService(SubmitTestItem info, string method)
        {
            string jsonPara = JsonConvert.SerializeObject(info);
            try
            {
                var url = "http://" + mes_urlip + ":" + mes_urlport + "/TestWebService.asmx";
                selnoviaLog.Instance.MESDebug(url + "/" + method + ", " + jsonPara);
                HttpWebResponse response = CreatePostHttpResponse(url + "/" + method, jsonPara);
                var streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                var text = streamReader.ReadToEnd();
                response.Close();
                Console.WriteLine(method + " 返回 value:" + text);
                selnoviaLog.Instance.MESDebug(method + " 返回 value:" + text + "\n");
                return text;
            }
            catch (Exception ex)
            {
                selnoviaLog.Instance.MESDebug(method + " 调用异常: " + ex.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Logs and then rethrows every failure; GetResponse raises WebException for timeouts and
        /// non-success statuses, and the HttpPostWebService overloads turn it into an empty string.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, string jsonParam)
        {
            HttpWebRequest request = null;
            try
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                request.Proxy = null; // 禁用系统代理
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                // 设置 3 秒（3000 毫秒）
                request.Timeout = 3000;
                // Timeout bounds GetRequestStream and GetResponse, and ReadWriteTimeout bounds
                // writing the body and reading the reply, so one call can take more than 3 s in
                // all.
                request.ReadWriteTimeout = 3000;
                byte[] data = Encoding.UTF8.GetBytes(jsonParam);
                // ContentLength has to be set before GetRequestStream opens the body stream.
                request.ContentLength = data.Length;

                // The body stream is closed before GetResponse, so the whole JSON body has been
                // written when the reply is awaited.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                return request.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // Only timeouts get their own log line here; other WebExceptions, HTTP error
                // statuses among them, are rethrown and logged by HttpPostWebService.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    // 在这里处理超时异常
                    selnoviaLog.Instance.MESDebug("调用CreatePostHttpResponse超时: " + ex.Message);
                }
                // throw; keeps the original stack trace for the caller's log.
                throw;
            }
            catch (Exception ex)
            {
                selnoviaLog.Instance.MESDebug("调用CreatePostHttpResponse异常: " + ex.Message);
                throw;
            }
        }


        private void timer_Activate_Tick(object sender, EventArgs e)
        {
            // When CheckActivationExpiry returns true, the stored status is set to false and the
            // main window stays disabled until the activation form reports success.
            if (ActivationManager.CheckActivationExpiry())
            {
                ActivationManager.WriteActivationStatus(false);
                this.Enabled = false;
                // The form is shown modeless and on top; disabling this window is what keeps the
                // operator out in the meantime.
                Form_Activate form_Activate = new Form_Activate();
                // Slot_MainShow receives the form's result and re-enables this window when it is
                // true.
                form_Activate.Signal_LoginResult += new Form_Activate.MySignalHandler(Slot_MainShow);
                OpenForm(form_Activate,true);
            }
        }

        /// <summary>
        /// Show returns at once, so the caller goes on while the form stays open.
        /// </summary>
        private void OpenForm(Form form, bool topMost)
        {
            form.TopMost = topMost;
            form.Show();
        }

        private void Slot_MainShow(bool result)
        {
            // A false result leaves the main window disabled.
            if (result)
            {
                this.Enabled = true;
            }
        }


        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is released only when disposing
            // is true; the base form then frees its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
