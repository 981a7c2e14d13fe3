using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENUM = Daldelor.ENUM;
using Communication = Daldelor.Communication;
using Tools = Daldelor.Tools;

namespace Daldelor.Device
{
    /** 
     * @brief 設備類別
     */
    public abstract class DeviceBase
    {
        /** 
         * @brief 欲連結的設備，3為UPS，更能用於擴充機種判讀
         */
        public int LinkDevice = 0;

        /** 
         * @brief 通訊類型
         */
        public int CommTypeIs = 0;

        /** 
         * @brief COM PORT的通訊埠
         */
        public string CommParm1 = "";

        /** 
         * @brief COM PORT的BaudRate
         */
        public string CommParm2 = "";

        /** 
         * @brief 設備資訊
         * @details 詳細請參考UPSInfomation
         */
        public UPSInfomation Info = new UPSInfomation();

        /** 
         * @brief 與設備通訊的物件
         */
        public Communication.CommunicationDeviceClass CommOBJ = new Communication.COMPort("COM1", "57600");

        /** 
         * @brief 執行動作
         * @details 執行動作包含掃描資訊, 監控數據讀取, 操作指令下達, 執行緒結束指令
         */
        public Queue exeStep = Queue.Synchronized(new Queue());

        /** 
         * @brief Show的事件欄位值
         */
        public Queue showStep = Queue.Synchronized(new Queue());

        /** 
         * @brief 執行緒休眠的秒數
         */
        public int threadSleep = 300;

        /** 
         * @brief 通訊連線狀態
         */
        public bool IsConnect = false;

        /** 
         * @brief 更新連線方式
         */
        public bool ChangeCommSetting = false;

        /** 
         * @brief 重啟UPS指示
         */
        public bool ResetMode = false;

        /** 
         * @brief 目前RXTX傳送參數
         */
        public byte[] writeBytes = null;

        /** 
         * @brief 目前RXTX收到參數
         */
        public byte[] readBytes = null;

        /** 
         * @brief 重送次數
         */
        public int retrytimes = 1;

        /** 
         * @brief 目前正在執行的步驟
         */
        public int NowExeStep = 0;

        /** 
         * @brief Thread保存區
         */
        public Thread thrd = null;

        /// <summary>
        /// Queued from the caller's side and dequeued only by the worker thread; both queues are
        /// synchronized wrappers, so producer and worker can share them.
        /// </summary>
        public void SetExeStep(object step)
        {
            exeStep.Enqueue(step);
        }

        /// <summary>
        /// With nothing pending this returns 初始化掃描 rather than null, so a poller cannot tell
        /// "nothing new" apart from a genuine 初始化掃描 entry.
        /// </summary>
        public object GetShowStep()
        {
            if (showStep.Count < 1) return ENUM.EM.ShowUPS.初始化掃描;
            return showStep.Dequeue();
        }

        /** 
         * @brief 設定通訊型態並建立
         * @param[in] type 通訊類型
         * @param[in] parm1 通訊參數1
         * @param[in] parm2 通訊參數2
         */
        public void BuildComm(int type, string parm1, string parm2)
        {
            try
            {
                // The open link is closed before CommOBJ is replaced, so the old port is not left
                // held while the new object tries to open it.
                if (CommOBJ.IsConnect) CommOBJ.DisConnect();
                CommTypeIs = type;
                CommParm1 = parm1;
                CommParm2 = parm2;
                // Types 0, 1 and 3 are the only ones handled; any other value keeps the previous
                // CommOBJ while CommTypeIs already holds the new number.
                switch (type)
                {
                    case 0:
                        CommOBJ = new Communication.COMPort(parm1, parm2);
                        break;
                    case 1:
                        CommOBJ = new Communication.RJ45(parm1, parm2);
                        break;
                    case 3:
                        CommOBJ = new Communication.UPSUSB(parm1, parm2);
                        break;
                }
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("BuildComm", e.ToString());
            }
        }

        /** 
         * @brief 設定通訊型態參數
         * @param[in] type 通訊類型
         * @param[in] parm1 通訊參數1
         * @param[in] parm2 通訊參數2
         */
        public void SetCommParm(int type, string parm1, string parm2)
        {
            // Only records the settings; the link changes when BuildComm() runs, which the worker
            // does when ChangeCommSetting is set.
            CommTypeIs = type;
            CommParm1 = parm1;
            CommParm2 = parm2;
        }

