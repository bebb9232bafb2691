// 替身：触发板和它的以太网模块，不是真的设备。用 mono 运行：
//     mono BoardStub.exe 板卡IP TCP端口 MAC(xx:xx:xx:xx:xx:xx)
// stubs/lan.sh 在设备一侧的网络命名空间里启动它。
// TCP：按板卡的帧（"$" 命令 数据 "*" 校验 回车换行，ASCII）回答 TriggerCh1_Dll 的命令，每个通道的参数存在内存里。
// UDP 1500：回答 Class_dll 的搜索、读参数和四条设置命令，设置的新IP、端口记在内存里，下次搜索和读取时报告。
// 所有回复都由收到的帧和自己的状态算出。
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BoardStub
{
    class Program
    {
        //通道参数的默认值，与写入帧"00"中通道号之后的部分同一格式
        const string strDefaultParm = "AAA55" + "0001" + "5" + "000000" + "0000" + "0000" + "00000000" + "00000000" + "000000" + "00" + "00";
        const string strVersion = "1.0.0";

        static object oLock = new object();
        static Dictionary<string, string> dic_Parm = new Dictionary<string, string>();
        static string strSN;
        static byte[] ip;
        static int nPort;
        static byte[] mac = new byte[6];

        static void Main(string[] args)
        {
            IPAddress ipAddress = IPAddress.Parse(args[0]);
            ip = ipAddress.GetAddressBytes();
            nPort = int.Parse(args[1]);
            string[] strMac = args[2].Split(':');
            for (int i = 0; i < 6; i++)
            {
                mac[i] = Convert.ToByte(strMac[i], 16);
            }
            strSN = "SN" + args[2].Replace(":", "").ToUpper();

            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 1500));
            new Thread(UdpLoop) { IsBackground = true }.Start(udp);

            TcpListener listener = new TcpListener(ipAddress, nPort);
            listener.Start();
            Console.WriteLine("BoardStub: TCP {0}:{1}, UDP 1500, MAC {2}", args[0], nPort, args[2]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(TcpLoop) { IsBackground = true }.Start(client);
            }
        }

        #region 板卡 TCP
        static void TcpLoop(object o)
        {
            TcpClient client = (TcpClient)o;
            NetworkStream stream = client.GetStream();
            byte[] buffer = new byte[1024];
            string strRecv = "";
            try
            {
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    strRecv += Encoding.ASCII.GetString(buffer, 0, n);
                    int end;
                    while ((end = strRecv.IndexOf("\r\n")) != -1)
                    {
                        string strReply = Answer(strRecv.Substring(0, end));
                        strRecv = strRecv.Substring(end + 2);
                        if (strReply != null)
                        {
                            byte[] data = Encoding.ASCII.GetBytes(strReply);
                            stream.Write(data, 0, data.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        static string Answer(string strFrame)
        {
            int star = strFrame.LastIndexOf('*');
            if (!strFrame.StartsWith("$") || star < 3 || strFrame.Length != star + 3)
            {
                return null;
            }
            string strCmd = strFrame.Substring(1, 2);
            string strData = strFrame.Substring(3, star - 3);
            string strCh = strData.Length >= 2 ? strData.Substring(0, 2) : "";
            if (CheckNum(strCmd + strData) != strFrame.Substring(star + 1))
            {
                return Frame(strCmd, strCh + "02");//校验和失败
            }
            switch (strCmd)
            {
                case "00"://写通道参数
                    if (strData.Length != 2 + strDefaultParm.Length)
                    {
                        return Frame(strCmd, strCh + "01");//命令不完整
                    }
                    lock (oLock)
                    {
                        dic_Parm[strCh] = strData.Substring(2);
                    }
                    return Frame(strCmd, strCh + "00");
                case "01"://读通道参数
                    string strParm;
                    lock (oLock)
                    {
                        if (!dic_Parm.TryGetValue(strCh, out strParm))
                        {
                            strParm = strDefaultParm;
                        }
                    }
                    return Frame(strCmd, strCh + strParm);
                case "02"://心跳
                    return strData == "5555" ? Frame(strCmd, "AAAA") : null;
                case "03"://软触发
                case "04"://保存到EEPROM
                    return Frame(strCmd, strCh + "00");
                case "05"://滤波延时
                    return Frame(strCmd, "0000");
                case "06"://固件版本
                    return Frame(strCmd, strVersion);
                case "07"://SN
                    return Frame(strCmd, strSN);
            }
            return null;
        }

        static string Frame(string strCmd, string strData)
        {
            return "$" + strCmd + strData + "*" + CheckNum(strCmd + strData) + "\r\n";
        }

        //逐字符异或，两位十六进制
        static string CheckNum(string str)
        {
            int nCheck = 0;
            foreach (char c in str)
            {
                nCheck ^= c;
            }
            return nCheck.ToString("X2");
        }
        #endregion

        #region 以太网模块 UDP
        static void UdpLoop(object o)
        {
            UdpClient udp = (UdpClient)o;
            while (true)
            {
                IPEndPoint remote = null;
                byte[] buffer = udp.Receive(ref remote);
                byte[] reply;
                lock (oLock)
                {
                    reply = AnswerUdp(buffer);
                }
                if (reply != null)
                {
                    udp.Send(reply, reply.Length, remote);
                }
            }
        }

        static byte[] AnswerUdp(byte[] buf)
        {
            if (buf.Length == 4 && buf[0] == 0xFF && buf[1] == 0x01 && buf[2] == 0x01 && buf[3] == 0x02)
            {
                return Record();//搜索
            }
            if (buf.Length < 22 || buf[0] != 0xFF)
            {
                return null;
            }
            for (int i = 0; i < 6; i++)
            {
                if (buf[3 + i] != mac[i])
                {
                    return null;//不是本模块
                }
            }
            int nSum = 0;
            for (int i = 1; i < buf.Length - 1; i++)
            {
                nSum += buf[i];
            }
            if ((byte)nSum != buf[buf.Length - 1])
            {
                return null;
            }
            if (buf[1] == 0x13 && buf[2] == 0x03)
            {
                return ReadBlock();//读参数
            }
            if (buf[1] == 0x56 && buf[2] == 0x05 && buf.Length == 89)
            {
                ip = new byte[] { buf[33], buf[32], buf[31], buf[30] };//新IP
                return new byte[] { 0xFF, 0x01, 0x05, 0x4B };
            }
            if (buf[1] == 0x52 && buf[2] == 0x06 && buf.Length == 85)
            {
                nPort = buf[34] << 8 | buf[33];//新端口
                return new byte[] { 0xFF, 0x01, 0x06, 0x4B };
            }
            if (buf[1] == 0x68 && buf[2] == 0x21 && buf.Length == 107)
            {
                return new byte[] { 0xFF, 0x01, 0x21, 0x4B };
            }
            if (buf[1] == 0x13 && buf[2] == 0x02 && buf.Length == 22)
            {
                return new byte[] { 0xFF, 0x01, 0x02, 0x4B };
            }
            return null;
        }

        //搜索的回复：36字节，格式见 Class_UDPServer.getIPBlocks_36
        static byte[] Record()
        {
            byte[] rec = new byte[36];
            rec[0] = 0xFF;
            rec[1] = 36;
            rec[2] = 0x01;
            Buffer.BlockCopy(ip, 0, rec, 5, 4);
            Buffer.BlockCopy(mac, 0, rec, 9, 6);
            rec[15] = 1;//拷贝号
            rec[17] = (byte)nPort;
            rec[18] = (byte)(nPort >> 8);
            rec[19] = ip[0];//网关
            rec[20] = ip[1];
            rec[21] = ip[2];
            rec[22] = 1;
            rec[31] = 255;//子网掩码
            rec[32] = 255;
            rec[33] = 255;
            return rec;
        }

        //读参数的回复：180字节，格式见 Class_UDPServer.getIPBlock_Parm
        static byte[] ReadBlock()
        {
            byte[] blk = new byte[180];
            blk[0] = 0xFF;
            blk[1] = 180;
            blk[2] = 0x03;
            Buffer.BlockCopy(mac, 0, blk, 3, 6);
            blk[9] = ip[3];
            blk[10] = ip[2];
            blk[11] = ip[1];
            blk[12] = ip[0];
            blk[79] = (byte)nPort;
            blk[80] = (byte)(nPort >> 8);
            return blk;
        }
        #endregion
    }
}
