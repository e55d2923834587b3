/*
 * Hosts one child control per detected parallel device in a scrolling panel, laying them out in
 * rows and growing the panel as devices arrive. Panel_Load wires the panel's message and
 * server-write handlers to the shared message and server controls, loads the two checkbox settings
 * and optionally runs a scan. A scan, or an "Attach" message read from the server, builds a
 * control for each new device address and announces every found device back to the server.
 * AddControl works out the placement on the calling thread, then adds the control and resizes the
 * panel through Invoke. Settings are written back to a text file when the panel is disposed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using CalviTec.Devices.Parallel.Data;
using CalviTec;

namespace CalviTec.Devices.Parallel.Control
{
    /// <summary>
    ///  Parallelデバイスを操作するコントローラ
    /// </summary>
    public class Panel : ControlBase
    {
        /// <summary>
        /// Raised by the panel for its own messages; Panel_Load subscribes the shared message
        /// control to it.
        /// </summary>
        public MessageHandler messageHandler;
        /// <summary>
        /// Outgoing server messages; ScanDevices calls it directly, so Panel_Load subscribes it
        /// before any scan can run.
        /// </summary>
        public WriteHandler serverWriteHandler;

        #region メンバ変数
        private System.Windows.Forms.CheckBox checkBoxAutoScan;
        private System.Windows.Forms.Button buttonScan;

        private System.IO.Ports.SerialPort serialPort1;

        private System.Windows.Forms.CheckBox checkBoxAutoConnect;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.GroupBox groupBoxSetting;
        private System.Windows.Forms.GroupBox groupBoxCommand;

        /// <summary>
        /// Layout rows: keys 0..n-1 map to a row Hashtable whose keys 0..m-1 map to that row's Base
        /// controls from left to right, so the index loops over Count read them in order.
        /// </summary>
        private Hashtable controlHolder = new Hashtable();
        #endregion
        /// <summary>
        /// Hand-off to the Invoke target AddControl(object, EventArgs): the control to add and the
        /// number of pixels the panel must grow.
        /// </summary>
        private ControlBase targetControl = null;
        private int targetHeight = 0;
        private bool initialized = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  定数
        /// </summary>
        #region
        private const string SETTING_DIRECTORY = "setting";

        /// <summary>
        /// {0} receives the device address taken from the scanned list.
        /// </summary>
        private const string STR_ADD_DEVICE = "デバイスを追加しました:{0}";
        private const string STR_ADD_DEVICE_ERROR = "デバイスの追加に失敗しました．";
        private const string STR_ERROR_NODEVICE = "デバイスが接続されていません．";
        #endregion

        #region コンストラクタ
        public Panel()
        {
            InitializeComponent();
        }

        public Panel(TCPServer server, Message message)
            : base("Parallel", "Parallel", server, message)
        {
            this.InitializeComponent();
        }
        #endregion

        /// <summary>
        /// GUIの有効・無効を切り替える
        /// </summary>
        /// <param name="flag"></param>
        private void ChangeGUIEnabled(bool flag)
        {
            checkBoxAutoConnect.Enabled = flag;
            checkBoxAutoScan.Enabled = flag;
        }

        /// <summary>
        /// 開始時に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Panel_Load(object sender, EventArgs e)
        {
            try
            {
                // Outgoing writes go to the server, and the panel registers itself as a reader of
                // server traffic so it can react to "Attach".
                this.serverWriteHandler += new WriteHandler(serverControl.OnServerWriteEvent);
                serverControl.AddReadHandler(new ReadHandler(this.OnServerReadEvent));

                serverControl.messageHandler += new MessageHandler(this.messageControl.OnMessageEvent);
                this.messageHandler += new MessageHandler(this.messageControl.OnMessageEvent);

                // Settings are loaded before the auto-scan check, so the saved checkbox state
                // decides whether a scan runs at startup.
                LoadSetting();

                if (checkBoxAutoScan.Checked)
                {
                    ScanDevices(true);
                }

                initialized = true;

            }
            catch (Exception exc)
            {
                PrintError(exc.ToString());
            }
        }

        /// <summary>
        /// デバイスをスキャンして使用可能デバイスを表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonScan_Click(object sender, EventArgs e)
        {
            ScanDevices(true);
        }

        /// <summary>
        ///  接続可能デバイスをスキャンしてハンドラを追加する
        /// </summary>
        /// <param name="autoConnect"></param>
        /// <returns></returns>
        private bool ScanDevices(bool autoConnect)
        {
            try
            {
                // A null list is reported as no device and returns false; an empty list returns
                // true without doing anything.
                ArrayList list = Base.GetDeviceAll();

                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // 表示済みのデバイスはそのまま使う
                        Base control = null;
                        // A device already on the panel is matched by address and reused, so
                        // repeated scans do not create duplicate controls.
                        foreach (System.Windows.Forms.Control shown in Controls)
                        {
                            if (shown is Base && ((Base)shown).CheckAddress((string)list[i])) control = (Base)shown;
                        }

                        if (control == null)
                        {
                            control = new Base((string)list[i]);
                            StartControl(control);

                            // autoConnect applies only to newly created controls; a reused control
                            // is not opened again here.
                            if (autoConnect)
                            {
                                control.Open();
                            }
                        }

                        // 端末へ送信
                        string[] sendArgs = new CalviTec.Devices.Parallel.Data.Base(
                                                   "Attach",
                                                   control.SerialNumber).ToArray();
                        // Every device in the list, new or reused, is announced to the server as
                        // "Attach" with its serial number.
                        serverWriteHandler(this, new CalviTec.ServerEventArgs(sendArgs));

                        PrintDebug(STR_ADD_DEVICE, list[i]);
                    }

                    return true;
                }
                else
                {
                    PrintError(STR_ERROR_NODEVICE);
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Any exception ends the whole scan, so devices after the failing one are not
                // processed.
                PrintError(STR_ADD_DEVICE_ERROR);
                PrintError(exc.Message);
                return false;
            }
        }

        #region パブリック関数
        /// <summary>
        /// Subscribes the device control to the shared message and server controls and registers
        /// its server reader before placing it, then calls Dettach(false) as the last step.
        /// </summary>
        public void StartControl(Base control)
        {
            control.messageHandler += new MessageHandler(this.messageControl.OnMessageEvent);
            control.serverWriteHandler += new WriteHandler(this.serverControl.OnServerWriteEvent);
            serverControl.AddReadHandler(new ReadHandler(control.OnServerReadEvent));

            this.AddControl(control);    // パネルに追加

            control.Dettach(false);    // 開始
        }
        #endregion

        #region プライベート関数
        /// <summary>
        /// コントロールパネルにコントロールを配置
        /// </summary>
        /// <param name="control"></param>
        public void AddControl(Base control)
        {
            // 同一デバイスかどうかをチェック
            Hashtable table = null;
            bool targetSet = false;

            // If a control with the same address is already in a row, that existing control is
            // re-enabled and the new one is not added.
            for (int i = 0; i < controlHolder.Count; i++)
            {
                table = (Hashtable)controlHolder[i];

                for (int j = 0; j < table.Count; j++)
                {
                    Base target = (Base)table[j];

                    if (control.CheckAddress(target.SerialNumber))
                    {
                        int index = Controls.IndexOf(target);
                        Controls[index].Enabled = true;
                        this.Refresh();
                        return;
                    }
                }
            }

            // 追加したコントロールを動かす
            for (int i = 0; i < controlHolder.Count; i++)
            {
                // Gathered per row until a slot is found: total width, the row's Y (taken from its
                // last control) and its tallest control. Rows after the chosen one skip this and
                // are moved down instead.
                int checkWidth = 0;
                int checkY = 0;
                int maxHeight = 0;
                table = (Hashtable)controlHolder[i];
                for (int j = 0; j < table.Count; j++)
                {
                    Base target = (Base)table[j];

                    if (targetSet == false)
                    {
                        checkWidth += target.Width;
                        checkY = target.Location.Y;
                        if (maxHeight < target.Height) maxHeight = target.Height;
                    }
                    else
                    {
                        // Rows below the chosen row move down by targetHeight so a taller new
                        // control does not overlap them.
                        target.Location = new Point(target.Location.X, target.Location.Y + targetHeight);
                        table[j] = target;
                    }
                }

                if (targetSet)
                {
                    controlHolder[i] = table;
                    continue;
                }

                // 右にコントロールを追加できるかチェック
                if (checkWidth + control.Width < this.Width)
                {
                    // Fits only when strictly narrower than the panel: with widths 200+200 and a
                    // panel width of 624, a 200-wide control goes at X=400 (600 < 624), but a
                    // fourth would need 800 and falls to the next row.
                    control.Location = new Point(checkWidth, checkY);
                    targetControl = control;

                    // The row grows only by the amount the new control exceeds its tallest member,
                    // e.g. a row max of 100 and a new height of 150 give targetHeight 50.
                    if (maxHeight < control.Height) targetHeight = control.Height - maxHeight;
                    else targetHeight = 0;

                    // Controls.Add and the height change run on the panel's UI thread through
                    // Invoke, reading targetControl and targetHeight set just above.
                    this.Invoke(new EventHandler(AddControl));
                    table.Add(table.Count, control);
                    controlHolder[i] = table;
                    targetSet = true;
                }
                else continue;
            }

            // 下に新たにテーブルを挿入
            if (targetSet == false)
            {
                // No row had room: a new row starts at the current bottom of the panel, which then
                // grows by the full control height.
                control.Location = new Point(0, Height);
                targetControl = control;
                targetHeight = targetControl.Height;
                this.Invoke(new EventHandler(AddControl));

                table = new Hashtable();
                table.Add(table.Count, control);
                controlHolder.Add(controlHolder.Count, table);
            }
        }

        /// <summary>
        ///  コントロールを追加(Invoke用)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddControl(object sender, System.EventArgs e)
        {
            SuspendLayout();
            Controls.Add(targetControl);
            // Height grows by targetHeight unless the panel's bottom would pass the primary
            // screen's working area; then it stops at the screen bottom and AutoScroll shows the
            // rest. E.g. working height 1040, Y 0, Height 900, targetHeight 200: 1100 > 1040, so
            // Height becomes 1040.
            if (CheckScreenHeight(Height + targetHeight + this.Location.Y)) Height += targetHeight;
            else Height = Screen.PrimaryScreen.WorkingArea.Height - Location.Y;    // 画面限界まで追加
            ResumeLayout(true);

        }

        /// <summary>
        ///  パネルの高さが画面の大きさの範囲内か調べる
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        private bool CheckScreenHeight(int height)
        {
            // A height exactly equal to the working-area height still counts as fitting.
            if (height > Screen.PrimaryScreen.WorkingArea.Height)
            {
                return false;
            }
            else return true;
        }
        #endregion

        /// <summary>
        ///  サーバリーダのイベントリーダ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnServerReadEvent(object sender, ServerEventArgs e)
        {
            try
            {
                // A null parse result is ignored.
                CalviTec.Devices.Parallel.Data.Base parsedArgs = CalviTec.Devices.Parallel.Data.Base.Parse(e.Args);    // データを遣列化

                // Parallelのステータス通知
                if (parsedArgs != null)
                {
                    // 端末への追加
                    if (parsedArgs.State == "Attach")
                    {
                        // An "Attach" from the server triggers a full rescan with auto-open, not
                        // just an update for the one device.
                        ScanDevices(true);
                    }
                }
            }
            catch (Exception exc)
            {
                this.PrintError(exc.Message);
            }
        }

        #region 設定の読み込み
        /// <summary>
        ///  設定ファイルのパスを取得する
        /// </summary>
        /// <returns></returns>
        private string GetSettingFile()
        {
            // Relative to the current working directory and named after the control's Name;
            // MainForm renames this instance to "panel" before it loads, so its file is
            // setting\panel.txt.
            return SETTING_DIRECTORY + "\\" + this.Name + ".txt";
        }

        /// <summary>
        ///  設定を保存する
        /// </summary>
        public override void SaveSetting()
        {
            StreamWriter sw = null;
            string filePath = GetSettingFile();
            try
            {
                // ディレクトリを生成
                if (!Directory.Exists(SETTING_DIRECTORY))
                    Directory.CreateDirectory(SETTING_DIRECTORY);
                /// ファイルに書き込む
                sw = new StreamWriter(filePath, false);
                // One line holding the auto-scan and auto-connect values as True/False separated
                // by a tab, the format LoadSetting parses back.
                sw.WriteLine("{0}\t{1}",
                             checkBoxAutoScan.Checked, checkBoxAutoConnect.Checked);
            }
            catch (Exception exc)
            {
                PrintError(exc.ToString());
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        public override void LoadSetting()
        {
            StreamReader sr = null;
            string filePath = GetSettingFile();
            string source = "";
            string[] stringArray = null;
            try
            {
                // いずれかが存在しなかったら．
                if (!File.Exists(filePath)) return;
                // ファイルを開く
                sr = new StreamReader(filePath);
                // Only the first line is read; a missing line or a field that is not True/False
                // throws and is reported by the catch below.
                source = sr.ReadLine();
                stringArray = source.Split("\t".ToCharArray());

                checkBoxAutoScan.Checked = bool.Parse(stringArray[0]);
                checkBoxAutoConnect.Checked = bool.Parse(stringArray[1]);
            }
            catch (Exception exc)
            {
                PrintError(exc.ToString());
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// 廃棄
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Settings are saved on every Dispose call, before the components are released.
            SaveSetting();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネントデザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonScan = new System.Windows.Forms.Button();
            this.checkBoxAutoScan = new System.Windows.Forms.CheckBox();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.checkBoxAutoConnect = new System.Windows.Forms.CheckBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBoxCommand = new System.Windows.Forms.GroupBox();
            this.groupBoxSetting = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBoxCommand.SuspendLayout();
            this.groupBoxSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBoxSetting);
            this.groupBox1.Controls.Add(this.groupBoxCommand);
            this.groupBox1.Size = new System.Drawing.Size(611, 72);
            this.groupBox1.Text = "Parallelコントロール";
            // 
            // buttonScan
            // 
            this.buttonScan.Location = new System.Drawing.Point(16, 16);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(70, 23);
            this.buttonScan.TabIndex = 2;
            this.buttonScan.Text = "スキャン";
            this.buttonScan.UseVisualStyleBackColor = true;
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // checkBoxAutoScan
            // 
            this.checkBoxAutoScan.AutoSize = true;
            this.checkBoxAutoScan.Location = new System.Drawing.Point(16, 20);
            this.checkBoxAutoScan.Name = "checkBoxAutoScan";
            this.checkBoxAutoScan.Size = new System.Drawing.Size(124, 16);
            this.checkBoxAutoScan.TabIndex = 4;
            this.checkBoxAutoScan.Text = "起動時にスキャンする";
            this.checkBoxAutoScan.UseVisualStyleBackColor = true;
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            this.serialPort1.ReadTimeout = 1000;
            this.serialPort1.WriteTimeout = 1000;
            // 
            // checkBoxAutoConnect
            // 
            this.checkBoxAutoConnect.AutoSize = true;
            this.checkBoxAutoConnect.Location = new System.Drawing.Point(159, 20);
            this.checkBoxAutoConnect.Name = "checkBoxAutoConnect";
            this.checkBoxAutoConnect.Size = new System.Drawing.Size(168, 16);
            this.checkBoxAutoConnect.TabIndex = 5;
            this.checkBoxAutoConnect.Text = "スキャンしたデバイスに接続する";
            this.checkBoxAutoConnect.UseVisualStyleBackColor = true;
            this.checkBoxAutoConnect.Visible = false;
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(104, 16);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(70, 23);
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Text = "全て閉じる";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Visible = false;
            // 
            // groupBoxCommand
            // 
            this.groupBoxCommand.Controls.Add(this.buttonScan);
            this.groupBoxCommand.Controls.Add(this.buttonClose);
            this.groupBoxCommand.Location = new System.Drawing.Point(6, 18);
            this.groupBoxCommand.Name = "groupBoxCommand";
            this.groupBoxCommand.Size = new System.Drawing.Size(190, 47);
            this.groupBoxCommand.TabIndex = 7;
            this.groupBoxCommand.TabStop = false;
            this.groupBoxCommand.Text = "コマンド";
            // 
            // groupBoxSetting
            // 
            this.groupBoxSetting.Controls.Add(this.checkBoxAutoScan);
            this.groupBoxSetting.Controls.Add(this.checkBoxAutoConnect);
            this.groupBoxSetting.Location = new System.Drawing.Point(213, 18);
            this.groupBoxSetting.Name = "groupBoxSetting";
            this.groupBoxSetting.Size = new System.Drawing.Size(349, 47);
            this.groupBoxSetting.TabIndex = 8;
            this.groupBoxSetting.TabStop = false;
            this.groupBoxSetting.Text = "設定";
            // 
            // Panel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScroll = true;
            this.Name = "Panel";
            this.Size = new System.Drawing.Size(624, 80);
            this.Load += new System.EventHandler(this.Panel_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBoxCommand.ResumeLayout(false);
            this.groupBoxSetting.ResumeLayout(false);
            this.groupBoxSetting.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
