/*
 * Holds the integer step codes that callers queue through SetExeStep and the ShowUPS event values
 * that GetShowStep hands back. Program maps console words onto these steps and prints the events,
 * and the tests wait for particular events after queuing a step.
 */
namespace Daldelor.ENUM
{
    /** 
     * @brief 列舉集合
     */
    public static class EM
    {
        /** 
         * @brief UPS執行動作
         * @details 以SetExeStep排入，0保留為無執行中的步驟
         */
        public static class StepExeUPS
        {
            /** 
             * @brief 掃描資訊
             */
            public const int ScanGS = 1;

            /** 
             * @brief 監控數據讀取
             */
            public const int GetMonitoringData = 2;

            /** 
             * @brief 寫入
             */
            public const int GS_Write = 3;

            /** 
             * @brief 一般讀取
             */
            public const int GS_Read = 4;

            /** 
             * @brief 自動偵測寫入
             */
            public const int GS_StartWriteL = 5;

            /** 
             * @brief 初始化讀取
             */
            public const int GS_Initial_Read = 6;

            /** 
             * @brief 停止自動偵測
             */
            public const int GS_Stop = 7;

            /** 
             * @brief 執行緒結束指令
             */
            public const int ThreadEnd = 8;
        }

        /** 
         * @brief Show的事件欄位值
         */
        public enum ShowUPS
        {
            /// <summary>
            /// Program treats 初始化掃描 as the idle value and does not print it, so each other member
            /// is printed whenever GetShowStep returns it.
            /// </summary>
            初始化掃描,
            讀取中,
            一般讀取成功,
            初始化讀取成功,
            讀取失敗,
            寫入成功,
            寫入失敗,
            離線,
            停止自動偵測
        }
    }
}
