/*
 * Runs one background thread per accepted TcpClient, which reads from the socket and turns what
 * arrives into events for every handler in the server's readHandlerHolder. In text mode Run
 * decodes each chunk as ASCII and appends it to a pending string. Parse then raises an event for
 * every record ended by server.DELIMITER_LINE and keeps any unfinished tail for the next read. In
 * binary mode ParseBytes collects bytes into binaryBytes until binaryLength is reached, raises one
 * byte event and switches back to text. When reading stops, Run's finally block closes the
 * connection, removes the client from the server and raises a Disconnect event; both WriteSocket
 * overloads share one lock.
 */
namespace CalviTec
{
    using System;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;
    using System.Threading;

    public class ClientThread
    {
        /// <summary>
        /// Maximum bytes requested per text-mode read; the receive buffer gets one extra byte that
        /// Read is never asked to fill.
        /// </summary>
        private const int SOCKET_BUFF_SIZE = 1024;

        /// <summary>
        /// サーバーオブジェクト
        /// </summary>
        private TCPServer server;
        /// <summary>
        /// クライアントのTcpClientクラスインスタンス
        /// </summary>
        private TcpClient client;
        /// <summary>
        /// クライアントID
        /// </summary>
        private int clientID;
        /// <summary>
        /// クライアントエンドポインタ
        /// </summary>
        public System.Net.EndPoint RemoteEndPoint
        {
            // Reads through client, so it works only while Dispose has not yet cleared that field.
            get { return client.Client.RemoteEndPoint; }
        }

        /// <summary>
        /// バイナリモード
        /// </summary>
        private enum BinaryModes
        {
            /// <summary>
            /// Run and ParseBytes test only for On; any other value takes the text path.
            /// </summary>
            Off, Prepare, On
        }
        /// <summary>
        /// バイナリモードを処理するインスタンス
        /// </summary>
        private BinaryModes binaryMode = BinaryModes.Off;
        /// <summary>
        /// バイナリデータのサイズ
        /// </summary>
        private int binaryLength = 0;
        /// <summary>
        /// バイナリデータのポジション
        /// </summary>
        private int binaryPosition = 0;
        /// <summary>
        /// バイナリデータを格納するバッファ
        /// </summary>
        private byte[] binaryBytes = null;

        /// <summary>
        /// クライアントへの送受信に使用するスレッド
        /// </summary>
        private Thread clientThread = null;
        /// <summary>
        /// スレッド切断中フラグ
        /// </summary>
        private Boolean threadClosing = false;
        /// <summary>
        /// スレッド書き込み中フラグ
        /// </summary>
        public Boolean threadWriting = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="server">サーバーオブジェクト</param>
        /// <param name="client">クライアントオブジェクト</param>
        /// <param name="clientID">クライアントID</param>
        public ClientThread(TCPServer server, TcpClient client, int clientID)
        {
            // All three fields must be set before the thread starts, because Run uses them
            // straight away.
            this.server = server;
            this.client = client;
            this.clientID = clientID;

            threadWriting = false;
            threadClosing = false;

            // The thread runs Run until the connection ends, so the constructor returns while
            // reading continues.
            clientThread = new Thread(new ThreadStart(Run));
            clientThread.Start();
        }
        /// <summary>
        /// リソースの開放
        /// </summary>
        public void Dispose() 
        {
            // threadClosing makes every call after the first do nothing, for example an explicit
            // call followed by the finalizer.
            if (!threadClosing)
            {
                threadClosing = true;

                if (client != null)
                {
                    // Closing the client makes a blocked Read in Run fail, which ends its loop.
                    client.Close();
                    client = null;
                }
                if (clientThread != null)
                {
                    // Abort raises ThreadAbortException in Run, where it is caught and its finally
                    // cleanup still runs.
                    clientThread.Abort();
                    clientThread = null;
                }
            }
        }

        /// <summary>
        /// デストラクタ（リソースの開放）
        /// </summary>
        ~ClientThread() 
        {
            Dispose();
        }

