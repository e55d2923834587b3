/*
 * A WinForms user control base for device panels that shows its label as a group box title and
 * routes three kinds of events. Subclasses override OnServerReadEvent to receive server output and
 * call CreateServerWriteEvent to send string arguments to whatever handlers are on
 * serverWriteHandler. The Print methods format text and pass it to handlers on messageHandler,
 * which the four-argument constructor links to the given Message control. SaveSetting and
 * LoadSetting are empty hooks that subclasses override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CalviTec.Devices {
    public class ControlBase : UserControl {
        protected const string SETTING_DIR = "setting";
        public GroupBox groupBox1;
        private IContainer components = null;
        private ReadHandler readHandler;
        private WriteHandler writeHandler;
        private MessageHandler messageEventHandler;
        public TCPServer serverControl;
        public CalviTec.Message messageControl;
        private string label = "";
        private string device = "";

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 76);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "groupBox1";
            // 
            // ControlBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ControlBase";
            this.Size = new System.Drawing.Size(212, 88);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Explicit add and remove accessors keep each event's handlers in a private delegate
        /// field, so this class can invoke that field directly.
        /// </summary>
        public event ReadHandler serverReadHandler {
            add { // Server용 READ Event Handler, 
                // Control에서 Server로 Event Handler를 등록한다.
                readHandler += value;
            }
            remove {
                readHandler -= value;
            }
        }

        public event WriteHandler serverWriteHandler {
            add { // Server용 WRITE Event Handler, 
                // Server에서 Control로 Event Handler를 등록한다.
                writeHandler += value;
            }
            remove {
                writeHandler -= value;
            }
        }

        public event MessageHandler messageHandler {
            add { // 메시지용 Event Handler
                messageEventHandler += value;
            }
            remove {
                messageEventHandler -= value;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because it creates groupBox1; setting its Text before
        /// that would throw a NullReferenceException.
        /// </summary>
        public ControlBase(string device, string label) {
            InitializeComponent();

            this.device = device;
            this.label = label;
            this.groupBox1.Text = label;
        }

        /// <summary>
        /// The message argument must be non-null, since its OnMessageEvent method is bound as a
        /// message handler here. The server is only stored for subclasses to use.
        /// </summary>
        public ControlBase(string device, string label, TCPServer server, CalviTec.Message message) {
            components = null;
            this.label = "";
            this.device = "";

            InitializeComponent();

            this.device = device;
            this.label = label;
            this.serverControl = server;
            this.messageControl = message;
            // Control에서 Message Console을 처리하기 위해 Event Handler를 등록한다.
            messageEventHandler += new MessageHandler(messageControl.OnMessageEvent);

            this.groupBox1.Text = label;
        }

        /// <summary>
        /// No message handler is registered here, so Print calls do nothing until one is added
        /// through messageHandler.
        /// </summary>
        public ControlBase() {
            InitializeComponent();
        }

        /// <summary>
        /// 설정된 Label과 일치하는지 검사
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public bool CheckLabel(string label) {
            // 설정된 Label과 일치하는지 검사한다.
            if (string.Equals(this.label, label, StringComparison.OrdinalIgnoreCase)) return true;
            else return false;
        }

        /// <summary>
        /// Read-only: the label can only be set through a constructor.
        /// </summary>
        public String Label {
            get { return label; }
        }

        /// <summary>
        /// Device의 출력 패킷 이벤트 함수
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnServerReadEvent(System.Object sender, ServerEventArgs e) {
            // nothing to do
        }

        /// <summary>
        /// The delegate is invoked without a null check, so a subclass must call this only after at
        /// least one handler is registered on serverWriteHandler; otherwise it throws a
        /// NullReferenceException.
        /// </summary>
        protected void CreateServerWriteEvent(String[] args) {
            writeHandler(this, new ServerEventArgs(args));
        }

        /// <summary>
        /// 수정된 Setting 내용을 Control에 저장
        /// </summary>
        public virtual void SaveSetting() {
            // nothing to do
        }

        /// <summary>
        /// Control에 저장된 Setting을 화면에 보여주기
        /// </summary>
        public virtual void LoadSetting() {
            // nothing to do
        }

        /// <summary>
        /// Message Console Event를 처리하기 위한 함수들
        /// </summary>
        /// <param name="m"></param>
        /// <param name="args"></param>
        public void PrintError(String m, params object[] args) {
            // String.Format fills the placeholders in m from args; for example, ("Port {0}
            // failed", 3) gives "Port 3 failed". A placeholder index with no matching argument
            // throws FormatException.
            MessageEventArgs messageArgs = new MessageEventArgs(String.Format(m, args), States.Error);
            if (messageEventHandler != null) messageEventHandler(this, messageArgs);
        }

        public void PrintMessage(String m, params object[] args) {
            // No state is passed, so the message takes MessageEventArgs' default state rather than
            // Error or Debug.
            MessageEventArgs messageArgs = new MessageEventArgs(String.Format(m, args));
            if (messageEventHandler != null) messageEventHandler(this, messageArgs);
        }

        public void PrintDebug(String m, params object[] args) {
            MessageEventArgs messageArgs = new MessageEventArgs(String.Format(m, args), States.Debug);
            if (messageEventHandler != null) messageEventHandler(this, messageArgs);
        }


    }
}
