/*
 * Discovers and configures networked devices over UDP broadcast. A 100 ms DispatcherTimer drives
 * the sending. In find mode it goes through every IPv4 address of each interface that is up,
 * rebinds the socket to that address on local port 1501 and broadcasts a 4-byte command to port
 * 1500. In set mode it sends bufCmd in slices bounded by list_nIndex. Each received datagram is
 * logged as hex and appended to bufRecvRead, and StartReceive then parses the accumulated bytes
 * according to the mode flags, passes IPBlock lists to delegateRecvfromUDPClient and re-arms the
 * asynchronous receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using BX_SetIP_Tools;
using System.Net.NetworkInformation;
using System.Windows.Threading;


namespace BX_SetIPParm_Dll_space
{
    /// <summary>
    /// Owns at most one socket at a time; every Initialize call closes the previous one. The mode
    /// flags and delegates must be set by the caller before the timer runs, because StartReceive
    /// calls the delegates without checking them for null.
    /// </summary>
    class Class_UDPServer
    {
        #region 变量定义
        /// <summary>
        /// Log sink that receives a hex dump of every outgoing and every incoming datagram.
        /// </summary>
        InfoOut_TriggerControl info = new InfoOut_TriggerControl();
        internal Socket my_socket;
        private delegate void SetTextCallback(string text);
        private IPAddress m_GroupAddress_S;
        private IPEndPoint m_RemoteEP;
        /// <summary>
        /// The socket binds to the chosen local address on this port, and commands go to the
        /// broadcast address on RemotePort.
        /// </summary>
        private static int LocalPort = 1501;
        private static int RemotePort = 1500;

        #region socket缓冲区
        private byte[] receivebuffer;
        private SocketAsyncEventArgs ReceiveSocketArgs;
        private SocketAsyncEventArgs SendSocketArgs;

        /// <summary>
        /// Called with a result code: 0 for discovery records, 1 for a parameter read, 2 for a
        /// forced IP change (with an empty list).
        /// </summary>
        internal DelegateRecvfromUDPClient delegateRecvfromUDPClient;
        /// <summary>
        /// Invoked once from the timer after every collected local address has been used for a find
        /// broadcast.
        /// </summary>
        internal DelegateFindAll delegateFindAll;
        #endregion
        private IPAddress LocalIP;
        private DispatcherTimer dTimerFind = new DispatcherTimer();

        /// <summary>
        /// 以太网卡IP表
        /// </summary>
        private List<UnicastIPAddressInformation> list_ip = new List<UnicastIPAddressInformation>();
        /// <summary>
        /// bSetParam, breadParm and bFindDevice are read by both the timer tick and StartReceive,
        /// and each is tested on its own, so more than one branch can run if several are set.
        /// </summary>
        internal bool bSetParam;
        internal bool breadParm;

        /// <summary>
        /// Accumulates consecutive datagrams so that replies split across packets can be parsed as
        /// one block; nrecvReadIndex marks the fill level. It also serves as the lock object shared
        /// with the receive path.
        /// </summary>
        internal byte[] bufRecvRead = new byte[1024];
        internal bool bFindDevice;
        /// <summary>
        /// Position in list_ip of the next local address the find broadcast will use.
        /// </summary>
        private int nipIndex = 0;

        /// <summary>
        /// 子帧、偏移量对应表
        /// </summary>
        internal List<int> list_nIndex = new List<int>();

        /// <summary>
        /// Command bytes the timer sends. FindAllClient builds a 4-byte version; for set mode the
        /// caller must fill it to match list_nIndex.
        /// </summary>
        internal byte[] bufCmd;
        private int nLength;
        /// <summary>
        /// Number of bytes accumulated in bufRecvRead so far; only the find and set-result paths
        /// reset it.
        /// </summary>
        internal int nrecvReadIndex = 0;

        /// <summary>
        /// Size of the most recent appended datagram. A nonzero value tells StartReceive that new
        /// data has arrived since the last find-mode parse.
        /// </summary>
        internal int nBytesTransferred = 0;
        /// <summary>
        /// Index of the next bufCmd slice to send in set mode; it is not reset here, so the caller
        /// must zero it before each set sequence.
        /// </summary>
        internal int nIndex_Com = 0;
        #endregion
        #region 函数

        #region 构造
        public Class_UDPServer(int i)
        {
            
            // The log goes to a "log" folder under the application start directory, in a file
            // named after the current day in yyyy_MM_dd form.
            string path= string.Format("{0}\\{1}", System.Windows.Forms.Application.StartupPath, "log");

            string filename = string.Format("\\{0}.txt", DateTime.Now.ToString("yyyy_MM_dd"));
            
            info.InitInfoOut_TriggerControl(path, filename, false);
            // The timer is only configured here; FindAllClient or SetNewIP starts it.
            dTimerFind.Tick += new EventHandler(dTimerFind_Tick);
            dTimerFind.Interval = new TimeSpan(0, 0, 0, 0, 100);
        }
        #endregion

        #region 外部发送命令

        /// <summary>
        /// Prepares a discovery pass: collects the IPv4 unicast addresses of every interface that
        /// is up, then starts the timer, which broadcasts through one address per tick. bFindDevice
        /// must be set by the caller for the ticks to send anything.
        /// </summary>
        internal void FindAllClient()
        {
            nipIndex = 0;
            // Cleared so that a repeated search does not reuse addresses from an earlier pass.
            list_ip.Clear();
            List<NetworkInterface> list_Net = findNetwork();
            if (list_Net.Count == 0)
            {
                // With no interface up the timer is never started, so delegateFindAll is not
                // called either.
                return;
            }
            foreach (NetworkInterface networkCard in list_Net)
            {
                foreach (UnicastIPAddressInformation ip in networkCard.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        list_ip.Add(ip);
                    }
                }
   
            }
            nLength = 4;
            bufCmd = new byte[nLength];
            bufCmd[0] = 0xFF;
            bufCmd[1] = 0x01;
            bufCmd[2] = 0x01;
            bufCmd[3] = 0x02;
            dTimerFind.Start();

        }
        /// <summary>
        /// 获得本机IP
        /// </summary>
        /// <returns></returns>
        internal List<string> getHostAllIP()
        {
            // Uses the same enumeration as FindAllClient but returns the addresses as dotted
            // strings; the list is empty when no interface is up.
            List<string> ipList = new List<string>();
            List<NetworkInterface> list_Net = findNetwork();
            if (list_Net.Count == 0) { return ipList; }
            foreach (NetworkInterface networkCard in list_Net)
            {
                foreach (UnicastIPAddressInformation ip in networkCard.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipList.Add(ip.Address.ToString());
                    }
                }

            }
            return ipList;
        }

        /// <summary>
        /// Each tick sends at most one datagram per active mode. Exceptions are swallowed, so a
        /// failed send does not stop the timer. For example, with two local addresses, ticks 1 and
        /// 2 broadcast through them and tick 3 stops the timer and calls delegateFindAll.
        /// </summary>
        void dTimerFind_Tick(object sender, EventArgs e)
        {
            #region 逻辑
            try
            {
                if (bFindDevice)
                {
                    if (nipIndex >= list_ip.Count)
                    {
                        this.dTimerFind.Stop();
                        this.delegateFindAll();
                        return;
                    }
                    else
                    {
                        // LocalIP is kept because the parsed records store it as the address the
                        // reply came through, and set mode sends through it.
                        LocalIP = list_ip[nipIndex++].Address;
                        SendAsync(LocalIP, nLength, bufCmd);
                    }
                }
                if (bSetParam)
                {
                    // With list_nIndex {0, 10, 25} there are 2 slices: bytes 0–9, then 10–24, and
                    // the third tick stops the timer. An empty list gives Count-1 = -1, so the
                    // timer stops at once.
                    if (nIndex_Com >= list_nIndex.Count-1)
                    {//完全发送
                        this.dTimerFind.Stop();
                        return;
                    }
                    else
                    {//发送对应的子帧
                        // The slice length is the gap between two neighbouring offsets; the copy
                        // below throws if an offset lies beyond bufCmd.
                        int nLengthSend = list_nIndex[nIndex_Com + 1] - list_nIndex[nIndex_Com];
                        byte[] bufSend = new byte[nLengthSend];
                        Buffer.BlockCopy(bufCmd, list_nIndex[nIndex_Com], bufSend, 0, nLengthSend);
                        SendAsync(LocalIP, nLengthSend, bufSend);
                        nIndex_Com++;
                    }
                }

            }
            catch
            {
            }

            #endregion

        }
        /// <summary>
        /// Keeps only interfaces whose OperationalStatus is Up.
        /// </summary>
        private List<NetworkInterface> findNetwork()
        {
            List<NetworkInterface> NetworkCardList = new List<NetworkInterface>();
            foreach (NetworkInterface networkCard in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkCard.OperationalStatus == OperationalStatus.Up)
                {
                    NetworkCardList.Add(networkCard);
                }
            }
            return NetworkCardList;
        }
        /// <summary>
        /// Returns false only when Initialize fails; an exception from Listener is swallowed and
        /// true is still returned.
        /// </summary>
        internal bool UDPListen(IPAddress reIPIn)
        {
            try
            {


                if (!Initialize(reIPIn))
                {
                    return false;
                }
                Listener();
            }
            catch
            {
            }
            return true;
        }
        internal void UDPUnListen()
        {
            if (my_socket != null)
            {
                my_socket.Close();
            }
        }
        #endregion

        #region 设置
        /// <summary>
        /// Closes any existing socket and binds a new UDP socket with broadcast enabled to
        /// reIPIn:1501. It then builds fresh receive and send argument objects. Closing the old
        /// socket makes its pending receive finish with OperationAborted. bufRecvRead is not
        /// touched here, so accumulation carries over across rebinds.
        /// </summary>
        public bool Initialize(IPAddress reIPIn)
        {
            try
            {
                if (my_socket != null)
                {
                    my_socket.Close();
                }
                IPEndPoint m_LocalEP = new IPEndPoint(reIPIn, Class_UDPServer.LocalPort);
                my_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                my_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                my_socket.Bind(m_LocalEP);
                m_GroupAddress_S = IPAddress.Broadcast;

                m_RemoteEP = new IPEndPoint(m_GroupAddress_S, Class_UDPServer.RemotePort);

                //socket初始化
                if (this.ReceiveSocketArgs != null)
                {
                    // Both argument objects are created together below, so checking only the
                    // receive one covers both.
                    this.ReceiveSocketArgs.Dispose();
                    this.SendSocketArgs.Dispose();
                }
                this.receivebuffer = new byte[1024];
                this.ReceiveSocketArgs = new SocketAsyncEventArgs();
                // ReceiveFromAsync requires a non-null RemoteEndPoint; on completion it is
                // replaced with the sender's address.
                ReceiveSocketArgs.RemoteEndPoint = m_LocalEP;
                this.ReceiveSocketArgs.SetBuffer(receivebuffer, 0, receivebuffer.Length);
                this.ReceiveSocketArgs.Completed += new EventHandler<SocketAsyncEventArgs>(ReceiveSocketArgs_Completed);

                this.SendSocketArgs = new SocketAsyncEventArgs();
                this.SendSocketArgs.Completed += new EventHandler<SocketAsyncEventArgs>(SendSocketArgs_Completed);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 接收缓存区
        /// <summary>
        /// Only ReceiveFrom completions are expected on this argument object; any other operation
        /// throws.
        /// </summary>
        private void ReceiveSocketArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e.LastOperation == SocketAsyncOperation.ReceiveFrom)
                processReceived(e);
            else
                throw new ArgumentException("The last operation completed on the socket was not a receive");
        }
        /// <summary>
        /// Logs each datagram as hex, appends it to bufRecvRead when it fits, and re-arms through
        /// StartReceive. A datagram that does not fit is logged but dropped.
        /// </summary>
        private void processReceived(SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.OperationAborted)
            {
                return;//socket已关闭，新的socket已在接收
            }
            if (e.BytesTransferred > 0 && e.SocketError == SocketError.Success)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < e.BytesTransferred; i++)
                {
                    // Each byte becomes two uppercase hex digits followed by a space, e.g. 0x0A
                    // gives "0A ".
                    sb.Append(Convert.ToString(e.Buffer[i], 16).PadLeft(2,'0').ToUpper());
                    sb.Append(" ");
                }
                sb.Append("\r\n");
                info.putoutCommInfo_NoTime(sb.ToString());
                // The strict less-than drops a datagram that would exactly reach 1024 bytes; e.g.
                // 1000 bytes held plus 24 received is dropped.
                lock (bufRecvRead)//定时器线程发送时也调用StartReceive
                if ((nrecvReadIndex + e.BytesTransferred) < bufRecvRead.Length)
                {
                    Buffer.BlockCopy(e.Buffer, 0, bufRecvRead, nrecvReadIndex, e.BytesTransferred);
                    nrecvReadIndex += e.BytesTransferred;
                    nBytesTransferred = e.BytesTransferred;
                }


            }
            this.StartReceive();
        }
        /// <summary>
        /// Reads the reply to a parameter request. The IP comes from bytes 12 down to 9, and the
        /// port from byte 80 (high) and byte 79 (low). If anything throws, the partly filled
        /// IPBlock is returned.
        /// </summary>
        private IPBlock getIPBlock_Parm(byte[] bufparm)
        {
            IPBlock info = new IPBlock();

            try
            {
                StringBuilder ipSb = new StringBuilder();
                ipSb.Append(bufparm[12].ToString());
                ipSb.Append(".");
                ipSb.Append(bufparm[11].ToString());
                ipSb.Append(".");
                ipSb.Append(bufparm[10].ToString());
                ipSb.Append(".");
                ipSb.Append(bufparm[9].ToString());
                info.IP_Address = ipSb.ToString();

                StringBuilder hexSb = new StringBuilder();
                hexSb.Append(Convert.ToString(bufparm[80], 16));
                hexSb.Append(Convert.ToString(bufparm[79], 16).PadLeft(2,'0'));
                // The high byte is not padded but the low byte is, so 0x13,0x88 gives "1388" =
                // 5000 and 0x01,0x05 gives "105" = 261.
                string Port_Address = Convert.ToInt32(hexSb.ToString(), 16).ToString();
                info.Port_Address = Port_Address;
            }
            catch
            {
            }
            return info;
        }
        /// <summary>
        /// Maps a value 0–15 to one uppercase hex digit; callers pass only masked nibbles, so the
        /// index stays in range.
        /// </summary>
        private string getstringFromBCD(byte p)
        {
            string[] a = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
            return a[p];
        }
        /// <summary>
        /// Produces two digits per byte with no separator, high nibble first; e.g. 0x3A gives "3A".
        /// </summary>
        private StringBuilder getstringFrombyte(byte[] p, int startByte, int lengthByte)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = startByte; i < (startByte + lengthByte); i++)
            {
                string sbh = getstringFromBCD((byte)((p[i] & 0xf0) >> 4));
                sb.Append(sbh);
                string sbl = getstringFromBCD((byte)((p[i] & 0x0f)));
                sb.Append(sbl);
            }
            return sb;
        }
        /// <summary>
        /// Splits the accumulated bytes into 36-byte records, with the IP read forward from bytes
        /// 5–8 and the MAC from bytes 9–14. The copy number and port are read big-endian from the
        /// byte pairs 16/15 and 18/17. Bytes 19–34 are copied raw into the remaining fields.
        /// </summary>
        private List<IPBlock> getIPBlocks_36(byte[] pBuf, int nSlength, IPAddress LocalIPIn)
        {
            List<IPBlock> list = new List<IPBlock>();

            try
            {
                // Integer division drops a partial tail; 72 accumulated bytes give 2 records.
                for (int i = 0; i < nrecvReadIndex / nSlength; i++)
                {
                    byte[] buff = new byte[nSlength];
                    Buffer.BlockCopy(pBuf, i * nSlength, buff, 0, nSlength);
                    IPBlock info = new IPBlock();
                    string Mac_Address = "";
                    for (int j = 9; j < 15; j++)
                    {
                        // The MAC is formatted as space-separated uppercase pairs with a trailing
                        // space.
                        Mac_Address += Convert.ToString(buff[j], 16).PadLeft(2,'0').ToUpper() + " ";
                    }
                    byte[] CopyNum = new byte[2] { buff[16], buff[15] };
                    StringBuilder sbCopynum = new StringBuilder();
                    sbCopynum.Append(Convert.ToString(CopyNum[0], 16));
                    sbCopynum.Append(Convert.ToString(CopyNum[1], 16).PadLeft(2,'0'));
                    // E.g. buff[16]=0x00 and buff[15]=0x2A give "02A", which is 42.
                    string CopyNumbering = Convert.ToInt32(sbCopynum.ToString(), 16).ToString();
                    info.CopyNum = CopyNumbering;


                    StringBuilder sbIP = new StringBuilder();
                    sbIP.Append(buff[5].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[6].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[7].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[8].ToString());
                    string IP_Address = sbIP.ToString();

                    info.Mac_Address = Mac_Address;
                    info.IP_Address = IP_Address;
                    info.AimIPPort_Adress = new byte[4];
                    info.AimIPPort_Adress[0] = buff[5];
                    info.AimIPPort_Adress[1] = buff[6];
                    info.AimIPPort_Adress[2] = buff[7];
                    info.AimIPPort_Adress[3] = buff[8];
                    info.AimPort = new byte[2];
                    info.AimPort[0] = buff[11];
                    info.AimPort[1] = buff[12];

                    byte[] Port = new byte[2] { buff[18], buff[17] };
                    StringBuilder sbHex = new StringBuilder();
                    sbHex.Append(Convert.ToString(Port[0], 16));
                    sbHex.Append(Convert.ToString(Port[1], 16).PadLeft(2,'0'));
                    string Port_Address = Convert.ToInt32(sbHex.ToString(), 16).ToString();
                    info.Port_Address = Port_Address;

                    info.netIP = new byte[4];
                    info.netIP[0] = buff[19];
                    info.netIP[1] = buff[20];
                    info.netIP[2] = buff[21];
                    info.netIP[3] = buff[22];
                    info.workMode = new byte[1];
                    info.workMode[0] = buff[23];
                    info.baud = new byte[3];
                    info.baud[0] = buff[24];
                    info.baud[1] = buff[25];
                    info.baud[2] = buff[26];
                    info.PortParam = new byte[1];
                    info.PortParam[0] = buff[27];
                    info.ID = new byte[3];
                    info.ID[0] = buff[28];
                    info.ID[1] = buff[29];
                    info.ID[2] = buff[30];

                    info.subIP = new byte[4];
                    info.subIP[0] = buff[31];
                    info.subIP[1] = buff[32];
                    info.subIP[2] = buff[33];
                    info.subIP[3] = buff[34];
                    info.IP_Address_Local = LocalIPIn;

                    list.Add(info);
                }

            }
            catch (Exception ex)
            {
                // On an exception, the records parsed before the failure are still returned.
                return list;
            }
            return list;
        }

        /// <summary>
        /// 交叉IP地址和端口号
        /// </summary>
        /// <param name="pBuf"></param>
        /// <param name="nSlength"></param>
        /// <param name="LocalIPIn"></param>
        /// <returns></returns>
        private List<IPBlock> getIPBlocks_35(byte[] pBuf, int nSlength, IPAddress LocalIPIn)
        {
            List<IPBlock> list = new List<IPBlock>();

            try
            {
                for (int i = 0; i < nrecvReadIndex / nSlength; i++)
                {
                    byte[] buff = new byte[nSlength];
                    Buffer.BlockCopy(pBuf, i * nSlength, buff, 0, nSlength);
                    IPBlock info = new IPBlock();

                    string Mac_Address = getstringFrombyte(buff, 0, 6).ToString();
                    StringBuilder sbCopynum = new StringBuilder();
                    // The nibbles are written as decimal numbers, so byte 0x21 gives "2.1" and
                    // 0xAB gives "10.11".
                    sbCopynum.Append((byte)((buff[6] & 0xf0) >> 4));
                    sbCopynum.Append(".");
                    sbCopynum.Append((byte)((buff[6] & 0x0f)));
                    string CopyNumbering = sbCopynum.ToString();

                    StringBuilder sbIP = new StringBuilder();
                    sbIP.Append(buff[16].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[15].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[14].ToString());
                    sbIP.Append(".");
                    sbIP.Append(buff[13].ToString());
                    string IP_Address = sbIP.ToString();

                    info.Mac_Address = Mac_Address;
                    info.IP_Address = IP_Address;
                    info.CopyNum = CopyNumbering;
                    info.AimIPPort_Adress = new byte[4];
                    info.AimIPPort_Adress[0] = buff[7];
                    info.AimIPPort_Adress[1] = buff[8];
                    info.AimIPPort_Adress[2] = buff[9];
                    info.AimIPPort_Adress[3] = buff[10];
                    info.AimPort = new byte[2];
                    info.AimPort[0] = buff[11];
                    info.AimPort[1] = buff[12];

                    byte[] Port = new byte[2] { buff[18], buff[17] };
                    StringBuilder sbHex = new StringBuilder();
                    sbHex.Append(Convert.ToString(Port[0], 16));
                    sbHex.Append(Convert.ToString(Port[1], 16).PadLeft(2,'0'));
                    string Port_Address = Convert.ToInt32(sbHex.ToString(), 16).ToString();
                    info.Port_Address = Port_Address;

                    info.netIP = new byte[4];
                    info.netIP[0] = buff[19];
                    info.netIP[1] = buff[20];
                    info.netIP[2] = buff[21];
                    info.netIP[3] = buff[22];
                    info.workMode = new byte[1];
                    info.workMode[0] = buff[23];
                    info.baud = new byte[3];
                    info.baud[0] = buff[24];
                    info.baud[1] = buff[25];
                    info.baud[2] = buff[26];
                    info.PortParam = new byte[1];
                    info.PortParam[0] = buff[27];
                    info.ID = new byte[3];
                    info.ID[0] = buff[28];
                    info.ID[1] = buff[29];
                    info.ID[2] = buff[30];

                    info.subIP = new byte[4];
                    info.subIP[0] = buff[31];
                    info.subIP[1] = buff[32];
                    info.subIP[2] = buff[33];
                    info.subIP[3] = buff[34];
                    info.IP_Address_Local = LocalIPIn;

                    list.Add(info);
                }

            }
            catch (Exception ex)
            {
                return list;
            }
            return list;
        }

        private void SetText(string text)
        {
        }
        /// <summary>
        /// Under the lock it checks whether the accumulated bytes form a complete reply for each
        /// active mode and reports it. Outside the lock it re-arms the asynchronous receive. It is
        /// reached from the completion thread and, through SendAsync, from the timer.
        /// </summary>
        public void StartReceive()
        {
            lock (bufRecvRead)
            try
            {
                if (bFindDevice)
                {

                    // A total that is a multiple of 35 is treated as 35-byte records, e.g. 70
                    // bytes as 2 records. The 36 check that follows also needs nBytesTransferred
                    // to be nonzero, which this branch resets, so at most one parse runs per call.
                    // A total that is a multiple of neither size keeps accumulating.
                    if (nBytesTransferred != 0 && (nrecvReadIndex % 35) == 0)
                    {
                        List<IPBlock> list = getIPBlocks_35(bufRecvRead, 35, LocalIP);
                        delegateRecvfromUDPClient(list, 0);
                        nrecvReadIndex = 0;
                        nBytesTransferred = 0;
                    }
                    if (nBytesTransferred != 0 && (nrecvReadIndex % 36) == 0)
                    {
                        List<IPBlock> list = getIPBlocks_36(bufRecvRead, 36, LocalIP);
                        delegateRecvfromUDPClient(list, 0);
                        nrecvReadIndex = 0;
                        nBytesTransferred = 0;
                    }
                }
                if (breadParm)
                {
                    // Fires only when the total is exactly 180 or 567 bytes; neither counter is
                    // reset here.
                    if (nrecvReadIndex == 180 || nrecvReadIndex == 567)
                    {
                        //获取参数
                        IPBlock info = getIPBlock_Parm(bufRecvRead);
                        List<IPBlock> list = new List<IPBlock>();
                        list.Add(info);
                        delegateRecvfromUDPClient(list,1);

                       
                    }
                }
                if (bSetParam)
                {
                    // Success requires exactly 16 accumulated bytes that contain all four expected
                    // sequences.
                    if (nBytesTransferred != 0 && nrecvReadIndex == 16 && getsetResult(bufRecvRead, nrecvReadIndex))
                    {
                        //设置参数
                        if (!BX_SetIPParm_Dll.bOnlySetNewIP)
                        {
                            // The message text is looked up in the resource manager using the key
                            // shown.
                            System.Windows.MessageBox.Show(BX_SetIPParm_Dll.resManagerA.GetString("设置成功"));
                        }
                        else
                        { 
                            //强行更改IP
                                List<IPBlock> list = new List<IPBlock>();
                                this.delegateRecvfromUDPClient(list, 2);
                        }
                    }
                }



            }
            catch
            {
            }
            try
            {
                // ReceiveFromAsync returns false when it completes synchronously, and Completed is
                // then not raised, so the result is processed directly. If it throws, no receive
                // is pending until a later StartReceive.
                if (!my_socket.ReceiveFromAsync(this.ReceiveSocketArgs))
                    this.processReceived(this.ReceiveSocketArgs);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Builds an unseparated uppercase hex string of the first lengthIn bytes and checks that
        /// each of the four sequences occurs somewhere in it, in any order. With 16 bytes the
        /// string is 32 characters, just enough for four 8-character sequences.
        /// </summary>
        private bool getsetResult(byte[] bufRecvRead, int lengthIn)
        {
            bool bRet = false;
            int nNum = 0;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lengthIn; i++)
            {
                    sb.Append(Convert.ToString(bufRecvRead[i],16).PadLeft(2,'0').ToUpper());
            }
            string str=sb.ToString();
            if (str.IndexOf("FF01054B") != -1)
            { nNum++; }
            if (str.IndexOf("FF01064B") != -1)
            { nNum++; }
            if (str.IndexOf("FF01214B") != -1)
            { nNum++; }
            if (str.IndexOf("FF01024B") != -1)
            { nNum++; }
            if (nNum == 4) 
            { bRet = true; }
 
            return bRet;
        }
        #endregion

        #region 监听


        /// <summary>
        /// 处理已发送数据的事件.
        /// </summary>
        private void SendSocketArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            // Only SendTo completions are expected on this argument object; any other operation
            // throws.
            if (e.LastOperation == SocketAsyncOperation.SendTo)
                ProcessSent(e);
            else
                throw new ArgumentException("The last operation completed on the socket was not a send");
        }
        /// <summary>
        /// 处理已发送数据的事件.
        /// </summary>
        private void ProcessSent(SocketAsyncEventArgs e)
        {
            try
            {
                if (e.BytesTransferred > 0)
                {
                    if (e.SocketError == SocketError.Success)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 开始接收
        /// </summary>
        public void Listener()
        {
            StartReceive();
        }

        #endregion
        /// <summary>
        /// 发送数据到传感器
        /// </summary>
        /// <param name="LocalIPIn"></param>
        /// <param name="nlen"></param>
        /// <param name="buffer"></param>
        internal void SendAsync(IPAddress LocalIPIn,int nlen,byte[] buffer)
        {
            // The outgoing bytes are logged before the send, so they appear in the log even if the
            // send fails.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < nlen; i++)
            {
                sb.Append(Convert.ToString(buffer[i], 16).PadLeft(2, '0').ToUpper());
                sb.Append(" ");
            }
            sb.Append("\r\n");
            info.putoutCommInfo_NoTime(sb.ToString());
            try
            {
                // Every send first recreates the socket bound to LocalIPIn:1501 and starts a
                // receive on it, so the reply is read by the socket that sent the command. A fresh
                // SendSocketArgs also means no earlier send is still using it.
                UDPListen(LocalIPIn);
                SendSocketArgs.SetBuffer(buffer, 0, nlen);
                SendSocketArgs.RemoteEndPoint = m_RemoteEP;
                // The return value is not checked; asynchronous completion goes to
                // SendSocketArgs_Completed.
                my_socket.SendToAsync(SendSocketArgs);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Sends a fixed 40-byte pattern through the current socket and SendSocketArgs without
        /// rebinding, so Initialize must already have run.
        /// </summary>
        private void SendFindCommand_old1()
        {
            int nlen = 40;
            byte[] buff = new byte[nlen];
            buff[0] = 0x00;
            buff[1] = 0x01;
            buff[2] = 0x02;
            buff[3] = 0x03;
            buff[4] = 0x04;
            buff[5] = 0x05;
            buff[6] = 0x06;
            buff[7] = 0x07;
            buff[8] = 0x08;
            buff[9] = 0x09;
            buff[10] = 0x00;
            buff[11] = 0x01;
            buff[12] = 0x02;
            buff[13] = 0x03;
            buff[14] = 0x04;
            buff[15] = 0x05;
            buff[16] = 0x06;
            buff[17] = 0x07;
            buff[18] = 0x08;
            buff[19] = 0x09;
            buff[20] = 0x00;
            buff[21] = 0x01;
            buff[22] = 0x02;
            buff[23] = 0x03;
            buff[24] = 0x04;
            buff[25] = 0x05;
            buff[26] = 0x06;
            buff[27] = 0x07;
            buff[28] = 0x08;
            buff[29] = 0x09;
            buff[30] = 0x00;
            buff[31] = 0x01;
            buff[32] = 0x02;
            buff[33] = 0x03;
            buff[34] = 0x04;
            buff[35] = 0x05;
            buff[36] = 0x06;
            buff[37] = 0x07;
            buff[38] = 0x08;
            buff[39] = 0x09;
            SendSocketArgs.SetBuffer(buff, 0, nlen);
            SendSocketArgs.RemoteEndPoint = m_RemoteEP;
            my_socket.SendToAsync(SendSocketArgs);
        }

        /// <summary>
        /// Sets the address that set-mode slices go out through and starts the timer. bSetParam,
        /// bufCmd, list_nIndex and nIndex_Com must be prepared beforehand.
        /// </summary>
        internal void SetNewIP(IPAddress iPAddressLocalIn)
        {
            this.LocalIP = iPAddressLocalIn;
            dTimerFind.Start();
        }
        #endregion
    }
}