        /** 
         * @brief 設定通訊型態並建立
         */
        public void BuildComm()
        {
            try
            {
                if (CommOBJ.IsConnect) CommOBJ.DisConnect();
                // Same mapping as the three-argument overload, but it reads the stored CommTypeIs,
                // CommParm1 and CommParm2 instead.
                switch (CommTypeIs)
                {
                    case 0:
                        try
                        {
                            CommOBJ = new Communication.COMPort(CommParm1, CommParm2);
                        }
                        catch(Exception e)
                        {
                            // If the stored port cannot be built, it falls back to COM1 at 57600,
                            // the same as the field default, and CommParm1 and CommParm2 record it.
                            Tools.DaldelorTools.PrintCatchErr("BuildComm", e.ToString());
                            CommOBJ = new Communication.COMPort("COM1", "57600");
                            CommParm1 = "COM1";
                            CommParm2 = "57600";
                        }
                        break;
                    case 1:
                        CommOBJ = new Communication.RJ45(CommParm1, CommParm2);
                        break;
                    case 3:
                        CommOBJ = new Communication.UPSUSB(CommParm1, CommParm2);
                        break;
                }
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("BuildComm", e.ToString());
            }
        }

        /** 
         * @brief 獲取目前通訊類型
         * @retval 數字，更改查看CommTypeIs
         */
        public int GetCommType()
        {
            return CommTypeIs;
        }

        /** 
        * @brief 目前使用的COM PORT，無使用則回傳""
        * @retval ""為無使用，其他為使用中的COM PORT
        */
        public string GetCOMNumber()
        {
            if (CommTypeIs == 0)
                return CommParm1;
            return "";
        }

        /** 
         * @brief 目前使用的COM PORT的Baudrate，無使用則回傳""
         * @retval ""為無使用，其他為使用中的Baudrate
         */
        public string GetCOMBaudrate()
        {
            if (CommTypeIs == 0)
                return CommParm2;
            return "";
        }

        /** 
         * @brief 等待封包送回
         * @retval 有送回回傳\a true
         * @retval 無送回回傳\a false
         */
        public bool DataRead()
        {
            // Each request waits 100 ms, plus threadSleep for every attempt, so with threadSleep
            // 300 and retrytimes 1 one query takes about 400 ms.
            Thread.Sleep(100);
            int refail = 0;
            try
            {
                do
                {
                    if (refail >= retrytimes)
                    {
                        break;
                    }
                    // Reading first drains whatever is already buffered, so a stale reply to an
                    // earlier command is not taken as the answer to this one.
                    readBytes = CommOBJ.GetReceive();
                    readBytes = null;
                    CommOBJ.SendCommand(writeBytes);
                    DelayTime();

                    readBytes = CommOBJ.GetReceive();
                    // Replies of 2 bytes or fewer count as no answer and trigger another attempt;
                    // a null reply throws here and the method returns false.
                    if (readBytes.Length > 2)
                    {
                        break;
                    }
                    refail++;
                } while (refail < retrytimes);
            }
            catch (Exception e)
            {
                Tools.DaldelorTools.PrintCatchErr("DataRead", e.ToString());
                return false;
            }
            // On failure readBytes keeps the last short reply rather than null, so callers must
            // still check its length and framing.
            return refail >= retrytimes ? false : true;
        }

        /** 
         * @brief 傳送封包
         */
        public void DataWrite()
        {
            // Drains pending input and sends without waiting; the reply, if any, is left for the
            // next drain.
            readBytes = CommOBJ.GetReceive();
            readBytes = null;
            CommOBJ.SendCommand(writeBytes);
        }

        /** 
         * @brief 傳送封包並等待回應
         * @retval 有送回回傳\a true
         * @retval 無送回回傳\a false
         */
        public bool DataWriteAndRead()
        {
            readBytes = CommOBJ.GetReceive();
            readBytes = null;
            CommOBJ.SendCommand(writeBytes);

            // The reply is read only once after the delay, with no retry, so a unit slower than
            // threadSleep yields an empty or partial reply.
            DelayTime();

            readBytes = CommOBJ.GetReceive();
            return readBytes == null ? false : true;
        }

        /** 
         * @brief 休眠時間
         * @details 可更改休息時間用於等待封包
         */
        private void DelayTime()
        {
            // threadSleep is in milliseconds, and every exchange waits this long after sending.
            Thread.Sleep(threadSleep);
        }

        /** 
         * @brief 執行緒啟動
         */
        public abstract void StartThread();

        /** 
         * @brief 執行緒中斷
         */
        public abstract void StopThread();

        /** 
         * @brief 獨立執行緒任務
         */
        public abstract void ThreadWork();

        /** 
         * @brief 驗連目前UPS訊號
         * @details 先確認是否有異動的需求，再判斷是否資訊可取得，並依照次數確認可取得資訊的對象是否為UPS。
         */
        public abstract void TestConnect();
    }
}
