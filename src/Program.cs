/*
 * Runs a UPSClass worker from the console, with the single ups object shared by three threads. A
 * background thread polls GetShowStep and prints events. The main loop turns each typed line into
 * a queued step, a Write value, a ResetMode flag or new link settings. When exit is typed or input
 * ends, it queues ThreadEnd and falls back to StopThread if the worker has not finished within
 * five seconds.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using ENUM = Daldelor.ENUM;

namespace Daldelor.Device
{
    /** 
     * @brief 程式進入點
     * @details 建立UPSClass並啟動執行緒，再由標準輸入逐行讀取指令
     */
    public static class Program
    {
        /** 
         * @brief 指令說明
         */
        private const string Commands = "commands: read, init, monitor, write, auto, stop, i TEXT, q3 TEXT, watts TEXT, reset on|off, comm TYPE PARM1 PARM2, status, exit";

        /** 
         * @brief 程式進入點
         */
        public static void Main(string[] args)
        {
            // With fewer than three arguments it prints usage and returns before anything is
            // built. A non-numeric TYPE makes int.Parse throw.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Daldelor.UPS.exe TYPE PARM1 PARM2 (0: COM port, baud rate; 1: TCP host, port; 3: USB vendor id, product id in hex)");
                return;
            }
            // UTF8Encoding(false) writes no byte order mark, and UTF-8 lets the Chinese ShowUPS
            // names print as text.
            Console.OutputEncoding = new UTF8Encoding(false);
            UPSClass ups = new UPSClass();
            ups.BuildComm(int.Parse(args[0]), args[1], args[2]);
            ups.StartThread();

            // 顯示執行緒回報的事件，閒置的初始化掃描不顯示
            Thread show = new Thread(() =>
            {
                while (true)
                {
                    object step = ups.GetShowStep();
                    if (step.Equals(ENUM.EM.ShowUPS.初始化掃描))
                        Thread.Sleep(100);
                    else
                        Console.WriteLine(step);
                }
            });
            // The polling loop never exits, so it runs as a background thread to let the process
            // end once Main returns.
            show.IsBackground = true;
            show.Start();

            string line;
            while ((line = Console.ReadLine()) != null && line != "exit")
            {
                // Splitting into at most two parts keeps spaces inside the argument, so "i #Name
                // ..." stores the whole remainder. A word with no argument gets an empty rest.
                string[] word = line.Split(new char[] { ' ' }, 2);
                string rest = word.Length > 1 ? word[1] : "";
                switch (word[0])
                {
                    case "read":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GS_Read);
                        break;
                    case "init":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GS_Initial_Read);
                        break;
                    case "monitor":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GetMonitoringData);
                        break;
                    case "write":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GS_Write);
                        break;
                    case "auto":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GS_StartWriteL);
                        break;
                    case "stop":
                        ups.SetExeStep(ENUM.EM.StepExeUPS.GS_Stop);
                        break;
                    case "i":
                        ups.Info.I.Write = rest;
                        break;
                    case "q3":
                        ups.Info.Q3.Write = rest;
                        break;
                    case "watts":
                        ups.Info.Watts.Write = rest;
                        break;
                    case "reset":
                        // Any argument other than exactly "on", including none, turns ResetMode
                        // off.
                        ups.ResetMode = rest == "on";
                        break;
                    case "comm":
                        string[] parm = rest.Split(' ');
                        int type;
                        if (parm.Length != 3 || !int.TryParse(parm[0], out type))
                            goto default;
                        ups.SetCommParm(type, parm[1], parm[2]);
                        ups.ChangeCommSetting = true;
                        break;
                    case "status":
                        Console.WriteLine("IsConnect " + ups.IsConnect + ", CommType " + ups.GetCommType() + ", COM \"" + ups.GetCOMNumber() + "\", BaudRate \"" + ups.GetCOMBaudrate() + "\"");
                        // Reflection prints one line per public field of UPSInfomation, listing
                        // every public field of that part except Read.
                        foreach (FieldInfo part in typeof(UPSInfomation).GetFields())
                        {
                            StringBuilder text = new StringBuilder(part.Name + ":");
                            object value = part.GetValue(ups.Info);
                            foreach (FieldInfo field in part.FieldType.GetFields())
                                if (field.Name != "Read")
                                    text.Append(" " + field.Name + "=" + field.GetValue(value));
                            Console.WriteLine(text);
                        }
                        break;
                    default:
                        Console.WriteLine(Commands);
                        break;
                }
            }

            ups.SetExeStep(ENUM.EM.StepExeUPS.ThreadEnd);
            // Join gives the worker up to 5000 ms to act on ThreadEnd, and StopThread is called
            // only when it has not finished by then.
            if (!ups.thrd.Join(5000))
                ups.StopThread();
        }
    }
}
