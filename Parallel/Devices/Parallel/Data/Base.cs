/*
 * Defines the state names and a message record for a parallel device, holding state, serial
 * number, port and data, that converts to and from a string array. ToArray lays out the header,
 * state and serial, plus port and data for In and Out. Parse reads the same positions back and
 * skips the header slot. The two constructors match the short and long array forms.
 */
using System;

namespace CalviTec.Devices.Parallel.Data {
    public class States {
        public const string In = "In";
        public const string Out = "Out";
        public const string Set = "Set";
        public const string Attach = "Attach";
        public const string Dettach = "Dettach";
    }

    public class Base {
        public const string Header = "Parallel";
        string state;
        string serialNumber;
        int port;
        int data;
        public Base(string state, string serial, int port, int data) {
            this.state = state;
            this.serialNumber = serial;
            this.port = port;
            this.data = data;
        }
        public Base(string state, string serial) {
            this.state = state;
            this.serialNumber = serial;
            this.port = 0;
            this.data = 0;
        }
        public string State {
            get {
                return this.state;
            }
            set {
                this.state = value;
            }
        }
        public string SerialNumber {
            get {
                return this.serialNumber;
            }
        }
        public int Port {
            get {
                return this.port;
            }
        }
        public int Data {
            get {
                return this.data;
            }
            set {
                this.data = value;
            }
        }

        /// <summary>
        /// Attach and Dettach give three elements, while In and Out give five: state In, serial A1,
        /// port 2, data 255 becomes Parallel, In, A1, 2, 255. Any other state, including Set or
        /// null, returns null.
        /// </summary>
        public string[] ToArray() {
            string[] r = null;
            switch (this.State) {
                case States.Attach:
                case States.Dettach:
                    r = new string[3];
                    r[0] = Header;
                    r[1] = this.State;
                    r[2] = this.SerialNumber;
                    break;
                case States.In:
                case States.Out:
                    r = new string[5];
                    r[0] = Header;
                    r[1] = this.State;
                    r[2] = this.SerialNumber;
                    r[3] = this.Port.ToString();
                    r[4] = this.Data.ToString();
                    break;
            }

            return r;
        }
        /// <summary>
        /// Element 0 is never checked. Fewer than four elements take the short constructor, so port
        /// and data are 0. Any exception is caught and returns null, for example a non-numeric
        /// port, fewer than three elements, or exactly four elements, where args[4] is out of
        /// range.
        /// </summary>
        public static Base Parse(string[] args) {
            try {
                Base parsed = null;
                string state = args[1];
                string serial = args[2];
                if (args.Length < 4) {
                    parsed = new Base(state, serial);
                }
                else {
                    int port = int.Parse(args[3]);
                    int data = int.Parse(args[4]);
                    parsed = new Base(state, serial, port, data);
                }

                return parsed;
            }
            catch (Exception) {
                return null;
            }
        }

    }
}
