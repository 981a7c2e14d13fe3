namespace Daldelor.Communication
{
    /** 
     * @brief 通訊設備類別
     */
    public abstract class CommunicationDeviceClass
    {
        /** 
         * @brief 通訊連線狀態
         */
        public bool IsConnect = false;

        /** 
         * @brief 確認連線，未開啟則開啟
         * @details 不拋出例外
         * @retval 連線中回傳\a true
         * @retval 無法連線回傳\a false
         */
        public abstract bool TestConnect();

        /** 
         * @brief 傳送封包
         * @param[in] data 封包內容
         */
        public abstract void SendCommand(byte[] data);

        /** 
         * @brief 取得上次呼叫後收到的封包，不等待
         * @retval 未連線回傳\a null
         */
        public abstract byte[] GetReceive();

        /** 
         * @brief 中斷連線
         */
        public abstract void DisConnect();
    }
}
