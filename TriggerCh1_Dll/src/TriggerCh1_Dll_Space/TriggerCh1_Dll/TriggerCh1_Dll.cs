/*
 * Drives a trigger controller channel over either a serial port or a TCP connection. The class
 * keeps one channel's settings as "5"/"A" code strings and integers. They are set one at a time by
 * the setters, or all at once from a _stuTriggerParm, and turned into command strings through
 * DataSource. Each command builder first records its two-character command code on both transports
 * through SetCmd. Sending uses the serial port when it is open and otherwise TCP, while the
 * read-back methods prefer TCP and copy the fields held by that transport's cls_myJudgeString.
 * Device version, serial number and IP setup requests are handed to separate helper objects.
 */
using System;
using System.Collections.Generic;
using SNDevice_DLL_Space;
using BX_struct_space;
using BX_SetIPParm_Dll_space;

namespace TriggerCh1_Dll_Space
{
    /// <summary>
    /// Serial state is reached through the static SerialPortUtils type and is shared by every
    /// instance of this class, whereas the TCP connection and all parameter fields belong to one
    /// instance.
    /// </summary>
    public class TriggerCh1_Dll
    {
        /// <summary>
        /// Fills the caller's list through SerialPortUtils; the list is passed by ref, so the
        /// helper may replace the list itself as well as change its contents.
        /// </summary>
        public void UpdateSerialPort(ref List<string> list)
        {
            SerialPortUtils.UpdateSerialPort(ref list);
        }

        public bool openSerialPort(string name, string bauValue, string stopBit, string checkBit, string dataBit)
        {
            // TransferData may rewrite these four locals, not the caller's strings; the port is
            // then opened with the BauValue, DataBit, CheckBit and StopBit properties of
            // SerialPortUtils rather than with the string arguments, and in that order.
            SerialPortUtils.TransferData(ref bauValue, ref stopBit, ref checkBit, ref dataBit);
            // A null or empty name skips opening, and so does a failed open; in both cases the
            // returned flag keeps its previous value, which is still true if a port was opened
            // earlier and not closed.
            if (name != null && name != "")
            {
                if (SerialPortUtils.InitalSerialPort(name, SerialPortUtils.BauValue, SerialPortUtils.DataBit, SerialPortUtils.CheckBit, SerialPortUtils.StopBit))
                {
                    bopenPort = true;
                }
            }

            return bopenPort;
        }

        public bool closeSerialPort()
        {
            // The open flag is cleared only when the close succeeds, so after a failed close
            // SendData still routes to the serial port.
            bool flag = SerialPortUtils.CloseSerialPort();
            if (flag)
            {
                bopenPort = false;
            }
            return flag;
        }

        public bool connectTCPIP(string strTP, int nport)
        {
            // The port number is passed on as decimal text, e.g. 5000 becomes "5000"; the result
            // decides whether SendData, RecvString and the read-back methods use TCP.
            bconnectTCP = tcpIP.connectTCP(strTP, nport.ToString());

            return bconnectTCP;
        }

