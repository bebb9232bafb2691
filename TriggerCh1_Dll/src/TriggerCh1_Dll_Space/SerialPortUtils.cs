/*
 * Wraps one shared System.IO.Ports.SerialPort held in a static field. InitalSerialPort replaces
 * and opens it. SendData turns hex text into bytes and writes them. The DataReceived handler reads
 * what arrived, turns it into an uppercase hex string, filters it through cls_myJudgeString and
 * hands the result to the delegateRecv1 callback. TransferData separately converts settings text
 * into the public static BauValue, DataBit, StopBit and CheckBit fields. All state is static, so
 * every caller shares one port and one receive buffer, and delegateRecv1 must be assigned before
 * data arrives because the handler calls it with no null check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace TriggerCh1_Dll_Space
{
    class SerialPortUtils
    {
        /// <summary>
        /// Filter applied to each received hex string before it is passed to delegateRecv1.
        /// </summary>
        internal static TriggerCh1_Dll_Space.Class_MyJudgeString cls_myJudgeString = new Class_MyJudgeString();

        /// <summary>
        /// Set by TransferData from text. StopBit and CheckBit keep their previous values when the
        /// text matches none of the switch cases.
        /// </summary>
        public static int BauValue;
        public static int DataBit;
        public static System.IO.Ports.StopBits StopBit;
        public static System.IO.Ports.Parity CheckBit;

        /// <summary>
        /// 初始化PortName SerialPort对象
        /// </summary>
        private static System.IO.Ports.SerialPort sp;

        /// <summary>
        /// PortName串口名称 COM1 COM2
        /// </summary>
        private string portName;

        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        /// <summary>
        /// 波特率 9600 ...
        /// </summary>
        private int baudRate;

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        /// <summary>
        /// 回调句柄
        /// </summary>
        public static delegateRecvInfo1 delegateRecv1;

        public static delegateRecvStatus delegateRecvStatus;

        /// <summary>
        /// 初始化端口
        /// </summary>
        public static bool InitalSerialPort(string portName, int baudRate, int DataBit, Parity check, StopBits stopBit)
        {
            //声明一个SerialPort实例对象,并初始化
            if (sp != null)
            {
                if (sp.IsOpen)
                {
                    sp.Close();//需要先关闭原先打开的端口才能设置它的属性
                }
            }

            // A new SerialPort is created on every call, so OpenSerialPort attaches the
            // DataReceived handler once per instance. Only the name and baud rate are fixed here;
            // the other settings are applied after opening.
            sp = new System.IO.Ports.SerialPort(portName, baudRate);
            return OpenSerialPort(baudRate, DataBit, check, stopBit);
        }
        /// <summary>
        /// Settings recorded by the four-argument OpenSerialPort so the parameterless overload can
        /// reopen sp with the same values.
        /// </summary>
        private static int BaurateValue;
        private static int DataBitValue;
        private static Parity CheckValue;
        private static StopBits StopBitValue;
        /// <summary>
        /// Reopens sp with the stored settings when it exists but is closed. It returns true
        /// without acting when sp is null or already open, and false if opening or applying a
        /// setting throws.
        /// </summary>
        private static bool OpenSerialPort()
        {
            if (sp != null)
            {
                if (!sp.IsOpen)
                {
                    try
                    {
                        //打开串口
                        sp.Open();
                        sp.BaudRate = BaurateValue;//设置波特率
                        sp.DataBits = DataBitValue;//设置数据位
                        sp.StopBits = StopBitValue;//设置停止位
                        sp.Parity = CheckValue;//设置校验位
                        sp.ReceivedBytesThreshold = 1;
                        sp.DtrEnable = true;
                        sp.RtsEnable = true;
                        

                        sp.ReadTimeout = -1;//设置阅读器读超时为无限长

                        sp.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
                    }
                    catch (System.Exception ex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Stores the settings, then opens sp and applies them. A port already held by another
        /// process makes Open throw, which is caught and reported as false. A null or already open
        /// sp also yields true.
        /// </summary>
        private static bool OpenSerialPort(int baudRate, int DataBit, Parity check, StopBits stopBit)
        {
            BaurateValue = baudRate;
            DataBitValue = DataBit;
            CheckValue = check;
            StopBitValue = stopBit;
            //判读sp是否true
            if (sp != null)
            {
                if (!sp.IsOpen)
                {
                    try
                    {
                        sp.Open();
                        sp.BaudRate = baudRate;//设置波特率
                        sp.DataBits = DataBit;//设置数据位
                        sp.StopBits = stopBit;//设置停止位
                        sp.Parity = check;//设置校验位
                        // A threshold of 1 raises DataReceived as soon as any byte is waiting.
                        sp.ReceivedBytesThreshold = 1;
                        sp.DtrEnable = true;
                        sp.RtsEnable = true;

                        sp.ReadTimeout = -1;//设置阅读器读超时为无限长

                        sp.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
                    }
                    catch (System.Exception ex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// numTotal counts the valid bytes in buffer. tempBbuffer receives each raw read before it
        /// is copied across.
        /// </summary>
        public static int numTotal = 0;
        public static byte[] buffer = new byte[1024];
        public static byte[] tempBbuffer = new byte[1024];

        /// <summary>
        /// Holds the hex text for one DataReceived event and is cleared after each use.
        /// </summary>
        static System.Text.StringBuilder strData = new StringBuilder();
        /// <summary>
        /// 串口事件处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // 判断下字节数
            int numBytes = Math.Min(sp.BytesToRead, tempBbuffer.Length);
            // SerialPort raises DataReceived on a secondary thread, so delegateRecv1 runs there
            // too. At most 1024 bytes are taken per event, and anything beyond that stays in the
            // driver for the next event.
            int numRead = numBytes > 0 ? sp.Read(tempBbuffer, 0, numBytes) : 0;
            // The space left in buffer caps the copy. Because numTotal is reset to 0 at the end of
            // every event, the whole 1024 bytes are normally free.
            int numCopy = Math.Min(numRead, buffer.Length - numTotal);
            if (numCopy > 0)
            {
                Array.Copy(tempBbuffer, 0, buffer, numTotal, numCopy);
            }
            else
            {
                numCopy = 0;
            }
            sp.DiscardOutBuffer();
            numTotal += numCopy;
            for (int i = 0; i < numTotal; i++)
            {
                    // byte.ToString gives decimal text, which IntToHex turns into two uppercase
                    // hex digits: byte 10 gives "10", then "0A". So 3 bytes become 6 characters.
                    string m = UtilConverter.IntToHex(buffer[i].ToString(), 2);
                    if (!m.Equals("error"))
                    {
                        strData.Append(m);
                    }
            }
            // Resetting here means each event's bytes are reported on their own and never joined
            // with the previous event's.
            numTotal = 0;
            string str = cls_myJudgeString.RecvRightString(strData.ToString());
            strData.Clear();
            delegateRecv1(str);
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">十六进制数据，如：68 ，仅包含字符串0-9、a-f、A-F</param>
        public static bool SendData(string data)
        {
            // Hex text such as "68 0A" loses its spaces, and each pair of characters becomes one
            // byte: 0x68, 0x0A. With an odd count the last character is ignored. A pair that is
            // not valid hex gives 0, because TryParse writes 0 on failure. The text and bytes are
            // kept in Program's static TempStr and TempByte fields.
            numTotal = 0;
            Program.TempStr = data;
            //去除文本框中间的空格
            Program.TempStr = Program.TempStr.Replace(" ", "");
            string strBuf = string.Empty;
            Program.TempByte = new byte[Program.TempStr.Length / 2];
            for (int i = 0; i < Program.TempStr.Length / 2; i++)
            {
                strBuf = Program.TempStr.Substring(i * 2, 2);
                byte.TryParse(strBuf, System.Globalization.NumberStyles.HexNumber, null, out Program.TempByte[i]);
            }

            //首先判断串口存在不存在
            if (sp != null)
            {
                // The bytes are built before this check, so a closed or missing port still updates
                // Program.TempByte but returns false.
                if (sp.IsOpen)
                {
                    //为了每一包数据都能被区分开来，在发送之前，先清空接收缓存
                    sp.DiscardInBuffer();
                    sp.Write(Program.TempByte, 0, Program.TempByte.Length);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 刷新端口内容
        /// </summary>
        /// <param name="listPort">端口列表</param>
        public static string[] portsValue;
        /// <summary>
        /// Appends the port names in sorted order without clearing listPort, so calling it twice
        /// lists each port twice. portsValue refers to the same array, so Array.Sort sorts it as
        /// well.
        /// </summary>
        public static void UpdateSerialPort(ref List<string> listPort)
        {
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            portsValue = ports;
            Array.Sort(ports);
            foreach (string o in ports)
            {
                listPort.Add(o);
            }
        }

        /// <summary>
        /// 关闭通信端口
        /// </summary>
        internal static bool CloseSerialPort()
        {
            // Returns false only when Close throws. A null or already closed port counts as
            // success.
            try
            {
                if (sp != null)
                {
                    if (sp.IsOpen)
                    {
                        sp.Close();
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 数据传递数据
        /// </summary>
        /// <param name="bauValue"></param>
        /// <param name="stopBitValue"></param>
        /// <param name="checkBit"></param>
        /// <param name="dataBit"></param>
        /// <returns>转换成功返回true 否则返回false</returns>
        public static bool TransferData(ref string bauValue, ref string stopBitValue, ref string checkBit, ref string dataBit)
        {
            // flag starts true only when bauValue is given, and any later null or empty argument
            // clears it. A stop bit or parity text outside the cases, such as "3", leaves the
            // field unchanged without clearing flag. Int32.Parse throws FormatException for
            // non-numeric baud or data-bit text such as "96k".
            bool flag = false;
            if (bauValue != null && bauValue != "")
            {
                BauValue = Int32.Parse(bauValue);
                flag = true;
            }
            else
            {
                flag = false;
            }
            if (stopBitValue != null && stopBitValue != "")
            {
                switch (stopBitValue)
                {
                    case "None":
                        StopBit = System.IO.Ports.StopBits.None;
                        break;
                    case "1":
                        StopBit = System.IO.Ports.StopBits.One;
                        break;
                    case "1.5":
                        StopBit = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    case "2":
                        StopBit = System.IO.Ports.StopBits.Two;
                        break;
                }
            }
            else
            {
                flag = false;
            }
            if (checkBit != null && checkBit != "")
            {
                switch (checkBit)
                {
                    case "None":
                        CheckBit = System.IO.Ports.Parity.None;
                        break;
                    case "Even":
                        CheckBit = System.IO.Ports.Parity.Even;
                        break;
                    case "Odd":
                        CheckBit = System.IO.Ports.Parity.Odd;
                        break;
                    case "Mark":
                        CheckBit = System.IO.Ports.Parity.Mark;
                        break;
                    case "Space":
                        CheckBit = System.IO.Ports.Parity.Space;
                        break;
                }
            }
            else
            {
                flag = false;
            }
            if (dataBit != null && dataBit != "")
            {
                DataBit = Int32.Parse(dataBit);
            }
            else
            {
                flag = false;
            }
            return flag;
        }
    }

}
