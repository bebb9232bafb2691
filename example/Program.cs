// 示例：像主窗口一样使用 TriggerCh1_Dll 和 BX_SetIPParm_Dll。在 stubs/lan.sh 的局域网里、Xvfb 下用 mono 运行：
//     TriggerCh1_Example.exe 板卡IP 端口 新IP 新端口           板卡的各项命令，然后搜索、读取、设置模块的IP和端口
//     TriggerCh1_Example.exe 板卡IP 端口 新IP 新端口 dialog    打开IP参数对话框
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using BX_SetIPParm_Dll_space;
using BX_struct_space;
using TriggerCh1_Dll_Space;

namespace TriggerCh1_Example
{
    /// <summary>
    /// Runs both libraries from the console. It first sends TCP commands to the board, with Send
    /// pairing each command with one reply. It then runs a UDP search, read and set, driven by a
    /// 300 ms timer that polls what the callback left in static fields.
    /// </summary>
    class Program
    {
        static TriggerCh1_Dll dll;
        /// <summary>
        /// Filled from the library's receive callback on the library's own thread. Send empties it
        /// before each command and then waits on it.
        /// </summary>
        static BlockingCollection<string> replies = new BlockingCollection<string>();
        static BX_SetIPParm_Dll setIP;
        static IPBlock ipBlock;
        static string strNewIP;
        static int nNewPort;
        /// <summary>
        /// list_Recv and nType are written by the UDP callback and read in Step. nType -1 means
        /// there is no new result.
        /// </summary>
        static List<IPBlock> list_Recv;
        static int nType = -1;
        /// <summary>
        /// nStep 0 means waiting for the first search, 1 means the read and set are under way, and
        /// 2 means the set is done, so the next search ends the run.
        /// </summary>
        static int nStep = 0;
        /// <summary>
        /// nTick is never reset, so the 60-tick limit at 300 ms gives the whole UDP sequence about
        /// 18 s.
        /// </summary>
        static int nTick = 0;

