/*
 * Builds outgoing command frames as hex text for BX_TCPIP.sendData. Each builder encodes the
 * header, the command and its data, appends the encoded separator, then a checksum from
 * UtilConverter.GetCheckNum over the command and data only, and finally the tail;
 * Class_MyJudgeString checks replies against the same layout. The instance fields hold the trigger
 * parameters that ToOrderString and ToOrderString_softwareTrigger read, so they must be set before
 * those calls; the two static builders take everything as arguments.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace TriggerCh1_Dll_Space
{
    ///DataSource 用以数据命令，包括 数组转换，命令转换
    internal class DataSource
    {
        #region 转换函数 字符串转为数据流
        /// <summary>
        /// The delay goes through IntToHex with width 4 before encoding; the initial checknumend
        /// value is replaced by GetCheckNum's out result.
        /// </summary>
        internal string ToOrderString_SetFilterDelay(string cmdIn, int nfilterdelayIn)
        {
            string Result = "";
            string headertt = "";
            string cmdtt = "";
            string FilterDelay_hex = "";
            string checknumEnd = "";
            string checknumend = "3041";
            string Send_Tail = "0D0A";

            UtilConverter.ASCITOHex("$", out headertt);
            UtilConverter.ASCITOHex("*", out checknumEnd);
            UtilConverter.ASCITOHex(cmdIn, out cmdtt);
            string FilterDelay=UtilConverter.IntToHex(nfilterdelayIn.ToString(),4);
            UtilConverter.ASCITOHex(FilterDelay, out FilterDelay_hex);

            // The separator follows the data but is left out of the checked content built next,
            // the same way the reply parsers slice frames.
            Result = headertt + cmdtt + FilterDelay_hex + checknumEnd;

            string checknumCon = cmdtt + FilterDelay_hex;
            UtilConverter.GetCheckNum(checknumCon, out checknumend); 

            Result = Result + checknumend + Send_Tail;

            return Result;           
        }
        /// <summary>
        /// Carries only the channel, taken from the CHNum field, which starts as "01".
        /// </summary>
        internal string ToOrderString_softwareTrigger(string cmdIn)
        {
            string Result = "";
            string headertt = "";
            string cmdtt = "";
            string CHnum_hex = "";
            string checknumEnd = "";
            string checknumend = "3041";
            string Send_Tail = "0D0A";

            UtilConverter.ASCITOHex("$", out headertt);
            UtilConverter.ASCITOHex("*", out checknumEnd);
            UtilConverter.ASCITOHex(cmdIn, out cmdtt);

            UtilConverter.ASCITOHex(CHNum, out CHnum_hex);

            Result = headertt + cmdtt + CHnum_hex + checknumEnd;

            string checknumCon = cmdtt + CHnum_hex;
            UtilConverter.GetCheckNum(checknumCon, out checknumend);

            Result = Result + checknumend + Send_Tail;

            return Result;           
        }
        /// <summary>
        /// Frame order: header, command, CHNum, strMode, strTriggerMode, strSource, strPhaseMode,
        /// strFreqMode, nDisFreq, strPolar, nInSourceFre, nLinePulseWidth, nFramePulseWidth,
        /// nLineNum, nLinePerFrame, nfirstFrameDelay, nlineDelay, nframeDelay, separator, checksum,
        /// tail.
        /// </summary>
        public string ToOrderString(string CmdIn)
        {
            string headertt = "";
            string cmdtt = "";
            string CHnum_hex = "";
            string sendmode_hex = "";
            string TriggerMode_hex = "";
            string PhaseMode_hex = "";
            string Sourcelevel_hex = "";
            string Sourcepolar_hex = "";
            string LinePulseWidth_hex = "";
            string FramePulseWidth_hex = "";
            string Sourcefreq_Hex = "";
            string Linenum_Hex = "";
            string FrameNum_Hex = "";
            string FreqMode_hex = "";
            string FreqDis_hex = "";
            string FristFrameDelay_hex="";
            string Linedelayhex="";
            string Framedelayhex="";
            string checknumEnd = "*";
            string checknumend = "3041";
            string Send_Tail = "0D0A";

            UtilConverter.ASCITOHex("$", out headertt);
            // checknumEnd starts as "*" and is overwritten here with its encoded form.
            UtilConverter.ASCITOHex("*", out checknumEnd);
            UtilConverter.ASCITOHex(CmdIn, out cmdtt);

            
            UtilConverter.ASCITOHex(CHNum, out CHnum_hex);
            UtilConverter.ASCITOHex(strMode, out sendmode_hex);
            UtilConverter.ASCITOHex(strTriggerMode, out TriggerMode_hex);
            UtilConverter.ASCITOHex(strPhaseMode, out PhaseMode_hex);
            UtilConverter.ASCITOHex(strSource, out Sourcelevel_hex);
            UtilConverter.ASCITOHex(strPolar, out Sourcepolar_hex);
            // IntToHex widths: 6 for source frequency and first-frame delay, 4 for the pulse
            // widths and nDisFreq, 8 for the two counts, 2 for the line and frame delays;
            // getreadInfo reads back slices twice these widths.
            string Sourcefreq = UtilConverter.IntToHex(nInSourceFre.ToString(), 6);
            UtilConverter.ASCITOHex(Sourcefreq, out Sourcefreq_Hex);
            string LinePulseWidth = UtilConverter.IntToHex(nLinePulseWidth.ToString(), 4);
            UtilConverter.ASCITOHex(LinePulseWidth, out LinePulseWidth_hex);
            string FramePulseWidth = UtilConverter.IntToHex(nFramePulseWidth.ToString(), 4);
            UtilConverter.ASCITOHex(FramePulseWidth, out FramePulseWidth_hex);
            string Linenum = UtilConverter.IntToHex(nLineNum.ToString(), 8);
            UtilConverter.ASCITOHex(Linenum, out Linenum_Hex);
            string FrameNum = UtilConverter.IntToHex(nLinePerFrame.ToString(), 8);
            UtilConverter.ASCITOHex(FrameNum, out FrameNum_Hex);
            UtilConverter.ASCITOHex(strFreqMode, out FreqMode_hex);
            string FreqDis = UtilConverter.IntToHex(nDisFreq.ToString(), 4);
            UtilConverter.ASCITOHex(FreqDis, out FreqDis_hex);
            string FristFrameDelay = UtilConverter.IntToHex(nfirstFrameDelay.ToString(), 6);
            UtilConverter.ASCITOHex(FristFrameDelay, out FristFrameDelay_hex);
            string Linedelay = UtilConverter.IntToHex(nlineDelay.ToString(), 2);
            UtilConverter.ASCITOHex(Linedelay, out Linedelayhex);
            string Framedelay = UtilConverter.IntToHex(nframeDelay.ToString(), 2);
            UtilConverter.ASCITOHex(Framedelay, out Framedelayhex);
            

            StringBuilder sb = new StringBuilder();
            sb.Append(headertt);
            sb.Append(cmdtt);
            sb.Append(CHnum_hex);
            sb.Append(sendmode_hex);
            sb.Append(TriggerMode_hex);
            sb.Append(Sourcelevel_hex); 
            sb.Append(PhaseMode_hex);
            sb.Append(FreqMode_hex);
            sb.Append(FreqDis_hex);
            sb.Append(Sourcepolar_hex);
            sb.Append(Sourcefreq_Hex);
            sb.Append(LinePulseWidth_hex);
            sb.Append(FramePulseWidth_hex);
            sb.Append(Linenum_Hex);
            sb.Append(FrameNum_Hex);
            sb.Append(FristFrameDelay_hex);
            sb.Append(Linedelayhex);
            sb.Append(Framedelayhex);
            sb.Append(checknumEnd);

            // Must list exactly the fields appended to sb above, in the same order and without
            // header or separator, or the checksum describes different content than the frame
            // carries.
            StringBuilder sbCheckContent = new StringBuilder();
            sbCheckContent.Append(cmdtt);
            sbCheckContent.Append(CHnum_hex);
            sbCheckContent.Append(sendmode_hex);
            sbCheckContent.Append(TriggerMode_hex);
            sbCheckContent.Append(Sourcelevel_hex);
            sbCheckContent.Append(PhaseMode_hex);
            sbCheckContent.Append(FreqMode_hex);
            sbCheckContent.Append(FreqDis_hex);
            sbCheckContent.Append(Sourcepolar_hex);
            sbCheckContent.Append(Sourcefreq_Hex);
            sbCheckContent.Append(LinePulseWidth_hex);
            sbCheckContent.Append(FramePulseWidth_hex);
            sbCheckContent.Append(Linenum_Hex);
            sbCheckContent.Append(FrameNum_Hex);
            sbCheckContent.Append(FristFrameDelay_hex);
            sbCheckContent.Append(Linedelayhex);
            sbCheckContent.Append(Framedelayhex);

            UtilConverter.GetCheckNum(sbCheckContent.ToString(), out checknumend);
           
            sb.Append(checknumend);
            sb.Append(Send_Tail);
            return sb.ToString();
        }
        /// <summary>
        /// Static builder for a per-channel command such as a read request; ChanleNum is only read
        /// despite being ref. Any exception yields an empty Datapack, and sending that writes zero
        /// bytes.
        /// </summary>
        public static void ToOrderRead(string Cmd,ref string ChanleNum,out string Datapack)
        {
            try
            {
                //输入字符串转换
                string head;
                string End;
                string Send_Tail = "0D0A";
                string CHnum_hex;
                UtilConverter.ASCITOHex(ChanleNum,out CHnum_hex);

                UtilConverter.ASCITOHex("$", out head);
                UtilConverter.ASCITOHex("*", out End);
                string com;
                UtilConverter.ASCITOHex(Cmd, out com);
                Datapack = head + com + CHnum_hex + End;               
                string Checknum;
                string CheckConteng = com + CHnum_hex;
                UtilConverter.GetCheckNum(CheckConteng, out Checknum);
               
                Datapack = Datapack + Checknum + Send_Tail;
               
            }
            catch (Exception )
            { 
                Datapack = "";           
            }
        }
        /// <summary>
        /// Same header, command, channel, separator, checksum and tail layout as ToOrderRead; only
        /// the command passed in differs.
        /// </summary>
        public static void ToOrdersaveToEEPROM(string CmdIn, ref string ChanleNum, out string Datapack)
        {
            try
            {
                //输入字符串转换
                string head;
                string End;
                string Send_Tail = "0D0A";
                string CHnum_hex;
                UtilConverter.ASCITOHex(ChanleNum, out CHnum_hex);

                UtilConverter.ASCITOHex("$", out head);
                UtilConverter.ASCITOHex("*", out End);
                string com;
                UtilConverter.ASCITOHex(CmdIn, out com);
                Datapack = head + com + CHnum_hex + End;
                string Checknum;
                string CheckConteng = com + CHnum_hex;
                UtilConverter.GetCheckNum(CheckConteng, out Checknum);

                Datapack = Datapack + Checknum + Send_Tail;

            }
            catch (Exception)
            {
                Datapack = "";
            }
        }
        #endregion
        /// <summary>
        /// Inputs for ToOrderString: string fields are encoded as given, int fields pass through
        /// IntToHex first.
        /// </summary>
        public string CHNum = "01";
        public string strTriggerMode = "";
        public string strPhaseMode = "";
        public string strSource = "";
        public string strPolar = "";
        public int nLinePulseWidth = 0;
        public int nFramePulseWidth = 0;
        public int nInSourceFre = 0;
        public int nLinePerFrame = 0;
        public int nLineNum = 0;
        public string strFreqMode = "";
        public int nDisFreq = 0;
        public int nfirstFrameDelay = 0;
        public int nlineDelay = 0;
        public int nframeDelay = 0;
        public string LightTime;
        public Boolean SendFlag = false;        
        public int wordMode;
        public string strMode;
        /// <summary>
        /// Static, so shared by all instances; getreadInfo resets it to false after a successful
        /// read-back.
        /// </summary>
        public static bool isRead = false;
    }
}