        public bool UnconnectTCP()
        {
            // The flag is cleared and true returned whatever UnConnect does.
            tcpIP.UnConnect();
            bconnectTCP = false;
            return true;
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="Data">要发送的命令</param>
        public void SendData(string Data)
        {
            // The serial port wins when both flags are set; with neither set the command is
            // dropped without any error.
            if (bopenPort)
                SerialPortUtils.SendData(Data);
            else if (bconnectTCP)
                tcpIP.sendData(Data);
        }

        public void setCH(string strCHNo)
        {
            // Stored as given; getData sends it as the channel, and getReadData and saveToEEPROM
            // pass it by ref, so those calls may replace it.
            strCh = strCHNo;
        }

        public void setTriggerMode(eTriggerMode eTriggerMode)
        {
            // Chip_Hard maps to "5" and every other value, Chip_Soft included, to "A";
            // getData(_stuTriggerParm) instead leaves the field unchanged for values it does not
            // list.
            if (eTriggerMode == eTriggerMode.Chip_Hard)
            {
                strTriggerMode = "5";
            }
            else
            {
                strTriggerMode = "A";
            }
        }

        public void setPhaseMode(EPhaseMode ePhaseMode)
        {
            // Delay is "5" and anything else "A"; the same two codes are used by the source,
            // polarity and frequency setters below.
            if (ePhaseMode == EPhaseMode.Delay)
            {
                strPhaseMode = "5";
            }
            else
            {
                strPhaseMode = "A";
            }
        }

        public void setSource(ESourceMode eSourceMode)
        {
            // External is "5"; any other source value gives "A".
            if (eSourceMode == ESourceMode.External)
            {
                strSource = "5";
            }
            else
            {
                strSource = "A";
            }
        }

        public void setPolar(EPloarMode ePloarMode)
        {
            // Negative is "5"; any other polarity gives "A".
            if (ePloarMode == EPloarMode.Negative)
            {
                strPolar = "5";
            }
            else
            {
                strPolar = "A";
            }
        }

        public void setLinePulseWidth(int nlineWidth)
        {
            // This and the other integer setters store the value as given with no range check, so
            // whatever is set goes into the next command built by getData.
            nLinePulseWidth = nlineWidth;
        }

        public void setFramePulseWidth(int nframeWidth)
        {
            nFramePulseWidth = nframeWidth;
        }

        public void setInSourceFre(int nInSourceFre)
        {
            ninsourcefre = nInSourceFre;
        }

        public void setLinePerframe(int nLinePerframe)
        {
            nlineperframe = nLinePerframe;
        }

        public void setLineNum(int nlineNum)
        {
            nlinenum = nlineNum ;
        }

        public void setFreq(int nMode,int ndisFreq)
        {
            // Mode 0 selects "5" and any other number "A", e.g. setFreq(2, 10) gives "A" with
            // ndisfreq set to 10.
            if (nMode == 0)
            {
                strfreqMode = "5";
            }
            else
            {
                strfreqMode = "A";
            }


            ndisfreq = ndisFreq;
        }

        public void setFirstFrameDelay(int nFirstFrameDelayIn)
        {
            // The three delay setters keep their values until the next getData.
            nFirstFrameDelay = nFirstFrameDelayIn;
        }

        public void setlineDelay(int nlineDelayIn)
        {
            nLineDelay = nlineDelayIn;
        }

        public void setFrameDelay(int nFrameDelayIn)
        {
            nFrameDelay = nFrameDelayIn;
        }

        public void setCHMode(eTriggerMode eModeIn)
        {
            // Only Manual ("A") and Auto ("5") change strMode; any other eTriggerMode value, such
            // as Chip_Hard, leaves the previous code in place.
            if (eModeIn == eTriggerMode.Manual)
            {
                strMode = "A";
            }
            else if (eModeIn == eTriggerMode.Auto)
            {
                strMode = "5";
            }
        }

        public string getsoftTriggerData()//软件触发
        {
            // DataSource.isRead is static and shared by every DataSource, so it is set to false
            // before a write-style command is built; getReadData and saveToEEPROM set it to true.
            DataSource.isRead = false;
            // Only the channel is copied onto this DataSource; none of the other stored parameters
            // go into the software trigger command.
            DataSource softTriggerData = new DataSource();
            softTriggerData.CHNum = strCh;
            string strcmd = "03";
            // Records "03" on both transports before the string is built, the same order every
            // builder here follows.
            SetCmd(strcmd);
            string strData = softTriggerData.ToOrderString_softwareTrigger(strcmd);

            return strData;
        }

        public string SetFilterDelayData(int nfilterdelayIn)
        {
            DataSource.isRead = false;
            // The filter delay goes straight to the builder with command "05"; unlike the other
            // builders, no channel number is set on this DataSource.
            DataSource filterDelayData = new DataSource();
            string strcmd = "05";
            SetCmd(strcmd);
            string strData = filterDelayData.ToOrderString_SetFilterDelay(strcmd,nfilterdelayIn);
            return strData;
        }

        public string getData(_stuTriggerParm stuTriggerParm)
        {
            // Each struct field overwrites the matching stored setting, so later calls to the
            // parameterless getData resend these values too.
            strCh = stuTriggerParm.strCh;
            // These enum checks use else-if with no final else, so a value outside the two listed
            // keeps the previous code, whereas setTriggerMode and its siblings fall back to "A".
            if (stuTriggerParm.eMode == eTriggerMode.Manual)
            {
                strMode = "A";
            }
            else if (stuTriggerParm.eMode == eTriggerMode.Auto)
            {
                strMode = "5";
            }

            if (stuTriggerParm.eTriggerControl == eTriggerMode.Chip_Hard)
            {
                strTriggerMode = "5";
            }
            else if (stuTriggerParm.eTriggerControl == eTriggerMode.Chip_Soft)
            {
                strTriggerMode = "A";
            }

            if (stuTriggerParm.ePhaseMode == EPhaseMode.Delay)
            {
                strPhaseMode = "5";
            }
            else if (stuTriggerParm.ePhaseMode == EPhaseMode.Phase)
            {
                strPhaseMode = "A";
            }

            if (stuTriggerParm.eSourceMode == ESourceMode.External)
            {
                strSource = "5";
            }
            else if (stuTriggerParm.eSourceMode == ESourceMode.Interna)
            {
                strSource = "A";
            }

            if (stuTriggerParm.ePloarMode == EPloarMode.Negative)
            {
                strPolar = "5";
            }
            else if (stuTriggerParm.ePloarMode == EPloarMode.Positive)
            {
                strPolar = "A";
            }

            nLinePulseWidth = stuTriggerParm.nLineWidth ;
            nFramePulseWidth = stuTriggerParm.nFrameWidth;
            ninsourcefre = stuTriggerParm.nInSourceFre;
            nlineperframe = stuTriggerParm.nLinePerframe;
            nlinenum = stuTriggerParm.nLineNum;
            // PrepDivision is "5" and PrepMulti "A", the same codes setFreq gives for mode 0 and
            // for any other mode.
            if (stuTriggerParm.eFrepMode == EFreqMode.PrepDivision)
            {
                strfreqMode = "5";
            }
            else if (stuTriggerParm.eFrepMode == EFreqMode.PrepMulti)
            {
                strfreqMode = "A";
            }
                
            ndisfreq = stuTriggerParm.nFreq;
            nFirstFrameDelay = stuTriggerParm.nFirstFrameDelay;
            nLineDelay = stuTriggerParm.nLineDelay;
            nFrameDelay = stuTriggerParm.nFrameDelay;
            
            return getData();

        }

        public string  getData()
        {
            DataSource.isRead = false;
            // A fresh DataSource receives every stored field, including defaults for anything
            // never set, e.g. channel "01" and mode "A" on a new instance.
            DataSource parmData = new DataSource();
            parmData.CHNum = strCh;
            parmData.strMode = strMode;
            parmData.strTriggerMode = strTriggerMode;
            parmData.strPhaseMode = strPhaseMode;
            parmData.strSource = strSource;
            parmData.strPolar = strPolar;
            parmData.nLinePulseWidth = nLinePulseWidth; 
            parmData.nInSourceFre = ninsourcefre;
            parmData.nFramePulseWidth = nFramePulseWidth;
            parmData.nLinePerFrame = nlineperframe;
            parmData.nLineNum = nlinenum;
            parmData.strFreqMode = strfreqMode;
            parmData.nDisFreq = ndisfreq;
            parmData.nfirstFrameDelay = nFirstFrameDelay;
            parmData.nlineDelay = nLineDelay;
            parmData.nframeDelay = nFrameDelay;
            // "00" is the parameter-set command; JudgeReadInfor decodes a result code only for
            // replies to this command.
            string strcmd = "00";
            SetCmd(strcmd);
            string strData = parmData.ToOrderString(strcmd);

            return strData;
        }

        private void SetCmd(string CmdIn)
        {
            // The code goes to both the TCP and the serial judge objects, whichever transport is
            // active, so both hold the code of the last command built here.
            tcpIP.cls_myJudgeString.strOper = CmdIn;
            SerialPortUtils.cls_myJudgeString.strOper = CmdIn;
        }

        public string getReadData()
        {
            string strData ="";
            try
            {
                // The read request marks DataSource as reading, unlike the write builders.
                DataSource.isRead = true;
                string strcmd = "01";
                SetCmd(strcmd);
                // strCh goes by ref, so the read builder may change the stored channel; any
                // exception is swallowed and strData is returned as it stands, starting from
                // empty.
                DataSource.ToOrderRead(strcmd, ref strCh, out strData);
            }
            catch (System.Exception)
            {
            }
            

            return strData;
        }

        /// <summary>
        /// 保存数据到EEPROM
        /// </summary>
        public string saveToEEPROM()
        {
            string strData = "";

            try
            {
                // Uses the reading flag and by-ref channel like getReadData, with command "04"; a
                // failure again shows up only as the returned string.
                DataSource.isRead = true;
                string strcmd = "04";
                SetCmd(strcmd);
                DataSource.ToOrdersaveToEEPROM(strcmd, ref strCh, out strData);
            }
            catch (System.Exception)
            {
            }
            
            return strData;
        }

        public string HeartOrder()
        {
            // The heartbeat uses command "02" and, unlike the DataSource builders, does not touch
            // DataSource.isRead.
            string strcmd = "02";
            SetCmd(strcmd);
             string strOrder;
             string strDollar;
             // The frame is built from '$', the command, a fixed "5555" payload and '*', each
             // passed through ASCITOHex, followed by the checksum and "0D0A", which is CR LF
             // written in hex.
             UtilConverter.ASCITOHex("$", out strDollar);

             string strCommod;
             UtilConverter.ASCITOHex(strcmd, out strCommod);

             string strheartData;
             UtilConverter.ASCITOHex("5555", out strheartData);

             string strStar ;
             UtilConverter.ASCITOHex("*", out strStar);

             string strbefTemp = strCommod + strheartData;

             string strchechNum;
             // The checksum covers only the command and payload, not the '$' and '*' markers.
             UtilConverter.GetCheckNum(strbefTemp, out strchechNum);

             strOrder = strDollar +strCommod +strheartData + strStar + strchechNum + "0D0A";

            return strOrder;
        }

        public string JudgeReadInfor(string str)
        {
            string strresult="";
            string st, strinfor, stra, strchechnum;
            // The reply is cut at offsets 2, 6, 10 and 16 with a width argument of 4, giving the
            // command, an information field, the result field and the checksum; this lines up with
            // a frame shaped like HeartOrder's, which has '$' before the command and '*' before
            // the checksum.
            st = UtilConverter.DivisonStr(str, 2, 4);
            strinfor = UtilConverter.DivisonStr(str, 6, 4);
            stra = UtilConverter.DivisonStr(str, 10, 4);
            strchechnum = UtilConverter.DivisonStr(str, 16, 4);

            string strtemp;
            // The checksum is recomputed over the same three fields, in order, and compared as
            // text with the received one.
            strtemp = st + strinfor + stra;
            string strcheck;
            UtilConverter.GetCheckNum(strtemp, out strcheck);

            // st is turned back into ASCII in place so that it can be compared with command codes
            // such as "00".
            UtilConverter.HexToASCII(ref st, out st);
            // A parameter-set reply ("00") with a matching checksum decodes the result field; a
            // result code outside "00" to "08" leaves the returned text empty.
            if (strcheck.Equals(strchechnum) && st.Equals("00"))
            {
                // strcheck is reused here for the decoded result; the later else-if tests still
                // see the checksum, because they run only when this branch was not taken.
                UtilConverter.HexToASCII(ref stra, out strcheck);
                switch (strcheck)
                {
                    case "00":
                        strresult = "配置成功";
                        break;
                    case "01":
                        strresult = "命令不完整";
                        break;
                    case "02":
                        strresult = "校验和失败";
                        break;
                    case "03":
                        strresult = "通道号不对，大于";
                        break;
                    case "04":
                        strresult = "通道开关不是5或A";
                        break;
                    case "05":
                        strresult = "工作模式错误";
                        break;
                    case "06":
                        strresult = "亮度控制有误";
                        break;
                    case "07":
                        strresult = "PWM周期有误，小于20";
                        break;
                    case "08":
                        strresult = "PWM脉宽小于周期";
                        break;


                }

            }
            else if (strcheck.Equals(strchechnum) && st.Equals("02"))
            {
                // "02" is the heartbeat reply and is reported as "heatOK".
                strresult = "heatOK";
            }
            else if (strcheck.Equals(strchechnum) && st.Equals("03"))
            {
                // Replies to the software trigger, EEPROM save and filter delay commands ("03",
                // "04", "05") count as configuration success as long as the checksum matches.
                strresult = "配置成功";
            }
            else if (strcheck.Equals(strchechnum) && st.Equals("04"))
            {
                strresult = "配置成功";
            }

            else if (strcheck.Equals(strchechnum) && st.Equals("05"))
            {
                strresult = "配置成功";
            }
            else
            {
                // Reached both on a checksum mismatch and on a matching checksum with an unlisted
                // command, such as the read command "01"; both give the checksum-error text.
                strresult = "校验码错误";
            }

            return strresult;
        }

        public void RegistEvent1(ref delegateRecvInfo1 recv1)
        {
            // The same handler is stored on both transports, so replies reach it whichever one is
            // in use; a later call replaces the handler on both.
            SerialPortUtils.delegateRecv1 = recv1;
            tcpIP._recv1 = recv1;
           
        }

        public void RegistEventStatus(ref delegateRecvStatus recv2)
        {
            // Status handlers are shared the same way, with a later registration replacing the
            // earlier one on both transports.
            SerialPortUtils.delegateRecvStatus = recv2;
            tcpIP._recvStatus = recv2;
        }

        public string RecvString()
        {
            string strResult = "";
            // TCP is checked first here, the reverse of SendData; with neither flag set the result
            // is an empty string.
            if (bconnectTCP)
            {
                strResult = tcpIP.cls_myJudgeString.strRecvShow ;
            }
            else if (bopenPort)
            {
                strResult =SerialPortUtils.cls_myJudgeString.strRecvShow ;

            }

            return strResult;
         }

        

        /// <summary>
        /// 根据接收的字符串得到，读取信息结构体
        /// </summary>
        public bool getreadInfo(ref _stuTriggerParm stuTriggerParm)
        {
            // The channel source is picked by bconnectTCP alone, so with neither flag set it is
            // still read from the serial judge object; nCh is formatted with two digits, e.g. 3
            // becomes "03".
            stuTriggerParm.strCh = (bconnectTCP ? tcpIP.cls_myJudgeString : SerialPortUtils.cls_myJudgeString).nCh.ToString("00");

            // For every other field nothing is written when neither flag is set, so the caller's
            // values pass through unchanged.
            if (bconnectTCP)
                stuTriggerParm.eMode = tcpIP.cls_myJudgeString.eMode;
            else if (bopenPort)
                stuTriggerParm.eMode = SerialPortUtils.cls_myJudgeString.eMode;

            if (bconnectTCP)
            {
                // Raw value 0 maps to the option the setters send as "5" and 1 to the one sent as
                // "A"; any other number leaves the struct field as it was. The same holds for
                // source, phase, frequency mode and polarity below.
                if (tcpIP.cls_myJudgeString.nTriggerMode == 0)
                {
                    stuTriggerParm.eTriggerControl = eTriggerMode.Chip_Hard;
                }
                else if (tcpIP.cls_myJudgeString.nTriggerMode == 1)
                {
                    stuTriggerParm.eTriggerControl = eTriggerMode.Chip_Soft;
                }

            }
            else if (bopenPort)
            {
                if (SerialPortUtils.cls_myJudgeString.nTriggerMode == 0)
                {
                    stuTriggerParm.eTriggerControl = eTriggerMode.Chip_Hard;
                }
                else if (SerialPortUtils.cls_myJudgeString.nTriggerMode == 1)
                {
                    stuTriggerParm.eTriggerControl = eTriggerMode.Chip_Soft;
                }
            }

            if (bconnectTCP)
            {
                if (tcpIP.cls_myJudgeString.nSource == 0)
                {
                    stuTriggerParm.eSourceMode = ESourceMode.External;
                }
                else if (tcpIP.cls_myJudgeString.nSource == 1)
                {
                    stuTriggerParm.eSourceMode = ESourceMode.Interna;
                }
            }
            else if (bopenPort)
            {
                if (SerialPortUtils.cls_myJudgeString.nSource == 0)
                {
                    stuTriggerParm.eSourceMode = ESourceMode.External;
                }
                else if (SerialPortUtils.cls_myJudgeString.nSource == 1)
                {
                    stuTriggerParm.eSourceMode = ESourceMode.Interna;
                }
            }

            if (bconnectTCP)
            {
                if (tcpIP.cls_myJudgeString.nPhaseMode == 0)
                {
                    stuTriggerParm.ePhaseMode = EPhaseMode.Delay;
                }
                else if (tcpIP.cls_myJudgeString.nPhaseMode == 1)
                {
                    stuTriggerParm.ePhaseMode = EPhaseMode.Phase;
                }
            }
            else if (bopenPort)
            {
                if (SerialPortUtils.cls_myJudgeString.nPhaseMode == 0)
                {
                    stuTriggerParm.ePhaseMode = EPhaseMode.Delay;
                }
                else if (SerialPortUtils.cls_myJudgeString.nPhaseMode == 1)
                {
                    stuTriggerParm.ePhaseMode = EPhaseMode.Phase;
                }
            }

            if (bconnectTCP)
            {
                if (tcpIP.cls_myJudgeString.nfreqMode == 0)
                {
                    stuTriggerParm.eFrepMode = EFreqMode.PrepDivision;
                }
                else if (tcpIP.cls_myJudgeString.nfreqMode == 1)
                {
                    stuTriggerParm.eFrepMode = EFreqMode.PrepMulti;
                }
            }
            else if (bopenPort)
            {
                if (SerialPortUtils.cls_myJudgeString.nfreqMode == 0)
                {
                    stuTriggerParm.eFrepMode = EFreqMode.PrepDivision;
                }
                else if (SerialPortUtils.cls_myJudgeString.nfreqMode == 1)
                {
                    stuTriggerParm.eFrepMode = EFreqMode.PrepMulti;
                }
            }


            if (bconnectTCP)
            {
                // Numeric fields are copied without conversion or range checks.
                stuTriggerParm.nFreq = tcpIP.cls_myJudgeString.ndisfreq;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nFreq = SerialPortUtils.cls_myJudgeString.ndisfreq;
            }

            if (bconnectTCP)
            {
                if (tcpIP.cls_myJudgeString.nPolar == 0)
                {
                    stuTriggerParm.ePloarMode = EPloarMode.Negative;
                }
                else if (tcpIP.cls_myJudgeString.nPolar == 1)
                {
                    stuTriggerParm.ePloarMode = EPloarMode.Positive;
                }
            }
            else if (bopenPort)
            {
                if (SerialPortUtils.cls_myJudgeString.nPolar == 0)
                {
                    stuTriggerParm.ePloarMode = EPloarMode.Negative;
                }
                else if (SerialPortUtils.cls_myJudgeString.nPolar == 1)
                {
                    stuTriggerParm.ePloarMode = EPloarMode.Positive;
                }
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nInSourceFre = tcpIP.cls_myJudgeString.ninsourcefre;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nInSourceFre = SerialPortUtils.cls_myJudgeString.ninsourcefre;
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nLineWidth = tcpIP.cls_myJudgeString.nLinePulseWidth;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nLineWidth = SerialPortUtils.cls_myJudgeString.nLinePulseWidth;
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nFrameWidth = tcpIP.cls_myJudgeString.nFramePulseWidth;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nFrameWidth = SerialPortUtils.cls_myJudgeString.nFramePulseWidth;
            }


            if (bconnectTCP)
            {
                stuTriggerParm.nLineNum = tcpIP.cls_myJudgeString.nlinenum;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nLineNum = SerialPortUtils.cls_myJudgeString.nlinenum;
            }


            if (bconnectTCP)
            {
                stuTriggerParm.nLinePerframe = tcpIP.cls_myJudgeString.nlineperframe;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nLinePerframe = SerialPortUtils.cls_myJudgeString.nlineperframe;
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nFirstFrameDelay = tcpIP.cls_myJudgeString.nFirstFrameDelay;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nFirstFrameDelay = SerialPortUtils.cls_myJudgeString.nFirstFrameDelay;
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nLineDelay = tcpIP.cls_myJudgeString.nLineDelay;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nLineDelay = SerialPortUtils.cls_myJudgeString.nLineDelay;
            }

            if (bconnectTCP)
            {
                stuTriggerParm.nFrameDelay = tcpIP.cls_myJudgeString.nFrameDelay;
            }
            else if (bopenPort)
            {
                stuTriggerParm.nFrameDelay = SerialPortUtils.cls_myJudgeString.nFrameDelay;
            }

            // Returns true in every case, even when no transport flag is set and nothing was read.
            return true;
        }

        /// <summary>
        /// Returns the raw numbers from the active transport's judge object without mapping them to
        /// enums; ref arguments are left untouched when neither flag is set.
        /// </summary>
        public bool getreadInfo(ref int nCh, ref eTriggerMode eMode, ref int nTriggerMode, ref int nSource, ref int nPhaseMode, ref int nfreqMode, ref int ndisfreq, ref int nPolar,
            ref int ninsourcefre, ref int nLinePulseWidth, ref int nFramePulseWidth, ref int nlinenum, ref int nlineperframe,ref int nFirstFrameDelay, ref int nLineDelay,
            ref int nFrameDelay)
        {
            // TCP is preferred over the serial port here as in the struct overload, and the result
            // is true whatever was read.
            if (bconnectTCP)
            {
                nCh = tcpIP.cls_myJudgeString.nCh;
            }
            else if (bopenPort)
            {
                nCh = SerialPortUtils.cls_myJudgeString.nCh;
            }

            if (bconnectTCP)
                eMode = tcpIP.cls_myJudgeString.eMode;
            else if (bopenPort)
                eMode = SerialPortUtils.cls_myJudgeString.eMode;

            if (bconnectTCP)
                nTriggerMode = tcpIP.cls_myJudgeString.nTriggerMode;
            else if (bopenPort)
                nTriggerMode = SerialPortUtils.cls_myJudgeString.nTriggerMode;

            if (bconnectTCP)
                nSource = tcpIP.cls_myJudgeString.nSource;
            else if (bopenPort)
                nSource = SerialPortUtils.cls_myJudgeString.nSource ;

            if (bconnectTCP)
                 nPhaseMode = tcpIP.cls_myJudgeString.nPhaseMode;
            else if (bopenPort)
                nPhaseMode = SerialPortUtils.cls_myJudgeString.nPhaseMode;


            if (bconnectTCP)
                  nfreqMode = tcpIP.cls_myJudgeString.nfreqMode;
            else if (bopenPort)
                nfreqMode = SerialPortUtils.cls_myJudgeString.nfreqMode;


            if (bconnectTCP)
                 ndisfreq = tcpIP.cls_myJudgeString.ndisfreq;
            else if (bopenPort)
                ndisfreq = SerialPortUtils.cls_myJudgeString.ndisfreq;


            if (bconnectTCP)
                 nPolar = tcpIP.cls_myJudgeString.nPolar;
            else if (bopenPort)
                nPolar = SerialPortUtils.cls_myJudgeString.nPolar;
  

            if (bconnectTCP)
                 ninsourcefre = tcpIP.cls_myJudgeString.ninsourcefre;
            else if (bopenPort)
                ninsourcefre = SerialPortUtils.cls_myJudgeString.ninsourcefre;
           


            if (bconnectTCP)
                nLinePulseWidth = tcpIP.cls_myJudgeString.nLinePulseWidth;
            else if (bopenPort)
                nLinePulseWidth = SerialPortUtils.cls_myJudgeString.nLinePulseWidth;
           


            if (bconnectTCP)
                 nFramePulseWidth = tcpIP.cls_myJudgeString.nFramePulseWidth;
            else if (bopenPort)
                 nFramePulseWidth = SerialPortUtils.cls_myJudgeString.nFramePulseWidth;
          

            if (bconnectTCP)
                nlinenum = tcpIP.cls_myJudgeString.nlinenum ;
            else if (bopenPort)
               nlinenum = SerialPortUtils.cls_myJudgeString.nlinenum;


            if (bconnectTCP)
                 nlineperframe = tcpIP.cls_myJudgeString.nlineperframe;
            else if (bopenPort)
               nlineperframe = SerialPortUtils.cls_myJudgeString.nlineperframe;

            if (bconnectTCP)
                nFirstFrameDelay = tcpIP.cls_myJudgeString.nFirstFrameDelay;
            else if (bopenPort)
                nFirstFrameDelay = SerialPortUtils.cls_myJudgeString.nFirstFrameDelay;

            if (bconnectTCP)
                nLineDelay = tcpIP.cls_myJudgeString.nLineDelay;
            else if (bopenPort)
                nLineDelay = SerialPortUtils.cls_myJudgeString.nLineDelay;

            if (bconnectTCP)
                nFrameDelay = tcpIP.cls_myJudgeString.nFrameDelay;
            else if (bopenPort)
                nFrameDelay = SerialPortUtils.cls_myJudgeString.nFrameDelay;

            return true;
        }

        public void getRecvInfo(string strRecv, ref object ob)
        {
            // Parsing always goes through the TCP judge object, even when the serial port is the
            // active transport; the parsed result replaces whatever ob held.
            ob = tcpIP.cls_myJudgeString.RecvRightString(strRecv);
        }

        public void setbConnectTCPIP(bool bconnectIn)
        {
            // Sets the routing flag directly without opening or closing anything, so SendData,
            // RecvString and the read-back methods then choose their transport by this value
            // alone.
            bconnectTCP = bconnectIn;
        }

        public void setbConnectPort(bool bconnectIn)
        {
            // Same as above for the serial flag; setting it true makes SendData use the serial
            // port even if no port was opened.
            bopenPort = bconnectIn;
        }
        public string getDeviceVersion()
        {
            // The version flag is raised on the TCP object before the request string is fetched;
            // no matching flag is set on the serial side here.
            tcpIP.bgetDeviceVersion = true;
            string strreturn = dll_SNDevice.getDeviceVersion();
            return strreturn;
        }
        public bool getDeviceVersionRecv(string strrecvData,ref string strDeviceVersion)
        {
            _stuReturnRes stuReturn = new _stuReturnRes();
            // Only a DeviceVersion result yields true, with the first content element taken as the
            // version string; otherwise strDeviceVersion keeps its value.
            dll_SNDevice.getRecvInfo(ref strrecvData, ref stuReturn);
            if(stuReturn.eRead == eRead_DeviceSN.DeviceVersion)
            {
                strDeviceVersion = (string)stuReturn.list_oContent[0];
                return true;
            }
            else
                return false;
        }

        public string getSN()
        {
            // Raises the same bgetDeviceVersion flag as getDeviceVersion before fetching the
            // serial number request.
            tcpIP.bgetDeviceVersion = true;
            string strreturn = dll_SNDevice.getSN();
            return strreturn;
        }
        public bool getSNRecv(string strrecvData, ref string strDeviceVersion)
        {
            _stuReturnRes stuReturn = new _stuReturnRes();
            dll_SNDevice.getRecvInfo(ref strrecvData, ref stuReturn);
            // Parses like getDeviceVersionRecv but accepts only an SN result; the value placed in
            // strDeviceVersion is then the serial number.
            if (stuReturn.eRead == eRead_DeviceSN.SN)
            {
                strDeviceVersion = (string)stuReturn.list_oContent[0];
                return true;
            }
            else
                return false;
        }

        public void setIPParm()
        {
             // Forwards to the IP parameter helper with no state kept here.
             dll_setIP.setIPParm();
        }

        public int getRealIP(string strIP, ref string strResult)
        {
            // The helper's return code and result string are passed back unchanged.
            int nreturn= dll_setIP.getRealIP( strIP, ref strResult);
            return nreturn;
        }

        /// <summary>
        /// Set by openSerialPort and setbConnectPort and cleared by a successful closeSerialPort;
        /// when true, SendData uses the serial port.
        /// </summary>
        private  bool bopenPort = false;

        private bool bconnectTCP = false;
        /// <summary>
        /// Owned by this instance, unlike the static SerialPortUtils; both receive command codes
        /// through SetCmd and handlers through the Regist methods.
        /// </summary>
        private BX_TCPIP tcpIP = new BX_TCPIP();

        /// <summary>
        /// Defaults sent by getData until changed: channel "01", mode "A" (Manual in setCHMode) and
        /// "5" for the other code fields.
        /// </summary>
        private string strCh = "01";
        private string strMode = "A";
        private string strTriggerMode = "5";
        private string strPhaseMode = "5";
        private string strSource = "5";
        private string strPolar = "5";
        /// <summary>
        /// All numeric settings start at 0 and are sent as 0 unless a setter or
        /// getData(_stuTriggerParm) changes them.
        /// </summary>
        private int nLinePulseWidth = 0;
        private int nFramePulseWidth = 0;
        private int ninsourcefre = 0;
        private int nlineperframe = 0;
        private int nlinenum = 0;
        private string strfreqMode = "5";
        private int ndisfreq = 0;

        private int nFirstFrameDelay = 0;
        private int nLineDelay = 0;
        private int nFrameDelay = 0;
        /// <summary>
        /// One helper each for version and serial number requests and for IP setup, created per
        /// instance.
        /// </summary>
        private SNDevice_DLL dll_SNDevice = new SNDevice_DLL();
        private BX_SetIPParm_Dll dll_setIP = new BX_SetIPParm_Dll();
    }

    /// <summary>
    /// Handler type for received data, stored on both transports by RegistEvent1; the payload
    /// arrives as an object.
    /// </summary>
    public delegate void delegateRecvInfo1(object o);
    /// <summary>
    /// Handler type for status notifications, stored on both transports by RegistEventStatus.
    /// </summary>
    public delegate void delegateRecvStatus(object o);
}