        /// <summary>
        /// クライアントから送信されるデータを処理するスレッド
        /// </summary>
        private void Run()
        {
            NetworkStream stream = client.GetStream();
            Byte[] buff;
            // Holds text received but not yet ended by the line delimiter, carried across reads.
            string line = "";
            int len;

            try
            {
                while (true)
                {
                    len = 0;
                    try
                    {
                        if (binaryMode == BinaryModes.On)
                        {
                            buff = new Byte[binaryLength + 1];
                            // Requests only the bytes still missing, e.g. binaryLength 100 and
                            // binaryPosition 60 reads at most 40, so one read never runs past the
                            // block.
                            len = stream.Read(buff, 0, binaryLength - binaryPosition);
                        }
                        else
                        {
                            buff = new Byte[SOCKET_BUFF_SIZE + 1];
                            len = stream.Read(buff, 0, SOCKET_BUFF_SIZE);
                        }
                    }
                    catch (System.IO.IOException)
                    {
                        // An IOException from Read is taken as a closed connection and leads to
                        // the finally cleanup.
                        break;
                    }
                    // Zero bytes means the peer closed; in text mode a read of exactly one NUL
                    // byte is also treated as a disconnect.
                    if ((len == 0) || ((len == 1) && (buff[0] == 0) && (binaryMode != BinaryModes.On))) break;

                    if (binaryMode == BinaryModes.On)
                    {
                        Byte[] newBytes = new Byte[len];
                        // Copies only the bytes received, so unused buffer space is not passed on.
                        Array.Copy(buff, 0, newBytes, 0, len);
                        ParseBytes(newBytes);
                    }
                    else
                    {
                        Byte[] newBytes = new Byte[len];
                        Array.Copy(buff, 0, newBytes, 0, len);
                        // Appending to the leftover rejoins a record that was split across two
                        // reads.
                        line += System.Text.Encoding.ASCII.GetString(newBytes);

                        Parse(ref line, server.DELIMITER_LINE);
                    }
                }
            }
            catch (System.Net.Sockets.SocketException) { }
            catch (System.Threading.ThreadAbortException)
            {
                // ResetAbort cancels the abort raised by Dispose, so the thread ends normally
                // after the finally block.
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                // Any other error is reported and ends the connection instead of being rethrown.
                server.PrintError(e.Message);
            }
            finally
            {
                //切断に関する処理を行う
                if (stream != null)
                {
                    stream.Close();
                }
                if (client != null)
                {
                    // client may already be null if Dispose ran first.
                    client.Close();
                }
                // The client is removed from the server before handlers hear of the disconnect.
                server.RemoveClient(clientID);

                server.PrintDebug("クライアント({0})が切断しました．", clientID);
                //切断のイベントを呼ぶ
                CreateReadEvent(ClientConnectStates.Disconnect);
            }
        }
        #region sendFunctions
        /// <summary>
        /// Clientに対してnull文字で結合したデータを送信する
        /// </summary>
        /// <param name="args">
        /// コマンドはargs[0]
        /// データはargs[1]～null文字で結合
        /// </param>
        public void WriteSocket(string[] args)
        {
            Byte[] buff;

            String joinedArgs = server.Join(args);
            // An empty joined string means there is nothing to send.
            if (joinedArgs == "") return;

            buff = System.Text.Encoding.ASCII.GetBytes(joinedArgs);
            // Both WriteSocket overloads lock the same object, so concurrent writers cannot
            // interleave bytes on the stream.
            lock (this)
            {
                // Writes are silently skipped once the client is disposed or disconnected.
                if (client != null && client.Connected)
                {
                    NetworkStream stream = client.GetStream();
                    if (stream.CanWrite) stream.Write(buff, 0, buff.Length);
                }
            }
        }


