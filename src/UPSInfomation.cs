using System;

namespace Daldelor.Device
{
    /** 
     * @brief UPS資訊
     * @details 包含\b I , \b Q1 , \b Q3 , \b Watts , \b F
     */
    public class UPSInfomation
    {
        /** 
         * @brief UPS資訊
         * @details 包含UPS公司、型號、版本
         * @details 可寫入\a Write，若Read結尾不為\$n\$r或\$r，則寫入不生效
         * @details 資訊型態為字串，不足補空白
         */
        public UPSI I = new UPSI();

        /** 
         * @brief UPS目前狀態
         * @details 包含輸入電壓、故障輸入電壓、輸出電壓、輸出負載、輸入頻率、電池電壓、溫度
         * @details 資訊型態為數字，不足前補0
         */
        public UPSQ1 Q1 = new UPSQ1();

        /** 
         * @brief UPS設定值
         * @details 包含額定VA、額定輸入電壓、輸出電壓、電池組數、機型、電池機型、額定輸出頻率、保留位置、保留電橋
         * @details 資訊型態為數字，不足前補0
         * @details 可寫入\a Write，若Read結尾不為\$n\$r或\$r，則寫入不生效
         */
        public UPSQ3 Q3 = new UPSQ3();

        /** 
         * @brief UPS輸出瓦數
         * @details 可寫入\a Write，若Read結尾不為\$n\$r或\$r，則寫入不生效
         * @details 資訊型態為數字，不足前補0
         */
        public UPSWATT Watts = new UPSWATT();

        /** 
         * @brief UPS額突試
         * @details 包含額定電壓、額定電流、電池電壓、額定頻率
         * @details 資訊型態為數字，不足前補0
         */
        public UPSF F = new UPSF();
    }

    /** 
     * @brief UPS編號資訊
     * @details 包含\b Read , \b Write , \b CompanyName , \b ModelType , \b Version
     */
    public class UPSI
    {
        /** 
         * @brief UPS目前寫入的編號
         * @details 為字串型態，不足補空白
         */
        public string Read = "";

        /** 
         * @brief 欲寫入的編號
         * @details 為字串型態，不足補空白
         */
        public string Write = "";

        /** 
         * @brief UPS公司
         * @details 為字串型態，不足補空白
         */
        public string CompanyName = "";

        /** 
         * @brief UPS型號
         * @details 為字串型態，不足補空白
         */
        public string ModelType = "";

        /** 
         * @brief UPS版本號
         */
        public string Version = "";
    }

    /** 
     * @brief UPS額突試資訊
     * @details 包含\b RatingVoltage , \b RatingCurrent , \b BatteryVoltage , \b RatingFrequency
     * @details 為數字型態，不足前補0
     */
    public class UPSF
    {
        /** 
         * @brief UPS原始封包
         * @details 為字串型態，不足補空白
         */
        public string Read = "";

        /** 
         * @brief 額定電壓
         */
        public string RatingVoltage = "";

        /** 
         * @brief 額定電流
         */
        public string RatingCurrent = "";

        /** 
         * @brief 電池電壓
         */
        public string BatteryVoltage = "";

        /** 
         * @brief 額定頻率
         */
        public string RatingFrequency = "";
    }
        
    /** 
     * @brief UPS狀態資訊
     * @details 包含\b InputVoltage , \b InputFaultVoltage , \b OutputVoltage , \b LoadPercentage , \b InputFrequency , \b BatteryVoltage , \b Temperature , \b UtilityFail , \b BatteryLow , \b BypassBoost , \b BatteryAbnormal , \b TypeIsOffline , \b Test , \b Shutdown , \b BeeperOn
     * @details 為數字型態，不足前補0
     */
    public class UPSQ1
    {
        /** 
         * @brief UPS原始封包
         * @details 為字串型態，不足補空白
         */
        public string Read = "";

        /** 
         * @brief 輸入電壓
         */
        public string InputVoltage = "";

