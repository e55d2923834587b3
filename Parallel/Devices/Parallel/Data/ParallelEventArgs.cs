/*
 * Wraps a Base message in EventArgs so that handlers of the receive and send delegate types can
 * read it through Data.
 */
using System;

namespace CalviTec.Devices.Parallel.Data {
    public class ParallelEventArgs : EventArgs {
        Base data;
        public ParallelEventArgs(Base data) {
            this.data = data;
        }
        public Base Data {
            get {
                return this.data;
            }
        }
    }

    public delegate void ParallelReceiveHandler(object sender, ParallelEventArgs e);
    public delegate void ParallelSendHandler(object sender, ParallelEventArgs e);
}
