/*
 * Runs a UPS on a background worker over the communication object and the synchronized queues from
 * DeviceBase. ThreadWork loops forever: it checks the link with TestConnect, which polls the
 * identity reply through CheckDevice, then ends on a ThreadEnd at the head of exeStep, or else
 * dequeues one step and runs it. Each Read method sends a fixed command through DataRead, checks
 * the reply's length and marker bytes, and cuts fixed character columns into Info; a bad reply
 * blanks that group's Read string. A write sends the Info Write strings, then CheckGSData reads
 * them back and compares. Results reach the caller as values queued on showStep.
 */
using System;
using System.Text;
using System.Threading;
using ENUM = Daldelor.ENUM;
using Communication = Daldelor.Communication;
using Tools = Daldelor.Tools;

namespace Daldelor.Device
{
    /** 
     * @brief UPS類別
     */
    public class UPSClass : DeviceBase
    {
        /** 
         * @brief 確認連線狀態
         */
        private bool connectStatus = false;

        /** 
         * @brief 取得監控數據
         */
        private void GetMonitoringData()
        {
            // The bool from ReadQ1 is dropped; on a bad reply only Info.Q1.Read is blanked, and
            // the parsed Q1 fields keep their earlier values.
            ReadQ1();
        }

        /** 
         * @brief 確認通訊設備正確性
         */
        private bool CheckDevice()
        {
            // The sign of connectCount tracks a streak: positive counts identity hits in a row,
            // negative counts misses in a row, and a change of result restarts the streak at 1 or
            // -1.
            int connectCount = 0;
            int readCount = 0;
            do
            {
                ReadI();
                // ReadI leaves Info.I.Read either empty or a checked reply of 39 or 47 chars, so
                // index 28 is in range; it is the start of the Version field. LinkDevice becomes 3
                // only when those two chars are "GS" or "JP".
                LinkDevice = Info.I.Read != "" ? (Info.I.Read.Substring(28, 2) == "GS" || Info.I.Read.Substring(28, 2) == "JP") ? 3 : 0 : 0;
                if (LinkDevice == 3)
                {
                    // Once connectStatus is true, one hit is enough to confirm. From false it
                    // takes three hits in a row: connectCount goes 1, 2, 3, and the third sets
                    // connectStatus.
                    if (connectStatus)
                    {
                        connectCount = 0;
                        return true;
                    }
                    else
                    {
                        // Covers the first hit and a hit that follows misses; both restart the
                        // count at 1.
                        if (connectCount <= 0)
                        {
                            connectCount = 1;
                        }
                        else
                        {
                            connectCount++;
                            if (connectCount >= 3)
                            {
                                connectStatus =true;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // The loop ends after 3 hits or 3 misses in a row, each ReadI taking at least
                    // 400 ms; after 9 reads with neither, the status stays as it was.
                    if (connectCount >= 0)
                    {
                        // Misses count down -1, -2, -3, and the third drops connectStatus,
                        // whatever it was before.
                        connectCount = -1;
                    }
                    else
                    {
                        connectCount--;
                        if (connectCount <= -3)
                        {
                            connectStatus = false;
                            // Blanks the stored packets so nothing from the unit that is gone
                            // stays shown as current.
                            ClearAllInfoRead();
                            return false;
                        }
                    }
                }
            }while(++readCount < 9);
            return connectStatus;
        }
        
        /** 
        * @brief 將讀入的GS狀態值顯示
        */
        private void GS_Read()
        {
            // The && short-circuits: if ReadQ3 fails, the watts command is never sent and failure
            // is queued.
            if (ReadQ3() && ReadWatts())
                showStep.Enqueue(ENUM.EM.ShowUPS.一般讀取成功);
            else
                showStep.Enqueue(ENUM.EM.ShowUPS.讀取失敗);
        }

        /** 
         * @brief 將讀入的GS狀態值顯示
         */
        private void GS_Initial_Read()
        {
            // Unlike GS_Read, nothing is queued when either read fails.
            if (ReadQ3() && ReadWatts())
                showStep.Enqueue(ENUM.EM.ShowUPS.初始化讀取成功);
        }

        /** 
         * @brief 取得UPS目前狀態值
         */
        private bool ReadQ1()
        {
            // A three-byte command ending in 0x0D. DataRead sends it, sleeps threadSleep ms, and
            // resends up to retrytimes times while the reply has 2 bytes or fewer.
            writeBytes = new byte[3];
            writeBytes[0] = 0x51;
            writeBytes[1] = 0x31;
            writeBytes[2] = 0x0D;
            // The result of DataRead is ignored; readBytes holds the last GetReceive value, which
            // the checks below handle whether it is null, short or wrong.
            DataRead();
            if (readBytes == null)
            {
                Info.Q1.Read = "";
                return false;
            }
            // A reply is accepted only when it is exactly 47 bytes, with 0x28 first, 0x20 at index
            // 6 and 0x0D last.
            if ((readBytes.Length == 47 && readBytes[0] == 0x28 && readBytes[6] == 0x20) && readBytes[46] == 0x0D)
            {
                // The Substring offsets below treat each reply byte as one character of the
                // decoded string.
                Info.Q1.Read = Encoding.Default.GetString(readBytes);
                // The numeric fields are columns with one separator char between them: input
                // voltage is chars 1-5 and the separator at 6 is the 0x20 checked above, then
                // 7-11, 13-17, 19-21, 23-26, 28-31 and 33-36.
                Info.Q1.InputVoltage = Info.Q1.Read.Substring(1, 5);
                Info.Q1.InputFaultVoltage = Info.Q1.Read.Substring(7, 5);
                Info.Q1.OutputVoltage = Info.Q1.Read.Substring(13, 5);
                Info.Q1.LoadPercentage = Info.Q1.Read.Substring(19, 3);
                Info.Q1.InputFrequency = Info.Q1.Read.Substring(23, 4);
                Info.Q1.BatteryVoltage = Info.Q1.Read.Substring(28, 4);
                Info.Q1.Temperature = Info.Q1.Read.Substring(33, 4);
                // The eight flags are single chars at 38 to 45, just before the terminator at 46;
                // each is true only when its char is "1".
                Info.Q1.UtilityFail = Info.Q1.Read.Substring(38, 1) == "1" ? true : false;
                Info.Q1.BatteryLow = Info.Q1.Read.Substring(39, 1) == "1" ? true : false;
                Info.Q1.BypassBoost = Info.Q1.Read.Substring(40, 1) == "1" ? true : false;
                Info.Q1.BatteryAbnormal = Info.Q1.Read.Substring(41, 1) == "1" ? true : false;
                Info.Q1.TypeIsOffline = Info.Q1.Read.Substring(42, 1) == "1" ? true : false;
                Info.Q1.Test = Info.Q1.Read.Substring(43, 1) == "1" ? true : false;
                Info.Q1.Shutdown = Info.Q1.Read.Substring(44, 1) == "1" ? true : false;
                Info.Q1.BeeperOn = Info.Q1.Read.Substring(45, 1) == "1" ? true : false;
                return true;
            }
            else
            {
                Info.Q1.Read = "";
                return false;
            }
        }

        /** 
         * @brief 取得UPS常數設定值
         */
        private bool ReadQ3()
        {
            // Built the same way as the ReadQ1 command; only the second byte differs.
            writeBytes = new byte[3];
            writeBytes[0] = 0x51;
            writeBytes[1] = 0x33;
            writeBytes[2] = 0x0D;
            DataRead();
            if (readBytes == null)
            {
                Info.Q3.Read = "";
                return false;
            }
            // A 24-byte or a 47-byte length passes, but the terminator is always checked at index
            // 23. So a 47-byte reply passes only if byte 23 is 0x0D, and only its first 24 chars
            // are parsed.
            if ((readBytes.Length == 24 || readBytes.Length == 47) && readBytes[0] == 0x4D && readBytes[23] == 0x0D)
            {
                Info.Q3.Read = Encoding.Default.GetString(readBytes);
                // Layout: KVA is chars 1-4, BatteryNumber is 7-8, the other setting fields are one
                // char each from 5 to 14, and SpecialFunction is the eight chars 15-22.
                Info.Q3.KVA = Info.Q3.Read.Substring(1, 4);
                Info.Q3.SourceVoltage = Info.Q3.Read.Substring(5, 1);
                Info.Q3.OutputVoltage = Info.Q3.Read.Substring(6, 1);
                Info.Q3.BatteryNumber = Info.Q3.Read.Substring(7, 2);
                Info.Q3.Mode = Info.Q3.Read.Substring(9, 1);
                Info.Q3.ID = Info.Q3.Read.Substring(10, 1);
                Info.Q3.Units = Info.Q3.Read.Substring(11, 1);
                Info.Q3.Tuning = Info.Q3.Read.Substring(12, 1);
                Info.Q3.Bypass = Info.Q3.Read.Substring(13, 1);
                Info.Q3.SyncFrequency = Info.Q3.Read.Substring(14, 1);
                Info.Q3.SpecialFunction = Info.Q3.Read.Substring(15, 8);
                // SpecialFunction is also split char by char, from Bit7 at index 15 down to Bit0
                // at index 22; a flag is true only for "1".
                Info.Q3.Bit7 = Info.Q3.Read.Substring(15, 1) == "1" ? true : false;
                Info.Q3.Bit6 = Info.Q3.Read.Substring(16, 1) == "1" ? true : false;
                Info.Q3.Bit5 = Info.Q3.Read.Substring(17, 1) == "1" ? true : false;
                Info.Q3.Bit4 = Info.Q3.Read.Substring(18, 1) == "1" ? true : false;
                Info.Q3.Bit3 = Info.Q3.Read.Substring(19, 1) == "1" ? true : false;
                Info.Q3.Bit2 = Info.Q3.Read.Substring(20, 1) == "1" ? true : false;
                Info.Q3.Bit1 = Info.Q3.Read.Substring(21, 1) == "1" ? true : false;
                Info.Q3.Bit0 = Info.Q3.Read.Substring(22, 1) == "1" ? true : false;
                return true;
            }
            else
            {
                Info.Q3.Read = "";
                return false;
            }
        }

        /** 
         * @brief 取得UPS編號資訊
         */
        private bool ReadI()
        {
            // A two-byte command: one letter byte and the 0x0D terminator.
            writeBytes = new byte[2];
            writeBytes[0] = 0x49;
            writeBytes[1] = 0x0D;
            DataRead();
            if (readBytes == null)
            {
                Info.I.Read = "";
                return false;
            }
            // Needs 0x23 first, 0x20 at 27 (between model and version) and 0x0D at 38, so a
            // 47-byte reply must also carry the terminator at 38.
            if ((readBytes.Length == 39 || readBytes.Length == 47) && readBytes[0] == 0x23 && readBytes[27] == 0x20 && readBytes[38] == 0x0D)
            {
                Info.I.Read = Encoding.Default.GetString(readBytes);
                // CompanyName is chars 1-15 and ModelType is 17-26, both trimmed; Version is 28-37
                // untrimmed, and its first two chars are what CheckDevice tests.
                Info.I.CompanyName = Info.I.Read.Substring(1, 15).Trim();
                Info.I.ModelType = Info.I.Read.Substring(17, 10).Trim();
                Info.I.Version = Info.I.Read.Substring(28, 10);
                return true;
            }
            else
            {
                Info.I.Read = "";
                return false;
            }
        }
        
        /** 
         * @brief 取得UPS額定值
         */
        private bool ReadF()
        {
            writeBytes = new byte[2];
            writeBytes[0] = 0x46;
            writeBytes[1] = 0x0D;
            DataRead();
            if (readBytes == null)
            {
                Info.F.Read = "";
                return false;
            }
            // Starts with 0x23 like the identity reply, but is told apart by the 0x20 at 6 and the
            // 0x0D at 21.
            if ((readBytes.Length == 22 || readBytes.Length == 47) && readBytes[0] == 0x23 && readBytes[6] == 0x20 && readBytes[21] == 0x0D)
            {
                Info.F.Read = Encoding.Default.GetString(readBytes);
                // RatingVoltage is chars 1-5, RatingCurrent 7-9, BatteryVoltage 11-15 and
                // RatingFrequency 17-20.
                Info.F.RatingVoltage = Info.F.Read.Substring(1, 5);
                Info.F.RatingCurrent = Info.F.Read.Substring(7, 3);
                Info.F.BatteryVoltage = Info.F.Read.Substring(11, 5);
                Info.F.RatingFrequency = Info.F.Read.Substring(17, 4);
                return true;
            }
            else
            {
                Info.F.Read = "";
                return false;
            }
        }
        
        /** 
         * @brief 取得UPS輸出瓦數
         */
        private bool ReadWatts()
        {
            writeBytes = new byte[3];
            writeBytes[0] = 0x52;
            writeBytes[1] = 0x57;
            writeBytes[2] = 0x0D;
            DataRead();
            if (readBytes == null)
            {
                Info.Watts.Read = "";
                return false;
            }
            // A valid reply is 6 bytes: 0x3C, four value chars, then 0x0D. A bad but non-null
            // reply leaves Info.Watts.Read as it was, unlike the other readers.
            if ((readBytes.Length == 6 || readBytes.Length == 47) && readBytes[0] == 0x3C && readBytes[5] == 0x0D)
            {
                Info.Watts.Read = Encoding.Default.GetString(readBytes);
                Info.Watts.Value = Info.Watts.Read.Substring(1, 4);
                return true;
            }
            else
                return false;
        }

        /** 
         * @brief 執行緒啟動
         */
        public override void StartThread()
        {
            try
            {
                // As a background thread, the worker does not keep the process alive on exit.
                thrd = new Thread(ThreadWork);
                thrd.IsBackground = true;
                thrd.Start();
            }
            catch (Exception)
            {
            }
        }

        /** 
         * @brief 執行緒中斷
         */
        public override void StopThread()
        {
            Tools.DaldelorTools.PrintMsg("StopThread", "Doing");
            // Abort is called again for as long as the thread still reports itself alive.
            if (thrd != null && thrd.IsAlive)
                while (thrd.IsAlive)
                    thrd.Abort();
        }

        /** 
         * @brief 獨立執行緒任務
         */
        public override void ThreadWork() 
        { 
            while (true)
            {
                // Reset every pass, so CheckDisableAuto discards other steps only while a
                // GS_StartWriteL step is running.
                NowExeStep = 0;

                Thread.Sleep(50);
                Tools.DaldelorTools.PrintMsg("ThreadWork", "Working");

                // The link is checked on every pass before any queued step, so each pass sends at
                // least one identity read.
                TestConnect();
                // CheckExitThread only peeks at ThreadEnd; Clear then drops it along with any
                // steps still queued.
                if (CheckExitThread()) 
                {
                    exeStep.Clear();
                    return;
                }

                CheckExeStep();
            }
        }

        /** 
         * @brief 驗連目前UPS訊號
         * @details 先確認是否有異動的需求，再判斷是否資訊可取得，並依照次數確認可取得資訊的對象是否為UPS。
         */
        public override void TestConnect()
        {
            // Set by the caller after changing the comm parameters; BuildComm rebuilds CommOBJ
            // from CommTypeIs, CommParm1 and CommParm2, and the flag is cleared so this happens
            // once per change.
            if (ChangeCommSetting)
            {
                BuildComm();
                CommOBJ.TestConnect();
                ChangeCommSetting = false;
            }
            // On failure the link itself is tested and CheckDevice runs once more, so a missing
            // unit can cost up to 18 identity reads in one call.
            if (!CheckDevice())
            {
                if (CommOBJ.TestConnect())
                {
                    IsConnect = CheckDevice();
                }
                else
                {
                    IsConnect = false;
                }
            }
            else
            {
                IsConnect = true;
            }
        }
        
        /** 
        * @brief 檢查是否要結束此Thread
        */
        private bool CheckExitThread()
        {
            if (exeStep.Count == 0) return false;
            // Steps must be queued as boxed ints; another type at the head makes this cast throw.
            int step = (int)exeStep.Peek();
            return (step == ENUM.EM.StepExeUPS.ThreadEnd) ? true : false;
        }

        /** 
         * @brief 檢查執行queue是否有strep值
         */
        private void CheckExeStep()
        {
            if (exeStep.Count == 0) return;
            // One step per pass is removed before it runs, so while a handler runs the head of
            // exeStep is the next command, which is what CheckDisableAuto inspects.
            int step = (int)exeStep.Dequeue();
            NowExeStep = step;
            switch (step)
            {
                // ScanGS is accepted but does nothing more than the scan of every pass.
                case ENUM.EM.StepExeUPS.ScanGS:
                    break;

                case ENUM.EM.StepExeUPS.GetMonitoringData:
                    GetMonitoringData();
                    break;

                case ENUM.EM.StepExeUPS.GS_Write:
                    GS_Write();
                    break;

                case ENUM.EM.StepExeUPS.GS_Read:
                    GS_Read();
                    break;

                // Auto mode keeps the worker inside GS_WriteInAuto until a stop, so no other step
                // runs meanwhile.
                case ENUM.EM.StepExeUPS.GS_StartWriteL:
                    GS_WriteInAuto();
                    break;

                case ENUM.EM.StepExeUPS.GS_Initial_Read:
                    GS_Initial_Read();
                    break;

            }
        }
        
        /** 
         * @brief 清除目前掃描的資訊
         */
        private void ClearAllInfoRead()
        {
            // Only the raw Read strings are cleared; the parsed fields and the Write strings stay.
            Info.I.Read = "";
            Info.F.Read = "";
            Info.Q1.Read = "";
            Info.Q3.Read = "";
            Info.Watts.Read = "";
        }

        /***************************************** UPSClass         UPS寫法        Start *****************************************/
        /** 
        * @brief 寫入流程
        */
        private void GS_Write()
        {
            // Clearing first means CheckGSData sees only replies read during this write.
            ClearAllInfoRead();
            if (GS_Write_Action())
            {
                showStep.Enqueue(ENUM.EM.ShowUPS.寫入成功);
            }
            else
                showStep.Enqueue(ENUM.EM.ShowUPS.寫入失敗);
        }

        private bool GS_Write_Action_End20160907()
        {
            WriteI();
            Thread.Sleep(200);
            WriteQ3();
            Thread.Sleep(200);
            WriteWatts();
            

            if (ResetMode)
            {
                Thread.Sleep(200);
            }

            if (CheckGSData())
            {
                if (ResetMode)
                {
                    WriteReset();
                    Thread.Sleep(500);
                }
                ReadF();
                ReadQ1();
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool GS_Write_Action()
        {
            // Counts full write-and-verify rounds; the third failed check gives up.
            int try_time_count = 0;
            bool resetMode = false;
            while (true)
            {
                // A GS_Stop or ThreadEnd at the head ends the write before it is done.
                if (CheckDisableAuto())
                {
                    return false;
                }

                WriteI();
                Thread.Sleep(250);
                WriteQ3();
                Thread.Sleep(250);
                WriteWatts();

                if (CheckGSData())
                {
                    break;
                }
                else
                {
                    try_time_count++;
                    if (try_time_count >= 3)
                    {
                        return false;
                    }
                }
            }

            // ResetMode is the caller's setting; the local resetMode records that a reset was
            // actually sent.
            if (ResetMode)
            {
                Thread.Sleep(100);
                // After the reset command and a 1500 ms pause, the unit may stay silent for a
                // while, so the loops below poll until each reply arrives.
                WriteReset();
                Thread.Sleep(1500);
                resetMode = true;
            }

            if (resetMode)
            {
                // Each loop repeats until that reply arrives, or until a GS_Stop or ThreadEnd is at
                // the head of the queue.
                do
                {
                    ReadF();
                    if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                    // Calling TestConnect inside the loop keeps IsConnect and connectStatus
                    // current while the unit restarts.
                    TestConnect();
                } while (Info.F.Read == "" && !CheckDisableAuto());

                do
                {
                    ReadQ3();
                    if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                    TestConnect();
                } while (Info.Q3.Read == "" && !CheckDisableAuto());

                do
                {
                    ReadWatts();
                    if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                    TestConnect();
                } while (Info.Watts.Read == "" && !CheckDisableAuto());

            }
            else
            {
                // Without a reset, each group is read once and a failed read is not retried.
                ReadF();
                if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                ReadQ3();
                if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                ReadWatts();
                if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
            }
            
            // Identity and status are refreshed for display; the method returns true whatever
            // these two reads give.
            ReadI();
            if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
            ReadQ1();
            if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
            
            return true;

        }

        /** 
        * @brief 確認設定值正確
        */
        private bool CheckGSData()
        {
            ReadI();
            ReadQ3();
            // The length guards keep the Substring calls below in range; an empty Read from a
            // failed read simply fails the check.
            if (Info.I.Read.Length < 27) return false;
            if (Info.Q3.Read.Length < 24) return false;
            if (Info.Watts.Read.Length < 4) return false;

            return Info.I.Read.Substring(0, 27) == Info.I.Write.Substring(0, 27) 
                && Info.Q3.Read.Substring(0, 9) == Info.Q3.Write.Substring(0, 9) 
                && Info.Q3.Read.Substring(15, 8) == Info.Q3.Write.Substring(15, 8) 
                && Info.Watts.Read.Substring(1, 4) == Info.Watts.Write.Substring(2, 4);

        }




/***************************     AUTO  SYSTEM START    ***************************/

        private void GS_WriteInAuto()
        {
            // The loop repeats write, wait for removal, then wait for reconnection, so each unit
            // plugged in gets the same settings, until GS_Stop or ThreadEnd is at the head of the
            // queue.
            while (true)
            {
                // Checked before each round, so a stop queued during the wait loops ends auto mode
                // before the next write.
                if (CheckDisableAuto())
                {
                    break;
                }

                // A write that fails three checks stops auto mode instead of retrying for the same
                // unit.
                if (!GS_Write_Action())
                {
                    showStep.Enqueue(ENUM.EM.ShowUPS.寫入失敗);
                    break;
                }

                if (CheckDisableAuto()) 
                {
                    break;
                }
                // Waits until the written unit goes offline, then until another connects; each
                // wait returns early on a stop.
                CheckGSDisconnectInAuto();
                if (CheckDisableAuto()) 
                {
                    break;
                }
                CheckGSConnectInAuto();
            }
            
            // GS_Stop is never dequeued by CheckDisableAuto; it is removed here, and a ThreadEnd
            // stays for the worker loop.
            if (exeStep.Count > 0 && (int)exeStep.Peek() == ENUM.EM.StepExeUPS.GS_Stop) exeStep.Dequeue();
            showStep.Enqueue(ENUM.EM.ShowUPS.停止自動偵測);
            return;
        }

        private void CheckGSDisconnectInAuto()
        {
            while (true)
            {
                if (CheckDisableAuto()) return;
                TestConnect();
                if (IsConnect)
                {
                    // While the unit stays connected, status is re-read; 讀取中 is queued only when
                    // showStep is empty, so the caller's queue does not grow without bound.
                    if (ReadQ1())
                    {
                        if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                    }
                    continue;
                }
                // Reached on the first pass that finds no unit; 離線 is queued once before
                // returning.
                ClearAllInfoRead();
                showStep.Enqueue(ENUM.EM.ShowUPS.離線);
                return;
            }
        }

        private void CheckGSConnectInAuto()
        {
            while (true)
            {
                if (CheckDisableAuto()) return;
                TestConnect();
                // Each pass costs at least one identity read with its delays, so this wait is
                // paced by the comm timing.
                if (IsConnect) return;
            }
        }



/***************************    AUTO  SYSTEM  END    ***************************/




        private void CheckGSConnectInWrite()
        {
            while (true)
            {
                if (CheckDisableWrite()) return;
                TestConnect();
                if (IsConnect) return;
            }
        }

        private void CheckGSDisconnectInWrite()
        {
            while (true)
            {
                if (CheckDisableWrite()) return;
                TestConnect();
                if (IsConnect)
                {
                    if (ReadQ1())
                    {
                        if (showStep.Count == 0) showStep.Enqueue(ENUM.EM.ShowUPS.讀取中);
                    }
                    continue;
                }
                ClearAllInfoRead();
                showStep.Enqueue(ENUM.EM.ShowUPS.離線);
                return;
            }
        }

        private bool CheckDisableWrite()
        {
            if (exeStep.Count == 0) return false;
            if ((int)exeStep.Peek() == ENUM.EM.StepExeUPS.GS_Read)
            {
                ClearAllInfoRead();
                return true;
            }

            if ((int)exeStep.Peek() == ENUM.EM.StepExeUPS.GS_Write || (int)exeStep.Peek() == ENUM.EM.StepExeUPS.GS_StartWriteL)
            {
                return true;
            }
            exeStep.Clear();
            return false;
        }

        private bool CheckDisableAuto()
        {
            if (exeStep.Count == 0) return false;
            // Both stop steps are only peeked, never removed here.
            if ((int)exeStep.Peek() == ENUM.EM.StepExeUPS.GS_Stop || (int)exeStep.Peek() == ENUM.EM.StepExeUPS.ThreadEnd)
            {
                return true;
            }
            // In auto mode any other step at the head is thrown away, so auto mode ignores other
            // commands; a manual write leaves them queued for the worker loop.
            if (NowExeStep == ENUM.EM.StepExeUPS.GS_StartWriteL) exeStep.Dequeue();
            return false;
        }



        private void WriteQ3()
        {
            // The Write string is encoded and given a trailing 0x0D; DataWrite sends it without
            // waiting for a reply.
            writeBytes = Encoding.Default.GetBytes(Info.Q3.Write);
            AddEndChar();
            DataWrite();
        }
        private void WriteI()
        {
            writeBytes = Encoding.Default.GetBytes(Info.I.Write);
            AddEndChar();
            DataWrite();
        }
        private void WriteWatts()
        {
            writeBytes = Encoding.Default.GetBytes(Info.Watts.Write);
            AddEndChar();
            // Unlike the other writes this one waits for a reply, which is parsed with the same
            // rules as ReadWatts; a bad non-null reply leaves Read unchanged.
            DataWriteAndRead();
            if (readBytes == null)
            {
                Info.Watts.Read = "";
                return;
            }
            if ((readBytes.Length == 6 || readBytes.Length == 47) && readBytes[0] == 0x3C && readBytes[5] == 0x0D)
            {
                Info.Watts.Read = Encoding.Default.GetString(readBytes);
                Info.Watts.Value = Info.Watts.Read.Substring(1, 4);
            }
        }
        private void WriteReset()
        {
            // Sent with DataWrite, so no reply is expected or checked.
            writeBytes = new byte[3];
            writeBytes[0] = 0x52;
            writeBytes[1] = 0x45;
            writeBytes[2] = 0x0D;
            DataWrite();
        }
        private void AddEndChar()
        {
            // writeBytes must already be set; Array.Resize copies it into an array one byte
            // longer. Example: 3 bytes become 4, and the new last byte is 0x0D.
            Array.Resize(ref writeBytes, writeBytes.Length + 1);
            writeBytes[writeBytes.Length - 1] = 0x0D;
        }
        /***************************************** UPSClass         UPS寫法        End *****************************************/
    }
}
