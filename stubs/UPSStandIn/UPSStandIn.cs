/*
 * UPSStandIn: a stand-in for the UPS device, not the device itself. It plays one unit on a TCP link
 * on 127.0.0.1, keeps the unit's state and answers from it, so that the program and the tests can
 * run on a machine with no UPS attached. Typed on standard input: unplug, plug.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Daldelor.StandIn
{
    /** 
     * @brief UPS替身
     */
    public class UPSStandIn
    {
        /** 
         * @brief 編號回覆(不含CR)：#+公司(15)+空白+型號(10)+空白+版本(10)
         */
        public string Identity;

        /** 
         * @brief 設定值回覆(不含CR)：M+22個字元
         */
        public string Settings;

        /** 
         * @brief 輸出瓦數(4位數字)
         */
        public string Watts;

        /** 
         * @brief 狀態回覆(不含CR)，46個字元
         */
        public string Status;

        /** 
         * @brief 額定值回覆(不含CR)，21個字元
         */
        public string Rating;

        /** 
         * @brief 收到RE重新啟動的次數
         */
        public int Restarts = 0;

        /** 
         * @brief 是否插上，拔除時不回應
         */
        public bool Plugged = true;

        /** 
         * @brief 監聽的連接埠
         */
        public int Port;

        /** 
         * @brief 重新啟動中，到此時間前不回應
         */
        private DateTime restartEnd = DateTime.MinValue;

        /** 
         * @brief TCP監聽物件
         */
        private TcpListener listener;

        /** 
         * @brief 在127.0.0.1監聽
         * @param[in] port 連接埠，0為任一空閒連接埠
         */
        public UPSStandIn(int port)
        {
            Plug();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        /** 
         * @brief 插上一台出廠狀態的新機器
         */
        public void Plug()
        {
            lock (this)
            {
                Identity = "#" + "StandIn Power".PadRight(15) + " " + "UPS-1000".PadRight(10) + " " + "GS01.00.00";
                Settings = "M" + "1000" + "11" + "02" + "01000" + "1" + "10000000";
                Watts = "0800";
                Status = "(220.0 000.0 220.0 015 60.0 27.4 25.0 00001001";
                Rating = "#220.0 004 24.00 60.0";
                Plugged = true;
            }
        }

        /** 
         * @brief 拔除機器
         */
        public void Unplug()
        {
            Plugged = false;
        }

        /** 
         * @brief 依機器狀態回應一行指令
         * @param[in] command 不含CR的指令
         * @retval 回覆(不含CR)，不回應為\a null
         */
        public string Answer(string command)
        {
            lock (this)
            {
                if (!Plugged || DateTime.Now < restartEnd) return null;
                if (command == "I") return Identity;
                if (command == "Q1") return Status;
                if (command == "Q3") return Settings;
                if (command == "F") return Rating;
                if (command == "RW") return "<" + Watts;
                if (command.Length == 38 && command[0] == '#') Identity = command;
                if (command.Length == 23 && command[0] == 'M') Settings = command;
                if (Regex.IsMatch(command, "^WW[0-9]{4}$"))
                {
                    Watts = command.Substring(2);
                    return "<" + Watts;
                }
                if (command == "RE")
                {
                    Restarts++;
                    restartEnd = DateTime.Now.AddSeconds(1);
                }
                return null;
            }
        }

        /** 
         * @brief 接受連線，每條連線各自一個執行緒
         */
        private void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread serve = new Thread(() => Serve(client));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        /** 
         * @brief 讀取以CR結尾的指令並回覆
         */
        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                StringBuilder line = new StringBuilder();
                byte[] buffer = new byte[256];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 0x0D)
                        {
                            line.Append((char)buffer[i]);
                            continue;
                        }
                        string reply = Answer(line.ToString());
                        line.Clear();
                        if (reply == null) continue;
                        byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        /** 
         * @brief 替身進入點
         */
        public static void Main(string[] args)
        {
            UPSStandIn unit = new UPSStandIn(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("UPS stand-in on 127.0.0.1 port " + unit.Port + "; type unplug or plug");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == "unplug") unit.Unplug();
                if (line == "plug") unit.Plug();
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
