/*
 * Drives UPSClass over an RJ45 link to in-process UPSStandIn units, each listening on a free
 * loopback port. Link records every worker so that Dispose stops its thread after the test.
 * WaitFor polls a condition every 50 ms until a deadline, Run queues a step and waits for the
 * matching ShowUPS event, and SetWrite fills the Write values of I, Q3 and Watts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldelor.Communication;
using Daldelor.Device;
using Daldelor.StandIn;
using Xunit;
using Step = Daldelor.ENUM.EM.StepExeUPS;
using Show = Daldelor.ENUM.EM.ShowUPS;

namespace Daldelor.Tests
{
    /** 
     * @brief 每個工作一個測試：UPSClass經RJ45連到同一程序內的UPS替身
     */
    public class UPSClassTests : IDisposable
    {
        private List<UPSClass> workers = new List<UPSClass>();

        public void Dispose()
        {
            foreach (UPSClass ups in workers) ups.StopThread();
        }

        /// <summary>
        /// Returns true as soon as the condition holds, and false once the deadline passes with it
        /// still false. The condition is checked before the first sleep.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        private UPSClass Link(UPSStandIn unit)
        {
            UPSClass ups = new UPSClass();
            workers.Add(ups);
            ups.BuildComm(1, "127.0.0.1", unit.Port.ToString());
            ups.StartThread();
            return ups;
        }

        private static bool Run(UPSClass ups, int step, Show expected)
        {
            ups.SetExeStep(step);
            return WaitFor(() => ups.GetShowStep().Equals(expected), 30);
        }

        private static void SetWrite(UPSClass ups, string watts)
        {
            // The identity comes to 1 + 15 + 1 + 10 + 1 + 10 = 38 characters and the settings to
            // 23 starting with M, the lengths UPSStandIn.Answer stores as writes.
            ups.Info.I.Write = "#" + "NewCo".PadRight(15) + " " + "UPS-2000".PadRight(10) + " " + "GS02.00.00";
            ups.Info.Q3.Write = "M2000110201000100000000";
            ups.Info.Watts.Write = "WW" + watts;
        }

        [Fact]
        public void LinkDetectsUnitAndUnplugClearsEveryRead()
        {
            UPSStandIn unit = new UPSStandIn(0);
            UPSClass ups = Link(unit);
            Assert.True(WaitFor(() => ups.IsConnect));
            Assert.Equal(3, ups.LinkDevice);
            Assert.Equal("StandIn Power", ups.Info.I.CompanyName);
            Assert.Equal("UPS-1000", ups.Info.I.ModelType);
            Assert.Equal("GS01.00.00", ups.Info.I.Version);

            // Seeding these with "stale" means the empty concatenation afterwards shows that going
            // offline cleared them together with I.Read.
            ups.Info.Q1.Read = ups.Info.Q3.Read = ups.Info.F.Read = ups.Info.Watts.Read = "stale";
            unit.Unplug();
            Assert.True(WaitFor(() => !ups.IsConnect));
            Assert.Equal("", ups.Info.I.Read + ups.Info.Q1.Read + ups.Info.Q3.Read + ups.Info.F.Read + ups.Info.Watts.Read);
        }

        [Fact]
        public void LinkLeavesUnitOfOtherVersionUnlinked()
        {
            UPSStandIn unit = new UPSStandIn(0);
            // Keeps the first 28 characters, from # through the space after the model, and swaps
            // the version. The unit still answers I, but the worker is expected not to link.
            unit.Identity = unit.Identity.Substring(0, 28) + "XX01.00.00";
            UPSClass ups = Link(unit);
            Assert.True(WaitFor(() => ups.Info.I.Version == "XX01.00.00"));
            // A three-second WaitFor must time out, so IsConnect stayed false through the whole
            // window.
            Assert.False(WaitFor(() => ups.IsConnect, 3));
            Assert.Equal(0, ups.LinkDevice);
        }

        [Fact]
        public void ReadParsesSettingsAndWattsOrFailsWithNoUnit()
        {
            UPSStandIn unit = new UPSStandIn(0);
            UPSClass ups = Link(unit);
            Assert.True(Run(ups, Step.GS_Read, Show.一般讀取成功));
            // Expected values follow the default settings M 1000 11 02 01000 1 10000000, whose
            // eight flag characters give Bit7 true and Bit0 false.
            Assert.Equal("1000", ups.Info.Q3.KVA);
            Assert.Equal("02", ups.Info.Q3.BatteryNumber);
            Assert.Equal("1", ups.Info.Q3.SyncFrequency);
            Assert.True(ups.Info.Q3.Bit7);
            Assert.False(ups.Info.Q3.Bit0);
            Assert.Equal("0800", ups.Info.Watts.Value);

            unit.Unplug();
            Assert.True(Run(ups, Step.GS_Read, Show.讀取失敗));
        }

        [Fact]
        public void InitialRead()
        {
            UPSClass ups = Link(new UPSStandIn(0));
            Assert.True(Run(ups, Step.GS_Initial_Read, Show.初始化讀取成功));
        }

        [Fact]
        public void WriteIsVerifiedAndRestartsUnitInResetMode()
        {
            UPSStandIn unit = new UPSStandIn(0);
            UPSClass ups = Link(unit);
            SetWrite(ups, "1200");
            Assert.True(Run(ups, Step.GS_Write, Show.寫入成功));
            Assert.Equal(ups.Info.I.Write, unit.Identity);
            Assert.Equal(ups.Info.Q3.Write, unit.Settings);
            Assert.Equal("1200", unit.Watts);

            // 寫入中排入的讀取留待寫入後執行
            ups.SetExeStep(Step.GS_Write);
            Assert.True(Run(ups, Step.GS_Read, Show.一般讀取成功));

            // WW12 has two digits, which the unit's four-digit pattern rejects with no reply, so
            // the write is expected to fail.
            ups.Info.Watts.Write = "WW12";
            Assert.True(Run(ups, Step.GS_Write, Show.寫入失敗));

            SetWrite(ups, "1300");
            // With ResetMode on, a successful write is expected to send RE once, which
            // unit.Restarts counts.
            ups.ResetMode = true;
            Assert.True(Run(ups, Step.GS_Write, Show.寫入成功));
            Assert.Equal(1, unit.Restarts);
            Assert.Equal("1300", ups.Info.Watts.Value);

            // 重新啟動後機器不再回應，ThreadEnd仍結束等待與執行緒
            ups.SetExeStep(Step.GS_Write);
            Assert.True(WaitFor(() => unit.Restarts == 2));
            unit.Unplug();
            ups.SetExeStep(Step.ThreadEnd);
            Assert.True(ups.thrd.Join(30000));
        }

        [Fact]
        public void AutoWritesEachUnitPluggedIn()
        {
            UPSStandIn unit = new UPSStandIn(0);
            UPSClass ups = Link(unit);
            SetWrite(ups, "1200");
            ups.SetExeStep(Step.GS_StartWriteL);
            // 寫入流程最後讀取Q1，讀到後才拔除
            Assert.True(WaitFor(() => unit.Watts == "1200" && ups.Info.Q1.Read != ""));

            unit.Unplug();
            // 離線 is expected once the unplugged unit stops answering. Plugging in a fresh unit
            // then checks that auto mode writes it again without a new step.
            Assert.True(WaitFor(() => ups.GetShowStep().Equals(Show.離線)));
            unit.Plug();
            Assert.True(WaitFor(() => unit.Watts == "1200" && unit.Settings == ups.Info.Q3.Write));
            Assert.True(Run(ups, Step.GS_Stop, Show.停止自動偵測));
        }

        [Fact]
        public void MonitoringDataFillsQ1FromStatus()
        {
            UPSStandIn unit = new UPSStandIn(0);
            // Expected Q1 values are fields 1, 2, 4, 5 and 7 of this space-separated line, plus
            // its final flag characters.
            unit.Status = "(231.0 140.0 229.0 045 59.9 26.8 31.5 10000010";
            UPSClass ups = Link(unit);
            ups.SetExeStep(Step.GetMonitoringData);
            Assert.True(WaitFor(() => ups.Info.Q1.Read != ""));
            Assert.Equal("231.0", ups.Info.Q1.InputVoltage);
            Assert.Equal("140.0", ups.Info.Q1.InputFaultVoltage);
            Assert.Equal("045", ups.Info.Q1.LoadPercentage);
            Assert.Equal("59.9", ups.Info.Q1.InputFrequency);
            Assert.Equal("31.5", ups.Info.Q1.Temperature);
            Assert.True(ups.Info.Q1.UtilityFail);
            Assert.True(ups.Info.Q1.Shutdown);
            Assert.False(ups.Info.Q1.BeeperOn);
        }

        [Fact]
        public void CommSettingsMoveTheWorkerToAnotherLink()
        {
            UPSStandIn second = new UPSStandIn(0);
            // Replaces only the padded company name, so the move to this unit shows as CompanyName
            // becoming "Second".
            second.Identity = "#" + "Second".PadRight(15) + second.Identity.Substring(16);
            UPSClass ups = Link(new UPSStandIn(0));
            Assert.True(WaitFor(() => ups.IsConnect));
            ups.SetCommParm(1, "127.0.0.1", second.Port.ToString());
            ups.ChangeCommSetting = true;
            Assert.True(WaitFor(() => ups.Info.I.CompanyName == "Second"));
            Assert.Equal(1, ups.GetCommType());
            Assert.Equal("", ups.GetCOMNumber() + ups.GetCOMBaudrate());

            ups.SetCommParm(0, "COM7", "9600");
            Assert.Equal(0, ups.GetCommType());
            Assert.Equal("COM7", ups.GetCOMNumber());
            Assert.Equal("9600", ups.GetCOMBaudrate());
        }

        [Fact]
        public void LinksWithNoPortOrDeviceReportNoLinkAndBadBaudRateKeepsTheLink()
        {
            // Neither device is expected to exist, so TestConnect is false and GetReceive gives
            // null because IsConnect stayed false.
            foreach (CommunicationDeviceClass link in new CommunicationDeviceClass[] { new COMPort("/dev/ttyNONE", "9600"), new UPSUSB("FFFF", "FFFE") })
            {
                Assert.False(link.TestConnect());
                Assert.Null(link.GetReceive());
            }

            UPSClass ups = new UPSClass();
            ups.BuildComm(1, "127.0.0.1", "1");
            // int.Parse("fast") throws in COMPort's constructor, and the worker is expected to
            // keep the RJ45 from the previous call.
            ups.BuildComm(0, "COM7", "fast");
            Assert.IsType<RJ45>(ups.CommOBJ);
        }

        [Fact]
        public void ThreadEndAndStopThreadEndTheWorker()
        {
            UPSStandIn unit = new UPSStandIn(0);
            UPSClass ups = Link(unit);
            ups.SetExeStep(Step.ThreadEnd);
            Assert.True(ups.thrd.Join(20000));

            UPSClass auto = Link(unit);
            SetWrite(auto, "1200");
            auto.SetExeStep(Step.GS_StartWriteL);
            // Waiting for NowExeStep makes ThreadEnd arrive while auto mode is running, not before
            // it starts.
            Assert.True(WaitFor(() => auto.NowExeStep == Step.GS_StartWriteL));
            auto.SetExeStep(Step.ThreadEnd);
            Assert.True(auto.thrd.Join(20000));

            UPSClass busy = Link(unit);
            SetWrite(busy, "1200");
            busy.SetExeStep(Step.GS_StartWriteL);
            Assert.True(WaitFor(() => busy.NowExeStep == Step.GS_StartWriteL));
            // IsAlive is checked at once, so StopThread must end the thread before it returns.
            busy.StopThread();
            Assert.False(busy.thrd.IsAlive);
        }
    }
}
