/*
 * Wraps a SerialPort as a CommunicationDeviceClass link. The constructor only configures the port.
 * TestConnect opens the port on demand and sets IsConnect from its real open state. SendCommand
 * and GetReceive act only while IsConnect is true, and DisConnect closes the port so that a later
 * TestConnect can reopen it.
 */
using System;
using System.IO.Ports;
using Tools = Daldelor.Tools;

namespace Daldelor.Communication
{
    /** 
     * @brief COM PORT通訊
     * @details 8資料位元，無同位元，1停止位元；建立時不開啟通訊埠
     */
    public class COMPort : CommunicationDeviceClass
    {
        /** 
         * @brief 通訊埠物件
         */
        private SerialPort serialPort;

        /** 
         * @brief 建立COM PORT通訊
         * @param[in] port 通訊埠名稱
         * @param[in] baudRate BaudRate，非數字則拋出例外
         */
        public COMPort(string port, string baudRate)
        {
            // int.Parse throws FormatException for a non-numeric rate such as "fast", so no object
            // is built.
            serialPort = new SerialPort(port, int.Parse(baudRate), Parity.None, 8, StopBits.One);
        }

        /** 
         * @brief 確認連線，未開啟則開啟
         */
        public override bool TestConnect()
        {
            try
            {
                if (!serialPort.IsOpen) serialPort.Open();
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("COMPort.TestConnect", e.ToString());
            }
            // IsConnect is taken from IsOpen after the try block, so a failed Open leaves it false
            // without the catch having to set it.
            IsConnect = serialPort.IsOpen;
            return IsConnect;
        }

        /** 
         * @brief 傳送封包
         */
        public override void SendCommand(byte[] data)
        {
            try
            {
                if (IsConnect) serialPort.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("COMPort.SendCommand", e.ToString());
            }
        }

        /** 
         * @brief 取得上次呼叫後收到的封包，不等待
         */
        public override byte[] GetReceive()
        {
            if (!IsConnect) return null;
            byte[] data = new byte[serialPort.BytesToRead];
            // Read may return fewer bytes than BytesToRead reported, so the array is cut to the
            // count actually read. With nothing pending the result is an empty array, not null.
            if (data.Length > 0) Array.Resize(ref data, serialPort.Read(data, 0, data.Length));
            return data;
        }

        /** 
         * @brief 中斷連線
         */
        public override void DisConnect()
        {
            serialPort.Close();
            IsConnect = false;
        }
    }
}