        /// <summary>
        /// バイナリデータをソケットに書き込む
        /// </summary>
        /// <param name="buffers">バイト郡データ</param>
        public void WriteSocket(byte[] buffers)
        {
            lock (this)
            {
                if (client != null && client.Connected)
                {
                    NetworkStream stream = client.GetStream();
                    // Raw bytes are written without framing or a delimiter.
                    if (stream.CanWrite) stream.Write(buffers, 0, buffers.Length);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 文字列を区切り文字列で分割して，インスタンス内の格納庫に順次格納する
        /// </summary>
        /// <param name="line">分割対象の文字列</param>
        /// <param name="delimiter">区切り文字列</param>
        private void Parse(ref String line, String delimiter)
        {
            // The delimiter is used as a regex pattern. With delimiter "\n", "a\nb\nc" gives a and
            // b as events and keeps c; "a\nb\n" gives a and b and clears line.
            String[] args = Regex.Split(line, delimiter);
            for (int i = 0; i < args.Length; ++i)
            {
                if (i < args.Length - 1)
                {
                    // 最低2個以上の単語がある場合，最後のワード以外は読み出し用の配列に登録する
                    CreateReadEvent(args[i]);
                }
                else if (line.EndsWith(delimiter))
                {
                    // 行末が区切り文字列で終わらる場合，最後のワードもそのまま登録する
                    if (args[i] != "")
                    {
                        // An empty final piece only means the text ended on a delimiter, so it
                        // raises no event.
                        CreateReadEvent(args[i]);
                    }
                    line = "";
                }
                else
                {
                    // 行末まで文字列を受け取っていない場合は，残りを登録して
                    // 以降受け取る文字列の先頭に付け足す
                    line = args[i];
                }
            }
        }

        /// <summary>
        /// バイナリデータを処理する
        /// </summary>
        /// <param name="bytes">受信したバイト列</param>
        private void ParseBytes(byte[] bytes)
        {
            // Example: binaryLength 10, binaryPosition 6 and 4 new bytes copy those 4 bytes, raise
            // the full buffer and return to text mode.
            if (binaryPosition + bytes.Length >= binaryLength)
            {
                int len = binaryLength - binaryPosition;
                Array.Copy(bytes, 0, binaryBytes, binaryPosition, len);

                CreateReadEvent(binaryBytes);

                binaryPosition = binaryLength;
                binaryMode = BinaryModes.Off;
            }
            else
            {
                // An incomplete block is appended and the position advanced until the remaining
                // bytes arrive.
                Array.Copy(bytes, 0, binaryBytes, binaryPosition, bytes.Length);
                binaryPosition += bytes.Length;
            }
        }

        /// <summary>
        /// If args[0] matches server.DELIMITER_BINARY, args[1] is read as the byte count and binary
        /// mode starts with a fresh buffer; a missing or non-numeric count returns false.
        /// </summary>
        private bool CheckBinaryDelimiter(String[] args)
        {
            Match m = Regex.Match(args[0], server.DELIMITER_BINARY);
            try
            {
                if (m.Success)
                {
                    binaryLength = int.Parse(args[1]);
                    binaryBytes = new byte[binaryLength];
                    binaryPosition = 0;
                    binaryMode = BinaryModes.On;

                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #region イベントの呼び出し
        /// <summary>
        /// 指定した文字列のデータをサーバの受信ハンドラに通知する
        /// </summary>
        /// <param name="data">文字列データ</param>
        public void CreateReadEvent(String data)
        {
            // NULL区切りで分割したデータを送信
            string[] splitted = server.Split(data);
            // A null result from server.Split raises no event.
            if (splitted == null) return;

            ServerEventArgs args = new ServerEventArgs(splitted, clientID);
            // ハンドラが処理中にハンドラを追加しても良いように，複製を順に呼ぶ
            foreach (ReadHandler handler in new System.Collections.ArrayList(server.readHandlerHolder.Values))
            {
                try
                {
                    if (handler != null)
                    {
                        // ハンドラを呼び出し
                        handler(this, args);
                    }
                }
                catch (Exception e)
                {
                    server.PrintError(e.Message);
                }
            }
        }

        /// <summary>
        /// 指定したバイト列のデータをサーバの受信ハンドラに通知する
        /// </summary>
        /// <param name="bytes">バイト列データ</param>
        public void CreateReadEvent(Byte[] bytes)
        {
            if (bytes == null) return;
            ServerEventArgs args = new ServerEventArgs(bytes, clientID);
            // Unlike the string overload, this iterates the live collection without catching, so a
            // handler's exception reaches Run and ends the connection.
            foreach (ReadHandler handler in server.readHandlerHolder.Values)
            {
                if (handler != null)
                {
                    // ハンドラを呼び出し
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// 指定した接続状態をサーバの受信ハンドラに通知する
        /// </summary>
        /// <param name="state">接続状態情報</param>
        public void CreateReadEvent(ClientConnectStates state)
        {
            // Run's finally uses this overload to report Disconnect once the connection is gone.
            ServerEventArgs args = new ServerEventArgs(state, clientID);
            foreach (ReadHandler handler in server.readHandlerHolder.Values)
            {
                if (handler != null)
                {
                    // ハンドラを呼び出し
                    handler(this, args);
                }
            }
        }
        #endregion
    }
}
