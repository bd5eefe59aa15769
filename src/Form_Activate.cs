/*
 * A fixed-size dialog with a text box for the code and one button. A click trims the entered code,
 * and only when ActivationManager.Activate accepts it does the dialog save, notify and close;
 * otherwise it stays open and shows a refusal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SLC1_N
{
    /// <summary>
    /// The activation dialog. A code that passes writes the activation status and raises
    /// Signal_LoginResult(true).
    /// </summary>
    public class Form_Activate : Form
    {
        public delegate void MySignalHandler(bool result);
        public event MySignalHandler Signal_LoginResult;

        private TextBox tb_ActivateCode;
        private Button bt_Activate;
        private Label lb_ActivateMessage;

        public Form_Activate()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tb_ActivateCode = new TextBox { Name = "tb_ActivateCode", Location = new Point(20, 40), Size = new Size(260, 23) };
            this.bt_Activate = new Button { Name = "bt_Activate", Text = "激活", Location = new Point(290, 38), Size = new Size(70, 27) };
            this.lb_ActivateMessage = new Label { Name = "lb_ActivateMessage", Text = "软件已过期, 请输入激活码", Location = new Point(20, 10), Size = new Size(340, 23) };
            this.bt_Activate.Click += new EventHandler(this.bt_Activate_Click);
            this.Controls.AddRange(new Control[] { this.lb_ActivateMessage, this.tb_ActivateCode, this.bt_Activate });
            this.ClientSize = new Size(380, 80);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "激活";
        }

        private void bt_Activate_Click(object sender, EventArgs e)
        {
            if (ActivationManager.Activate(tb_ActivateCode.Text.Trim()))
            {
                // Keeps the expiry date already on record, so CheckActivationExpiry passes only if
                // that date is today or later.
                ActivationManager.WriteActivationStatus(true);
                Signal_LoginResult?.Invoke(true);
                Close();
            }
            else
            {
                lb_ActivateMessage.Text = "激活码无效";
            }
        }
    }
}
