/*
 * Drives one USB bit-bang I/O device, chosen by its serial number, as a panel of eight pins; each
 * pin has a combo box that sets it to In or Out and a check box that shows or drives it. Open gets
 * a handle from the ftd2xx native library, applies the direction mask and writes the Out check
 * boxes, then starts a timer that polls the pin byte and mirrors In pins into their check boxes.
 * The guiState field gates every device call: SetIOMode, SetData and GetData return false unless
 * it is Open, so Open must switch state before calling them. Server messages and check-box events
 * feed the same methods, and pin directions and check states persist to a per-serial text file on
 * load, detach and dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;

namespace CalviTec.Devices.Parallel.Control
{
    /// <summary>
    /// Each instance owns at most one device handle, and handle 0 stands for "nothing open";
    /// Dispose closes only a non-zero handle and then saves the settings file.
    /// </summary>
    public class Base : ControlBase
    {
        /// <summary>
        /// Prefix of the settings file name; GetSettingFile joins it with the serial number.
        /// </summary>
        public const string SETTING_HEADER = "setting_control";

        /// <summary>
        /// Format strings for PrintDebug and PrintError; the port messages print the byte as two
        /// upper-case hex digits, so a mask of 5 appears as "05".
        /// </summary>
        private const string STR_OPEN_DEVICE = "デバイスに接続しました:{0}";
        private const string STR_OPEN_DEVICE_ERROR = "デバイスの接続に失敗しました:{0}";
        private const string STR_CLOSE_DEVICE = "デバイスを切断しました:{0}";
        private const string STR_CLOSE_DEVICE_ERROR = "デバイスの切断に失敗しました:{0}";
        private const string STR_RESET_DEVICE = "デバイスをリセットしました:{0}";
        private const string STR_RESET_DEVICE_ERROR = "デバイスのリセットに失敗しました:{0}";
        private const string STR_SETTING_PORT = "IO設定に成功しました:{0:X2}";
        private const string STR_SETTING_PORT_ERROR = "IO設定に失敗しました:{0:X2}";
        private const string STR_OUT_PORT = "出力に成功しました:{0:X2}";
        private const string STR_OUT_PORT_ERROR = "出力に失敗しました:{0:X2}";
        private const string STR_IN_PORT = "入力に成功しました:{0:X2}";
        private const string STR_IN_PORT_ERROR = "入力に失敗しました:{0:X2}";

        private enum FT_DEVICE_TYPES
        {
            FT_DEVICE_BM,
            FT_DEVICE_AM,
            FT_DEVICE_100AX,
            FT_DEVICE_UNKNOWN,
            FT_DEVICE_2232C,
            FT_DEVICE_232R
        }

        /// <summary>
        /// The implicit values 0, 1, 2 and so on must stay in this order, because every native
        /// call's return code is compared against these members, with FT_OK as 0.
        /// </summary>
        private enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_NOT_SUPPORTED,
            FT_OTHER_ERROR,
            FT_DEVICE_LIST_NOT_READY,
        }

        /// <summary>
        /// モード
        /// </summary>
        private enum GuiStates
        {
            Disabled,       // 一旦無効化する
            Close,          // デバイスは閉じている
            Open            // デバイスは開いている
        }


        /// <summary>
        /// Flag words for FT_ListDevices; GetDeviceAll first passes FT_LIST_BY_NUMBER_ONLY to get a
        /// count, then ORs FT_LIST_BY_INDEX with another flag to read each serial by index.
        /// </summary>
        private const uint FT_LIST_BY_NUMBER_ONLY = 0x80000000;
        private const uint FT_LIST_BY_INDEX = 0x40000000;
        private const uint FT_LIST_ALL = 0x20000000;

        private const int FT_OPEN_BY_SERIAL_NUMBER = 1;
        private const int FT_OPEN_BY_DESCRIPTION = 2;
        private const int FT_OPEN_BY_LOCATION = 4;

        /// <summary>
        /// Bit-mode values for FT_SetBitMode; only FT_SET_BITBANG_ASYNC is passed, in SetIOMode.
        /// </summary>
        private const int FT_SET_RESET = 0;
        private const int FT_SET_BITBANG_ASYNC = 1;
        private const int FT_SET_MPSSE = 2;
        private const int FT_SET_BITBANG_SYNC = 4;
        private const int FT_SET_MCU_EMULATION = 8;
        private const int FT_SET_FAST_SERIAL = 16;
        private const int FT_SET_BITBANG_CBUS = 32;

        // DLLインポート
        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_Open(int iDevice, int* ftHandle);

        [DllImport("ftd2xx", SetLastError = true)]
        static private extern FT_STATUS FT_Close(int ftHandle);

        [DllImport("ftd2xx", SetLastError = true)]
        static private extern FT_STATUS FT_SetBaudRate(int ftHandle, UInt32 dwBaudRate);

        /// <summary>
        /// Overload with a pointer first argument, so the library can write the device count into
        /// it.
        /// </summary>
        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_ListDevices(int* pvArg1, Byte* pvArg2, UInt32 dwFlags);

        /// <summary>
        /// Overload with the first argument passed by value, used to give a device index rather
        /// than receive a count.
        /// </summary>
        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_ListDevices(int pvArg1, Byte* pvArg2, UInt32 dwFlags);

        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_GetBitMode(int ftHandle, Byte* pucMode);

        [DllImport("ftd2xx", SetLastError = true)]
        static private extern FT_STATUS FT_SetBitMode(int ftHandle, byte ucMask, byte ucMode);

        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_Read(int ftHandle, Byte* lpBuffer, UInt32 dwBytesToRead, UInt32* lpdwBytesReturned);

        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_Write(int ftHandle, Byte* lpBuffer, UInt32 dwBytesToWrite, UInt32* lpdwBytesWritten);

        [DllImport("ftd2xx", SetLastError = true)]
        static private extern FT_STATUS FT_ResetDevice(int ftHandle);

        [DllImport("ftd2xx", SetLastError = true)]
        unsafe private static extern FT_STATUS FT_OpenEx(String pvArg1, int dwFlags, int* ftHandle);

        /* メンバ変数 */
        private string serialNumber = "";
        /// <summary>
        /// Set from FT_OpenEx in Open and reset to 0 only after a successful FT_Close; every read,
        /// write and mode call passes it.
        /// </summary>
        private int handle = 0;     // デバイスのハンドル
        private bool openFlag = false;
        private bool commandSendFlag = true;       // ポート状態送信フラグ

        /// <summary>
        /// Index i in both arrays stands for bit i of the port byte, so the order of assignments in
        /// InitComponentArray sets the bit mapping.
        /// </summary>
        private CheckBox[] checkBoxIOs;
        private ComboBox[] comboBoxIOs;
        /// <summary>
        /// Starts as Close, so device I/O methods return early until Open succeeds.
        /// </summary>
        private GuiStates guiState = GuiStates.Close;

        #region 初期化

        /// <summary>
        /// InitComponentArray must run after InitializeComponent, because the designer fields it
        /// copies are null until then; serialNumber is stored before the Load event, which builds
        /// the settings file path from it.
        /// </summary>
        public Base(string serial) : base("Parallel", GetLabel(serial))
        {
            InitializeComponent();
            InitComponentArray();
            serialNumber = serial;
        }

        /// <summary>
        /// Loading the settings changes combo and check values, and the handlers this fires reach
        /// SetIOMode and SetData; both return at once here because guiState is still Close, so the
        /// device sees nothing until Open.
        /// </summary>
        private void Base_Load(object sender, EventArgs e)
        {
            LoadSetting();
            ChangeGuiState(GuiStates.Close);
            SetIOMode();

        }

        private void InitComponentArray()
        {
            checkBoxIOs = new CheckBox[8];
            checkBoxIOs[0] = checkBoxIO0;
            checkBoxIOs[1] = checkBoxIO1;
            checkBoxIOs[2] = checkBoxIO2;
            checkBoxIOs[3] = checkBoxIO3;
            checkBoxIOs[4] = checkBoxIO4;
            checkBoxIOs[5] = checkBoxIO5;
            checkBoxIOs[6] = checkBoxIO6;
            checkBoxIOs[7] = checkBoxIO7;

            comboBoxIOs = new ComboBox[8];
            comboBoxIOs[0] = comboBoxIO0;
            comboBoxIOs[1] = comboBoxIO1;
            comboBoxIOs[2] = comboBoxIO2;
            comboBoxIOs[3] = comboBoxIO3;
            comboBoxIOs[4] = comboBoxIO4;
            comboBoxIOs[5] = comboBoxIO5;
            comboBoxIOs[6] = comboBoxIO6;
            comboBoxIOs[7] = comboBoxIO7;
        }

        /// <summary>
        /// For serial "A1" this yields "Parallel:A1".
        /// </summary>
        private static string GetLabel(string serialNumber)
        {
            string label = string.Format("{0}:{1}", "Parallel", serialNumber);

            return label;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// アドレスの照合
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public bool CheckAddress(string serialNumber)
        {
            // Compares ordinally and ignores case, so "ab12" matches a stored "AB12".
            if (string.Equals(serialNumber, this.serialNumber, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Expects the device type in args[0] and the serial in args[2]; a serial of "0" matches
        /// every instance. An array shorter than three elements throws, and OnServerReadEvent
        /// catches and logs that.
        /// </summary>
        private bool CheckAddress(string[] args)
        {
            string deviceType = args[0];
            string serial = args[2];

            if (deviceType == "Parallel" && (serial == "0" || CheckAddress(serial)))
                return true;

            return false;
        }

        public bool GetEnabled()
        {
            return groupBox1.Enabled;
        }

        public void SetEnabled(bool enabled)
        {
            groupBox1.Enabled = enabled;
        }

        /// <summary>
        /// アドレス
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }

        #endregion

        #region ボタン/チェックボックスSelectedIndexChanged

        #region UI操作

        /// <summary>
        /// 切り離しボタンイベント
        /// </summary>
        private void buttonDettach_Click(object sender, EventArgs e)
        {
            // Dettach toggles groupBox1.Enabled, so reading it afterwards gives the new state:
            // true means the panel was just re-attached.
            Dettach(groupBox1.Enabled);

            if (groupBox1.Enabled)
            {
                // 接続
                CreateServerWriteEvent("Attach");
            }
            else
            {
                CreateServerWriteEvent("Dettach");
            }
        }

        /// <summary>
        /// 切り離し
        /// </summary>
        /// <param name="flag"></param>
        public void Dettach(bool flag)
        {
            // Detaching disables the panel and saves the settings first, so the current pin setup
            // is on disk; re-attaching only re-enables it and changes the button glyph.
            if (flag)
            {
                buttonDettach.Text = "^";
                groupBox1.Enabled = false;
                SaveSetting();
            }
            else
            {
                groupBox1.Enabled = true;
                buttonDettach.Text = "x";
            }
        }

        /// <summary>
        /// 開くボタンイベント
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// 閉じるボタンイベント
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// リセットボタンイベント
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            Reset();
        }

        #region GUI状態変更
        /// <summary>
        /// GUIを変更する
        /// </summary>
        /// <param name="state"></param>
        private void ChangeGuiState(GuiStates state)
        {
            // Disabled greys out all controls while a native call runs; Open locks the interval
            // box and enables Close, while Close leaves only Open and the interval editable.
            guiState = state;
            switch (state)
            {
                case GuiStates.Disabled:    // 一度無効化
                    buttonClose.Enabled = false;
                    buttonOpen.Enabled = false;
                    buttonReset.Enabled = false;
                    numericUpDownInterval.Enabled = false;
                    groupBoxPort.Enabled = false;
                    break;
                case GuiStates.Close:      // 閉じている
                    buttonClose.Enabled = false;
                    buttonOpen.Enabled = true;
                    buttonReset.Enabled = false;
                    numericUpDownInterval.Enabled = true;
                    groupBoxPort.Enabled = true;
                    break;
                case GuiStates.Open:       // 開いている
                    buttonClose.Enabled = true;
                    buttonOpen.Enabled = false;
                    buttonReset.Enabled = true;
                    numericUpDownInterval.Enabled = false;
                    groupBoxPort.Enabled = true;
                    break;
            }
        }
        #endregion

        #endregion

        #region デバイスの制御

        #region 開く
        /// <summary>
        /// Returns true only when FT_OpenEx reports FT_OK. On success the handle is stored, and
        /// then state, pin directions, outputs and polling are set up in that order.
        /// </summary>
        public unsafe bool Open()
        {
            bool flag = false;
            FT_STATUS ftStatus;
            int[] ftHandle = new int[1];

            try
            {
                ChangeGuiState(GuiStates.Disabled);

                // FT_OpenEx writes the handle through a pointer, so the one-element array is
                // pinned while the native call fills it.
                fixed (int* lpHandle = ftHandle)
                {
                    ftStatus = FT_OpenEx(serialNumber, FT_OPEN_BY_SERIAL_NUMBER, lpHandle);
                }

                if (ftStatus == FT_STATUS.FT_OK)
                {
                    flag = true;
                    handle = ftHandle[0];
                }
            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
                buttonOpen.Enabled = true;
                flag = false;
            }

            if (flag == true)
            {
                PrintDebug(STR_OPEN_DEVICE, serialNumber);
                // The state must be Open before SetIOMode and SetData, since both return false
                // otherwise; the timer starts last, so polling only begins once directions are
                // set.
                ChangeGuiState(GuiStates.Open);
                SetIOMode();
                SetData();
                timer1.Interval = (int)numericUpDownInterval.Value;
                timer1.Enabled = true;
            }
            else
            {
                PrintError(STR_OPEN_DEVICE_ERROR, serialNumber);
                ChangeGuiState(GuiStates.Close);
            }

            return flag;
        }
        #endregion

        #region 閉じる
        /// <summary>
        /// Returns true only when FT_Close reports FT_OK, and only then is handle cleared to 0.
        /// Whatever the result, the timer stops and the panel returns to the Close state.
        /// </summary>
        public bool Close()
        {
            bool flag = false;

            try
            {
                ChangeGuiState(GuiStates.Disabled);

                if (FT_Close(handle) == FT_STATUS.FT_OK)
                {
                    flag = true;
                    handle = 0;
                }
            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
            }

            if (flag == true)
            {
                PrintDebug(STR_CLOSE_DEVICE, serialNumber);
            }
            else
            {
                buttonOpen.Enabled = true;
                PrintError(STR_CLOSE_DEVICE_ERROR, serialNumber);
            }
            timer1.Enabled = false;
            ChangeGuiState(GuiStates.Close);

            return flag;
        }
        #endregion

        #region リセット
        /// <summary>
        /// Calls FT_ResetDevice on the current handle; on success it re-applies the direction mask,
        /// since SetIOMode needs the Open state set just before it.
        /// </summary>
        public bool Reset()
        {
            bool flag = false;

            try
            {
                ChangeGuiState(GuiStates.Disabled);

                if (FT_ResetDevice(handle) == FT_STATUS.FT_OK)
                {
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
            }

            if (flag == true)
            {
                ChangeGuiState(GuiStates.Open);
                SetIOMode();
                PrintMessage(STR_RESET_DEVICE, serialNumber);
            }
            else
            {
                buttonOpen.Enabled = true;
                PrintError(STR_RESET_DEVICE_ERROR, serialNumber);
            }
            // Leaves the panel in the Open state whether or not the reset succeeded.
            ChangeGuiState(GuiStates.Open);

            return flag;
        }
        #endregion

        #endregion

        #endregion

        #region ファイル入出力

        #region 設定保存
        /// <summary>
        /// For serial "A1" this gives SETTING_DIR\setting_control_A1.txt.
        /// </summary>
        private string GetSettingFile()
        {
            string filePath = SETTING_DIR + "\\" + string.Format("{0}_{1}.txt", SETTING_HEADER, serialNumber);

            return filePath;
        }

        /// <summary>
        /// 設定の保存をする
        /// </summary>
        public override void SaveSetting()
        {
            System.IO.StreamWriter file = null;
            string filePath = GetSettingFile();

            try
            {
                // The false argument overwrites any existing file instead of appending.
                file = new System.IO.StreamWriter(filePath, false);

                // The first line holds the eight combo selections and the second the eight check
                // states, each value followed by a tab, for example "Out\tIn\t...\tIn\t" and then
                // "True\tFalse\t...".
                for (int i = 0; i < comboBoxIOs.Length; i++)
                {
                    // comboBoxIOX
                    file.Write("{0}\t", comboBoxIOs[i].SelectedItem);
                }
                file.WriteLine();

                for (int i = 0; i < checkBoxIOs.Length; i++)
                {
                    // checkBoxIOX
                    file.Write("{0}\t", checkBoxIOs[i].Checked);
                }
                file.WriteLine();
            }
            catch (System.IO.IOException ex)
            {
                PrintError(ex.Message);
            }
            catch (Exception)
            {
                PrintError("Saving " + Path.GetFileName(filePath));
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                    file = null;
                }
            }
        }
        #endregion

        #region 設定読み込み
        /// <summary>
        /// 設定の読み込みをする
        /// </summary>
        public override void LoadSetting()
        {
            System.IO.StreamReader file = null;
            string filePath = GetSettingFile();

            try
            {
                // A missing file is not an error; the controls keep their designer defaults.
                if (System.IO.File.Exists(filePath))
                {
                    file = new System.IO.StreamReader(filePath);

                    string line = null;
                    string[] items = null;

                    // Because each line ends with a tab, Split returns nine items, the last one
                    // empty, and only the first eight are read.
                    line = file.ReadLine();
                    items = line.Split("\t".ToCharArray());

                    // Setting SelectedItem fires SelectedIndexChanged, and so SetIOMode, for each
                    // pin whose value changes.
                    for (int i = 0; i < comboBoxIOs.Length; i++)
                    {
                        //combobox0
                        comboBoxIOs[i].SelectedItem = items[i];
                    }

                    line = file.ReadLine();
                    items = line.Split("\t".ToCharArray());

                    // A missing line, too few items or a value other than True or False throws;
                    // the general catch logs it with the file name, and pins not yet reached keep
                    // their current values.
                    for (int i = 0; i < checkBoxIOs.Length; i++)
                    {
                        //checkbox0
                        checkBoxIOs[i].Checked = bool.Parse(items[i]);
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                PrintError(ex.Message);
            }
            catch (Exception)
            {
                PrintError("Loading " + Path.GetFileName(filePath));
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                    file = null;
                }
            }
        }
        #endregion

        #endregion

        #region イベントハンドラ
        #region コンボボックス
        private void comboBoxIO0_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO1_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO2_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO3_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO4_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO5_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO6_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        private void comboBoxIO7_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetIOMode();
        }

        /// <summary>
        /// Builds the direction mask with bit i set when pin i is Out, enables only the Out check
        /// boxes, and sends the mask with asynchronous bit-bang mode. Returns false without
        /// touching the device unless guiState is Open.
        /// </summary>
        private bool SetIOMode()
        {
            byte mode = 0;
            FT_STATUS ftStatus;
            bool flag = false;

            if (guiState != GuiStates.Open)
            {
                return false;
            }

            for (int i = 0; i < comboBoxIOs.Length; i++)
            {
                // Example: with pins 0 and 2 set to Out and the rest In, mode becomes 1 | 4 =
                // 0x05, and only check boxes 0 and 2 stay enabled.
                if (comboBoxIOs[i].SelectedItem.ToString() == "Out")
                {
                    mode |= (byte)(1 << i);

                    checkBoxIOs[i].Enabled = true;
                }
                else
                {
                    checkBoxIOs[i].Enabled = false;
                }
            }

            try
            {
                ftStatus = FT_SetBitMode(handle, mode, FT_SET_BITBANG_ASYNC);

                if(ftStatus == FT_STATUS.FT_OK)
                {
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
            }

            if(flag == true)
            {
                PrintDebug(STR_SETTING_PORT, mode);
            }
            else
            {
                PrintError(STR_SETTING_PORT_ERROR, mode);
            }

            return flag;
        }
        #endregion

        #region チェックボックス
        private void checkBoxIO0_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(0);
        }

        private void checkBoxIO1_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(1);
        }

        private void checkBoxIO2_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(2);
        }

        private void checkBoxIO3_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(3);
        }

        private void checkBoxIO4_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(4);
        }

        private void checkBoxIO5_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(5);
        }

        private void checkBoxIO6_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(6);
        }

        private void checkBoxIO7_CheckedChanged(object sender, EventArgs e)
        {
            OnCheckedChangedEvent(7);
        }
        #endregion

        #region　定周期
        /// <summary>
        /// Fires every numericUpDownInterval milliseconds, from 1 to 1000 with a default of 100,
        /// and polls the pins.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            GetData();
        }

        /// <summary>
        /// Updates the running timer at once, although the box is only editable while the device is
        /// closed.
        /// </summary>
        private void numericUpDownInterval_ValueChanged(object sender, EventArgs e)
        {
            timer1.Interval = (int)numericUpDownInterval.Value;
        }
        #endregion

        /// <summary>
        /// A change on an Out pin writes the whole output byte; a change on an In pin, which
        /// GetData makes when it updates the box, is reported to the server.
        /// </summary>
        private void OnCheckedChangedEvent(int num)
        {
            if (comboBoxIOs[num].SelectedItem.ToString() == "Out")
            {
                SetData();
            }
            else
            {
                CreateServerWriteEvent(num, checkBoxIOs[num].Checked);
            }
        }

        #endregion

        #region 入出力

        #region 出力
        /// <summary>
        /// Packs every checked box into one byte, bit i for box i, and writes that single byte to
        /// the device. Returns false unless guiState is Open.
        /// </summary>
        private bool SetData()
        {
            byte[] txBuffer = new byte[1];
            FT_STATUS ftStatus;
            UInt32 bytesWritten = 0;
            bool flag = false;

            if (guiState != GuiStates.Open)
            {
                return false;
            }

            // Example: with boxes 1 and 3 checked the byte is 2 | 8 = 0x0A; bits of In pins are
            // included too, because every box is read.
            for (int num = 0; num < checkBoxIOs.Length; num++)
            {
                if (checkBoxIOs[num].Checked == true)
                {
                    txBuffer[0] |= (byte)(1 << num);
                }
            }

            try
            {
                unsafe
                {
                    fixed (byte* lpBuffer = txBuffer)
                    {
                        ftStatus = FT_Write(handle, lpBuffer, (uint)txBuffer.Length, &bytesWritten);
                    }
                }

                if (ftStatus == FT_STATUS.FT_OK)
                {
                    flag = true;
                }

            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
            }


            if (flag == true)
            {
                PrintDebug(STR_OUT_PORT, txBuffer[0]);
            }
            else
            {
                PrintError(STR_OUT_PORT_ERROR, txBuffer[0]);
            }

            return flag;
        }
        #endregion

        #region 入力
        /// <summary>
        /// Reads the pin byte with FT_GetBitMode and updates only the check boxes of pins set to
        /// In; any failure is logged and the device is closed, which also stops the timer.
        /// </summary>
        private bool GetData()
        {
            byte[] rxBuffer = new byte[1];
            FT_STATUS ftStatus;
            bool flag = false;

            if (guiState != GuiStates.Open)
            {
                return false;
            }

            try
            {
                unsafe
                {
                    fixed (byte* lpBuffer = rxBuffer)
                    {
                        ftStatus = FT_GetBitMode(handle, lpBuffer);
                    }
                }

                if (ftStatus == FT_STATUS.FT_OK)
                {
                    flag = true;
                    for (int i = 0; i < checkBoxIOs.Length; i++)
                    {
                        if (comboBoxIOs[i].SelectedItem.ToString() == "In")
                        {
                            // The byte is inverted before masking, so a 0 bit checks the box.
                            // Example: with a read of 0xFE, bit 0 gives (~0xFE) & 1 = 1, so box 0
                            // is checked, and bit 1 gives 0, so box 1 is cleared.
                            int tmp = (~rxBuffer[0]) & (1 << i);

                            if (tmp >= 1)
                            {
                                checkBoxIOs[i].Checked = true;
                            }
                            else
                            {
                                checkBoxIOs[i].Checked = false;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PrintError(ex.ToString());
            }

            if (flag == true)
            {
                PrintDebug(STR_IN_PORT, rxBuffer[0]);
            }
            else
            {
                PrintError(STR_IN_PORT_ERROR, rxBuffer[0]);

                // Close stops the timer, so a failed read is not retried on every tick.
                Close();
            }

            return flag;
        }
        #endregion

        #endregion

        #region ネットワークインターフェース

        #region サーバイベント

        #region 読み込み
        /// <summary>
        /// Sends an "In" message with this serial, the pin number, and 1 for checked or 0 for
        /// unchecked.
        /// </summary>
        private void CreateServerWriteEvent(int port, bool flag)
        {
            int data = 0;

            if (flag) data = 1;

            CreateServerWriteEvent(new Data.Base("In", serialNumber, port, data).ToArray());
        }

        /// <summary>
        /// Handles one server message for this device: "Dettach" detaches the panel, "Out" sets an
        /// output check box, and "Set" changes a pin's direction. Out-of-range ports and messages
        /// for other devices are ignored, and exceptions are logged rather than thrown.
        /// </summary>
        public override void OnServerReadEvent(object sender, ServerEventArgs e)
        {
            try
            {
                // A message whose Parse result is null is ignored.
                if (CheckAddress(e.Args))
                {

                    Data.Base parsedArgs = Data.Base.Parse(e.Args);

                    if (parsedArgs != null)
                    {
                        if (parsedArgs.State == "Dettach")
                        {
                            Dettach(true);
                        }
                        else if (parsedArgs.State == "Out" && parsedArgs.Port >= 0 && parsedArgs.Port < comboBoxIOs.Length)
                        {
                            // An "Out" message for a pin set to In is ignored; for an Out pin, the
                            // change in Checked fires CheckedChanged, which writes the whole byte
                            // through SetData.
                            if (comboBoxIOs[parsedArgs.Port].SelectedItem.ToString() == "Out")
                            {
                                if (parsedArgs.Data == 1)
                                    checkBoxIOs[parsedArgs.Port].Checked = true;
                                else
                                    checkBoxIOs[parsedArgs.Port].Checked = false;
                            }
                        }
                        else if (parsedArgs.State == "Set" && parsedArgs.Port >= 0 && parsedArgs.Port < comboBoxIOs.Length)
                        {
                            // Data 1 makes the pin Out and any other value makes it In; the
                            // selection change runs SetIOMode through the combo's event handler.
                            if (parsedArgs.Data == 1)
                                comboBoxIOs[parsedArgs.Port].SelectedItem = "Out";
                            else
                                comboBoxIOs[parsedArgs.Port].SelectedItem = "In";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PrintError(ex.Message);
            }
        }

        #endregion

        #region 通知

        /// <summary>
        /// イベントハンドラのメッセージ
        /// </summary>
        /// <param name="state"></param>
        private void CreateServerWriteEvent(string state)
        {
            // Only "Attach" and "Dettach" send anything; other states are dropped.
            switch (state)
            {
                case "Attach":
                case "Dettach":
                    CreateServerWriteEvent(new Data.Base(state, serialNumber).ToArray());
                    break;
                default:
                    break;
            }
        }
        #endregion

        #endregion

        #endregion

        #region 静的メソッド
        #region デバイス検索
        /// <summary>
        /// Returns the serial numbers of all attached devices, or null when the count call fails,
        /// no device is found, any serial lookup fails or anything throws, so the result is never
        /// an empty list.
        /// </summary>
        unsafe static public ArrayList GetDeviceAll()
        {
            ArrayList deviceList = new ArrayList();
            int[] numDevs = new int[1];
            FT_STATUS ftStatus;

            try
            {
                byte[] strings = new Byte[1];
                fixed (int* lpdwNumDevices = numDevs)
                {
                    fixed (byte* pvArg2 = strings)
                    {
                        // With FT_LIST_BY_NUMBER_ONLY the library writes the device count into
                        // numDevs[0]; the one-byte array is only there to supply a pinned pointer
                        // for the second argument.
                        ftStatus = FT_ListDevices(lpdwNumDevices, pvArg2, FT_LIST_BY_NUMBER_ONLY); // デバイス数取得
                    }
                }

                if (ftStatus != FT_STATUS.FT_OK || numDevs[0] == 0)
                {
                    return null;
                }

                for (int i = 0; i < numDevs[0]; i++)
                {
                    // Each serial is read into a fresh 20-byte buffer, so bytes left over from a
                    // longer earlier serial cannot carry over.
                    byte[] buffer = new byte[20];
                    fixed (byte* pvArg2 = buffer)
                    {
                        ftStatus = FT_ListDevices(i, pvArg2, FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER);  // デバイスのシリアル番号取得
                    }

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        return null;
                    }

                    // The buffer is decoded as ASCII and its NUL padding removed, so a 9-byte
                    // serial leaves a 9-character string.
                    string serial = System.Text.Encoding.ASCII.GetString(buffer);
                    serial = Regex.Replace(serial, @"\0", "");
                    deviceList.Add(serial);
                }
                return deviceList;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #endregion

        #region イベント/コンポーネントの初期化
        /// <summary>
        /// Closes the device only when a handle is held, and saves the settings before the
        /// components are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (handle != 0) Close();
            SaveSetting();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each combo box lists "In" and "Out" with initial text "Out"; the Reset button is hidden,
        /// so Reset is reached only through its public method.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonDettach = new System.Windows.Forms.Button();
            this.comboBoxIO0 = new System.Windows.Forms.ComboBox();
            this.checkBoxIO0 = new System.Windows.Forms.CheckBox();
            this.comboBoxIO1 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO2 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO3 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO4 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO5 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO6 = new System.Windows.Forms.ComboBox();
            this.comboBoxIO7 = new System.Windows.Forms.ComboBox();
            this.checkBoxIO1 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO2 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO3 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO4 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO5 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO6 = new System.Windows.Forms.CheckBox();
            this.checkBoxIO7 = new System.Windows.Forms.CheckBox();
            this.groupBoxPort = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label9 = new System.Windows.Forms.Label();
            this.numericUpDownInterval = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBoxPort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.numericUpDownInterval);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.buttonReset);
            this.groupBox1.Controls.Add(this.buttonClose);
            this.groupBox1.Controls.Add(this.buttonOpen);
            this.groupBox1.Controls.Add(this.groupBoxPort);
            this.groupBox1.Size = new System.Drawing.Size(444, 120);
            // 
            // buttonDettach
            // 
            this.buttonDettach.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonDettach.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.buttonDettach.Location = new System.Drawing.Point(423, 3);
            this.buttonDettach.Name = "buttonDettach";
            this.buttonDettach.Size = new System.Drawing.Size(20, 20);
            this.buttonDettach.TabIndex = 0;
            this.buttonDettach.Text = "x";
            this.buttonDettach.UseVisualStyleBackColor = true;
            this.buttonDettach.Click += new System.EventHandler(this.buttonDettach_Click);
            // 
            // comboBoxIO0
            // 
            this.comboBoxIO0.FormattingEnabled = true;
            this.comboBoxIO0.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO0.Location = new System.Drawing.Point(6, 38);
            this.comboBoxIO0.Name = "comboBoxIO0";
            this.comboBoxIO0.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO0.Sorted = true;
            this.comboBoxIO0.TabIndex = 1;
            this.comboBoxIO0.Text = "Out";
            this.comboBoxIO0.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO0_SelectedIndexChanged);
            // 
            // checkBoxIO0
            // 
            this.checkBoxIO0.AutoSize = true;
            this.checkBoxIO0.Location = new System.Drawing.Point(32, 15);
            this.checkBoxIO0.Name = "checkBoxIO0";
            this.checkBoxIO0.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO0.TabIndex = 2;
            this.checkBoxIO0.UseVisualStyleBackColor = true;
            this.checkBoxIO0.CheckedChanged += new System.EventHandler(this.checkBoxIO0_CheckedChanged);
            // 
            // comboBoxIO1
            // 
            this.comboBoxIO1.FormattingEnabled = true;
            this.comboBoxIO1.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO1.Location = new System.Drawing.Point(59, 38);
            this.comboBoxIO1.Name = "comboBoxIO1";
            this.comboBoxIO1.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO1.Sorted = true;
            this.comboBoxIO1.TabIndex = 3;
            this.comboBoxIO1.Text = "Out";
            this.comboBoxIO1.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO1_SelectedIndexChanged);
            // 
            // comboBoxIO2
            // 
            this.comboBoxIO2.FormattingEnabled = true;
            this.comboBoxIO2.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO2.Location = new System.Drawing.Point(112, 38);
            this.comboBoxIO2.Name = "comboBoxIO2";
            this.comboBoxIO2.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO2.Sorted = true;
            this.comboBoxIO2.TabIndex = 4;
            this.comboBoxIO2.Text = "Out";
            this.comboBoxIO2.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO2_SelectedIndexChanged);
            // 
            // comboBoxIO3
            // 
            this.comboBoxIO3.FormattingEnabled = true;
            this.comboBoxIO3.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO3.Location = new System.Drawing.Point(165, 38);
            this.comboBoxIO3.Name = "comboBoxIO3";
            this.comboBoxIO3.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO3.Sorted = true;
            this.comboBoxIO3.TabIndex = 5;
            this.comboBoxIO3.Text = "Out";
            this.comboBoxIO3.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO3_SelectedIndexChanged);
            // 
            // comboBoxIO4
            // 
            this.comboBoxIO4.FormattingEnabled = true;
            this.comboBoxIO4.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO4.Location = new System.Drawing.Point(218, 38);
            this.comboBoxIO4.Name = "comboBoxIO4";
            this.comboBoxIO4.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO4.Sorted = true;
            this.comboBoxIO4.TabIndex = 6;
            this.comboBoxIO4.Text = "Out";
            this.comboBoxIO4.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO4_SelectedIndexChanged);
            // 
            // comboBoxIO5
            // 
            this.comboBoxIO5.FormattingEnabled = true;
            this.comboBoxIO5.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO5.Location = new System.Drawing.Point(271, 37);
            this.comboBoxIO5.Name = "comboBoxIO5";
            this.comboBoxIO5.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO5.Sorted = true;
            this.comboBoxIO5.TabIndex = 7;
            this.comboBoxIO5.Text = "Out";
            this.comboBoxIO5.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO5_SelectedIndexChanged);
            // 
            // comboBoxIO6
            // 
            this.comboBoxIO6.FormattingEnabled = true;
            this.comboBoxIO6.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO6.Location = new System.Drawing.Point(324, 38);
            this.comboBoxIO6.Name = "comboBoxIO6";
            this.comboBoxIO6.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO6.Sorted = true;
            this.comboBoxIO6.TabIndex = 8;
            this.comboBoxIO6.Text = "Out";
            this.comboBoxIO6.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO6_SelectedIndexChanged);
            // 
            // comboBoxIO7
            // 
            this.comboBoxIO7.FormattingEnabled = true;
            this.comboBoxIO7.Items.AddRange(new object[] {
            "In",
            "Out"});
            this.comboBoxIO7.Location = new System.Drawing.Point(376, 38);
            this.comboBoxIO7.Name = "comboBoxIO7";
            this.comboBoxIO7.Size = new System.Drawing.Size(47, 20);
            this.comboBoxIO7.Sorted = true;
            this.comboBoxIO7.TabIndex = 9;
            this.comboBoxIO7.Text = "Out";
            this.comboBoxIO7.SelectedIndexChanged += new System.EventHandler(this.comboBoxIO7_SelectedIndexChanged);
            // 
            // checkBoxIO1
            // 
            this.checkBoxIO1.AutoSize = true;
            this.checkBoxIO1.Location = new System.Drawing.Point(84, 15);
            this.checkBoxIO1.Name = "checkBoxIO1";
            this.checkBoxIO1.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO1.TabIndex = 10;
            this.checkBoxIO1.UseVisualStyleBackColor = true;
            this.checkBoxIO1.CheckedChanged += new System.EventHandler(this.checkBoxIO1_CheckedChanged);
            // 
            // checkBoxIO2
            // 
            this.checkBoxIO2.AutoSize = true;
            this.checkBoxIO2.Location = new System.Drawing.Point(137, 15);
            this.checkBoxIO2.Name = "checkBoxIO2";
            this.checkBoxIO2.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO2.TabIndex = 11;
            this.checkBoxIO2.UseVisualStyleBackColor = true;
            this.checkBoxIO2.CheckedChanged += new System.EventHandler(this.checkBoxIO2_CheckedChanged);
            // 
            // checkBoxIO3
            // 
            this.checkBoxIO3.AutoSize = true;
            this.checkBoxIO3.Location = new System.Drawing.Point(190, 15);
            this.checkBoxIO3.Name = "checkBoxIO3";
            this.checkBoxIO3.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO3.TabIndex = 12;
            this.checkBoxIO3.UseVisualStyleBackColor = true;
            this.checkBoxIO3.CheckedChanged += new System.EventHandler(this.checkBoxIO3_CheckedChanged);
            // 
            // checkBoxIO4
            // 
            this.checkBoxIO4.AutoSize = true;
            this.checkBoxIO4.Location = new System.Drawing.Point(243, 15);
            this.checkBoxIO4.Name = "checkBoxIO4";
            this.checkBoxIO4.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO4.TabIndex = 13;
            this.checkBoxIO4.UseVisualStyleBackColor = true;
            this.checkBoxIO4.CheckedChanged += new System.EventHandler(this.checkBoxIO4_CheckedChanged);
            // 
            // checkBoxIO5
            // 
            this.checkBoxIO5.AutoSize = true;
            this.checkBoxIO5.Location = new System.Drawing.Point(296, 15);
            this.checkBoxIO5.Name = "checkBoxIO5";
            this.checkBoxIO5.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO5.TabIndex = 14;
            this.checkBoxIO5.UseVisualStyleBackColor = true;
            this.checkBoxIO5.CheckedChanged += new System.EventHandler(this.checkBoxIO5_CheckedChanged);
            // 
            // checkBoxIO6
            // 
            this.checkBoxIO6.AutoSize = true;
            this.checkBoxIO6.Location = new System.Drawing.Point(349, 15);
            this.checkBoxIO6.Name = "checkBoxIO6";
            this.checkBoxIO6.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO6.TabIndex = 15;
            this.checkBoxIO6.UseVisualStyleBackColor = true;
            this.checkBoxIO6.CheckedChanged += new System.EventHandler(this.checkBoxIO6_CheckedChanged);
            // 
            // checkBoxIO7
            // 
            this.checkBoxIO7.AutoSize = true;
            this.checkBoxIO7.Location = new System.Drawing.Point(403, 16);
            this.checkBoxIO7.Name = "checkBoxIO7";
            this.checkBoxIO7.Size = new System.Drawing.Size(15, 14);
            this.checkBoxIO7.TabIndex = 16;
            this.checkBoxIO7.UseVisualStyleBackColor = true;
            this.checkBoxIO7.CheckedChanged += new System.EventHandler(this.checkBoxIO7_CheckedChanged);
            // 
            // groupBoxPort
            // 
            this.groupBoxPort.Controls.Add(this.label8);
            this.groupBoxPort.Controls.Add(this.label7);
            this.groupBoxPort.Controls.Add(this.label6);
            this.groupBoxPort.Controls.Add(this.label5);
            this.groupBoxPort.Controls.Add(this.label4);
            this.groupBoxPort.Controls.Add(this.label3);
            this.groupBoxPort.Controls.Add(this.label2);
            this.groupBoxPort.Controls.Add(this.label1);
            this.groupBoxPort.Controls.Add(this.checkBoxIO7);
            this.groupBoxPort.Controls.Add(this.comboBoxIO7);
            this.groupBoxPort.Controls.Add(this.checkBoxIO0);
            this.groupBoxPort.Controls.Add(this.comboBoxIO6);
            this.groupBoxPort.Controls.Add(this.checkBoxIO6);
            this.groupBoxPort.Controls.Add(this.comboBoxIO5);
            this.groupBoxPort.Controls.Add(this.checkBoxIO1);
            this.groupBoxPort.Controls.Add(this.comboBoxIO4);
            this.groupBoxPort.Controls.Add(this.checkBoxIO5);
            this.groupBoxPort.Controls.Add(this.comboBoxIO3);
            this.groupBoxPort.Controls.Add(this.checkBoxIO2);
            this.groupBoxPort.Controls.Add(this.comboBoxIO2);
            this.groupBoxPort.Controls.Add(this.checkBoxIO4);
            this.groupBoxPort.Controls.Add(this.comboBoxIO1);
            this.groupBoxPort.Controls.Add(this.checkBoxIO3);
            this.groupBoxPort.Controls.Add(this.comboBoxIO0);
            this.groupBoxPort.Location = new System.Drawing.Point(6, 47);
            this.groupBoxPort.Name = "groupBoxPort";
            this.groupBoxPort.Size = new System.Drawing.Size(429, 64);
            this.groupBoxPort.TabIndex = 17;
            this.groupBoxPort.TabStop = false;
            this.groupBoxPort.Tag = "";
            this.groupBoxPort.Text = "ポート";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(380, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(11, 12);
            this.label8.TabIndex = 24;
            this.label8.Text = "7";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(329, 16);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(11, 12);
            this.label7.TabIndex = 23;
            this.label7.Text = "6";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(276, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(11, 12);
            this.label6.TabIndex = 22;
            this.label6.Text = "5";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(222, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(11, 12);
            this.label5.TabIndex = 21;
            this.label5.Text = "4";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(171, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 12);
            this.label4.TabIndex = 20;
            this.label4.Text = "3";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(117, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 12);
            this.label3.TabIndex = 19;
            this.label3.Text = "2";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(64, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 12);
            this.label2.TabIndex = 18;
            this.label2.Text = "1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 12);
            this.label1.TabIndex = 17;
            this.label1.Text = "0";
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(7, 19);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(57, 23);
            this.buttonOpen.TabIndex = 18;
            this.buttonOpen.Text = "開く";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(77, 19);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(57, 23);
            this.buttonClose.TabIndex = 19;
            this.buttonClose.Text = "閉じる";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(147, 19);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(57, 23);
            this.buttonReset.TabIndex = 20;
            this.buttonReset.Text = "リセット";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Visible = false;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(243, 26);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(76, 12);
            this.label9.TabIndex = 21;
            this.label9.Text = "ポーリング周期:";
            // 
            // numericUpDownInterval
            // 
            this.numericUpDownInterval.Location = new System.Drawing.Point(323, 23);
            this.numericUpDownInterval.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownInterval.Name = "numericUpDownInterval";
            this.numericUpDownInterval.Size = new System.Drawing.Size(66, 19);
            this.numericUpDownInterval.TabIndex = 22;
            this.numericUpDownInterval.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownInterval.ValueChanged += new System.EventHandler(this.numericUpDownInterval_ValueChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(396, 26);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(32, 12);
            this.label10.TabIndex = 23;
            this.label10.Text = "msec";
            // 
            // Base
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonDettach);
            this.Name = "Base";
            this.Size = new System.Drawing.Size(453, 130);
            this.Load += new System.EventHandler(this.Base_Load);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.buttonDettach, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxPort.ResumeLayout(false);
            this.groupBoxPort.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Owns timer1, which is added to it in InitializeComponent, and is disposed in Dispose
        /// when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.Button buttonDettach;
        private System.Windows.Forms.ComboBox comboBoxIO0;
        private System.Windows.Forms.CheckBox checkBoxIO0;
        private System.Windows.Forms.ComboBox comboBoxIO7;
        private System.Windows.Forms.ComboBox comboBoxIO6;
        private System.Windows.Forms.ComboBox comboBoxIO5;
        private System.Windows.Forms.ComboBox comboBoxIO4;
        private System.Windows.Forms.ComboBox comboBoxIO3;
        private System.Windows.Forms.ComboBox comboBoxIO2;
        private System.Windows.Forms.ComboBox comboBoxIO1;
        private System.Windows.Forms.CheckBox checkBoxIO7;
        private System.Windows.Forms.CheckBox checkBoxIO6;
        private System.Windows.Forms.CheckBox checkBoxIO5;
        private System.Windows.Forms.CheckBox checkBoxIO4;
        private System.Windows.Forms.CheckBox checkBoxIO3;
        private System.Windows.Forms.CheckBox checkBoxIO2;
        private System.Windows.Forms.CheckBox checkBoxIO1;
        private System.Windows.Forms.GroupBox groupBoxPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown numericUpDownInterval;
        private System.Windows.Forms.Label label9;
        #endregion
    }
}
