using System;
using System.Diagnostics;

namespace Daldelor.Tools
{
    /** 
     * @brief 共用工具
     */
    public static class DaldelorTools
    {
        /** 
         * @brief 記錄訊息
         * @details 寫入Trace而非標準輸出，執行緒每輪都會呼叫
         * @param[in] name 呼叫者名稱
         * @param[in] msg 訊息
         */
        public static void PrintMsg(string name, string msg)
        {
            Trace.WriteLine(name + ": " + msg);
        }

        /** 
         * @brief 記錄例外
         * @param[in] name 呼叫者名稱
         * @param[in] err 例外內容
         */
        public static void PrintCatchErr(string name, string err)
        {
            Trace.WriteLine(name + " Error: " + err);
        }
    }
}
