/*
 * Keeps one TCP connection to the device and converts between the hex text the library works in
 * and raw bytes. connectTCP checks the address and port, opens the socket and starts a background
 * reader. The reader hex-encodes each chunk, runs it through Class_MyJudgeString.RecvRightString
 * to pick out a framed reply, and hands the result to the _recv1 callback on that thread. sendData
 * and sendHeartOrder convert hex text to bytes with getHexData and reconnect to the stored
 * endpoint when the socket is down, so connectTCP must have been called first.
 */
using System;
using System.Text;

using System.Net;
using System.Net.Sockets;
using System.Threading;
using BX_struct_space;

namespace TriggerCh1_Dll_Space
{
    internal class BX_TCPIP
    {
        internal  delegateRecvInfo1 _recv1;
        internal delegateRecvStatus _recvStatus;
        private TcpClient tcpClient; //TCP网络节点 对象
        private string strIP;
        private string strPort;
        internal Class_MyJudgeString cls_myJudgeString = new Class_MyJudgeString();
        /// <summary>
        /// One-shot switch: when set, the next received chunk skips frame parsing and goes raw to
        /// _recv1, and the flag then clears itself.
        /// </summary>
        internal bool bgetDeviceVersion = false;
        /// <summary>
        /// 连接IO板网络
        /// </summary>
        /// <returns></returns>
        internal bool connectTCP(string strIPIn, string strPortIn)
        {
            IPAddress mIP;
            if (!IPAddress.TryParse(strIPIn, out mIP))
            {
                return false;
            }
            ushort mPort;
            if (!ushort.TryParse(strPortIn, out mPort))
            {
                return false;
            }

            try
            {
                
                // Stored before connecting, so the send methods can reconnect to this endpoint
                // later even if this attempt fails.
                strIP = strIPIn;
                strPort = strPortIn;

                IPEndPoint point = new IPEndPoint(mIP, mPort);
                if (tcpClient != null)
                {
                    // Closing the old client makes its reader thread's Read throw, so that thread
                    // leaves through its catch instead of outliving the connection.
                    tcpClient.Close();//重连时关掉原来的连接
                }
                tcpClient = new TcpClient();
                tcpClient.Connect(point);

                //开始异步接收数据
                Thread thread = new Thread(ReceiveThread);
                thread.Priority = ThreadPriority.Highest;
                thread.IsBackground = true;
                thread.Start(tcpClient);
            }
            catch
            {
                return false;
            }
            return true;
        }
        private void ReceiveThread(object o)
        {
            TcpClient client = o as TcpClient;
            Byte[] bytes = new Byte[1024]; // 数据接收 缓冲区
            StringBuilder sb = new StringBuilder();
            while (true) // 通过循环 不断接收数据
            {
                try
                {
                    NetworkStream netStream = client.GetStream(); // 获取网络数据流
                    int index = netStream.Read(bytes, 0, bytes.Length); // 读取数据
                    // Read returning 0 means the peer closed the connection, so the thread closes
                    // its client and ends.
                    if (index == 0)
                    {
                        client.Close();
                        return;
                    }
                    string receiveStr = toHex(bytes, index);


                    if (bgetDeviceVersion)
                    {
                        bgetDeviceVersion = false;
                        _recv1(receiveStr);
                    }
                    else
                    {
                        sb.Append(receiveStr); // 累加 网  收数据 得到字符串
                        string str = cls_myJudgeString.RecvRightString(sb.ToString());
                        // sb only ever holds the current chunk because it is cleared here;
                        // accumulation across reads happens in cls_myJudgeString.strRecv.
                        sb.Clear();
                        _recv1(str); // 触发 单片机返回的数据 事件
                    }
                }
                catch (Exception)
                {
                    // Any exception, including one thrown from the callback, closes the client and
                    // ends the reader; a new reader starts only through connectTCP.
                    client.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Writes each of the first length bytes as two uppercase hex digits, e.g. {0x24, 0x0D}
        /// with length 2 gives "240D".
        /// </summary>
        public static string toHex(byte[] buffer, int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                sb.Append(buffer[i].ToString("X2"));
            }
            return sb.ToString();
        }
        internal void sendHeartOrder(string strData)
        {
            // While disconnected this heartbeat is not sent; the call only reconnects and returns.
            // Unlike sendData, write errors here reach the caller.
            if (!tcpClient.Connected)
            {
                connectTCP(strIP, strPort);
                return;
            }

            byte[] data = getHexData(strData);
            NetworkStream n = tcpClient.GetStream();
            n.Write(data, 0, data.Length);
        }
        private byte[] getHexData(string strData)
        {
            // The returned array is the static Program.TempByte, replaced by a new array on each
            // call.
            Program.TempStr = strData;
            Program.TempStr = Program.TempStr.Replace(" ", "");
            string tt = string.Empty;
            // Integer division drops an odd trailing character: "24 30 3" becomes "24303" and
            // yields two bytes, 0x24 and 0x30.
            Program.TempByte = new byte[Program.TempStr.Length / 2];
            for (int i = 0; i < Program.TempStr.Length / 2; i++)
            {
                tt = Program.TempStr.Substring(i * 2, 2);
                // A pair that is not valid hex becomes 0, because TryParse writes 0 on failure,
                // and no error is reported.
                byte.TryParse(tt, System.Globalization.NumberStyles.HexNumber, System.Globalization.NumberFormatInfo.InvariantInfo, out Program.TempByte[i]);
            }
            return Program.TempByte;
        }
        /// <summary>
        /// 断开连接
        /// </summary>
        internal void UnConnect() {
            try
            {
                tcpClient.Close();
                tcpClient = null;
            }
            catch
            {

            }
         }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        internal bool sendData(string Data)
        {
            try
            {
                if (!tcpClient.Connected)
                {
                    if (!connectTCP(strIP, strPort))
                    {
                        return false;
                    }
                }

                
                string strData = Data.Trim();

                byte[] data = getHexData(strData);
                NetworkStream n = tcpClient.GetStream();
                n.Write(data, 0, data.Length);
                return true;
            }
            catch
            {
                return false;
            }
        }


    }
}
