/*
 * Provides the desktop front end for a four-channel trigger device, reached over a serial port or
 * a TCP link through one TriggerCh1_Dll instance that builds command strings, sends them and
 * parses replies. Buttons turn the current radio and text box settings into a parameter record or
 * command and hand the command to dll.SendData. Replies come back through two callbacks registered
 * in the constructor. Those callbacks use one-shot flags set before a send (bRead, bDeviceVersion,
 * bSN) to decide how to read the next reply, and they reach the controls through the Dispatcher. A
 * 3-second timer sends a heartbeat while a link is open, and each heartbeat reply repaints the
 * status indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using BX_struct = BX_struct_space;
using TriggerCh1_Dll_Space;



namespace TriggerCh1_Space
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Kept in fields so that the delegate instances registered with dll stay referenced for as
        /// long as the window lives. The first receives raw reply strings and the second receives
        /// status replies.
        /// </summary>
        private TriggerCh1_Dll_Space.delegateRecvInfo1 Recv1;
        private TriggerCh1_Dll_Space.delegateRecvStatus RecvStatus;

        /// <summary>
        /// Drives the heartbeat for both serial and TCP links. Ticks run on the UI thread. The
        /// timer is created here but only started once a connection opens.
        /// </summary>
        private DispatcherTimer heartOrder_TCPIP;
        /// <summary>
        /// True while the serial port is open. The TCP connect handler refuses to connect while
        /// this is set.
        /// </summary>
        private bool bPortconnect;
        /// <summary>
        /// Holds the result of the last TCP connect or disconnect attempt.
        /// </summary>
        private bool bTCPIPconnect;
        TriggerCh1_Dll dll;
        /// <summary>
        /// One-shot flag: when set, the next ordinary reply also re-reads the parsed parameters
        /// into the controls. UpdateUIInfor1 clears it when it uses it.
        /// </summary>
        Boolean bRead = false;
        /// <summary>
        /// One-shot flags: when set, the next reply is parsed as a firmware version or a serial
        /// number instead of being shown as raw text. bDeviceVersion is tested first.
        /// </summary>
        Boolean bDeviceVersion = false;
        Boolean bSN = false;
        /// <summary>
        /// Serial settings passed to openSerialPort, held as strings. They default to 115200 baud,
        /// 1 stop bit, no parity and 8 data bits, and setPortParam replaces them.
        /// </summary>
        String bauValue;
        String stopBit;
        String checkBit;
        String dataBit;
        /// <summary>
        /// Fields are set before InitializeComponent, and the control work comes after it, because
        /// portValueList and the other named controls only exist once the XAML has loaded.
        /// </summary>
        public MainWindow()
        {
            heartOrder_TCPIP = new DispatcherTimer();
            bPortconnect = false;
            bTCPIPconnect = false;

            dll = new TriggerCh1_Dll();
            bauValue = "115200";
            stopBit = "1";
            checkBit = "None";
            dataBit = "8";

            InitializeComponent();
            List<string> portValue = new List<string>();
            // dll fills the list of available port names through the ref parameter. The combo box
            // is then rebuilt from that list. An empty list leaves the combo box empty.
            dll.UpdateSerialPort(ref portValue);
            portValueList.Items.Clear();
            for (int i = 0; i < portValue.Count; i++)
            {
                portValueList.Items.Add(portValue[i]);
            }
            this.heartOrder_TCPIP.Tick += new EventHandler(HeartOrder_TCPIP_Statue);
            // The timer is set up but not started. OpenSerial_Click and btn_TCPConnect_Click start
            // it, and the close handlers stop it.
            this.heartOrder_TCPIP.Interval = new TimeSpan(0, 0, 3);

            // Both callbacks are registered after InitializeComponent, so every control they touch
            // already exists when a reply can arrive.
            Recv1 = new TriggerCh1_Dll_Space.delegateRecvInfo1(UpdateUIInfor1);
            dll.RegistEvent1(ref Recv1);

            RecvStatus = new TriggerCh1_Dll_Space.delegateRecvStatus(Updatelabel_status);
            dll.RegistEventStatus(ref RecvStatus);
        }

        /// <summary>
        /// Applies the enable state that the Checked handlers would set, for the radio buttons
        /// already checked once the window is loaded. Continuous mode disables the soft/hardware
        /// trigger choice, and internal source disables the A/AB phase choice.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so the comparison with true also treats null
                // (indeterminate) as unchecked.
                if (radioButton_ModeContinue.IsChecked == true)
                {
                    radioBtn_softwareTrigger.IsEnabled = false;
                    radioBtn_hardwareTrigger.IsEnabled = false;
                }

                if (radioBtn_In.IsChecked == true)
                {
                    this.radioBtn_A.IsEnabled = false;
                    this.radioBtn_AB.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Turns the heartbeat indicator green. Dispatcher.Invoke lets the reply callbacks call
        /// this from outside the UI thread; the call blocks until the UI thread has run the change.
        /// </summary>
        public void UpdateStateFill()
        {
            heartStatute.Dispatcher.Invoke(
                new Action(
                        delegate
                        {
                            this.heartStatute.Fill = Brushes.Green;
                        }
                        )
            );
        }
        /// <summary>
        /// Runs every 3 seconds on the UI thread. It first paints the indicator red, then sends a
        /// heartbeat command. Only a processed heartbeat reply ("OK-heart" in UpdateUIInfor1 or
        /// "heatOK" in Updatelabel_status) turns it green again. If no reply is handled before the
        /// next tick, the indicator stays red.
        /// </summary>
        private void HeartOrder_TCPIP_Statue(object sender, EventArgs e)
        {
            heartStatute.Fill = Brushes.Red;
            string str = dll.HeartOrder();
            dll.SendData(str);
        }


        private void OpenSerial_Click(object sender, RoutedEventArgs e)
        {
            // Uses the text of the port combo box as the port name, together with the stored
            // serial settings.
            string strPortName = portValueList.Text;
            if (dll.openSerialPort(strPortName, bauValue, stopBit, checkBit, dataBit) == true)
            {
                lblError2.Content = "打开串口成功";
                bPortconnect = true;
                CloseSerial.IsEnabled = true;
                OpenSerial.IsEnabled = false;
                // After a successful open the heartbeat timer starts, and one heartbeat is also
                // sent right away, so the link is checked at once instead of after the first
                // 3-second interval. On failure nothing in the UI changes.
                heartOrder_TCPIP.Start();
                string strorder = dll.HeartOrder();
                dll.SendData(strorder);
                heartStatute.Fill = Brushes.Green;

            }
        }

        private void CloseSerial_Click(object sender, RoutedEventArgs e)
        {
            // The UI is reset only when dll reports that the port closed. Otherwise the buttons
            // and the timer stay as they were.
            if (dll.closeSerialPort() == true)
            {
                lblError2.Content = "";
                bPortconnect = false;
                CloseSerial.IsEnabled = false;
                OpenSerial.IsEnabled = true;
                heartOrder_TCPIP.Stop();
                heartStatute.Fill = Brushes.Red;
            }
        }

        /// <summary>
        /// Copies the parameter record that dll parsed from the last read reply into every matching
        /// control. It is called from UpdateUIInfor1, so each control update goes through a
        /// Dispatcher. A channel code outside "01" to "04" leaves the channel radios unchanged, and
        /// a mode or trigger-control value that matches neither branch leaves those radios
        /// unchanged.
        /// </summary>
        public void UpdateUIInfor()
        {
            BX_struct._stuTriggerParm _stuTriggerParm = new BX_struct._stuTriggerParm();
            // dll fills the record in place through ref. The switch below relies on the channel
            // being the two-character code that btn_Send_Click and btn_Read_Click also use.
            dll.getreadInfo(ref _stuTriggerParm);

            switch (_stuTriggerParm.strCh)
            {
                case "01":
                    radioButton_Ch1.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioButton_Ch1.IsChecked = true;
                        }
                        )
                    );

                    break;
                case "02":
                    radioButton_Ch2.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioButton_Ch2.IsChecked = true;
                        }
                        )
                    );
                    break;
                case "03":
                    radioButton_Ch3.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioButton_Ch3.IsChecked = true;
                        }
                        )
                    );
                    break;
                case "04":
                    radioButton_Ch4.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioButton_Ch4.IsChecked = true;
                        }
                        )
                    );
                    break;
            }

            // Mode and trigger-control share one Invoke because both sets of radios live on this
            // window's dispatcher.
            this.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            if (_stuTriggerParm.eMode == BX_struct.eTriggerMode.Continue)
                            {
                                this.radioButton_ModeContinue.IsChecked = true;
                            }
                            else if (_stuTriggerParm.eMode == BX_struct.eTriggerMode.Trigger)
                            {
                                this.radioButton_ModeTrigger.IsChecked = true;
                            }
                            if (_stuTriggerParm.eTriggerControl == BX_struct.eTriggerMode.Soft)
                            {
                                radioBtn_softwareTrigger.IsChecked = true;
                            }
                            else if (_stuTriggerParm.eTriggerControl == BX_struct.eTriggerMode.Hardware)
                            {
                                radioBtn_hardwareTrigger.IsChecked = true;
                            }
                        }
                        )
                    );

            // The source, phase, frequency and polarity groups are two-way. Any value other than
            // In, A, Dis or Low selects the other radio in that pair.
            if (_stuTriggerParm.eSourceMode == BX_struct.ESourceMode.In)
            {
                radioBtn_In.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_In.IsChecked = true;
                        }
                        )
                    );
            }
            else
            {
                radioBtn_Out.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_Out.IsChecked = true;
                        }
                        )
                    );
            }
            if (_stuTriggerParm.ePhaseMode == BX_struct.EPhaseMode.A)
            {
                radioBtn_A.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_A.IsChecked = true;
                        }
                        )
                    );
            }
            else
            {
                radioBtn_AB.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_AB.IsChecked = true;
                        }
                        )
                    );
            }
            // One nFreq field serves both frequency modes. The value goes to the divide box when
            // the mode is Dis and to the multiply box otherwise, and the other box keeps its old
            // text.
            if (_stuTriggerParm.eFrepMode == BX_struct.EFreqMode.Dis)
            {
                radioBtn_disFreq.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_disFreq.IsChecked = true;
                        }
                        )
                    );
                textBox_disFreq.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.textBox_disFreq.Text = _stuTriggerParm.nFreq.ToString();
                        }
                        )
                    );

            }
            else
            {
                radioBtn_MultFreq.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_MultFreq.IsChecked = true;
                        }
                        )
                    );
                textBox_MultFreq.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.textBox_MultFreq.Text = _stuTriggerParm.nFreq.ToString();
                        }
                        )
                    );
            }
            if (_stuTriggerParm.ePloarMode == BX_struct.EPloarMode.Low)
            {
                this.radioBtn_low.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_low.IsChecked = true;
                        }
                        )
                    );

            }
            else
            {
                radioBtn_height.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            this.radioBtn_height.IsChecked = true;
                        }
                        )
                    );
            }

            // The numeric fields are written as their ToString text, which btn_Send_Click parses
            // back with int.TryParse.
            textBox_InSourceFre.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_InSourceFre.Text = _stuTriggerParm.nInSourceFre.ToString();
                         }
                         )
                     );
            textBox_linePulseWidth.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_linePulseWidth.Text = _stuTriggerParm.nLineWidth.ToString();
                         }
                         )
                     );
            textBox_FramePulseWidth.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_FramePulseWidth.Text = _stuTriggerParm.nFrameWidth.ToString();
                         }
                         )
                     );
            textBox_lineNum.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_lineNum.Text = _stuTriggerParm.nLineNum.ToString();
                         }
                         )
                     );
            textBox_linePerframe.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_linePerframe.Text = _stuTriggerParm.nLinePerframe.ToString();
                         }
                         )
                     );
            textBox_FirstFrameDelay.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_FirstFrameDelay.Text = _stuTriggerParm.nFirstFrameDelay.ToString();
                         }
                         )
                     );
            textBox_lineDelay.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_lineDelay.Text = _stuTriggerParm.nLineDelay.ToString();
                         }
                         )
                     );
            textBox_FrameDelay.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             this.textBox_FrameDelay.Text = _stuTriggerParm.nFrameDelay.ToString();
                         }
                         )
                     );
        }

        /// <summary>
        /// Receives each raw reply as an object, which is cast to string. The flags are checked in
        /// a fixed order: version first, then serial number, then the ordinary path. Each flag is
        /// cleared as soon as it is used, so it applies to one reply only.
        /// </summary>
        private void UpdateUIInfor1(Object obj)
        {
            string strRes = (string)obj;
            if (bDeviceVersion)
            {
                bDeviceVersion = false;
                string strVersion = "";
                dll.getDeviceVersionRecv(strRes, ref strVersion);
                string strShow = string.Format("固件版本：{0} \r\n", strVersion);
                // The version line replaces the data box text, while the serial-number line below
                // is appended. Together they show the version followed by the SN after a TCP
                // connect.
                this.textBox_data.Dispatcher.BeginInvoke(
                    new Action(
                            delegate
                            {
                                this.textBox_data.Text = strShow;
                            }
                            )
                );
            }
            else if (bSN)
            {
                bSN = false;
                string strSN = "";
                dll.getSNRecv(strRes, ref strSN);
                string strShow = string.Format("SN：{0} \r\n", strSN);
                this.textBox_data.Dispatcher.Invoke(
                    new Action(
                            delegate
                            {
                                this.textBox_data.Text += strShow;
                            }
                            )
                );
            }
            else
            {

                // A heartbeat reply only repaints the indicator. It is not logged to the data box
                // or the status label.
                if (strRes == "OK-heart")//心跳成功
                {
                    UpdateStateFill();
                }
                else
                {
                    label_status.Dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                label_status.Content = strRes;
                            }
                            )
                        );
                    // The current text is read through a synchronous Invoke, so strold is filled
                    // before it is used below. The new text is then built off the UI thread and
                    // written back in a second Invoke. Example: old text "A" and RecvString()
                    // returning "B" give "A\r\nB".
                    String strold = "";
                    textBox_data.Dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                strold = textBox_data.Text;
                            }
                            )
                        );
                    StringBuilder strBshow = new StringBuilder();
                    strBshow.Append(strold);
                    strBshow.Append("\r\n");
                    strBshow.Append(dll.RecvString());

                    textBox_data.Dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                textBox_data.Text = strBshow.ToString();
                            }
                            )
                        );
                }

                //下位机返回数据，且是读命令
                if (bRead)
                {
                    bRead = false;
                    UpdateUIInfor();
                }
            }
        }

        /// <summary>
        /// Stores new serial settings and then reopens through OpenSerial_Click, which uses the
        /// port currently chosen in the combo box. If the open fails, the new settings stay stored
        /// but the UI state does not change.
        /// </summary>
        internal void setPortParam(String bauValueIn, String stopBitIn, String checkBitIn, String dataBitIn, object sender, RoutedEventArgs e)
        {
            bauValue = bauValueIn;
            stopBit = stopBitIn;
            checkBit = checkBitIn;
            dataBit = dataBitIn;
            OpenSerial_Click(sender, e);
        }

        private void menuItem_setPortParam_Click(object sender, RoutedEventArgs e)
        {
            // Opens the port settings window without blocking, pre-filled with the current
            // settings.
            WndPort wndPort = new WndPort();
            wndPort.InitPort(bauValue, stopBit, checkBit, dataBit);
            wndPort.Show();
        }

        private void menuItem_setIPParam_Click(object sender, RoutedEventArgs e)
        {
            dll.setIPParm();
        }

        private void menuItem_About_Click(object sender, RoutedEventArgs e)
        {
            AboutBox1 aboutBox = new AboutBox1();
            aboutBox.Show();
        }

        private void btn_TCPConnect_Click(object sender, RoutedEventArgs e)
        {

            // Serial and TCP are not used together. While the serial port is open, only a status
            // message is shown.
            if (bPortconnect == true)
            {
                label_status.Content = "串口连接中，请先断开串口连接";
                return;
            }
            string strInputIP = tbxIP.Text;

            string strResult = "";
            // A nonzero result means the address was rejected, and strResult holds the text to
            // show. The connect call below still passes the text exactly as typed.
            if (dll.getRealIP(strInputIP, ref strResult) != 0)
            {
                MessageBox.Show(strResult);
                return;
            }

            int port;
            // The port text is trimmed and must parse as an int. No further range check is made
            // here.
            if (!int.TryParse(tbxPort.Text.Trim(), out port))
            {
                MessageBox.Show("无效的端口号");
                return;
            }
            bTCPIPconnect = dll.connectTCPIP(strInputIP, port);
            if (bTCPIPconnect)
            {
                lblError.Content = "网口连接成功";
                btn_TCPConnect.IsEnabled = false;
                btn_TCPClose.IsEnabled = true;

                // Each query is sent with its flag set, then the UI thread sleeps for 100 ms so
                // the callback can treat the reply as a version or an SN. The flag is then
                // cleared, so a reply arriving later falls to the ordinary path. The window does
                // not respond during these two pauses.
                bDeviceVersion = true;
                string str1 = dll.getDeviceVersion();
                dll.SendData(str1);

                Thread.Sleep(100);
                bDeviceVersion = false;
                bSN = true;
                str1 = dll.getSN();
                dll.SendData(str1);
                Thread.Sleep(100);
                bSN = false;
                // The indicator is painted green at once, and the heartbeat timer keeps it current
                // from here on.
                heartStatute.Fill = Brushes.Green;
                heartOrder_TCPIP.Start();


            }
        }

        private void btn_TCPClose_Click(object sender, RoutedEventArgs e)
        {
            // UnconnectTCP returns true on success, so the negation leaves bTCPIPconnect false
            // after a clean close. On failure it stays true and the UI is left unchanged.
            bTCPIPconnect = !dll.UnconnectTCP();

            if (!bTCPIPconnect)
            {
                lblError.Content = "网口关闭";
                btn_TCPConnect.IsEnabled = true;
                btn_TCPClose.IsEnabled = false;
                heartStatute.Fill = Brushes.Red;
                heartOrder_TCPIP.Stop();

            }
        }

        /// <summary>
        /// Second callback. dll turns the raw reply into a status string. "heatOK" means a
        /// heartbeat reply and only repaints the indicator; any other result goes to the status
        /// label through the Dispatcher.
        /// </summary>
        internal void Updatelabel_status(Object obj)
        {

            string strRes = (string)obj;

            string readStatus = dll.JudgeReadInfor(strRes);
            if (readStatus == "heatOK")
            {
                UpdateStateFill();
            }
            else
            {
                label_status.Dispatcher.Invoke(
                      new Action(
                          delegate
                          {
                              label_status.Content = readStatus;
                          }
                          )
                      );
            }
        }


        /// <summary>
        /// Builds a full parameter record from the controls, checks every numeric field, and sends
        /// the command only if all checks pass. The first bad field shows a message box and
        /// returns, so a partial record is never sent. A radio group with nothing checked leaves
        /// that field at the default of a new record.
        /// </summary>
        private void btn_Send_Click(object sender, RoutedEventArgs e)
        {
            BX_struct._stuTriggerParm _stuTriggerParm = new BX_struct._stuTriggerParm();

            if (radioButton_Ch1.IsChecked == true)
            {
                _stuTriggerParm.strCh = "01";
            }
            else if (radioButton_Ch2.IsChecked == true)
            {
                _stuTriggerParm.strCh = "02";
            }
            else if (radioButton_Ch3.IsChecked == true)
            {
                _stuTriggerParm.strCh = "03";
            }
            else if (radioButton_Ch4.IsChecked == true)
            {
                _stuTriggerParm.strCh = "04";
            }
            if (radioButton_ModeContinue.IsChecked == true)
            {
                _stuTriggerParm.eMode = BX_struct.eTriggerMode.Continue;
            }
            else if (radioButton_ModeTrigger.IsChecked == true)
            {
                _stuTriggerParm.eMode = BX_struct.eTriggerMode.Trigger;
            }

            //软硬件触发模式选择
            if (this.radioBtn_softwareTrigger.IsChecked == true)
            {
                _stuTriggerParm.eTriggerControl = BX_struct.eTriggerMode.Soft;
            }
            else if (this.radioBtn_hardwareTrigger.IsChecked == true)
            {
                _stuTriggerParm.eTriggerControl = BX_struct.eTriggerMode.Hardware;
            }

            if (radioBtn_A.IsChecked == true)
            {
                _stuTriggerParm.ePhaseMode = BX_struct.EPhaseMode.A;
            }
            else if (radioBtn_AB.IsChecked == true)
            {
                // The AB radio is stored as EPhaseMode.B. UpdateUIInfor maps any value other than
                // A back to the AB radio.
                _stuTriggerParm.ePhaseMode = BX_struct.EPhaseMode.B;
            }

            if (radioBtn_In.IsChecked == true)
            {
                _stuTriggerParm.eSourceMode = BX_struct.ESourceMode.In;  //内信号;
            }
            else if (radioBtn_Out.IsChecked == true)
            {
                _stuTriggerParm.eSourceMode = BX_struct.ESourceMode.Out;
            }

            if (radioBtn_low.IsChecked == true)
            {
                _stuTriggerParm.ePloarMode = BX_struct.EPloarMode.Low;
            }
            else if (radioBtn_height.IsChecked == true)
            {
                _stuTriggerParm.ePloarMode = BX_struct.EPloarMode.Height;
            }



            // Line and frame pulse widths must parse and lie in 0..2000 inclusive. Example: 2000
            // passes and 2001 is rejected.
            if (!int.TryParse(textBox_linePulseWidth.Text, out _stuTriggerParm.nLineWidth))
            {
                System.Windows.MessageBox.Show("行脉宽输入有误");
                return;
            }

            if (_stuTriggerParm.nLineWidth < 0 || _stuTriggerParm.nLineWidth > 2000)
            {
                System.Windows.MessageBox.Show("行脉宽超出范围");
                return;
            }

            if (!int.TryParse(textBox_FramePulseWidth.Text, out _stuTriggerParm.nFrameWidth))
            {
                System.Windows.MessageBox.Show("帧脉宽输入有误");
                return;
            }
            if (_stuTriggerParm.nFrameWidth < 0 || _stuTriggerParm.nFrameWidth > 2000)
            {
                System.Windows.MessageBox.Show("帧脉宽超出范围");
                return;
            }
            // The internal source frequency only has to parse as an int; no range is applied here.
            if (!int.TryParse(textBox_InSourceFre.Text, out _stuTriggerParm.nInSourceFre))
            {
                System.Windows.MessageBox.Show("内信频率输入有误");
                return;
            }

            if (!int.TryParse(textBox_linePerframe.Text, out _stuTriggerParm.nLinePerframe))
            {
                System.Windows.MessageBox.Show("行每帧输入有误");
                return;
            }
            if (_stuTriggerParm.nLinePerframe < 0)
            {
                System.Windows.MessageBox.Show("行每帧超出范围");
                return;
            }
            // Zero lines per frame is accepted. The message box is only informational and the send
            // continues.
            if (_stuTriggerParm.nLinePerframe == 0)
            {
                System.Windows.MessageBox.Show("行每帧为0时 则为硬帧触发模式");
            }


            if (!int.TryParse(textBox_lineNum.Text, out _stuTriggerParm.nLineNum))
            {
                System.Windows.MessageBox.Show("行每帧输入有误");
                return;
            }
            // Only the frequency box of the checked mode is read, and it must be in 1..65535, the
            // largest unsigned 16-bit value. If neither frequency radio is checked, nFreq and
            // eFrepMode keep their defaults.
            if (radioBtn_disFreq.IsChecked == true)
            {

                if (!int.TryParse(textBox_disFreq.Text, out _stuTriggerParm.nFreq))
                {
                    System.Windows.MessageBox.Show("分频数输入有误");
                    return;
                }
                if (_stuTriggerParm.nFreq < 1 || _stuTriggerParm.nFreq > 65535)
                {
                    System.Windows.MessageBox.Show("分频数 超出范围了");
                    return;
                }
                _stuTriggerParm.eFrepMode = BX_struct.EFreqMode.Dis;

            }
            else if (radioBtn_MultFreq.IsChecked == true)
            {
                if (!int.TryParse(textBox_MultFreq.Text, out _stuTriggerParm.nFreq))
                {
                    System.Windows.MessageBox.Show("倍频数输入有误");
                    return;
                }
                if (_stuTriggerParm.nFreq < 1 || _stuTriggerParm.nFreq > 65535)
                {
                    System.Windows.MessageBox.Show("倍频数 超出范围了");
                    return;
                }
                _stuTriggerParm.eFrepMode = BX_struct.EFreqMode.Mult;

            }

            Int32 min = 0;

            if (!int.TryParse(textBox_FirstFrameDelay.Text, out _stuTriggerParm.nFirstFrameDelay))
            {
                System.Windows.MessageBox.Show("第一帧延时 输入有误");
                return;
            }
            // First-frame delay allows 0..16777215, the largest value that fits in 24 bits. Line
            // and frame delays below allow 0..255, one byte each.
            if (_stuTriggerParm.nFirstFrameDelay < min || _stuTriggerParm.nFirstFrameDelay > 16777215)
            {
                System.Windows.MessageBox.Show("第一帧延时 超出范围了");
                return;
            }
            min = 0;
            if (!int.TryParse(textBox_lineDelay.Text, out _stuTriggerParm.nLineDelay))
            {
                System.Windows.MessageBox.Show("行延时 输入有误");
                return;
            }
            if (_stuTriggerParm.nLineDelay < min || _stuTriggerParm.nLineDelay > 255)
            {
                System.Windows.MessageBox.Show("行延时 超出范围了");
                return;
            }

            min = 0;
            if (!int.TryParse(textBox_FrameDelay.Text, out _stuTriggerParm.nFrameDelay))
            {
                System.Windows.MessageBox.Show("帧延时 输入有误");
                return;
            }
            if (_stuTriggerParm.nFrameDelay < min || _stuTriggerParm.nFrameDelay > 255)
            {
                System.Windows.MessageBox.Show("帧延时 超出范围了");
                return;
            }

            // dll turns the record into the command string. The same string is sent and shown, so
            // the data box shows exactly what went out.
            string str = dll.getData(_stuTriggerParm);
            dll.SendData(str);
            textBox_data.Text = str;

        }

        private void btn_Read_Click(object sender, RoutedEventArgs e)
        {
            btn_Read_Click();
        }
        /// <summary>
        /// Asks the device for the selected channel's parameters. It is shared by the Read button
        /// and the four channel Checked handlers, so choosing a channel also reads it. The reply
        /// path is UpdateUIInfor1 followed by UpdateUIInfor.
        /// </summary>
        private void btn_Read_Click()
        {
            //读 启动显示发送和读到的数据
            try
            {
                string strch = "";
                if (this.radioButton_Ch1.IsChecked == true)
                {
                    strch = "01";
                }
                else if (radioButton_Ch2.IsChecked == true)
                {
                    strch = "02";
                }
                else if (radioButton_Ch3.IsChecked == true)
                {
                    strch = "03";
                }
                else if (radioButton_Ch4.IsChecked == true)
                {
                    strch = "04";
                }
                // setCH is called before the read command is built, as in the save and
                // soft-trigger handlers, because getReadData takes no channel argument. With no
                // channel radio checked, an empty code is passed.
                dll.setCH(strch);
                string strInfor = dll.getReadData();
                textBox_data.Text = strInfor;
                bRead = true;//回复可能在SendData返回前就到了
                dll.SendData(strInfor);
            }
            catch (System.Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Sends the save-to-EEPROM command for the selected channel and shows the command text.
        /// The reply goes through the ordinary receive path.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            string strch = "";
            if (radioButton_Ch1.IsChecked == true)
            {
                strch = "01";
            }
            else if (radioButton_Ch2.IsChecked == true)
            {
                strch = "02";
            }
            else if (radioButton_Ch3.IsChecked == true)
            {
                strch = "03";
            }
            else if (radioButton_Ch4.IsChecked == true)
            {
                strch = "04";
            }
            dll.setCH(strch);
            string strRes = dll.saveToEEPROM();
            textBox_data.Text = strRes;
            dll.SendData(strRes);


        }

        /// <summary>
        /// Sends a soft-trigger command for the selected channel, following the same set-channel,
        /// build, show and send sequence as the save handler.
        /// </summary>
        private void btn_softwareTrigger_Click(object sender, RoutedEventArgs e)
        {
            string strch = "";
            if (radioButton_Ch1.IsChecked == true)
            {
                strch = "01";
            }
            else if (radioButton_Ch2.IsChecked == true)
            {
                strch = "02";
            }
            else if (radioButton_Ch3.IsChecked == true)
            {
                strch = "03";
            }
            else if (radioButton_Ch4.IsChecked == true)
            {
                strch = "04";
            }
            dll.setCH(strch);
            string strRes = dll.getsoftTriggerData();
            textBox_data.Text = strRes;
            dll.SendData(strRes);
        }

        /// <summary>
        /// Only the count box for the checked frequency mode can be edited. The multiply handler
        /// below does the reverse. A Checked handler can run while InitializeComponent is still
        /// loading, when controls declared later in the XAML are still null; the catch absorbs that
        /// exception.
        /// </summary>
        private void radioBtn_disFreq_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                textBox_disFreq.IsEnabled = true;
                textBox_MultFreq.IsEnabled = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        private void radioBtn_MultFreq_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                textBox_disFreq.IsEnabled = false;
                textBox_MultFreq.IsEnabled = true;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Disables the soft/hardware trigger choice, the same state that Window_Loaded sets for
        /// continuous mode. The Close handler below enables it again.
        /// </summary>
        private void radioButton_Open_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                radioBtn_softwareTrigger.IsEnabled = false;
                radioBtn_hardwareTrigger.IsEnabled = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        private void radioButton_Close_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                radioBtn_softwareTrigger.IsEnabled = true;
                radioBtn_hardwareTrigger.IsEnabled = true;
            }
            catch (Exception)
            {
                return;
            }
            
        }




        /// <summary>
        /// Internal source disables the A/AB phase choice and external source enables it, matching
        /// what Window_Loaded applies at start.
        /// </summary>
        private void radioBtn_In_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                radioBtn_A.IsEnabled = false;
                radioBtn_AB.IsEnabled = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        private void radioBtn_Out_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.radioBtn_A.IsEnabled = true;
                this.radioBtn_AB.IsEnabled = true;
            }

            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Checking any channel radio immediately reads that channel's parameters from the device.
        /// </summary>
        private void radioButton_Ch1_Checked(object sender, RoutedEventArgs e)
        {
            btn_Read_Click();
        }

        private void radioButton_Ch2_Checked(object sender, RoutedEventArgs e)
        {
            btn_Read_Click();
        }

        private void radioButton_Ch3_Checked(object sender, RoutedEventArgs e)
        {
            btn_Read_Click();
        }

        private void radioButton_Ch4_Checked(object sender, RoutedEventArgs e)
        {
            btn_Read_Click();
        }

        /// <summary>
        /// Filter delay must parse and lie in 0..65535. The command is built by dll, then sent and
        /// shown like the other commands; this value is not part of the parameter record.
        /// </summary>
        private void btn_Setfilterdelay_Click(object sender, RoutedEventArgs e)
        {
            Int32 FilterDelaynum = 0;

            if (!int.TryParse(textBox_filterdelay.Text, out FilterDelaynum))
            {
                System.Windows.MessageBox.Show("滤波延时 输入不正确");
                return;
            }
            if (FilterDelaynum < 0 || FilterDelaynum > 65535)
            {
                System.Windows.MessageBox.Show("滤波延时 超出范围");
                return;
            }
            string str = dll.SetFilterDelayData(FilterDelaynum);
            dll.SendData(str);
            textBox_data.Text = str;

        }
    }
}
