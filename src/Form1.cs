/*
 * Runs a four-channel pressure and leak test station from one Windows Forms window. At load it
 * reads App.config, creates one Modbus tester client per channel, connects a PLC through
 * EasyModbus and two barcode scanner clients, and then starts one long-running loop per channel.
 * Every 500 ms each loop steps its channel's state machine, which waits in standby for tester coil
 * 2 to rise, shows the test phase, readings and a timed progress bar, and reads result register 41
 * when the coil falls. An OK or NG result updates production counters shared by all channels,
 * optionally reports to MES, adds a grid row and a file, clears the channel's PLC register (10 to
 * 13) and returns to standby. The loops share m_production and the PLC client, and PLC writes and
 * the disconnect are serialised through plcLock; closing the form cancels the loops before the
 * scanners are closed and the PLC is disconnected.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Sunny.UI;


namespace SLC1_N
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Each channel has its own tester client, built in Form1_Load from the matching LL28CH1 to
        /// LL28CH4 setting and the form's cancellation token. CHNmachine reads ArrCoil and
        /// ArrRegister of client N only, and writes coils "0" and "1" on it.
        /// </summary>
        public ModbusTCP_28 LL28CH1client;
        public ModbusTCP_28 LL28CH2client;
        public ModbusTCP_28 LL28CH3client;
        public ModbusTCP_28 LL28CH4client;


        //MES开关
        public static bool MESswitch;
        //MES参数
        public static string mes_urlip;
        /// <summary>
        /// The mes_* fields hold the raw strings of the same-named App.config keys, copied once in
        /// Form1_Load. Because they are static, they are shared by every Form1 instance and keep
        /// their values after the form closes.
        /// </summary>
        public static string mes_urlport;
        public static string mes_partno;
        public static string mes_station;
        public static string mes_workorder;
        public static string mes_equipmentno;
        public static string mes_fixturecode;
        public static string mes_plan;

        //TCP扫码
        public static bool tcpSaoma_Enabled;
        /// <summary>
        /// Scanner clients, created and wired to channel pairs in Form1_Load and closed in
        /// Form1_FormClosed.
        /// </summary>
        SaomaClient saomaClient1;
        SaomaClient saomaClient2;

        /// <summary>
        /// Created in Form1_Load. Its token goes to all four tester clients and all four
        /// state-machine loops, so the single Cancel in Form1_FormClosed stops them together.
        /// </summary>
        private CancellationTokenSource cts;
        private static readonly object fileLock = new object();
        private int testClickCount;



        /// <summary>
        /// Current state of each channel's machine: 0 start, 1 reset, 2 prepare, 3 testing, 4
        /// finished, 6 standby. The RunMachine loops set 6 before their first step. Any other value
        /// falls to the default branch and does nothing on each tick.
        /// </summary>
        private int ch1workstation;
        private int ch2workstation;
        private int ch3workstation;
        private int ch4workstation;


        /// <summary>
        /// Only builds the designer controls. Connections, settings and the background loops are
        /// set up later in Form1_Load, so none of the clients exist until the form loads.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads App.config, connects the testers, the PLC and the scanners, and starts the four
        /// channel state machines on one CancellationTokenSource, cancelled when the form closes.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // AppSettings returns null for a missing key, so each string setting below is null
            // when its key is absent from App.config.
            var settings = ConfigurationManager.AppSettings;
            // Convert.ToBoolean turns a null string into false, but throws FormatException for any
            // text other than true or false. That exception leaves Form1_Load before any client is
            // created.
            MESswitch = Convert.ToBoolean(settings["MESswitch"]);
            mes_urlip = settings["mes_urlip"];
            mes_urlport = settings["mes_urlport"];
            mes_partno = settings["mes_partno"];
            mes_station = settings["mes_station"];
            mes_workorder = settings["mes_workorder"];
            mes_equipmentno = settings["mes_equipmentno"];
            mes_fixturecode = settings["mes_fixturecode"];
            mes_plan = settings["mes_plan"];
            tcpSaoma_Enabled = Convert.ToBoolean(settings["tcpSaoma_Enabled"]);

            // The production record is created before the loops start, because every channel's
            // state 4 adds to this one shared instance.
            m_production = new ProductionRecord();
            cts = new CancellationTokenSource();
            // The clients are built before the loops at the end of this method start, because the
            // very first standby step reads ArrCoil from them.
            LL28CH1client = new ModbusTCP_28(settings["LL28CH1"], cts.Token);
            LL28CH2client = new ModbusTCP_28(settings["LL28CH2"], cts.Token);
            LL28CH3client = new ModbusTCP_28(settings["LL28CH3"], cts.Token);
            LL28CH4client = new ModbusTCP_28(settings["LL28CH4"], cts.Token);

            // HCPLC must be written as host:port; for example "plc:502" gives host "plc" and port
            // 502. A value without a colon makes plc[1] throw IndexOutOfRangeException, and a
            // non-numeric port makes Convert.ToInt32 throw FormatException.
            string[] plc = settings["HCPLC"].Split(':');
            HCPLC_client = new EasyModbus.ModbusClient(plc[0], Convert.ToInt32(plc[1]));
            try
            {
                // A failed connect is only logged. Loading continues and the state machines still
                // run, and each one skips its PLC clear because it checks HCPLC_client.Connected
                // first.
                HCPLC_client.Connect();
                mxlLog.Instance.Info("PLC连接成功");
            }
            catch (Exception ex)
            {
                mxlLog.Instance.Info("PLC未连接: " + ex.Message);
            }

            // Each scanner client is built from its own setting, and the handlers route codes by
            // pair. A code from saomaClient1 reaches Saoma_CodeReceived together with the CH1 and
            // CH3 code labels; a code from saomaClient2 comes with the CH2 and CH4 labels.
            saomaClient1 = new SaomaClient(settings["Saoma1"]);
            saomaClient1.CodeReceived += code => Saoma_CodeReceived(lb_CH1Code, lb_CH3Code, code);
            saomaClient2 = new SaomaClient(settings["Saoma2"]);
            saomaClient2.CodeReceived += code => Saoma_CodeReceived(lb_CH2Code, lb_CH4Code, code);
            // The per-channel code length boxes are filled from the CH1codeLeng to CH4codeLeng
            // settings as plain text.
            tb_CH1codeLeng.Text = settings["CH1codeLeng"];
            tb_CH2codeLeng.Text = settings["CH2codeLeng"];
            tb_CH3codeLeng.Text = settings["CH3codeLeng"];
            tb_CH4codeLeng.Text = settings["CH4codeLeng"];
            // The scanner start calls and timer_SaomaStart run only when tcpSaoma_Enabled is true.
            // The scanner clients are created either way, so Form1_FormClosed can close both
            // unconditionally.
            if (tcpSaoma_Enabled)
            {
                Slot_SaomaStart(1, true);
                Slot_SaomaStart(2, true);
                timer_SaomaStart.Start();
            }

            // LongRunning asks the scheduler for a dedicated thread per loop, since each loop
            // blocks in Thread.Sleep for its whole life. These four calls come last so that every
            // client, label and counter the machines read already exists. The returned tasks are
            // not kept.
            Task.Factory.StartNew(() => RunMachine1(cts.Token), TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(() => RunMachine2(cts.Token), TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(() => RunMachine3(cts.Token), TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(() => RunMachine4(cts.Token), TaskCreationOptions.LongRunning);
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancel is requested first so the loops stop stepping. A step already running when
            // Cancel is called still completes, and each loop ends after its current sleep, at
            // most 500 ms later.
            cts.Cancel();
            saomaClient1.Close();
            saomaClient2.Close();
            // Disconnect is taken under plcLock so it cannot interleave with a state-4 register
            // write, since the loops hold the same lock while writing.
            lock (plcLock)
            {
                HCPLC_client.Disconnect();
            }
        }


        /// <summary>
        /// Same loop as RunMachine3, driving CH1machine. The step interval is 500 ms and it starts
        /// in standby (state 6).
        /// </summary>
        private void RunMachine1(CancellationToken token)
        {
            // Starts in standby, so the channel waits for tester coil 2 instead of writing the
            // start or reset coil on launch.
            ch1workstation = 6;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Thread.Sleep does not watch the token, so cancellation is seen only after
                    // the sleep ends, up to 500 ms later. The check that follows then skips the
                    // step.
                    Thread.Sleep(500);
                    if (!token.IsCancellationRequested)
                    {
                        CH1machine();
                    }
                }
                catch (OperationCanceledException)
                {
                    // 正常中断
                    return;
                }
                catch (Exception ex)
                {
                    // Any other error is logged to the console and the log, and the loop keeps
                    // going. A step that throws before its state assignment leaves the state
                    // unchanged, so the same state is retried on the next tick. It is logged again
                    // each time it keeps failing.
                    Console.WriteLine($"CH1状态机更新错误: {ex.Message} ,行号{ex.StackTrace}");
                    mxlLog.Instance.Error($"CH1状态机更新错误 ,行号{ex.StackTrace} ", ex);
                }
            }
        }

        /// <summary>
        /// Same loop as RunMachine3, driving CH2machine. The step interval is 500 ms and it starts
        /// in standby (state 6).
        /// </summary>
        private void RunMachine2(CancellationToken token)
        {
            ch2workstation = 6;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    Thread.Sleep(500);
                    if (!token.IsCancellationRequested)
                    {
                        CH2machine();
                    }
                }
                catch (OperationCanceledException)
                {
                    // 正常中断
                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"CH2状态机更新错误: {ex.Message} ,行号{ex.StackTrace}");
                    mxlLog.Instance.Error($"CH2状态机更新错误 ,行号{ex.StackTrace} ", ex);
                }
            }
        }

        /// <summary>
        /// Steps CH3machine every 500 ms on its own thread until the form's token is cancelled. The
        /// sleep comes first and the token is checked again before stepping. An
        /// OperationCanceledException ends the loop; any other exception is logged and the loop
        /// continues with the next tick.
        /// </summary>
        private void RunMachine3(CancellationToken token)
        {
            // CH3 also begins in standby, state 6.
            ch3workstation = 6;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    Thread.Sleep(500);
                    if (!token.IsCancellationRequested)
                    {
                        CH3machine();
                    }
                }
                catch (OperationCanceledException)
                {
                    // 正常中断
                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"CH3状态机更新错误: {ex.Message} ,行号{ex.StackTrace}");
                    mxlLog.Instance.Error($"CH3状态机更新错误 ,行号{ex.StackTrace} ", ex);
                }
            }
        }
        private void RunMachine4(CancellationToken token)
        {
            ch4workstation = 6;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    Thread.Sleep(500);
                    if (!token.IsCancellationRequested)
                    {
                        CH4machine();
                    }
                }
                catch (OperationCanceledException)
                {
                    // 正常中断
                    return;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"CH4状态机更新错误: {ex.Message} ,行号{ex.StackTrace}");
                    mxlLog.Instance.Error($"CH4状态机更新错误 ,行号{ex.StackTrace} ", ex);
                }
            }
        }

        /// <summary>
        /// CH1's state machine, called once per 500 ms tick by RunMachine1. In standby (6) it waits
        /// for tester coil 2. Prepare (2) sizes the progress bar and moves to testing (3) once coil
        /// 2 is set. Testing shows the phase and readings each tick until coil 2 clears, then goes
        /// to finished (4) on result 1 or 2, or back to standby otherwise. Finished records the
        /// result and returns to standby. States 0 and 1 write the start and reset coils and move
        /// to 2 and 6.
        /// </summary>
        public void CH1machine()
        {

            switch (ch1workstation)
            {
                // Writes coil "0" on the tester and goes straight to prepare without waiting for
                // an answer. Prepare then holds until coil 2 is set.
                case 0://启动
                    SetLabelText(lb_CH1_Status, "启动");
                    LL28CH1client.writeCoil("0", true);
                    ch1workstation = 2;


                    break;

                // Clears the bar, writes coil "1" on the tester and returns to standby, where the
                // channel waits for coil 2 again.
                case 1://复位
                    pb_CH1progressBar.Value = 0;
                    SetLabelText(lb_CH1_Status, "复位");
                    LL28CH1client.writeCoil("1", true);
                    ch1workstation = 6;
                    break;
                case 2://准备
                    {
                        // This runs on every tick spent in prepare, so the stored start time is
                        // that of the last tick before coil 2 was seen set, not of the first
                        // entry.
                        CH1TestTime.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SetLabelText(lb_CH1_Result, "");
                        SetLabelText(lb_CH1_Status, "准备");
                        // Adds the values of registers 6 to 9, each divided by 10 and rounded by
                        // Convert.ToInt32, which rounds halves to even. Example: 25, 30, 50 and 15
                        // give 2 + 3 + 5 + 2 = 12, because 2.5 rounds to 2 and 1.5 rounds to 2.
                        int testSeconds = Convert.ToInt32((double)LL28CH1client.ArrRegister[6] / 10) + Convert.ToInt32((double)LL28CH1client.ArrRegister[7] / 10) + Convert.ToInt32((double)LL28CH1client.ArrRegister[8] / 10) + Convert.ToInt32((double)LL28CH1client.ArrRegister[9] / 10);
                        pb_CH1progressBar.Value = 0;
                        // Testing adds 5 to the bar every 500 ms tick, which is 10 per second, so
                        // the bar fills in testSeconds + 1 seconds. For 12 the maximum is 130,
                        // reached after 26 ticks, or 13 s. Value is zeroed before Maximum is
                        // changed.
                        pb_CH1progressBar.Maximum = (testSeconds + 1) * 10;
                        // A set coil 2 moves the channel to testing. While the coil is clear the
                        // channel stays in prepare and this block repeats on the next tick.
                        if (LL28CH1client.ArrCoil[2] == true)
                        {
                            ch1workstation = 3;
                        }
                        break;
                    }
                // Standby shows the standby text on each tick and moves to prepare as soon as
                // tester coil 2 is set.
                case 6:
                    SetLabelText(lb_CH1_Status, "待机");
                    if (LL28CH1client.ArrCoil[2] == true)
                    {
                        ch1workstation = 2;
                    }
                    break;

                case 3:
                    {
                        // Register 34 gives the test phase. Values 1 to 5 set the status text; any
                        // other value leaves the previous text on screen.
                        int stage = LL28CH1client.ArrRegister[34];
                        switch (stage)
                        {
                            case 1:
                                SetLabelText(lb_CH1_Status, "准备");
                                break;
                            case 2:
                                SetLabelText(lb_CH1_Status, "充气");
                                break;
                            case 3:
                                SetLabelText(lb_CH1_Status, "平衡");
                                break;
                            case 4:
                                SetLabelText(lb_CH1_Status, "检测");
                                break;
                            case 5:
                                SetLabelText(lb_CH1_Status, "排气");
                                break;
                            default:
                                break;
                        }
                        // Registers 27 and 28 are passed with the channel number to SetPUnit and
                        // SetLUnit on every tick, so unit changes on the tester show during the
                        // test.
                        int pressureunit = LL28CH1client.ArrRegister[27];
                        SetPUnit(1, pressureunit);
                        int leakunit = LL28CH1client.ArrRegister[28];
                        SetLUnit(1, leakunit);
                        // The readings come from registers 48, 57, 35 and 38 as the strings
                        // returned by readFloatF2. They are shown as returned, except that the
                        // register 38 value is capped below.
                        string nowPressure = LL28CH1client.readFloatF2(48);
                        SetLabelText(lb_CH1nowPressure, nowPressure);
                        string TestPressure = LL28CH1client.readFloatF2(57);
                        SetLabelText(lb_CH1_TestPressure, TestPressure);
                        string BigLeak = LL28CH1client.readFloatF2(35);
                        SetLabelText(lb_CH1BigLeak, BigLeak);


                        string SmallLeak = LL28CH1client.readFloatF2(38);

                        // A register 38 value above 2000 is shown as "2000". For example, 2350.5
                        // is displayed as 2000, while 1999.9 and exactly 2000 are shown unchanged.
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH1_SmallLeak, SmallLeak);
                        // The bar grows by 5 per tick, and once the sum reaches Maximum the value
                        // is pinned to Maximum. With Maximum 130 the ticks give 5, 10, ... up to
                        // 130, and the bar stays at 130 if the test runs longer.
                        int barValue = pb_CH1progressBar.Value + 5;
                        pb_CH1progressBar.Value = barValue;
                        if (barValue >= pb_CH1progressBar.Maximum)
                        {
                            barValue = pb_CH1progressBar.Maximum;
                            pb_CH1progressBar.Value = barValue;
                        }


                        // Coil 2 clearing ends the test. Result register 41 is read only then, so
                        // a result written while the coil is still set is not acted on.
                        if (LL28CH1client.ArrCoil[2] != true)
                        {
                            // Register 41 value 1 means OK and 2 means NG here. This pass only
                            // shows the result; counting and reporting happen in state 4.
                            int OUTResult = LL28CH1client.ArrRegister[41];
                            string ok = "";
                            if (OUTResult == 1)
                            {
                                ok = "OK";
                                //1.2  显示结果
                                SetLabelText(lb_CH1_Result, "OK", Color.Green);
                            }
                            else if (OUTResult == 2)
                            {
                                ok = "NG";
                                //2.2 显示结果
                                SetLabelText(lb_CH1_Result, "NG", Color.Red);
                            }
                            else
                            {
                                ok = "";
                                SetLabelText(lb_CH1_Result, "");
                            }
                            // A recognised result goes on to finished. Any other value of register
                            // 41, including 0, clears the bar and drops back to standby with
                            // nothing counted, filed or reported.
                            if (ok != "")
                            {
                                ch1workstation = 4;
                            }
                            else
                            {
                                pb_CH1progressBar.Value = 0;
                                ch1workstation = 6;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        // The stop time is taken on entering finished. Like the start time, it is
                        // overwritten on any further tick spent in this state.
                        CH1TestTime.stopTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SetLabelText(lb_CH1_Status, "完成");
                        // The readings are fetched and shown again so the final values stay on
                        // screen after the test.
                        string nowPressure = LL28CH1client.readFloatF2(48);
                        SetLabelText(lb_CH1nowPressure, nowPressure);
                        string TestPressure = LL28CH1client.readFloatF2(57);
                        SetLabelText(lb_CH1_TestPressure, TestPressure);
                        string BigLeak = LL28CH1client.readFloatF2(35);
                        SetLabelText(lb_CH1BigLeak, BigLeak);
                        string SmallLeak = LL28CH1client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH1_SmallLeak, SmallLeak);
                        // Register 41 decides the counter: 1 adds an OK and 2 adds an NG, and
                        // passNG is true only for 1. Counting and UploadProductionData come before
                        // the coil 2 check, so they run on every pass through state 4. In the
                        // usual path coil 2 is already clear and the state leaves on this same
                        // pass, so the part is counted once.
                        int OUTResult = LL28CH1client.ArrRegister[41];
                        bool passNG = false;
                        if (OUTResult == 1)
                        {
                            m_production.AddOK();
                            SetLabelText(lb_CH1_Result, "OK", Color.Green);
                            passNG = true;
                        }
                        else if (OUTResult == 2)
                        {
                            m_production.AddNG();
                            SetLabelText(lb_CH1_Result, "NG", Color.Red);
                            passNG = false;
                        }
                        else
                        {
                            SetLabelText(lb_CH1_Result, "");
                        }
                        //smt回写
                        UploadProductionData(m_production.GetTotal(), m_production.GetOK(), m_production.GetNG(), m_production.GetOKRate());

                        // Reporting, filing and the PLC clear wait for coil 2 to be clear. If it
                        // is set, the channel stays in state 4 and the whole block repeats on the
                        // next tick.
                        if (LL28CH1client.ArrCoil[2] != true)
                        {
                            // Forces the bar full, since the +5 ticks may have stopped short of
                            // Maximum when the test ended.
                            pb_CH1progressBar.Value = pb_CH1progressBar.Maximum;


                            if (MESswitch == true)
                            {
                                // chuzhan is called with channel 1, the code from lb_CH1Code and
                                // passNG, and only when MESswitch was true in App.config.
                                // result.result picks the PASS or NG label, and on NG result.data
                                // is shown in tb_CH1MainMessage.
                                RtValue result = chuzhan(1, lb_CH1Code.Text, passNG);
                                if (result.result == true)
                                {
                                    SetLabelText(lb_CH1MES_OUTstatus, "PASS", Color.Green);
                                }
                                else
                                {
                                    SetLabelText(lb_CH1MES_OUTstatus, "NG", Color.Red);
                                    SetUITextBox(tb_CH1MainMessage, "CH1 出站NG:" + result.data);
                                }
                            }


                            // Control.Invoke runs Display on the UI thread and blocks this loop
                            // until it returns. CH1 rows go to DataGridView1 with channel number
                            // 1, passNG and the code.
                            DataGridView1.Invoke(new Action<int, bool, string>(Display), new object[] { 1, passNG, lb_CH1Code.Text });
                            // The file is written with the same code, read before lb_CH1Code is
                            // cleared below.
                            CreateFile(1, passNG, lb_CH1Code.Text);


                            // The clear is skipped when the PLC is not connected. The connected
                            // check is outside the lock, while the write itself holds plcLock, so
                            // it is serialised with the other channels and with the disconnect on
                            // close.
                            if (HCPLC_client.Connected)
                            {
                                lock (plcLock)
                                {
                                    try
                                    {
                                        // CH1 clears register 10; the channels map to 10, 11, 12
                                        // and 13 in order. A failed write is logged, and the
                                        // channel still returns to standby.
                                        HCPLC_client.WriteSingleRegister(10, 0);
                                        mxlLog.Instance.Info($"CH1清除PLC信号");
                                    }
                                    catch (Exception ex)
                                    {
                                        mxlLog.Instance.Error($"CH1清除PLC信号异常 ,行号{ex.StackTrace} ", ex);
                                    }
                                }

                            }


                            // The code label is cleared only after MES, Display and CreateFile
                            // have used it, so the next part starts with an empty code.
                            lb_CH1Code.Text = "";
                            // Back to standby. The bar keeps its full value until the next prepare
                            // zeroes it.
                            ch1workstation = 6;
                        }
                        break;
                    }

                default:
                    break;
            }

        }
        /// <summary>
        /// CH2's copy of CH1machine, stepped by RunMachine2 with its own tester client, labels and
        /// progress bar. Finished results go to DataGridView2 and tb_CH2MainMessage and clear PLC
        /// register 11.
        /// </summary>
        public void CH2machine()
        {

            switch (ch2workstation)
            {
                case 0://启动
                    SetLabelText(lb_CH2_Status, "启动");
                    LL28CH2client.writeCoil("0", true);
                    ch2workstation = 2;


                    break;

                case 1://复位
                    pb_CH2progressBar.Value = 0;
                    SetLabelText(lb_CH2_Status, "复位");
                    LL28CH2client.writeCoil("1", true);
                    ch2workstation = 6;
                    break;
                case 2://准备
                    {
                        CH2TestTime.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SetLabelText(lb_CH2_Result, "");
                        SetLabelText(lb_CH2_Status, "准备");
                        // Same bar sizing as CH1, from registers 6 to 9 of the CH2 tester. For 40,
                        // 40, 100 and 20 the sum is 4 + 4 + 10 + 2 = 20, so Maximum is 210, filled
                        // in 42 ticks (21 s).
                        int testSeconds = Convert.ToInt32((double)LL28CH2client.ArrRegister[6] / 10) + Convert.ToInt32((double)LL28CH2client.ArrRegister[7] / 10) + Convert.ToInt32((double)LL28CH2client.ArrRegister[8] / 10) + Convert.ToInt32((double)LL28CH2client.ArrRegister[9] / 10);
                        pb_CH2progressBar.Value = 0;
                        pb_CH2progressBar.Maximum = (testSeconds + 1) * 10;
                        if (LL28CH2client.ArrCoil[2] == true)
                        {
                            ch2workstation = 3;
                        }
                        break;
                    }
                case 6:
                    SetLabelText(lb_CH2_Status, "待机");
                    if (LL28CH2client.ArrCoil[2] == true)
                    {
                        ch2workstation = 2;
                    }
                    break;

                case 3:
                    {
                        int stage = LL28CH2client.ArrRegister[34];
                        switch (stage)
                        {
                            case 1:
                                SetLabelText(lb_CH2_Status, "准备");
                                break;
                            case 2:
                                SetLabelText(lb_CH2_Status, "充气");
                                break;
                            case 3:
                                SetLabelText(lb_CH2_Status, "平衡");
                                break;
                            case 4:
                                SetLabelText(lb_CH2_Status, "检测");
                                break;
                            case 5:
                                SetLabelText(lb_CH2_Status, "排气");
                                break;
                            default:
                                break;
                        }
                        int pressureunit = LL28CH2client.ArrRegister[27];
                        SetPUnit(2, pressureunit);
                        int leakunit = LL28CH2client.ArrRegister[28];
                        SetLUnit(2, leakunit);
                        string nowPressure = LL28CH2client.readFloatF2(48);
                        SetLabelText(lb_CH2nowPressure, nowPressure);
                        string TestPressure = LL28CH2client.readFloatF2(57);
                        SetLabelText(lb_CH2_TestPressure, TestPressure);
                        string BigLeak = LL28CH2client.readFloatF2(35);
                        SetLabelText(lb_CH2BigLeak, BigLeak);

                        string SmallLeak = LL28CH2client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH2_SmallLeak, SmallLeak);

                        int barValue = pb_CH2progressBar.Value + 5;
                        pb_CH2progressBar.Value = barValue;
                        if (barValue >= pb_CH2progressBar.Maximum)
                        {
                            barValue = pb_CH2progressBar.Maximum;
                            pb_CH2progressBar.Value = barValue;
                        }


                        // CH2's test ends when its own coil 2 clears; the other channels' coils
                        // have no effect here.
                        if (LL28CH2client.ArrCoil[2] != true)
                        {
                            int OUTResult = LL28CH2client.ArrRegister[41];
                            string ok = "";
                            if (OUTResult == 1)
                            {
                                ok = "OK";
                                //1.2  显示结果
                                SetLabelText(lb_CH2_Result, "OK", Color.Green);
                            }
                            else if (OUTResult == 2)
                            {
                                ok = "NG";
                                //2.2 显示结果
                                SetLabelText(lb_CH2_Result, "NG", Color.Red);
                            }
                            else
                            {
                                ok = "";
                                SetLabelText(lb_CH2_Result, "");
                            }
                            if (ok != "")
                            {
                                ch2workstation = 4;
                            }
                            else
                            {
                                pb_CH2progressBar.Value = 0;
                                ch2workstation = 6;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        SetLabelText(lb_CH2_Status, "完成");
                        CH2TestTime.stopTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string nowPressure = LL28CH2client.readFloatF2(48);
                        SetLabelText(lb_CH2nowPressure, nowPressure);
                        string TestPressure = LL28CH2client.readFloatF2(57);
                        SetLabelText(lb_CH2_TestPressure, TestPressure);
                        string BigLeak = LL28CH2client.readFloatF2(35);
                        SetLabelText(lb_CH2BigLeak, BigLeak);
                        string SmallLeak = LL28CH2client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH2_SmallLeak, SmallLeak);
                        // CH2 counts into the same m_production as every other channel, so the
                        // totals passed to UploadProductionData cover all four channels.
                        int OUTResult = LL28CH2client.ArrRegister[41];
                        bool passNG = false;
                        if (OUTResult == 1)
                        {
                            m_production.AddOK();
                            SetLabelText(lb_CH2_Result, "OK", Color.Green);
                            passNG = true;
                        }
                        else if (OUTResult == 2)
                        {
                            m_production.AddNG();
                            SetLabelText(lb_CH2_Result, "NG", Color.Red);
                            passNG = false;
                        }
                        else
                        {
                            SetLabelText(lb_CH2_Result, "");
                        }
                        //smt回写
                        UploadProductionData(m_production.GetTotal(), m_production.GetOK(), m_production.GetNG(), m_production.GetOKRate());

                        if (LL28CH2client.ArrCoil[2] != true)
                        {
                            pb_CH2progressBar.Value = pb_CH2progressBar.Maximum;
                            if (MESswitch == true)
                            {
                                // The MES call carries channel number 2 and the CH2 code, and an
                                // NG reply goes to tb_CH2MainMessage.
                                RtValue result = chuzhan(2, lb_CH2Code.Text, passNG);
                                if (result.result == true)
                                {
                                    SetLabelText(lb_CH2MES_OUTstatus, "PASS", Color.Green);
                                }
                                else
                                {
                                    SetLabelText(lb_CH2MES_OUTstatus, "NG", Color.Red);
                                    SetUITextBox(tb_CH2MainMessage, "CH2 出站NG:" + result.data);
                                }
                            }
                            // CH2 rows are added to DataGridView2 on the UI thread with channel
                            // number 2.
                            DataGridView2.Invoke(new Action<int, bool, string>(Display), new object[] { 2, passNG, lb_CH2Code.Text });
                            CreateFile(2, passNG, lb_CH2Code.Text);

                            if (HCPLC_client.Connected)
                            {
                                lock (plcLock)
                                {
                                    try
                                    {
                                        // CH2's PLC register is 11.
                                        HCPLC_client.WriteSingleRegister(11, 0);
                                        mxlLog.Instance.Info($"CH2清除PLC信号");
                                    }
                                    catch (Exception ex)
                                    {
                                        mxlLog.Instance.Error($"CH2清除PLC信号异常 ,行号{ex.StackTrace} ", ex);
                                    }
                                }

                            }

                            // Clearing the CH2 code after use means the next CH2 part needs a new
                            // scan.
                            lb_CH2Code.Text = "";
                            ch2workstation = 6;
                        }
                        break;
                    }

                default:
                    break;
            }

        }
        /// <summary>
        /// CH3's copy of CH1machine, stepped by RunMachine3 with its own tester client, labels and
        /// bar. Finished results share DataGridView1 and tb_CH1MainMessage with CH1 and clear PLC
        /// register 12.
        /// </summary>
        public void CH3machine()
        {

            switch (ch3workstation)
            {
                case 0://启动
                    SetLabelText(lb_CH3_Status, "启动");
                    LL28CH3client.writeCoil("0", true);
                    ch3workstation = 2;


                    break;

                case 1://复位
                    pb_CH3progressBar.Value = 0;
                    SetLabelText(lb_CH3_Status, "复位");
                    LL28CH3client.writeCoil("1", true);
                    ch3workstation = 6;
                    break;
                case 2://准备
                    {
                        CH3TestTime.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SetLabelText(lb_CH3_Result, "");
                        SetLabelText(lb_CH3_Status, "准备");
                        // Bar sizing uses the CH3 tester's registers 6 to 9. A sum of 0 still
                        // gives Maximum 10, so the bar fills after 2 ticks.
                        int testSeconds = Convert.ToInt32((double)LL28CH3client.ArrRegister[6] / 10) + Convert.ToInt32((double)LL28CH3client.ArrRegister[7] / 10) + Convert.ToInt32((double)LL28CH3client.ArrRegister[8] / 10) + Convert.ToInt32((double)LL28CH3client.ArrRegister[9] / 10);
                        pb_CH3progressBar.Value = 0;
                        pb_CH3progressBar.Maximum = (testSeconds + 1) * 10;
                        if (LL28CH3client.ArrCoil[2] == true)
                        {
                            ch3workstation = 3;
                        }
                        break;
                    }
                case 6:
                    SetLabelText(lb_CH3_Status, "待机");
                    if (LL28CH3client.ArrCoil[2] == true)
                    {
                        ch3workstation = 2;
                    }
                    break;

                case 3:
                    {
                        int stage = LL28CH3client.ArrRegister[34];
                        switch (stage)
                        {
                            case 1:
                                SetLabelText(lb_CH3_Status, "准备");
                                break;
                            case 2:
                                SetLabelText(lb_CH3_Status, "充气");
                                break;
                            case 3:
                                SetLabelText(lb_CH3_Status, "平衡");
                                break;
                            case 4:
                                SetLabelText(lb_CH3_Status, "检测");
                                break;
                            case 5:
                                SetLabelText(lb_CH3_Status, "排气");
                                break;
                            default:
                                break;
                        }
                        int pressureunit = LL28CH3client.ArrRegister[27];
                        SetPUnit(3, pressureunit);
                        int leakunit = LL28CH3client.ArrRegister[28];
                        SetLUnit(3, leakunit);
                        string nowPressure = LL28CH3client.readFloatF2(48);
                        SetLabelText(lb_CH3nowPressure, nowPressure);
                        string TestPressure = LL28CH3client.readFloatF2(57);
                        SetLabelText(lb_CH3_TestPressure, TestPressure);
                        string BigLeak = LL28CH3client.readFloatF2(35);
                        SetLabelText(lb_CH3BigLeak, BigLeak);


                        string SmallLeak = LL28CH3client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH3_SmallLeak, SmallLeak);

                        int barValue = pb_CH3progressBar.Value + 5;
                        pb_CH3progressBar.Value = barValue;
                        if (barValue >= pb_CH3progressBar.Maximum)
                        {
                            barValue = pb_CH3progressBar.Maximum;
                            pb_CH3progressBar.Value = barValue;
                        }


                        // Same end-of-test check as the other channels, on the CH3 tester's coil
                        // 2.
                        if (LL28CH3client.ArrCoil[2] != true)
                        {
                            int OUTResult = LL28CH3client.ArrRegister[41];
                            string ok = "";
                            if (OUTResult == 1)
                            {
                                ok = "OK";
                                //1.2  显示结果
                                SetLabelText(lb_CH3_Result, "OK", Color.Green);
                            }
                            else if (OUTResult == 2)
                            {
                                ok = "NG";
                                //2.2 显示结果
                                SetLabelText(lb_CH3_Result, "NG", Color.Red);
                            }
                            else
                            {
                                ok = "";
                                SetLabelText(lb_CH3_Result, "");
                            }
                            if (ok != "")
                            {
                                ch3workstation = 4;
                            }
                            else
                            {
                                pb_CH3progressBar.Value = 0;
                                ch3workstation = 6;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        SetLabelText(lb_CH3_Status, "完成");
                        CH3TestTime.stopTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string nowPressure = LL28CH3client.readFloatF2(48);
                        SetLabelText(lb_CH3nowPressure, nowPressure);
                        string TestPressure = LL28CH3client.readFloatF2(57);
                        SetLabelText(lb_CH3_TestPressure, TestPressure);
                        string BigLeak = LL28CH3client.readFloatF2(35);
                        SetLabelText(lb_CH3BigLeak, BigLeak);
                        string SmallLeak = LL28CH3client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH3_SmallLeak, SmallLeak);
                        int OUTResult = LL28CH3client.ArrRegister[41];
                        bool passNG = false;
                        if (OUTResult == 1)
                        {
                            m_production.AddOK();
                            SetLabelText(lb_CH3_Result, "OK", Color.Green);
                            passNG = true;
                        }
                        else if (OUTResult == 2)
                        {
                            m_production.AddNG();
                            SetLabelText(lb_CH3_Result, "NG", Color.Red);
                            passNG = false;
                        }
                        else
                        {
                            SetLabelText(lb_CH3_Result, "");
                        }
                        //smt回写
                        UploadProductionData(m_production.GetTotal(), m_production.GetOK(), m_production.GetNG(), m_production.GetOKRate());

                        if (LL28CH3client.ArrCoil[2] != true)
                        {
                            pb_CH3progressBar.Value = pb_CH3progressBar.Maximum;


                            if (MESswitch == true)
                            {
                                // The MES call carries channel number 3 and the CH3 code.
                                RtValue result = chuzhan(3, lb_CH3Code.Text, passNG);
                                if (result.result == true)
                                {
                                    SetLabelText(lb_CH3MES_OUTstatus, "PASS", Color.Green);
                                }
                                else
                                {
                                    SetLabelText(lb_CH3MES_OUTstatus, "NG", Color.Red);
                                    // A CH3 NG reply is written to tb_CH1MainMessage, the same box
                                    // CH1 uses; the "CH3" prefix marks which channel it came from.
                                    SetUITextBox(tb_CH1MainMessage, "CH3 出站NG:" + result.data);
                                }
                            }


                            // CH3 rows go to DataGridView1, the same grid as CH1, with channel
                            // number 3.
                            DataGridView1.Invoke(new Action<int, bool, string>(Display), new object[] { 3, passNG, lb_CH3Code.Text });
                            CreateFile(3, passNG, lb_CH3Code.Text);


                            if (HCPLC_client.Connected)
                            {
                                lock (plcLock)
                                {
                                    try
                                    {
                                        // CH3's PLC register is 12.
                                        HCPLC_client.WriteSingleRegister(12, 0);
                                        mxlLog.Instance.Info($"CH3清除PLC信号");
                                    }
                                    catch (Exception ex)
                                    {
                                        mxlLog.Instance.Error($"CH3清除PLC信号异常 ,行号{ex.StackTrace} ", ex);
                                    }
                                }

                            }


                            // The CH3 code is reset only after it has been used for MES, the grid
                            // and the file.
                            lb_CH3Code.Text = "";
                            ch3workstation = 6;
                        }
                        break;
                    }

                default:
                    break;
            }

        }



        /// <summary>
        /// The same state machine as CH1machine, for CH4. It uses the CH4 tester and labels and PLC
        /// register 13.
        /// </summary>
        public void CH4machine()
        {

            // CH4's state value drives this switch; RunMachine4 sets it to 6 before the first
            // tick.
            switch (ch4workstation)
            {
                case 0://启动
                    SetLabelText(lb_CH4_Status, "启动");
                    LL28CH4client.writeCoil("0", true);
                    ch4workstation = 2;


                    break;

                case 1://复位
                    pb_CH4progressBar.Value = 0;
                    SetLabelText(lb_CH4_Status, "复位");
                    LL28CH4client.writeCoil("1", true);
                    ch4workstation = 6;
                    break;
                case 2://准备
                    {
                        CH4TestTime.startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SetLabelText(lb_CH4_Result, "");
                        SetLabelText(lb_CH4_Status, "准备");
                        // Bar sizing uses registers 6 to 9 of the CH4 tester. A register of 5
                        // contributes 0, because 0.5 rounds to even 0, and one of 15 contributes
                        // 2.
                        int testSeconds = Convert.ToInt32((double)LL28CH4client.ArrRegister[6] / 10) + Convert.ToInt32((double)LL28CH4client.ArrRegister[7] / 10) + Convert.ToInt32((double)LL28CH4client.ArrRegister[8] / 10) + Convert.ToInt32((double)LL28CH4client.ArrRegister[9] / 10);
                        pb_CH4progressBar.Value = 0;
                        pb_CH4progressBar.Maximum = (testSeconds + 1) * 10;
                        if (LL28CH4client.ArrCoil[2] == true)
                        {
                            ch4workstation = 3;
                        }
                        break;
                    }
                case 6:
                    SetLabelText(lb_CH4_Status, "待机");
                    if (LL28CH4client.ArrCoil[2] == true)
                    {
                        ch4workstation = 2;
                    }
                    break;

                case 3:
                    {
                        int stage = LL28CH4client.ArrRegister[34];
                        switch (stage)
                        {
                            case 1:
                                SetLabelText(lb_CH4_Status, "准备");
                                break;
                            case 2:
                                SetLabelText(lb_CH4_Status, "充气");
                                break;
                            case 3:
                                SetLabelText(lb_CH4_Status, "平衡");
                                break;
                            case 4:
                                SetLabelText(lb_CH4_Status, "检测");
                                break;
                            case 5:
                                SetLabelText(lb_CH4_Status, "排气");
                                break;
                            default:
                                break;
                        }
                        int pressureunit = LL28CH4client.ArrRegister[27];
                        SetPUnit(4, pressureunit);
                        int leakunit = LL28CH4client.ArrRegister[28];
                        SetLUnit(4, leakunit);
                        string nowPressure = LL28CH4client.readFloatF2(48);
                        SetLabelText(lb_CH4nowPressure, nowPressure);
                        string TestPressure = LL28CH4client.readFloatF2(57);
                        SetLabelText(lb_CH4_TestPressure, TestPressure);
                        string BigLeak = LL28CH4client.readFloatF2(35);
                        SetLabelText(lb_CH4BigLeak, BigLeak);


                        string SmallLeak = LL28CH4client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH4_SmallLeak, SmallLeak);

                        int barValue = pb_CH4progressBar.Value + 5;
                        pb_CH4progressBar.Value = barValue;
                        if (barValue >= pb_CH4progressBar.Maximum)
                        {
                            barValue = pb_CH4progressBar.Maximum;
                            pb_CH4progressBar.Value = barValue;
                        }


                        // CH4's test ends when its own tester's coil 2 clears.
                        if (LL28CH4client.ArrCoil[2] != true)
                        {
                            int OUTResult = LL28CH4client.ArrRegister[41];
                            string ok = "";
                            if (OUTResult == 1)
                            {
                                ok = "OK";
                                //1.2  显示结果
                                SetLabelText(lb_CH4_Result, "OK", Color.Green);
                            }
                            else if (OUTResult == 2)
                            {
                                ok = "NG";
                                //2.2 显示结果
                                SetLabelText(lb_CH4_Result, "NG", Color.Red);
                            }
                            else
                            {
                                ok = "";
                                SetLabelText(lb_CH4_Result, "");
                            }
                            if (ok != "")
                            {
                                ch4workstation = 4;
                            }
                            else
                            {
                                pb_CH4progressBar.Value = 0;
                                ch4workstation = 6;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        SetLabelText(lb_CH4_Status, "完成");
                        CH4TestTime.stopTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string nowPressure = LL28CH4client.readFloatF2(48);
                        SetLabelText(lb_CH4nowPressure, nowPressure);
                        string TestPressure = LL28CH4client.readFloatF2(57);
                        SetLabelText(lb_CH4_TestPressure, TestPressure);
                        string BigLeak = LL28CH4client.readFloatF2(35);
                        SetLabelText(lb_CH4BigLeak, BigLeak);
                        string SmallLeak = LL28CH4client.readFloatF2(38);
                        if (StringEx.ToDouble(SmallLeak, 0.0) > 2000.0)
                        {
                            SmallLeak = "2000";
                        }
                        SetLabelText(lb_CH4_SmallLeak, SmallLeak);
                        // Like the other channels, CH4 adds its OK and NG counts to the shared
                        // m_production before the coil 2 check.
                        int OUTResult = LL28CH4client.ArrRegister[41];
                        bool passNG = false;
                        if (OUTResult == 1)
                        {
                            m_production.AddOK();
                            SetLabelText(lb_CH4_Result, "OK", Color.Green);
                            passNG = true;
                        }
                        else if (OUTResult == 2)
                        {
                            m_production.AddNG();
                            SetLabelText(lb_CH4_Result, "NG", Color.Red);
                            passNG = false;
                        }
                        else
                        {
                            SetLabelText(lb_CH4_Result, "");
                        }
                        //smt回写
                        UploadProductionData(m_production.GetTotal(), m_production.GetOK(), m_production.GetNG(), m_production.GetOKRate());

                        if (LL28CH4client.ArrCoil[2] != true)
                        {
                            // The bar is forced full before reporting, as for the other channels.
                            pb_CH4progressBar.Value = pb_CH4progressBar.Maximum;


                            if (MESswitch == true)
                            {
                                // MES outbound runs before lb_CH4Code is cleared below.
                                RtValue result = chuzhan(4, lb_CH4Code.Text, passNG);
                                if (result.result == true)
                                {
                                    SetLabelText(lb_CH4MES_OUTstatus, "PASS", Color.Green);
                                }
                                else
                                {
                                    SetLabelText(lb_CH4MES_OUTstatus, "NG", Color.Red);
                                    // A CH4 NG reply is written to tb_CH2MainMessage, which CH2
                                    // also uses.
                                    SetUITextBox(tb_CH2MainMessage, "CH4 出站NG:" + result.data);
                                }
                            }


                            // CH4 rows go to DataGridView2, shared with CH2, with channel number
                            // 4.
                            DataGridView2.Invoke(new Action<int, bool, string>(Display), new object[] { 4, passNG, lb_CH4Code.Text });
                            CreateFile(4, passNG, lb_CH4Code.Text);


                            if (HCPLC_client.Connected)
                            {
                                lock (plcLock)
                                {
                                    try
                                    {
                                        // Writing 0 to register 13 clears CH4's start signal. The
                                        // write is done under the shared plcLock.
                                        HCPLC_client.WriteSingleRegister(13, 0);
                                        mxlLog.Instance.Info($"CH4清除PLC信号");
                                    }
                                    catch (Exception ex)
                                    {
                                        mxlLog.Instance.Error($"CH4清除PLC信号异常 ,行号{ex.StackTrace} ", ex);
                                    }
                                }

                            }


                            // The CH4 code is cleared last, after the file is written and the PLC
                            // register is cleared.
                            lb_CH4Code.Text = "";
                            ch4workstation = 6;
                        }
                        break;
                    }

                default:
                    break;
            }

        }



        /// <summary>
        /// The controls below are what the four state machines update. Each channel has its own
        /// result, status, reading, code and MES labels and its own bar. The two grids and two
        /// message boxes are shared: CH1 and CH3 use DataGridView1 and tb_CH1MainMessage, and CH2
        /// and CH4 use DataGridView2 and tb_CH2MainMessage.
        /// </summary>
        Label lb_CH2_Result;
        Label lb_CH2_Status;
        UIProcessBar pb_CH2progressBar;
        Label lb_CH2_SmallLeak;
        Label lb_CH2BigLeak;
        Label lb_CH2_TestPressure;
        Label lb_CH1_Result;
        Label lb_CH1_Status;
        Label lb_CH1_SmallLeak;
        Label lb_CH1BigLeak;
        Label lb_CH1_TestPressure;
        UIDataGridView DataGridView1;
        UIDataGridView DataGridView2;
        UIProcessBar pb_CH1progressBar;
        public Label lb_CH1MES_OUTstatus;
        public Label lb_CH2MES_OUTstatus;
        Label lb_CH1Code;
        Label lb_CH2Code;
        private Label lb_CH2nowPressure;
        private Label lb_CH1nowPressure;
        private UITextBox tb_CH1MainMessage;
        private UITextBox tb_CH2MainMessage;


        /// <summary>
        /// One counter object serves all four channels. Each channel's state 4 calls AddOK or AddNG
        /// on it from its own loop thread and then uploads the combined totals.
        /// </summary>
        ProductionRecord m_production;


        /// <summary>
        /// PLC client, created and connected in Form1_Load. The loops write registers 10 to 13
        /// through it, each write under plcLock and only when Connected is true.
        /// </summary>
        public EasyModbus.ModbusClient HCPLC_client;
        /// <summary>
        /// Shared lock for the PLC access in this class: the four register clears and the
        /// disconnect in Form1_FormClosed.
        /// </summary>
        public readonly object plcLock = new object();


        Label lb_CH3nowPressure;
        Label lb_CH3Code;
        public Label lb_CH3MES_OUTstatus;
        Label lb_CH3_Result;
        Label lb_CH3_Status;
        UIProcessBar pb_CH3progressBar;
        Label lb_CH3_SmallLeak;
        Label lb_CH3BigLeak;
        Label lb_CH3_TestPressure;

        Label lb_CH4nowPressure;
        Label lb_CH4Code;
        public Label lb_CH4MES_OUTstatus;
        Label lb_CH4_Result;
        Label lb_CH4_Status;
        UIProcessBar pb_CH4progressBar;
        Label lb_CH4_SmallLeak;
        Label lb_CH4BigLeak;
        Label lb_CH4_TestPressure;

        /// <summary>
        /// Each channel's start time is stamped in prepare and its stop time in finished, both as
        /// local time text in "yyyy-MM-dd HH:mm:ss" format.
        /// </summary>
        TestTime CH1TestTime;
        TestTime CH2TestTime;
        TestTime CH3TestTime;
        TestTime CH4TestTime;
    }
}
