/*
 * Talks through HidSharp to a HID device found by vendor and product id. TestConnect opens the
 * device only when not already linked and records its maximum output report length. SendCommand
 * splits a packet across reports of that length, and GetReceive drains input reports until the
 * one-millisecond read timeout fires. Any other failure while sending or reading closes the stream
 * and clears IsConnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HidSharp;
using Tools = Daldelor.Tools;

namespace Daldelor.Communication
{
    /** 
     * @brief USB HID通訊
     */
    public class UPSUSB : CommunicationDeviceClass
    {
        /** 
         * @brief 廠商編號
         */
        private int vendorId;

        /** 
         * @brief 產品編號
         */
        private int productId;

        /** 
         * @brief HID資料流
         */
        private HidStream stream = null;

        /** 
         * @brief 輸出報告長度
         */
        private int reportLength = 0;

        /** 
         * @brief 建立USB HID通訊
         * @param[in] vendorId 廠商編號(16進位)
         * @param[in] productId 產品編號(16進位)
         */
        public UPSUSB(string vendorId, string productId)
        {
            // Base 16 reads an id such as "FFFF" as 65535 and throws FormatException on text that
            // is not hex.
            this.vendorId = Convert.ToInt32(vendorId, 16);
            this.productId = Convert.ToInt32(productId, 16);
        }

        /** 
         * @brief 確認連線，未開啟則開啟
         */
        public override bool TestConnect()
        {
            try
            {
                if (IsConnect) return true;
                HidDevice device = DeviceList.Local.GetHidDeviceOrNull(vendorId, productId);
                if (device != null && device.TryOpen(out stream))
                {
                    reportLength = device.GetMaxOutputReportLength();
                    // 讀取不等待，只取已到達的輸入報告
                    stream.ReadTimeout = 1;
                    IsConnect = true;
                }
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("UPSUSB.TestConnect", e.ToString());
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
                if (!IsConnect) return;
                // 每個輸出報告第0位元組為報告編號0，其後放入封包內容
                for (int i = 0; i < data.Length; i += reportLength - 1)
                {
                    byte[] report = new byte[reportLength];
                    Array.Copy(data, i, report, 1, Math.Min(reportLength - 1, data.Length - i));
                    stream.Write(report);
                }
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("UPSUSB.SendCommand", e.ToString());
                DisConnect();
            }
        }

        /** 
         * @brief 取得上次呼叫後收到的封包，不等待
         */
        public override byte[] GetReceive()
        {
            if (!IsConnect) return null;
            List<byte> data = new List<byte>();
            try
            {
                while (true)
                    data.AddRange(stream.Read().Skip(1).Where(b => b != 0));
            }
            catch (TimeoutException)
            {
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("UPSUSB.GetReceive", e.ToString());
                DisConnect();
            }
            return data.ToArray();
        }

        /** 
         * @brief 中斷連線
         */
        public override void DisConnect()
        {
            if (stream != null) stream.Close();
            IsConnect = false;
        }
    }
}
