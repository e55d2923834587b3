/*
 * Main window that places the server and message controls at the top and creates the Parallel
 * panel below them, passing both shared controls to it. The form's height follows the panel: each
 * panel resize adds the change in panel height to the form. The Print methods format a message and
 * forward it with a level to the message control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Xml.Serialization;

using CalviTec.Devices.Parallel.Control;

namespace CalviTec
{
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.IO.Ports.SerialPort serialPort1;
        private CalviTec.Devices.Parallel.Control.Panel panel = null;
        private TCPServer tcpServer1;
        private Message message1;

        private int panelHeight = 0;

        private MessageHandler messageHandler;

        #region  コンポーネントデザイナ生成コード

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.tcpServer1 = new CalviTec.TCPServer();
            this.message1 = new CalviTec.Message();
            this.SuspendLayout();
            // 
            // serialPort1
            // 
            this.serialPort1.PortName = "COM4";
            // 
            // tcpServer1
            // 
            this.tcpServer1.Location = new System.Drawing.Point(1, 0);
            this.tcpServer1.Name = "tcpServer1";
            this.tcpServer1.Size = new System.Drawing.Size(330, 110);
            this.tcpServer1.TabIndex = 0;
            // 
            // message1
            // 
            this.message1.Location = new System.Drawing.Point(335, 0);
            this.message1.Name = "message1";
            this.message1.Size = new System.Drawing.Size(312, 110);
            this.message1.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(659, 208);
            this.Controls.Add(this.message1);
            this.Controls.Add(this.tcpServer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ParallelServer";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion

        #region コンストラクタ
        /// <summary>
        /// InitPanel must follow InitializeComponent because the panel is built with tcpServer1 and
        /// message1; panelHeight records the starting height that panel_Resize compares against.
        /// </summary>
        public MainForm()
        {
            this.components = null;

            InitializeComponent();

            this.InitPanel();

            // Turns off the WinForms cross-thread access check for every control in the process.
            CheckForIllegalCrossThreadCalls = false;    // Invoke関数を有効にする

            this.messageHandler += new MessageHandler(this.message1.OnMessageEvent);
            panelHeight = panel.Height;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
        }

        private void InitPanel()
        {
            this.panel = new CalviTec.Devices.Parallel.Control.Panel(this.tcpServer1, this.message1);
            // 
            // panel
            // 
            this.panel.Location = new System.Drawing.Point(0, 114);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(624, 80);
            this.panel.TabIndex = 2;
            // 
            // ParallelControlPanel
            // 
            this.panel.Resize += new EventHandler(panel_Resize);
            this.Controls.Add(this.panel);
        }
        #endregion

        /// <summary>
        /// パネルがリサイズされた時に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel_Resize(object sender, EventArgs e)
        {
            // Grows or shrinks the form by the panel's change: a panel going from 80 to 280 adds
            // 200 pixels to the form.
            this.Height += panel.Height - panelHeight;
            panelHeight = panel.Height;
        }

        #region メッセージ出力用関数
        /// <summary>
        /// エラーを出力する
        /// </summary>
        /// <param name="str"></param>
        public void PrintError(string m, params object[] args)
        {
            // Nothing is sent when no handler is subscribed; the constructor subscribes message1.
            MessageEventArgs e = new MessageEventArgs(string.Format(m, args), States.Error);
            if (messageHandler != null) messageHandler(this, e);
        }


        /// <summary>
        /// メッセージを出力する
        /// </summary>
        /// <param name="str"></param>
        public void PrintMessage(string m, params object[] args)
        {
            MessageEventArgs e = new MessageEventArgs(string.Format(m, args));
            if (messageHandler != null) messageHandler(this, e);
        }

        /// <summary>
        /// デバッグメッセージを出力する
        /// </summary>
        /// <param name="str"></param>
        public void PrintDebug(string m, params object[] args)
        {
            MessageEventArgs e = new MessageEventArgs(string.Format(m, args), States.Debug);
            if (messageHandler != null) messageHandler(this, e);
        }
        #endregion
    }


}
