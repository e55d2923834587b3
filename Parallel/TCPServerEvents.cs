namespace CalviTec
{
    #region Using Directives
    using System;
    using System.Net.Sockets;
    using System.Windows.Forms;

    #endregion

    #region EventHandlers

    /// <summary>
    /// None marks data events. Connect and Disconnect are set only through the ServerEventArgs
    /// constructor that takes a state and a client ID.
    /// </summary>
    public enum ClientConnectStates
    {
        None = 0,
        Connect,
        Disconnect,
    }

    /// <summary>
    /// 読み込みハンドラ
    /// </summary>
    /// <param name="sender">呼出し元</param>
    /// <param name="e">引数情報</param>
    public delegate void ReadHandler(Object sender, ServerEventArgs e);

    /// <summary>
    /// 書き込みハンドラ
    /// </summary>
    /// <param name="sender">呼出し元</param>
    /// <param name="e">引数情報</param>
    public delegate void WriteHandler(Object sender, ServerEventArgs e);
    #endregion
}