        [STAThread]
        static void Main(string[] args)
        {
            // Needs at least four arguments. A missing argument or a non-numeric port throws here.
            string strIP = args[0];
            int nPort = int.Parse(args[1]);
            strNewIP = args[2];
            nNewPort = int.Parse(args[3]);
            dll = new TriggerCh1_Dll();
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            if (args.Length > 4 && args[4] == "dialog")
            {
                //对话框在第二个STA线程，本线程运行 Dispatcher，库的定时器才会走
                Thread thread = new Thread(delegate ()
                {
                    dll.setIPParm();
                    // Once setIPParm returns, shutting down the main thread's dispatcher lets
                    // Dispatcher.Run return and Main end.
                    dispatcher.InvokeShutdown();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Dispatcher.Run();
                return;
            }

            string strResult = "";
            int nReal = dll.getRealIP(strIP, ref strResult);
            Console.WriteLine("getRealIP {0}: {1} {2}", strIP, nReal, strResult);
            // A non-zero result ends the run before any connection is tried.
            if (nReal != 0)
            {
                return;
            }
            delegateRecvInfo1 recv = delegate (object o) { replies.Add((string)o); };
            dll.RegistEvent1(ref recv);
            Console.WriteLine("connectTCPIP: {0}", dll.connectTCPIP(strIP, nPort));

            // Channel 02 uses larger values, such as nLineNum 123456 and nFirstFrameDelay 65536,
            // so the read-back lines show how such values come back.
            _stuTriggerParm[] parms = new _stuTriggerParm[]
            {
                new _stuTriggerParm { strCh = "01", eMode = eTriggerMode.Continue, eTriggerControl = eTriggerMode.Soft, ePhaseMode = EPhaseMode.A,
                    eSourceMode = ESourceMode.In, ePloarMode = EPloarMode.Low, eFrepMode = EFreqMode.Dis, nFreq = 2, nInSourceFre = 1000,
                    nLineWidth = 10, nFrameWidth = 20, nLineNum = 100, nLinePerframe = 50, nFirstFrameDelay = 5, nLineDelay = 1, nFrameDelay = 2 },
                new _stuTriggerParm { strCh = "02", eMode = eTriggerMode.Trigger, eTriggerControl = eTriggerMode.Hardware, ePhaseMode = EPhaseMode.B,
                    eSourceMode = ESourceMode.Out, ePloarMode = EPloarMode.Height, eFrepMode = EFreqMode.Mult, nFreq = 4, nInSourceFre = 70000,
                    nLineWidth = 1500, nFrameWidth = 1999, nLineNum = 123456, nLinePerframe = 4096, nFirstFrameDelay = 65536, nLineDelay = 255, nFrameDelay = 200 }
            };
            foreach (_stuTriggerParm parm in parms)
            {
                Console.WriteLine("写入通道{0}: {1}", parm.strCh, Send(dll.getData(parm)));
            }
            foreach (_stuTriggerParm parm in parms)
            {
                // setCH picks the channel that getReadData addresses. getreadInfo is called only
                // after Send has taken the reply.
                dll.setCH(parm.strCh);
                Console.WriteLine("读取通道{0}: {1}", parm.strCh, Send(dll.getReadData()));
                _stuTriggerParm read = new _stuTriggerParm();
                dll.getreadInfo(ref read);
                Console.WriteLine("  通道 {0} 模式 {1} 触发控制 {2} 相位 {3} 信号源 {4} 极性 {5} {6} {7} 内信频率 {8} 行脉宽 {9} 帧脉宽 {10} 行数 {11} 行每帧 {12} 第一帧延时 {13} 行延时 {14} 帧延时 {15}",
                    read.strCh, read.eMode, read.eTriggerControl, read.ePhaseMode, read.eSourceMode, read.ePloarMode, read.eFrepMode, read.nFreq,
                    read.nInSourceFre, read.nLineWidth, read.nFrameWidth, read.nLineNum, read.nLinePerframe, read.nFirstFrameDelay, read.nLineDelay, read.nFrameDelay);
                Console.WriteLine("  RecvString: {0}", dll.RecvString());
            }
            Console.WriteLine("心跳: {0}", Send(dll.HeartOrder()));
            dll.setCH("01");
            Console.WriteLine("软触发: {0}", Send(dll.getsoftTriggerData()));
            Console.WriteLine("保存: {0}", Send(dll.saveToEEPROM()));
            Console.WriteLine("滤波延时: {0}", Send(dll.SetFilterDelayData(100)));
            string strVersion = "", strSN = "";
            // The reply text from Send goes straight to the parser, so after a timeout the parser
            // gets "没有回复".
            dll.getDeviceVersionRecv(Send(dll.getDeviceVersion()), ref strVersion);
            Console.WriteLine("固件版本: {0}", strVersion);
            dll.getSNRecv(Send(dll.getSN()), ref strSN);
            Console.WriteLine("SN: {0}", strSN);
            dll.UnconnectTCP();

            //搜索、读取、设置模块的IP和端口：回调在 socket 线程，本线程的定时器像用户一样隔一会儿看一次结果，再做下一步
            setIP = new BX_SetIPParm_Dll();
            setIP.delegateRecvfromUDPClientOut = delegate (List<IPBlock> list, int ntype)
            {
                list_Recv = list;
                nType = ntype;
            };
            // A DispatcherTimer ticks on the thread that created it, and only while Dispatcher.Run
            // below is running, so Step always runs on this thread.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            timer.Tick += delegate { Step(dispatcher); };
            timer.Start();
            setIP.FindAllIP();
            Dispatcher.Run();
        }

        static string Send(string strOrder)
        {
            string strReply;
            //上一条命令迟到的回复不算这一条的
            while (replies.TryTake(out strReply))
            {
            }
            dll.SendData(strOrder);
            // Waits up to 3 s for one reply. Any further replies stay queued until the next Send
            // drains them.
            return replies.TryTake(out strReply, 3000) ? strReply : "没有回复";
        }

        static void Step(Dispatcher dispatcher)
        {
            if (++nTick > 60)
            {
                Console.WriteLine("超时");
                dispatcher.InvokeShutdown();
            }
            else if (nType == 0 && nStep != 1)
            {
                // A search result is handled in steps 0 and 2. In step 1 a late search result is
                // ignored.
                Console.WriteLine(nStep == 0 ? "搜索:" : "设置后搜索:");
                foreach (IPBlock block in list_Recv)
                {
                    Console.WriteLine("  IP {0} 端口 {1} MAC {2}", block.IP_Address, block.Port_Address, block.Mac_Address);
                }
                // An empty first search, or any search after the set, ends the run.
                if (nStep != 0 || list_Recv.Count == 0)
                {
                    dispatcher.InvokeShutdown();
                    return;
                }
                nStep = 1;
                // nType is cleared before the read is requested, so the same search result is not
                // handled twice.
                nType = -1;
                ipBlock = list_Recv[0];
                setIP.FindDeviceParm(ipBlock);
            }
            else if (nType == 1)
            {
                Console.WriteLine("读取: IP {0} 端口 {1}", list_Recv[0].IP_Address, list_Recv[0].Port_Address);
                nType = -1;
                // Uses the block chosen from the first search, not list_Recv, which now holds the
                // read reply.
                setIP.SetNewIP(ipBlock, strNewIP, nNewPort);
            }
            else if (nType == 2)
            {
                Console.WriteLine("设置成功: IP {0} 端口 {1}", strNewIP, nNewPort);
                // nStep 2 makes the next search result print and end the run.
                nStep = 2;
                nType = -1;
                setIP.FindAllIP();
            }
        }
    }
}
