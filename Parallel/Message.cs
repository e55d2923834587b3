/*
 * Carries a line of text and its kind from any thread to a UserControl, which appends it to a
 * read-only, multiline, vertically scrolling text box. MessageEventArgs pairs the text with a
 * States value, and MessageHandler is the delegate shape for that pair. Message.OnMessageEvent
 * fits that shape. It first moves itself onto the UI thread, then appends the line: errors get a
 * prefix, and debug lines appear only while the debug check box is ticked.
 */
namespace CalviTec
{
    #region Using Directives
    using System;
    using System.Windows.Forms;
    #endregion

    #region EventHandlers

    /// <summary>
    /// メッセージの種類
    /// </summary>
    public enum States
    {
        /// <summary>
        /// Error and Debug take 1 and 2 by implicit numbering. A States value outside these three
        /// falls to the default branch of OnMessageEvent and is shown with no prefix.
        /// </summary>
        Normal = 0,
        Error,
        Debug,
    }

    /// <summary>
    /// メッセージイベントの引数
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private string text;
        private States state;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text">メッセージ</param>
        public MessageEventArgs(string text)
            : this(text, States.Normal)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text">メッセージ</param>
        /// <param name="state">メッセージの種類</param>
        public MessageEventArgs(string text, States state)
        {
            // Both fields are assigned only here and exposed through getters alone, so an instance
            // cannot change after it is handed to another thread.
            this.text = text;
            this.state = state;
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Text
        {
            get { return text; }
        }

        /// <summary>
        /// メッセージの種類
        /// </summary>
        public States State
        {
            get { return state; }
        }
    }

    /// <summary>
    /// メッセージハンドラ
    /// </summary>
    /// <param name="sender">呼出し元</param>
    /// <param name="e">引数情報</param>
    public delegate void MessageHandler(Object sender, MessageEventArgs e);
    #endregion

    /// <summary>
    /// メッセージを表示するコントロール
    /// </summary>
    public class Message : UserControl
    {
        private System.Windows.Forms.GroupBox groupBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.CheckBox checkBoxDebug;

        #region コンストラクタ
        public Message()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// メッセージを1行表示する（どのスレッドからも呼べる）
        /// </summary>
        /// <param name="sender">呼出し元</param>
        /// <param name="e">引数情報</param>
        public void OnMessageEvent(object sender, MessageEventArgs e)
        {
            // Drops the message once the control is being torn down, so neither BeginInvoke nor
            // AppendText is reached on a control that is going away.
            if (IsDisposed || Disposing) return;
            // Off the UI thread, the method queues a call to itself with the same sender and
            // arguments. That second call runs on the UI thread, where InvokeRequired is false,
            // and so reaches the switch below.
            if (InvokeRequired)
            {
                // 呼出し元のスレッドを止めないようにBeginInvokeで渡す
                BeginInvoke(new MessageHandler(OnMessageEvent), sender, e);
                // Without this return, the calling thread would go on to touch the text box
                // directly.
                return;
            }

            switch (e.State)
            {
                case States.Error:
                    textBoxMessage.AppendText("[エラー] " + e.Text + Environment.NewLine);
                    break;
                case States.Debug:
                    // The check box is read when the queued call runs, not when the message was
                    // sent. A debug line sent just before ticking is therefore still shown if the
                    // box is ticked by then.
                    if (checkBoxDebug.Checked) textBoxMessage.AppendText("[デバッグ] " + e.Text + Environment.NewLine);
                    break;
                default:
                    textBoxMessage.AppendText(e.Text + Environment.NewLine);
                    break;
            }
        }

        #region コンポーネントデザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxMessage = new System.Windows.Forms.GroupBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.checkBoxDebug = new System.Windows.Forms.CheckBox();
            this.groupBoxMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMessage
            // 
            this.groupBoxMessage.Controls.Add(this.textBoxMessage);
            this.groupBoxMessage.Controls.Add(this.checkBoxDebug);
            this.groupBoxMessage.Location = new System.Drawing.Point(3, 3);
            this.groupBoxMessage.Name = "groupBoxMessage";
            this.groupBoxMessage.Size = new System.Drawing.Size(306, 104);
            this.groupBoxMessage.TabIndex = 0;
            this.groupBoxMessage.TabStop = false;
            this.groupBoxMessage.Text = "メッセージ";
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(6, 16);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxMessage.Size = new System.Drawing.Size(294, 62);
            this.textBoxMessage.TabIndex = 0;
            // 
            // checkBoxDebug
            // 
            this.checkBoxDebug.AutoSize = true;
            this.checkBoxDebug.Location = new System.Drawing.Point(6, 82);
            this.checkBoxDebug.Name = "checkBoxDebug";
            this.checkBoxDebug.Size = new System.Drawing.Size(60, 16);
            this.checkBoxDebug.TabIndex = 1;
            this.checkBoxDebug.Text = "デバッグ";
            this.checkBoxDebug.UseVisualStyleBackColor = true;
            // 
            // Message
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMessage);
            this.Name = "Message";
            this.Size = new System.Drawing.Size(312, 110);
            this.groupBoxMessage.ResumeLayout(false);
            this.groupBoxMessage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
