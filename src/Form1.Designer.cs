using System.Drawing;
using System.Windows.Forms;
using Sunny.UI;

namespace SLC1_N
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 设计器支持所需的方法。
        /// The message boxes, production figures and clock are at the top, the four channels in the
        /// middle, and the grids of the left (CH1/CH3) and right (CH2/CH4) side below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tb_CH1MainMessage = NewControl<UITextBox>(this, "tb_CH1MainMessage", "", 10, 10, 580, 30);
            this.tb_CH2MainMessage = NewControl<UITextBox>(this, "tb_CH2MainMessage", "", 610, 10, 580, 30);
            this.tb_CH1MainMessage.TextChanged += new System.EventHandler(this.tb_CH1MainMessage_TextChanged);
            this.tb_CH2MainMessage.TextChanged += new System.EventHandler(this.tb_CH2MainMessage_TextChanged);
            this.lb_TotalNum = NewValue(this, "lb_TotalNum", "总数", 10, 50, 70);
            this.lb_OKNum = NewValue(this, "lb_OKNum", "OK数", 160, 50, 70);
            this.lb_NGNum = NewValue(this, "lb_NGNum", "NG数", 310, 50, 70);
            this.lb_OKRate = NewValue(this, "lb_OKRate", "良率", 460, 50, 70);
            this.bt_test = NewControl<Button>(this, "bt_test", "测试", 610, 47, 70, 28);
            this.bt_test.Click += new System.EventHandler(this.bt_test_Click);
            this.lb_NowTime = NewValue(this, "lb_NowTime", "时间", 1010, 50, 100);

            // CH1
            this.gb_CH1 = NewControl<GroupBox>(this, "gb_CH1", "CH1", 10, 90, 580, 250);
            this.lb_CH1Code = NewValue(gb_CH1, "lb_CH1Code", "条码", 10, 25, 220);
            this.tb_CH1codeLeng = NewControl<UITextBox>(gb_CH1, "tb_CH1codeLeng", "", 360, 22, 50, 23);
            NewControl<Label>(gb_CH1, "", "长度", 300, 25, 60, 23);
            this.bt_CH1Start = NewControl<Button>(gb_CH1, "bt_CH1Start", "启动", 420, 20, 70, 28);
            this.bt_CH1Reset = NewControl<Button>(gb_CH1, "bt_CH1Reset", "复位", 500, 20, 70, 28);
            this.lb_CH1_Status = NewValue(gb_CH1, "lb_CH1_Status", "状态", 10, 60, 150);
            this.lb_CH1_Result = NewValue(gb_CH1, "lb_CH1_Result", "结果", 300, 60, 150);
            this.pb_CH1progressBar = NewControl<UIProcessBar>(gb_CH1, "pb_CH1progressBar", "", 10, 95, 560, 20);
            this.lb_CH1nowPressure = NewValue(gb_CH1, "lb_CH1nowPressure", "当前压力", 10, 130, 100);
            this.lb_CH1_TestPressure = NewValue(gb_CH1, "lb_CH1_TestPressure", "测试压力", 300, 130, 100);
            this.lb_CH1PUnit = NewValue(gb_CH1, "lb_CH1PUnit", null, 480, 130, 80);
            this.lb_CH1BigLeak = NewValue(gb_CH1, "lb_CH1BigLeak", "大泄漏", 10, 165, 100);
            this.lb_CH1_SmallLeak = NewValue(gb_CH1, "lb_CH1_SmallLeak", "小泄漏", 300, 165, 100);
            this.lb_CH1LUnit = NewValue(gb_CH1, "lb_CH1LUnit", null, 480, 165, 80);
            this.lb_CH1MES_INstatus = NewValue(gb_CH1, "lb_CH1MES_INstatus", "MES入站", 10, 200, 100);
            this.lb_CH1MES_OUTstatus = NewValue(gb_CH1, "lb_CH1MES_OUTstatus", "MES出站", 300, 200, 100);
            this.lb_CH1Code.TextChanged += new System.EventHandler(this.lb_CH1Code_TextChanged);
            this.tb_CH1codeLeng.TextChanged += new System.EventHandler(this.tb_CH1codeLeng_TextChanged);
            this.bt_CH1Start.Click += new System.EventHandler(this.bt_CH1Start_Click);
            this.bt_CH1Reset.Click += new System.EventHandler(this.bt_CH1Reset_Click);

            // CH2
            this.gb_CH2 = NewControl<GroupBox>(this, "gb_CH2", "CH2", 610, 90, 580, 250);
            this.lb_CH2Code = NewValue(gb_CH2, "lb_CH2Code", "条码", 10, 25, 220);
            this.tb_CH2codeLeng = NewControl<UITextBox>(gb_CH2, "tb_CH2codeLeng", "", 360, 22, 50, 23);
            NewControl<Label>(gb_CH2, "", "长度", 300, 25, 60, 23);
            this.bt_CH2Start = NewControl<Button>(gb_CH2, "bt_CH2Start", "启动", 420, 20, 70, 28);
            this.bt_CH2Reset = NewControl<Button>(gb_CH2, "bt_CH2Reset", "复位", 500, 20, 70, 28);
            this.lb_CH2_Status = NewValue(gb_CH2, "lb_CH2_Status", "状态", 10, 60, 150);
            this.lb_CH2_Result = NewValue(gb_CH2, "lb_CH2_Result", "结果", 300, 60, 150);
            this.pb_CH2progressBar = NewControl<UIProcessBar>(gb_CH2, "pb_CH2progressBar", "", 10, 95, 560, 20);
            this.lb_CH2nowPressure = NewValue(gb_CH2, "lb_CH2nowPressure", "当前压力", 10, 130, 100);
            this.lb_CH2_TestPressure = NewValue(gb_CH2, "lb_CH2_TestPressure", "测试压力", 300, 130, 100);
            this.lb_CH2PUnit = NewValue(gb_CH2, "lb_CH2PUnit", null, 480, 130, 80);
            this.lb_CH2BigLeak = NewValue(gb_CH2, "lb_CH2BigLeak", "大泄漏", 10, 165, 100);
            this.lb_CH2_SmallLeak = NewValue(gb_CH2, "lb_CH2_SmallLeak", "小泄漏", 300, 165, 100);
            this.lb_CH2LUnit = NewValue(gb_CH2, "lb_CH2LUnit", null, 480, 165, 80);
            this.lb_CH2MES_INstatus = NewValue(gb_CH2, "lb_CH2MES_INstatus", "MES入站", 10, 200, 100);
            this.lb_CH2MES_OUTstatus = NewValue(gb_CH2, "lb_CH2MES_OUTstatus", "MES出站", 300, 200, 100);
            this.lb_CH2Code.TextChanged += new System.EventHandler(this.CH2Code_TextChanged);
            this.tb_CH2codeLeng.TextChanged += new System.EventHandler(this.tb_CH2codeLeng_TextChanged);
            this.bt_CH2Start.Click += new System.EventHandler(this.bt_CH2Start_Click);
            this.bt_CH2Reset.Click += new System.EventHandler(this.bt_CH2Reset_Click);

            // CH3
            this.gb_CH3 = NewControl<GroupBox>(this, "gb_CH3", "CH3", 10, 350, 580, 250);
            this.lb_CH3Code = NewValue(gb_CH3, "lb_CH3Code", "条码", 10, 25, 220);
            this.tb_CH3codeLeng = NewControl<UITextBox>(gb_CH3, "tb_CH3codeLeng", "", 360, 22, 50, 23);
            NewControl<Label>(gb_CH3, "", "长度", 300, 25, 60, 23);
            this.bt_CH3Start = NewControl<Button>(gb_CH3, "bt_CH3Start", "启动", 420, 20, 70, 28);
            this.bt_CH3Reset = NewControl<Button>(gb_CH3, "bt_CH3Reset", "复位", 500, 20, 70, 28);
            this.lb_CH3_Status = NewValue(gb_CH3, "lb_CH3_Status", "状态", 10, 60, 150);
            this.lb_CH3_Result = NewValue(gb_CH3, "lb_CH3_Result", "结果", 300, 60, 150);
            this.pb_CH3progressBar = NewControl<UIProcessBar>(gb_CH3, "pb_CH3progressBar", "", 10, 95, 560, 20);
            this.lb_CH3nowPressure = NewValue(gb_CH3, "lb_CH3nowPressure", "当前压力", 10, 130, 100);
            this.lb_CH3_TestPressure = NewValue(gb_CH3, "lb_CH3_TestPressure", "测试压力", 300, 130, 100);
            this.lb_CH3PUnit = NewValue(gb_CH3, "lb_CH3PUnit", null, 480, 130, 80);
            this.lb_CH3BigLeak = NewValue(gb_CH3, "lb_CH3BigLeak", "大泄漏", 10, 165, 100);
            this.lb_CH3_SmallLeak = NewValue(gb_CH3, "lb_CH3_SmallLeak", "小泄漏", 300, 165, 100);
            this.lb_CH3LUnit = NewValue(gb_CH3, "lb_CH3LUnit", null, 480, 165, 80);
            this.lb_CH3MES_INstatus = NewValue(gb_CH3, "lb_CH3MES_INstatus", "MES入站", 10, 200, 100);
            this.lb_CH3MES_OUTstatus = NewValue(gb_CH3, "lb_CH3MES_OUTstatus", "MES出站", 300, 200, 100);
            this.lb_CH3Code.TextChanged += new System.EventHandler(this.lb_CH3Code_TextChanged);
            this.bt_CH3Start.Click += new System.EventHandler(this.bt_CH3Start_Click);
            this.bt_CH3Reset.Click += new System.EventHandler(this.bt_CH3Reset_Click);

            // CH4
            this.gb_CH4 = NewControl<GroupBox>(this, "gb_CH4", "CH4", 610, 350, 580, 250);
            this.lb_CH4Code = NewValue(gb_CH4, "lb_CH4Code", "条码", 10, 25, 220);
            this.tb_CH4codeLeng = NewControl<UITextBox>(gb_CH4, "tb_CH4codeLeng", "", 360, 22, 50, 23);
            NewControl<Label>(gb_CH4, "", "长度", 300, 25, 60, 23);
            this.bt_CH4Start = NewControl<Button>(gb_CH4, "bt_CH4Start", "启动", 420, 20, 70, 28);
            this.bt_CH4Reset = NewControl<Button>(gb_CH4, "bt_CH4Reset", "复位", 500, 20, 70, 28);
            this.lb_CH4_Status = NewValue(gb_CH4, "lb_CH4_Status", "状态", 10, 60, 150);
            this.lb_CH4_Result = NewValue(gb_CH4, "lb_CH4_Result", "结果", 300, 60, 150);
            this.pb_CH4progressBar = NewControl<UIProcessBar>(gb_CH4, "pb_CH4progressBar", "", 10, 95, 560, 20);
            this.lb_CH4nowPressure = NewValue(gb_CH4, "lb_CH4nowPressure", "当前压力", 10, 130, 100);
            this.lb_CH4_TestPressure = NewValue(gb_CH4, "lb_CH4_TestPressure", "测试压力", 300, 130, 100);
            this.lb_CH4PUnit = NewValue(gb_CH4, "lb_CH4PUnit", null, 480, 130, 80);
            this.lb_CH4BigLeak = NewValue(gb_CH4, "lb_CH4BigLeak", "大泄漏", 10, 165, 100);
            this.lb_CH4_SmallLeak = NewValue(gb_CH4, "lb_CH4_SmallLeak", "小泄漏", 300, 165, 100);
            this.lb_CH4LUnit = NewValue(gb_CH4, "lb_CH4LUnit", null, 480, 165, 80);
            this.lb_CH4MES_INstatus = NewValue(gb_CH4, "lb_CH4MES_INstatus", "MES入站", 10, 200, 100);
            this.lb_CH4MES_OUTstatus = NewValue(gb_CH4, "lb_CH4MES_OUTstatus", "MES出站", 300, 200, 100);
            this.lb_CH4Code.TextChanged += new System.EventHandler(this.lb_CH4Code_TextChanged);
            this.bt_CH4Start.Click += new System.EventHandler(this.bt_CH4Start_Click);
            this.bt_CH4Reset.Click += new System.EventHandler(this.bt_CH4Reset_Click);

            this.DataGridView1 = NewGrid("DataGridView1", 10);
            this.DataGridView2 = NewGrid("DataGridView2", 610);

            this.timer_ClearMainMessage = new System.Windows.Forms.Timer(this.components) { Interval = 5000 };
            this.timer_ClearMainMessage.Tick += new System.EventHandler(this.timer_ClearMainMessage_Tick);
            this.timer_SaomaStart = new System.Windows.Forms.Timer(this.components) { Interval = 3000 };
            this.timer_SaomaStart.Tick += new System.EventHandler(this.timer_SaomaStart_Tick);
            this.timer_nowTime = new System.Windows.Forms.Timer(this.components) { Interval = 1000, Enabled = true };
            this.timer_nowTime.Tick += new System.EventHandler(this.timer_nowTime_Tick);
            this.timer_Activate = new System.Windows.Forms.Timer(this.components) { Interval = 60000, Enabled = true };
            this.timer_Activate.Tick += new System.EventHandler(this.timer_Activate_Tick);

            this.ClientSize = new System.Drawing.Size(1200, 820);
            this.Name = "Form1";
            this.Text = "SLC1_N V1.0";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
        }

        private T NewControl<T>(Control parent, string name, string text, int x, int y, int width, int height) where T : Control, new()
        {
            T control = new T { Name = name, Text = text, Location = new Point(x, y), Size = new Size(width, height) };
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// A caption and the value label to its right.
        /// </summary>
        private Label NewValue(Control parent, string name, string caption, int x, int y, int width)
        {
            if (caption != null)
            {
                NewControl<Label>(parent, "", caption, x, y, 70, 23);
            }
            return NewControl<Label>(parent, name, "", caption != null ? x + 70 : x, y, width, 23);
        }

        private UIDataGridView NewGrid(string name, int x)
        {
            UIDataGridView grid = NewControl<UIDataGridView>(this, name, "", x, 610, 580, 200);
            grid.AllowUserToAddRows = false;
            grid.ReadOnly = true;
            grid.Columns.Add("Time", "时间");
            grid.Columns.Add("Channel", "通道");
            grid.Columns.Add("Code", "条码");
            grid.Columns.Add("Result", "结果");
            return grid;
        }

        private System.Windows.Forms.Timer timer_ClearMainMessage;
        private System.Windows.Forms.Timer timer_SaomaStart;
        private System.Windows.Forms.Timer timer_nowTime;
        private System.Windows.Forms.Timer timer_Activate;
        private System.Windows.Forms.Label lb_NowTime;
        private System.Windows.Forms.Button bt_test;
        private System.Windows.Forms.Label lb_TotalNum;
        private System.Windows.Forms.Label lb_OKNum;
        private System.Windows.Forms.Label lb_NGNum;
        private System.Windows.Forms.Label lb_OKRate;
        private System.Windows.Forms.GroupBox gb_CH1;
        private UITextBox tb_CH1codeLeng;
        private System.Windows.Forms.Button bt_CH1Start;
        private System.Windows.Forms.Button bt_CH1Reset;
        private System.Windows.Forms.Label lb_CH1PUnit;
        private System.Windows.Forms.Label lb_CH1LUnit;
        private System.Windows.Forms.Label lb_CH1MES_INstatus;
        private System.Windows.Forms.GroupBox gb_CH2;
        private UITextBox tb_CH2codeLeng;
        private System.Windows.Forms.Button bt_CH2Start;
        private System.Windows.Forms.Button bt_CH2Reset;
        private System.Windows.Forms.Label lb_CH2PUnit;
        private System.Windows.Forms.Label lb_CH2LUnit;
        private System.Windows.Forms.Label lb_CH2MES_INstatus;
        private System.Windows.Forms.GroupBox gb_CH3;
        private UITextBox tb_CH3codeLeng;
        private System.Windows.Forms.Button bt_CH3Start;
        private System.Windows.Forms.Button bt_CH3Reset;
        private System.Windows.Forms.Label lb_CH3PUnit;
        private System.Windows.Forms.Label lb_CH3LUnit;
        private System.Windows.Forms.Label lb_CH3MES_INstatus;
        private System.Windows.Forms.GroupBox gb_CH4;
        private UITextBox tb_CH4codeLeng;
        private System.Windows.Forms.Button bt_CH4Start;
        private System.Windows.Forms.Button bt_CH4Reset;
        private System.Windows.Forms.Label lb_CH4PUnit;
        private System.Windows.Forms.Label lb_CH4LUnit;
        private System.Windows.Forms.Label lb_CH4MES_INstatus;
    }
}
