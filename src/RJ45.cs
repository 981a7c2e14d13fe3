/*
 * Keeps a TCP client to host and port as a CommunicationDeviceClass link. TestConnect keeps a live
 * connection. Otherwise it closes the old client and dials a new one with a one-second limit. A
 * failed write clears IsConnect, so the next TestConnect reconnects, and GetReceive returns only
 * bytes already buffered.
 */
using System;
using System.Net.Sockets;
using Tools = Daldelor.Tools;

namespace Daldelor.Communication
{
    /** 
     * @brief 網路(TCP)通訊
     */
    public class RJ45 : CommunicationDeviceClass
    {
        /** 
         * @brief 主機位址
         */
        private string host;

        /** 
         * @brief 連接埠
         */
        private int port;

        /** 
         * @brief TCP連線物件
         */
        private TcpClient client = null;

        /** 
         * @brief 建立TCP通訊
         * @param[in] host 主機位址
         * @param[in] port 連接埠，非數字則拋出例外
         */
        public RJ45(string host, string port)
        {
            this.host = host;
            // A non-numeric port makes int.Parse throw here, before any connection is tried.
            this.port = int.Parse(port);
        }

        /** 
         * @brief 確認連線，未開啟則開啟
         */
        public override bool TestConnect()
        {
            try
            {
                // 可讀取但無資料，表示對方已關閉連線
                if (IsConnect && !(client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)) return true;
                DisConnect();
                client = new TcpClient();
                // Wait(1000) returns false if the connect has not finished within a second,
                // leaving IsConnect false. A refused connect throws instead, and the catch clears
                // IsConnect.
                IsConnect = client.ConnectAsync(host, port).Wait(1000) && client.Connected;
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("RJ45.TestConnect", e.ToString());
                IsConnect = false;
            }
            return IsConnect;
        }

        /** 
         * @brief 傳送封包
         */
        public override void SendCommand(byte[] data)
        {
            try
            {
                if (IsConnect) client.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("RJ45.SendCommand", e.ToString());
                IsConnect = false;
            }
        }

        /** 
         * @brief 取得上次呼叫後收到的封包，不等待
         */
        public override byte[] GetReceive()
        {
            if (!IsConnect) return null;
            byte[] data = new byte[client.Available];
            // Read may return fewer bytes than Available reported, so the array is cut to the
            // count read. Nothing pending gives an empty array.
            if (data.Length > 0) Array.Resize(ref data, client.GetStream().Read(data, 0, data.Length));
            return data;
        }

        /** 
         * @brief 中斷連線
         */
        public override void DisConnect()
        {
            if (client != null) client.Close();
            IsConnect = false;
        }
    }
}