        /** 
         * @brief 故障輸入電壓
         */
        public string InputFaultVoltage = "";

        /** 
         * @brief 輸出電壓
         */
        public string OutputVoltage = "";

        /** 
         * @brief 輸出負載
         */
        public string LoadPercentage = "";

        /** 
         * @brief 輸入頻率
         */
        public string InputFrequency = "";

        /** 
         * @brief 電池電壓
         */
        public string BatteryVoltage = "";

        /** 
         * @brief 溫度
         */
        public string Temperature = "";

        /** 
         * @brief 市電異常
         */
        public bool UtilityFail = false;

        /** 
         * @brief 電池電量低
         */
        public bool BatteryLow = false;

        /** 
         * @brief 旁路BOOST
         */
        public bool BypassBoost = false;

        /** 
         * @brief 電池動作異常
         */
        public bool BatteryAbnormal = false;

        /** 
         * @brief 機型
         */
        public bool TypeIsOffline = false;

        /** 
         * @brief 測試中
         */
        public bool Test = false;

        /** 
         * @brief 異常關機
         */
        public bool Shutdown = false;

        /** 
         * @brief 蜂鳴器
         */
        public bool BeeperOn = false;
    }

    /** 
     * @brief UPS設定資訊
     * @details 包含\b KVA , \b SourceVoltage , \b OutputVoltage , \b BatteryNumber , \b Mode , \b ID , \b Units , \b Tuning , \b Bypass , \b SyncFrequency , \b SpecialFunction , \b Bit7 , \b Bit6 , \b Bit5 , \b Bit4 , \b Bit3 , \b Bit2 , \b Bit1 , \b Bit0
     * @details 為數字型態，不足前補0
     */
    public class UPSQ3
    {
        /** 
         * @brief UPS目前設定值
         * @details 為字串型態，不足補空白
         */
        public string Read = "";

        /** 
         * @brief 欲寫入設定值
         * @details 為字串型態，不足補空白
         */
        public string Write = "";

        /** 
         * @brief UPS額定VA
         */
        public string KVA = "";

        /** 
         * @brief 額定輸入電壓
         */
        public string SourceVoltage = "";

        /** 
         * @brief 額定輸出電壓
         */
        public string OutputVoltage = "";

        /** 
         * @brief 電池組數
         */
        public string BatteryNumber = "";

        /** 
         * @brief UPS機型
         */
        public string Mode = "";

        /** 
         * @brief 電池機型
         */
        public string ID = "";

        /** 
         * @brief 額定輸出頻率
         */
        public string Units = "";

        /** 
         * @brief 保留位置
         */
        public string Tuning = "";

        /** 
         * @brief 保留電橋
         */
        public string Bypass = "";

        /** 
         * @brief 同步頻率
         */
        public string SyncFrequency = "";

        /** 
         * @brief 特殊功能
         */
        public string SpecialFunction = "";

        /** 
         * @brief bit7
         */
        public bool Bit7 = false;

        /** 
         * @brief bit6
         */
        public bool Bit6 = false;

        /** 
         * @brief bit5
         */
        public bool Bit5 = false;

        /** 
         * @brief bit4
         */
        public bool Bit4 = false;

        /** 
         * @brief bit3
         */
        public bool Bit3 = false;

        /** 
         * @brief bit2
         */
        public bool Bit2 = false;

        /** 
         * @brief bit1
         */
        public bool Bit1 = false;

        /** 
         * @brief bit0
         */
        public bool Bit0 = false;
    }
        
    /** 
     * @brief UPS輸出瓦數
     * @details 包含\b Value
     * @details 為數字型態，不足前補0
     */
    public class UPSWATT
    {
        /** 
         * @brief UPS目前設定值
         * @details 為字串型態，不足補空白
         */
        public string Read = "";

        /** 
         * @brief 欲寫入設定值
         * @details 為字串型態，不足補空白
         */
        public string Write = "";

        /** 
         * @brief UPS輸出瓦數
         */
        public string Value = "";
    }
}
