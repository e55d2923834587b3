/*
 * A WinForms user control that runs a TCP server on a chosen local IP and port, plus the
 * event-argument type passed between the server and its client objects. Construction loads saved
 * settings and fills the IP list and delimiters, and may start the server at once. Starting binds
 * a TcpListener and runs Wait on a separate thread, which accepts connections, gives each an ID
 * from 1 to 10 and stores a ClientThread for it in clientHolder. Outgoing lines are built with
 * Join and sent to every client by WriteAllSockets, and incoming text is cut with Split, both
 * using the delimiters picked in the UI. Stop and Dispose shut the listener, dispose the clients,
 * abort leftover threads and clear the tables, and all status text goes out through
 * messageHandler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using CalviTec;

namespace CalviTec
{
	/// <summary>
	/// Summary description for TCPServerControl.
	/// </summary>
	public class TCPServer : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBoxServer;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Button buttonServerStop;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown numericUpDownPort;
		private System.Windows.Forms.Button buttonServerStart;
		private System.Windows.Forms.GroupBox groupBoxDelimiter;
		private System.Windows.Forms.CheckBox checkBoxAutoStart;
		private System.Windows.Forms.CheckBox checkBoxLocalHost;
		internal System.Windows.Forms.ComboBox comboBoxDelimiterItem;
		internal System.Windows.Forms.ComboBox comboBoxDelimiterLine;
		private System.Windows.Forms.ComboBox comboBoxIP;
		/// <summary>
		/// Resolved under Application.StartupPath; SaveSetting writes three lines
		/// (port/localhost/autostart, item delimiter, line delimiter) and LoadSetting reads them
		/// back in the same order.
		/// </summary>
		private const string SETTING_FILE = "setting\\setting_server.txt";
		private const string LOCAL_IP = "127.0.0.1";
		/// <summary>
		/// Client IDs run from 1 to this value, and the same value caps how many clients may be
		/// connected at once.
		/// </summary>
		private const int CLIENT_ID_MAX = 10;
		private const int CLIENT_CNT_MAX = 10;
		private const int RECEIVE_TIMEOUT = 0; //never break
		/// <summary>
		/// Milliseconds a socket write may block before it fails.
		/// </summary>
		private const int SEND_TIMEOUT = 1000;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        //socket
		private TcpListener tcpListener = null;
		/// <summary>
		/// Set by StartServer from the IP combo box or the localhost checkbox before Start binds
		/// the listener.
		/// </summary>
		private IPAddress ipAddress = null;
		private int port = 0;

        //holder
		private Hashtable clientHolder = new Hashtable();
		/// <summary>
		/// Holds the accept thread under key 0, while clientHolder maps client ID to ClientThread.
		/// </summary>
		private Hashtable threadHolder = new Hashtable();
        //delimiter
		public string DELIMITER_LINE = "";
		/// <summary>
		/// Holds the real characters after Regex.Unescape, so the combo text "\t" (backslash, t)
		/// becomes a single tab character here.
		/// </summary>
		public string DELIMITER_ARGS = "";
		public string DELIMITER_BINARY = "";
        //current client ID number
		private int clientID = 1;
        //flag
		private bool closing = false;

		//read handler
		internal Hashtable readHandlerHolder = null;

		/// <summary>
		/// Nothing can subscribe before the constructor returns, so messages raised from
		/// LoadSetting or an automatic start during construction reach no handler.
		/// </summary>
		public event MessageHandler messageHandler = null;
		public event WriteHandler writeHandler = null;
		private const string BOUNDARY = "----qwertyqwertyqwerty------";
		/// <summary>
		/// LoadSetting runs first so the restored port, checkboxes and delimiter texts are in place
		/// before InitDelimiter reads them and before the auto-start check uses checkBoxAutoStart.
		/// </summary>
		public TCPServer()
		{
			InitializeComponent();
			LoadSetting();
			readHandlerHolder = new Hashtable();
			closing = false;
			InitIP();
			InitDelimiter();
			if(checkBoxAutoStart.Checked)StartServer();
		}
		/// <summary>
		/// Adds every address resolved for this machine's host name, skipping ones already listed,
		/// then selects the first resolved address.
		/// </summary>
		private void InitIP(){
			string host = Dns.GetHostName();
			IPAddress[] adrList = Dns.Resolve(host).AddressList;
			//IP
			foreach (IPAddress address in adrList){
				if (!comboBoxIP.Items.Contains(address.ToString())){
					//notexist add 
					comboBoxIP.Items.Add(address.ToString());
				}
			}
			comboBoxIP.SelectedItem = comboBoxIP.Text = adrList[0].ToString();
		}
		/// <summary>
		/// SelectedItem is null when nothing is selected, so ToString throws and the first list
		/// entry (comma, or CR LF for lines) is used instead.
		/// </summary>
		private void InitDelimiter(){
			try{
				DELIMITER_ARGS = Regex.Unescape(comboBoxDelimiterItem.SelectedItem.ToString());
			}catch{
				DELIMITER_ARGS = Regex.Unescape(comboBoxDelimiterItem.Items[0].ToString());
			}
			try{
				DELIMITER_LINE = Regex.Unescape(comboBoxDelimiterLine.SelectedItem.ToString());
			}catch{
				DELIMITER_LINE = Regex.Unescape(comboBoxDelimiterLine.Items[0].ToString());
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stopping and saving come before base.Dispose, so settings are read from the child
			// controls while they still exist.
			this.Stop();
			this.SaveSetting();
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxServer = new System.Windows.Forms.GroupBox();
			this.comboBoxIP = new System.Windows.Forms.ComboBox();
			this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
			this.checkBoxLocalHost = new System.Windows.Forms.CheckBox();
			this.label16 = new System.Windows.Forms.Label();
			this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
			this.groupBoxDelimiter = new System.Windows.Forms.GroupBox();
			this.comboBoxDelimiterItem = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxDelimiterLine = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.buttonServerStop = new System.Windows.Forms.Button();
			this.buttonServerStart = new System.Windows.Forms.Button();
			this.groupBoxServer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
			this.groupBoxDelimiter.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxServer
			// 
			this.groupBoxServer.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.checkBoxAutoStart,
																						 this.comboBoxIP,
																						 this.checkBoxLocalHost,
																						 this.label16,
																						 this.numericUpDownPort,
																						 this.groupBoxDelimiter,
																						 this.label13,
																						 this.buttonServerStop,
																						 this.buttonServerStart});
			this.groupBoxServer.Location = new System.Drawing.Point(3, 3);
			this.groupBoxServer.Name = "groupBoxServer";
			this.groupBoxServer.Size = new System.Drawing.Size(321, 104);
			this.groupBoxServer.TabIndex = 2;
			this.groupBoxServer.TabStop = false;
			this.groupBoxServer.Text = "サーバー";
			// 
			// comboBoxIP
			// 
			this.comboBoxIP.FormattingEnabled = true;
			this.comboBoxIP.Location = new System.Drawing.Point(102, 22);
			this.comboBoxIP.Name = "comboBoxIP";
			this.comboBoxIP.Size = new System.Drawing.Size(107, 20);
			this.comboBoxIP.TabIndex = 51;
			// 
			// checkBoxAutoStart
			// 
			this.checkBoxAutoStart.Location = new System.Drawing.Point(129, 78);
			this.checkBoxAutoStart.Name = "checkBoxAutoStart";
			this.checkBoxAutoStart.Size = new System.Drawing.Size(97, 18);
			this.checkBoxAutoStart.TabIndex = 46;
			this.checkBoxAutoStart.Text = "自動的に起動";
			// 
			// checkBoxLocalHost
			// 
			this.checkBoxLocalHost.Location = new System.Drawing.Point(15, 78);
			this.checkBoxLocalHost.Name = "checkBoxLocalHost";
			this.checkBoxLocalHost.Size = new System.Drawing.Size(105, 18);
			this.checkBoxLocalHost.TabIndex = 42;
			this.checkBoxLocalHost.Text = "localhostで利用";
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(63, 26);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(24, 16);
			this.label16.TabIndex = 40;
			this.label16.Text = "IP:";
			// 
			// numericUpDownPort
			// 
			this.numericUpDownPort.Location = new System.Drawing.Point(102, 48);
			this.numericUpDownPort.Maximum = new System.Decimal(new int[] {
																			  65535,
																			  0,
																			  0,
																			  0});
			this.numericUpDownPort.Name = "numericUpDownPort";
			this.numericUpDownPort.Size = new System.Drawing.Size(48, 19);
			this.numericUpDownPort.TabIndex = 4;
			this.numericUpDownPort.Value = new System.Decimal(new int[] {
																			4321,
																			0,
																			0,
																			0});
			// 
			// groupBoxDelimiter
			// 
			this.groupBoxDelimiter.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.comboBoxDelimiterItem,
																							this.label1,
																							this.comboBoxDelimiterLine,
																							this.label2});
			this.groupBoxDelimiter.Location = new System.Drawing.Point(215, 11);
			this.groupBoxDelimiter.Name = "groupBoxDelimiter";
			this.groupBoxDelimiter.Size = new System.Drawing.Size(93, 67);
			this.groupBoxDelimiter.TabIndex = 46;
			this.groupBoxDelimiter.TabStop = false;
			this.groupBoxDelimiter.Text = "デリミタ";
			// 
			// comboBoxDelimiterItem
			// 
			this.comboBoxDelimiterItem.Items.AddRange(new object[] {
																	   ",",
																	   "\\t"});
			this.comboBoxDelimiterItem.Location = new System.Drawing.Point(43, 16);
			this.comboBoxDelimiterItem.Name = "comboBoxDelimiterItem";
			this.comboBoxDelimiterItem.Size = new System.Drawing.Size(42, 20);
			this.comboBoxDelimiterItem.TabIndex = 44;
			this.comboBoxDelimiterItem.Text = ",";
			this.comboBoxDelimiterItem.SelectedIndexChanged += new System.EventHandler(this.comboBoxDelimiterItem_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(25, 12);
			this.label1.TabIndex = 43;
			this.label1.Text = "(行)";
			// 
			// comboBoxDelimiterLine
			// 
			this.comboBoxDelimiterLine.Items.AddRange(new object[] {
																	   "\\r\\n",
																	   "\\r",
																	   "\\n",
																	   "\\0"});
			this.comboBoxDelimiterLine.Location = new System.Drawing.Point(38, 41);
			this.comboBoxDelimiterLine.Name = "comboBoxDelimiterLine";
			this.comboBoxDelimiterLine.Size = new System.Drawing.Size(48, 20);
			this.comboBoxDelimiterLine.TabIndex = 5;
			this.comboBoxDelimiterLine.Text = "\\r\\n";
			this.comboBoxDelimiterLine.SelectedIndexChanged += new System.EventHandler(this.comboBoxDelimiterLine_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(37, 12);
			this.label2.TabIndex = 45;
			this.label2.Text = "(項目)";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(60, 50);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(40, 16);
			this.label13.TabIndex = 37;
			this.label13.Text = "ポート:";

			// 
			// buttonServerStop
			// 
			this.buttonServerStop.Enabled = false;
			this.buttonServerStop.Location = new System.Drawing.Point(6, 47);
			this.buttonServerStop.Name = "buttonServerStop";
			this.buttonServerStop.Size = new System.Drawing.Size(48, 24);
			this.buttonServerStop.TabIndex = 2;
			this.buttonServerStop.Text = "停止";
			this.buttonServerStop.Click += new System.EventHandler(this.buttonServerStop_Click);
			// 
			// buttonServerStart
			// 
			this.buttonServerStart.Location = new System.Drawing.Point(6, 18);
			this.buttonServerStart.Name = "buttonServerStart";
			this.buttonServerStart.Size = new System.Drawing.Size(48, 23);
			this.buttonServerStart.TabIndex = 1;
			this.buttonServerStart.Text = "開始";
			this.buttonServerStart.Click += new System.EventHandler(this.buttonServerStart_Click);
			// 
			// TCPServer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxServer);
			this.Name = "TCPServer";
			this.Size = new System.Drawing.Size(330, 110);
			this.groupBoxServer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
			this.groupBoxDelimiter.ResumeLayout(false);
			this.groupBoxDelimiter.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

        #region event action

		private void buttonServerStart_Click(object sender, System.EventArgs e)
		{
			StartServer();
		}

		private void buttonServerStop_Click(object sender, System.EventArgs e)
		{
			StopServer();
		}

		private void comboBoxDelimiterLine_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Example: choosing "\r\n" unescapes to the two characters CR and LF.
			DELIMITER_LINE = Regex.Unescape(comboBoxDelimiterLine.Text);
		}

		private void comboBoxDelimiterItem_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DELIMITER_ARGS = Regex.Unescape(comboBoxDelimiterItem.Text);
		}

		private void checkBoxAutoStart_CheckedChanged(object sender, System.EventArgs e)
		{

		}
		#endregion

		/// <summary>
        /// get client thread by client ID
		/// </summary>
		public ClientThread GetClient(int cID)
		{
			// A Hashtable lookup with an unknown key gives null rather than throwing, so an unused
			// ID returns null.
			ClientThread client = null;
			try{
				client = (ClientThread)clientHolder[cID];
			}
			catch{

			}
			return client;
		}
        /// <summary>
        /// remove client from clienthandler by client ID which is formerly stored.
        /// </summary>
		internal void RemoveClient(int clientID)
		{
			// Removing an ID that is not present does nothing.
			clientHolder.Remove(clientID);
		}
        #region server
        #region start and sotp
        private void StartServer(){
            try{
                if(!checkBoxLocalHost.Checked){
                        // An empty or loopback entry without the localhost box falls back to
                        // Items[0], which InitIP filled with the first resolved address.
                        if(this.comboBoxIP.Text == "" || this.comboBoxIP.Text == LOCAL_IP){
                            this.comboBoxIP.SelectedItem = this.comboBoxIP.Text = this.comboBoxIP.Items[0].ToString();
                            this.ipAddress = IPAddress.Parse(this.comboBoxIP.SelectedItem.ToString());
                        }else{
                            this.ipAddress = IPAddress.Parse(this.comboBoxIP.Text);
                        }
                }else{
                    this.ipAddress = IPAddress.Parse(LOCAL_IP);
                    if(!comboBoxIP.Items.Contains(LOCAL_IP)){
                        this.comboBoxIP.Items.Add(LOCAL_IP);
                    }
                    this.comboBoxIP.SelectedItem = LOCAL_IP;
                }
            }catch(Exception e){
                // A bad address such as "abc" makes IPAddress.Parse throw; the error is reported
                // and the buttons stay as they were.
                PrintError(e.Message);
                return;
            }

            // The start button is disabled before the attempt and re-enabled only if Start fails,
            // so it cannot be pressed twice while starting.
            this.buttonServerStart.Enabled = false;
            this.port = (int)numericUpDownPort.Value;

            InitDelimiter();
            if (this.Start()){
                this.buttonServerStop.Enabled = true;
                // Settings are locked while running, so the IP, port and delimiters cannot change
                // under a live listener.
                ChangeGUIEnabled(false);
            }else{
                this.buttonServerStart.Enabled = true;
            }
        }
        private void StopServer() {
            this.Stop();
            this.buttonServerStop.Enabled = false;
            this.buttonServerStart.Enabled = true;
            ChangeGUIEnabled(true);
        }
        private void ChangeGUIEnabled(bool flag){
            this.comboBoxDelimiterItem.Enabled = flag;
            this.comboBoxDelimiterLine.Enabled = flag;
            this.comboBoxIP.Enabled = flag;
            this.numericUpDownPort.Enabled = flag;
            this.checkBoxLocalHost.Enabled = flag;
            this.checkBoxAutoStart.Enabled = flag;
        }
		/// <summary>
		/// start server with the given port
		/// </summary>
		/// <param name="port">port number</param>
		private void Start(int port){
			// The bool result of Start is discarded here, so the caller gets no failure signal.
			this.port = port;
			this.Start();
		}

		private bool Start(){
			try{
				//set server info
				tcpListener = new TcpListener(this.ipAddress,port);
				tcpListener.Start();

                // stand by
				Thread t = new Thread(new ThreadStart(this.Wait));
				// Key 0 is the accept thread; Add throws if that key is already present, which
				// lands in the catch and returns false, and CloseAllThreads clears the table so a
				// later start can add it again.
				threadHolder.Add(0,t);
				t.Start();
				PrintMessage("サーバーを開始しました．(IP:{0}, Port:{1})",this.ipAddress,this.port);
				return true;
			}catch(Exception e){
				PrintError("サーバーの開始に失敗しました．(IP:{0}, Port:{1})",this.ipAddress,this.port);
				PrintError(e.Message);
				return false;
			}
		}

		/// <summary>
		/// stop server
		/// </summary>
		private void Stop(){
			// if close callde from several threads,multiple call Avoidance
			if (!closing){
				// Set for the whole shutdown so a nested or repeated Stop call in the meantime
				// does nothing.
				closing = true;
				//close all threads
				this.CloseAllThreads();
				PrintMessage("サーバーを停止しました．");
				closing = false;
			}
		}

		/// <summary>
		/// stand by until access req. comes,This method is called on a differnt thread created by Thread method
		/// </summary>
		private void Wait(){
			try{
				while(true){
					// Blocks until a connection arrives; stopping the listener makes this throw
					// SocketException, which ends the loop quietly below.
					TcpClient client = tcpListener.AcceptTcpClient();
                    client.ReceiveTimeout = RECEIVE_TIMEOUT;
                    client.SendTimeout = SEND_TIMEOUT;
					// Fewer than 10 entries guarantees a free ID in 1..10, so the search ends.
					// Example: IDs 1 to 3 taken and clientID at 1 gives 2, 3, then 4; with 10
					// taken the search wraps to 1.
					if (clientHolder.Count < CLIENT_ID_MAX){
						while (clientHolder.Contains(clientID)) {
							if (clientID < CLIENT_ID_MAX) Interlocked.Increment(ref clientID);
							else clientID = 1;
						}
						ClientThread cl = new ClientThread(this,client,clientID);
						lock(this){
							// Locked on this, the same lock WriteAllSockets holds while it walks
							// the table.
							this.clientHolder.Add(clientID,cl);
						}
						PrintDebug("クライアント({0})が接続しました．",clientID);
						Thread.Sleep(100);
					}else{
						// With all 10 IDs in use, the new connection is closed at once.
						client.Close();
					}
				}
			}catch(SocketException){
			}catch(System.Threading.ThreadAbortException){
				// Cancels the abort raised by CloseAllThreads so the thread leaves this method
				// normally.
				System.Threading.Thread.ResetAbort();
			}catch(Exception e){
				PrintError(e.Message);
			}
		}
		#endregion

		#region Join and split data

		/// <summary>
		/// Example: ["a","b"] with comma and CR LF gives "a,b\r\n"; if string.Join throws (e.g.
		/// null args), the error is reported and "" is returned.
		/// </summary>
		internal string Join(string[] args){
			string message = "";
			try{
				message = string.Join(DELIMITER_ARGS,args);
				message += DELIMITER_LINE;
			}catch(Exception e){
				PrintError(e.Message);
			}
			return message;
		}
		/// <summary>
		/// Splits on each character of DELIMITER_ARGS, so "a,b" gives ["a","b"]; the line delimiter
		/// is not removed, and a null message returns null after reporting the error.
		/// </summary>
		internal string[] Split(string message){
			string[] args = null;
			try{
				args = message.Split(DELIMITER_ARGS.ToCharArray());
			}catch(Exception e){
				PrintError(e.Message);
			}
			return args;
		}
		#endregion

        #region writing
        /// <summary>
        /// write [line] to all sockets
        /// </summary>
        /// <param name="args">line message</param>
		public void WriteAllSockets(string[] args){
            // Holding the lock keeps Wait from adding a client while the values are enumerated.
            lock(this){
                foreach(ClientThread client in clientHolder.Values) {
                    // threadWriting is true only for the duration of each client's WriteSocket
                    // call.
                    client.threadWriting = true;
                    client.WriteSocket(args);
                    client.threadWriting = false;
                }
            }
        }
        #endregion

		private void CloseAllThreads(){
			// Stopping the listener unblocks AcceptTcpClient in Wait with a SocketException,
			// ending the accept loop.
			if(tcpListener!=null){
				tcpListener.Stop();
				tcpListener = null;
			}

			// Clients are disposed from a copy of the values, so enumeration stays valid even if
			// clientHolder changes while a client is disposed.
			try{
                // all clients applely
                foreach(ClientThread client in new ArrayList(clientHolder.Values)) {
                    try{ client.Dispose(); } catch{ }
                }
            }catch{
                //clientHolder is in doubt when first call of this method
            }

            // Any thread still running, such as the accept thread, is aborted; Wait answers this
            // with ResetAbort.
            foreach(Thread thread in threadHolder.Values) {
                try{
                    if (thread.IsAlive)thread.Abort();
                }catch{
                }
            }

            try{
                clientHolder.Clear();
                threadHolder.Clear();
            }catch{

            }
		}

        /// <summary>
        /// register read handler which is described with delegate.
        /// </summary>
        /// <param name="readHandler">read handler</param>
		public void AddReadHandler(ReadHandler readHandler){
			// Keys are the count at registration time, so handlers get 0, 1, 2 and so on in the
			// order added.
			this.readHandlerHolder.Add(this.readHandlerHolder.Count,readHandler);
		}
		#endregion

		#region event handler comes from client thread
		/// <summary>
		/// event handler calls when write event occured in client thread like console TCPClient.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">argument</param>
		public void OnServerWriteEvent(System.Object sender,ServerEventArgs e){
			try{
				// Relays one client's line to every connected client, including the one that sent
				// it.
				this.WriteAllSockets(e.Args);
			}catch(Exception ex){
				this.PrintError(ex.Message);
			}
		}
		#endregion

		#region comment
		public void PrintError(string m,params object[] args){
            //avoid from multiple event calling
            lock(this) {
			    // Each Print method formats m with args through string.Format and raises
			    // messageHandler under lock(this), so messages from several threads are delivered
			    // one at a time; States tags errors and debug text, and PrintMessage passes none.
			    MessageEventArgs e = new MessageEventArgs(string.Format(m,args),States.Error);
			    if (messageHandler != null) messageHandler(this,e);
            }
		}
		public void PrintMessage(string m,params object[] args){
            lock(this) {
                MessageEventArgs e = new MessageEventArgs(string.Format(m,args));
                if (messageHandler != null) messageHandler(this,e);
            }
		}
		public void PrintDebug(string m,params object[] args){
            lock(this) {
                MessageEventArgs e = new MessageEventArgs(string.Format(m,args),States.Debug);
                if (messageHandler != null) messageHandler(this,e);
            }
		}

        /// <summary>
        /// save setting
        /// </summary>
		public void SaveSetting(){
			StreamWriter sw = null;
			// The whole file is overwritten on each save; a missing "setting" folder makes
			// StreamWriter throw, which is reported.
			string path = Application.StartupPath + @"\" + SETTING_FILE;
			try{
				sw = new StreamWriter(path,false);
				//save other settings
				sw.WriteLine("{0}\t{1}\t{2}",numericUpDownPort.Value,checkBoxLocalHost.Checked,checkBoxAutoStart.Checked);
				try{
					// Delimiters are saved in their escaped item form, e.g. the four characters
					// \r\n, and unescaped only when used.
					sw.WriteLine("{0}",comboBoxDelimiterItem.SelectedItem);
				}catch{
					sw.WriteLine("{0}",comboBoxDelimiterItem.Items[0]);
				}
				try{
					sw.WriteLine("{0}",comboBoxDelimiterLine.SelectedItem);
				}catch{
					sw.WriteLine("{0}",comboBoxDelimiterLine.Items[0]);
				}
			}catch(Exception e){
				PrintMessage(e.Message);
			}finally{
				if (sw != null){
					sw.Close();
					sw = null;
				}
			}
		}
        /// <summary>
        /// laod setting
        /// </summary>
		public void LoadSetting(){
			StreamReader sr = null;
			string path = Application.StartupPath + @"\" + SETTING_FILE;
			string line = "";
			string[] tmp = null;

			try{
				// Without a file, the designer defaults stay: port 4321, both boxes unchecked,
				// comma and CR LF.
				if (!File.Exists(path))return;
				sr = new StreamReader(path);
				//server onfiguration
				line = sr.ReadLine();
				tmp = line.Split("\t".ToCharArray());
				// A value outside 0 to 65535 or non-numeric text throws, and the settings after it
				// in the file are not loaded.
				numericUpDownPort.Value = int.Parse(tmp[0]);
				checkBoxLocalHost.Checked = bool.Parse(tmp[1]);
				checkBoxAutoStart.Checked = bool.Parse(tmp[2]);
				//delimitor
				line = sr.ReadLine();
				// Restores the escaped text, such as "\t", into the combo box.
				comboBoxDelimiterItem.Text = line;
				line = sr.ReadLine();
				comboBoxDelimiterLine.Text = line;
				line = sr.ReadLine();
				if (line != null) tmp = line.Split("\t".ToCharArray());
			}catch(Exception e){
				PrintError(e.Message);
			}finally{
				if (sr != null){
					sr.Close();
					sr = null;
				}
			}

		}

		private void textBoxBinary_TextChanged(object sender, System.EventArgs e)
		{

		}
        #endregion
    }

    #region server event argument

	/// <summary>
	/// server event argument
	/// </summary>
	public class ServerEventArgs : EventArgs
	{
		/// <summary>
		/// constractor
		/// </summary>
		/// <param name="args">string lien</param>
		public ServerEventArgs(string[] args)
		{
			// Each constructor fills one payload (args, bytes or state) and sets the other to
			// null; constructors without a client ID leave it at 0.
			this.args = args;
			this.bytes = null;
			state = ClientConnectStates.None;
		}
		/// <summary>
		/// constractor
		/// </summary>
		/// <param name="bytes">byte datas</param>
		public ServerEventArgs(byte[] bytes)
		{
			this.bytes = bytes;
			this.args = null;
			state = ClientConnectStates.None;
		}
		/// <summary>
		/// constractor
		/// </summary>
		/// <param name="args">string lien</param>
		/// <param name="clientID">client id</param>
		public ServerEventArgs(string[] args,int clientID)
		{
			this.args = args;
			this.bytes = null;
			this.clientID = clientID;
			state = ClientConnectStates.None;
		}
		/// <summary>
		/// constractor
		/// </summary>
		/// <param name="bytes">byte datas</param>
		/// <param name="clientID">client id</param>
		public ServerEventArgs(byte[] bytes,int clientID)
		{
			this.bytes = bytes;
			this.args = null;
			this.clientID = clientID;
			state = ClientConnectStates.None;
		}
		/// <summary>
		/// constractor
		/// </summary>
		/// <param name="state">client state</param>
		/// <param name="clientID">client id</param>
		public ServerEventArgs(ClientConnectStates state,int clientID)
		{
			// Carries only a connection state change for the given client, with no text or bytes.
			this.bytes = null;
			this.args = null;
			this.clientID = clientID;
			this.state = state;
		}
		/// <summary>
		/// string line
		/// </summary>
		public string[] Args
		{
			get
			{
				return args;
			}
		}
		/// <summary>
		/// byte datas
		/// </summary>
		public byte[] Bytes
		{
			get
			{
				return bytes;
			}
		}
		/// <summary>
		/// client id
		/// </summary>
		public int ClientID
		{
			get
			{
				return clientID;
			}
		}
		/// <summary>
		/// client state
		/// </summary>
		public ClientConnectStates ConnectState
		{
			get
			{
				return this.state;
			}
		}
		private string[] args;
		private byte[] bytes;
		private ClientConnectStates state;
		private int clientID = 0;
	}
	#endregion
}
