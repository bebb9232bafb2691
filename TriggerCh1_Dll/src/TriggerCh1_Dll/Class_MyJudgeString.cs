/*
 * Turns the hex text read from the socket into result messages for the command currently held in
 * strOper. RecvRightString appends each chunk to the strRecv buffer and calls AnalysisRecvString2,
 * which finds one header-to-tail frame, checks that its command equals the encoded strOper and
 * that its checksum matches, then dispatches on strOper to a GetResult_* helper or, for command
 * 01, to getreadInfo, which writes the read-back fields. A frame that fails a check is skipped by
 * dropping its header and retrying the rest with AnalysisRecvString. A frame whose tail has not
 * arrived stays buffered for the next chunk. RecvRightString_SystemParm parses a separate
 * length-prefixed, XOR-checked reply format.
 */
using System;
using System.Collections.Generic;
using BX_struct_space;

namespace TriggerCh1_Dll_Space
{
    internal class Class_MyJudgeString
    {
        /// <summary>
        /// Unconsumed hex text carried across reads; the parsers trim it through their ref
        /// parameter as frames are used or rejected.
        /// </summary>
        internal string strRecv="";
        /// <summary>
        /// Command code the next reply must carry; the caller sets it before sending, and it also
        /// selects which helper decodes the payload.
        /// </summary>
        internal string strOper = "";
        /// <summary>
        /// Header as plain text; it is hex-encoded before every search, and the parsers' offsets
        /// assume the encoded form is two hex characters.
        /// </summary>
        string strRecvHeader="$";
        /// <summary>
        /// Already in hex form (four characters), so it is searched for directly without encoding.
        /// </summary>
        string strTail="0D0A";
        internal string RecvRightString(string dataReceived)
        {
            string Result = "";
            // Appending before parsing lets a frame split across two reads match once its tail
            // arrives.
            strRecv += dataReceived;
            strRecvShow = dataReceived;            
            // One frame is taken per call; a complete frame behind it stays in strRecv until the
            // next chunk triggers another parse.
            Result = AnalysisRecvString2(ref strRecv);                                    
            return Result;
        }
        //解析recv缓存字符串匹配命令操作符
        private string AnalysisRecvString(ref string strRecv)
        {
            string result = "";
            try
            {
                string cmdtt = "";
                // Header and command are encoded on every call, so a new strOper takes effect on
                // the next parse.
                UtilConverter.ASCITOHex(strOper, out cmdtt);
                string strHeaderHex = "";
                UtilConverter.ASCITOHex(strRecvHeader, out strHeaderHex);

                int begin = strRecv.IndexOf(strHeaderHex);//返回包头在recv中的位置
                if (begin != -1)
                {
                    // IndexOf searches from the start of the buffer, so the first occurrence of
                    // the encoded command is used wherever it sits.
                    int cmdbegin = strRecv.IndexOf(cmdtt);//返回命令符在recv中的位置
                    if (cmdbegin != -1)
                    {
                        int end = strRecv.IndexOf(strTail, begin);//返回包尾在recv中的位置
                        if (end == -1)
                        {
                            result = "返回不正确：没有包尾";
                            // Bytes before the header are dropped and the rest waits for the next
                            // chunk to bring the tail.
                            strRecv = strRecv.Substring(begin);//去掉包头前无用的部分，包尾在下次收到的数据里
                        }
                        else
                        {
                            // The four characters before the tail are the checksum and the two
                            // before those are a separator outside the checked content, so the
                            // content runs from the command up to end - 6.
                            string checkNum_str = strRecv.Substring(end - 4, 4);
                            string checkContent = strRecv.Substring(cmdbegin, end - 4 - cmdbegin - 2);
                            string getCheckNum;
                            UtilConverter.GetCheckNum(checkContent, out getCheckNum);
                            if (getCheckNum == checkNum_str)
                            {
                                if (strOper == "00")
                                {
                                    result = GetResult_SetChannel(checkContent.Substring(4));
                                }
                                else if (strOper == "01")
                                {
                                    result = "返回正确";
                                    getreadInfo(strRecv.Substring(begin, end + 4 - begin), ref nCh, ref eMode
                                    , ref nTriggerMode
                                            , ref nSource
                                            , ref nPhaseMode
                                            , ref nfreqMode
                                            , ref ndisfreq
                                            , ref nPolar
                                            ,
                                            ref ninsourcefre
                                            , ref nLinePulseWidth
                                            , ref nFramePulseWidth
                                            , ref nlinenum
                                            , ref nlineperframe
                                            , ref nFirstFrameDelay
                                            , ref nLineDelay
                                            , ref nFrameDelay
                                        );
                                }
                                else if (strOper == "02")
                                {
                                    result = GetResult_Heart(checkContent.Substring(4));
                                }
                                else if ((strOper == "03") || (strOper == "04"))
                                {
                                    result = GetResult_Software(checkContent.Substring(4));
                                }
                                else if (strOper == "05")
                                {
                                    result = GetResult_Filter(checkContent.Substring(4));
                                }
                                // end + 4 moves past the four-character tail, keeping anything
                                // after it for the next call.
                                strRecv = strRecv.Substring(end + 4);//去掉指向recv中无用的部分
                            }
                            else
                            {
                                result = "返回不正确：校验码不正确";
                                strRecv = strRecv.Substring(begin + 2);
                                if (strRecv.Length < 8)
                                {
                                    return result;
                                }
                                // The recursion shrinks the buffer by at least the rejected header
                                // each level and stops below 8 characters or when no header
                                // remains.
                                string strNext = AnalysisRecvString(ref strRecv);//后面还有正确的帧时，返回它的结果
                                result = (strNext == "" || strNext.StartsWith("返回不正确")) ? result : strNext;
                            }
                        }
                    }
                    else
                    {
                        result = "返回不正确 命令符不正确";
                        strRecv = strRecv.Substring(begin + 2);
                        if (strRecv.Length < 8)
                        {
                            return result;
                        }
                        string strNext = AnalysisRecvString(ref strRecv);//后面还有正确的帧时，返回它的结果
                        result = (strNext == "" || strNext.StartsWith("返回不正确")) ? result : strNext;
                    }
                }
                else
                {
                    result = "返回不正确：没有包头";
                    // Without a header nothing in the buffer can start a frame, so all of it is
                    // discarded.
                    strRecv = "";//没有包头的数据无用
                }

            }
            catch (Exception)
            {
                strRecv = "";//帧不完整，丢掉
            }
            return result;
        }
        /// <summary>
        /// Main parser. Expected hex layout: header (2), command (4), payload, separator (2),
        /// checksum (4), tail. Example with the header at 0 and a 4-character payload: the tail
        /// starts at 16, the checksum is read from 12–15, and the checked content is the 8
        /// characters from 2 to 9, command plus payload.
        /// </summary>
        private string AnalysisRecvString2(ref string strRecv)
        {
            string result = "";
            try
            {
                string strHeaderHex = "";
                UtilConverter.ASCITOHex(strRecvHeader, out strHeaderHex);

                int begin = strRecv.IndexOf(strHeaderHex);//返回包头在recv中的位置
                if (begin != -1)
                {
                    // The tail is searched only from the header on, so a stray tail earlier in the
                    // buffer is ignored.
                    int end = strRecv.IndexOf(strTail, begin);//返回包尾在recv中的位置
                    if (end != -1)
                    {
                        string cmdtt = "";
                        // The command is read straight after the header; if fewer than four
                        // characters follow, Substring throws and the catch clears the buffer.
                        string cmdresponse = strRecv.Substring(begin + 2, 4);
                        UtilConverter.ASCITOHex(strOper, out cmdtt);
                        if (cmdtt == cmdresponse)
                        {
                            string checkNum_str = strRecv.Substring(end - 4, 4);
                            // Length end - 6 - begin - 2 cuts off separator and checksum; a tail
                            // fewer than 8 characters after the header makes it negative,
                            // Substring throws, and the catch drops the buffer.
                            string checkContent = strRecv.Substring(begin + 2, end - 6 - begin - 2);
                            string getCheckNum;
                            UtilConverter.GetCheckNum(checkContent, out getCheckNum);
                            if (getCheckNum == checkNum_str)
                            {
                                // checkContent.Substring(4) strips the command so helpers see only
                                // the payload; a strOper outside 00–05 leaves result empty but the
                                // frame is still consumed below.
                                if (strOper == "00")
                                {
                                    result = GetResult_SetChannel(checkContent.Substring(4));
                                }
                                else if (strOper == "01")
                                {
                                    result = "返回正确";
                                    // The whole frame from header through tail is passed because
                                    // getreadInfo reads fields at fixed offsets from the header;
                                    // its true/false return is not checked, so this branch reports
                                    // success whenever the checksum matched.
                                    getreadInfo(strRecv.Substring(begin, end + 4 - begin), ref nCh, ref eMode
                                    , ref nTriggerMode
                                            , ref nSource
                                            , ref nPhaseMode
                                            , ref nfreqMode
                                            , ref ndisfreq
                                            , ref nPolar
                                            ,
                                            ref ninsourcefre
                                            , ref nLinePulseWidth
                                            , ref nFramePulseWidth
                                            , ref nlinenum
                                            , ref nlineperframe
                                            , ref nFirstFrameDelay
                                            , ref nLineDelay
                                            , ref nFrameDelay
                                        );
                                }
                                else if (strOper == "02")
                                {
                                    result = GetResult_Heart(checkContent.Substring(4));
                                }
                                else if ((strOper == "03") || (strOper == "04"))
                                {
                                    result = GetResult_Software(checkContent.Substring(4));
                                }
                                else if (strOper == "05")
                                {
                                    result = GetResult_Filter(checkContent.Substring(4));
                                }
                                strRecv = strRecv.Substring(end + 4);//去掉指向recv中无用的部分
                            }
                            else
                            {
                                result = "返回不正确：校验码不正确";
                                // Removing only the two header characters lets the retry find a
                                // later header in the same buffer.
                                strRecv = strRecv.Substring(begin + 2);
                                // With fewer than 8 characters left, no retry is made and the
                                // remainder is kept for the next chunk.
                                if (strRecv.Length < 8)
                                {
                                    return result;
                                }
                                string strNext = AnalysisRecvString(ref strRecv);//后面还有正确的帧时，返回它的结果
                                // A retry's result replaces this error only when it is a real
                                // message; an empty string or another text starting with the error
                                // prefix keeps this frame's error.
                                result = (strNext == "" || strNext.StartsWith("返回不正确")) ? result : strNext;
                            }
                        }
                        else
                        {
                            result = "返回不正确：命令符有误";
                            strRecv = strRecv.Substring(begin + 2);
                            if (strRecv.Length < 8)
                            {
                                return result;
                            }
                            string strNext = AnalysisRecvString(ref strRecv);//后面还有正确的帧时，返回它的结果
                            result = (strNext == "" || strNext.StartsWith("返回不正确")) ? result : strNext;
                        }

                    }
                    else
                    {
                        result = "返回不正确：没有包尾";
                        // Everything from the header on is kept so the next chunk can complete the
                        // frame; bytes before it are discarded.
                        strRecv = strRecv.Substring(begin);//去掉包头前无用的部分，包尾在下次收到的数据里
                    }
                }
                else
                {
                    result = "返回不正确：没有包头";
                    strRecv = "";//没有包头的数据无用
                }

            }
            catch (Exception)
            {
                // Any exception empties the buffer and returns an empty string, which
                // RecvRightString passes on to the callback unchanged.
                strRecv = "";//帧不完整，丢掉
            }
            return result;
        }
        /// <summary>
        /// Reports success only when the decoded payload is exactly "0000"; every other value gives
        /// the failure text.
        /// </summary>
        private string GetResult_Filter(string strCheckContentIn)
        {
            string result = "失败";
            string temleft;
            UtilConverter.HexToASCII(ref strCheckContentIn, out temleft);
            if (temleft == "0000")
            {
                result = "配置成功";
            }
            return result;
        }
        /// <summary>
        /// Skips the first four payload characters and maps the decoded remainder: 00 success, 01
        /// incomplete command, 02 checksum failure, 04 EEPROM write failure; any other code, 03
        /// included, gives an empty string.
        /// </summary>
        private string GetResult_Software(string strCheckContentIn)
        {
            string result = "";
            string temleft;
            string strNumNoParity = strCheckContentIn.Substring(4);
            UtilConverter.HexToASCII(ref strNumNoParity, out temleft);
            switch (temleft)
            {
                case "00":
                    result = "配置成功";
                    break;
                case "01":
                    result = "命令不完整";
                    break;
                case "02":
                    result = "校验和失败";
                    break;
                case "04":
                    result = "写EEPROM失败";
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Any decoded payload other than "AAAA" gives an empty string, which the retry logic
        /// treats as no usable answer.
        /// </summary>
        private string GetResult_Heart(string strCheckContentIn)//返回OK表示正确：
        {
            string temleft;
            UtilConverter.HexToASCII(ref strCheckContentIn, out temleft);
            if (temleft == "AAAA")
            {
                return "OK-heart";
            }
            return "";
        }
        /// <summary>
        /// Same layout as GetResult_Software, with channel-setting codes 00–08 mapped to status
        /// texts and unknown codes giving an empty string.
        /// </summary>
        private string GetResult_SetChannel(string strCheckContentIn)
        {
            string result = "";
            string temleft;
            string strNumNoParity = strCheckContentIn.Substring(4);
            UtilConverter.HexToASCII(ref strNumNoParity, out temleft);
            switch (temleft)
            {
                case "00":
                    result = "配置成功";
                    break;
                case "01":
                    result = "命令不完整";
                    break;
                case "02":
                    result = "校验和失败";
                    break;
                case "03":
                    result = "通道号不对，大于";
                    break;
                case "04":
                    result = "通道开关不是5或A";
                    break;
                case "05":
                    result = "工作模式错误";
                    break;
                case "06":
                    result = "亮度控制有误";
                    break;
                case "07":
                    result = "PWM周期有误，小于20";
                    break;
                case "08":
                    result = "PWM脉宽小于周期";
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// XOR checksum over hex byte pairs, used by RecvRightString_SystemParm. Example: "303132"
        /// gives 0x30 ^ 0x31 ^ 0x32 = 0x33, written "33". Empty input gives "00"; odd length or
        /// non-hex text throws inside and yields an empty string, which cannot equal the received
        /// checksum because the length check guarantees at least two characters there.
        /// </summary>
        private void GetCheckNum2(string checkNum, out string CheckNum)
        {
            try
            {
                List<string> arrayStr = new List<string>();
                for (int i = 0; i < checkNum.Length; i += 2)
                {
                    arrayStr.Add(checkNum.Substring(i, 2));
                }
                int result = 0;

                for (int i = 0; i < arrayStr.Count; i++)
                {
                    result = result ^ Convert.ToInt32(arrayStr[i], 16);
                }
                CheckNum = result.ToString("X2");
            }
            catch (Exception)
            {
                CheckNum = "";
            }
        }
        /// <summary>
        /// 二进制字符串转为十六进制字符串，左补零
        /// </summary>
        /// <param name="b"></param>
        /// <param name="resLength"></param>
        /// <returns></returns>
        private string Binary2Hex(string b, int resLength)
        {
            string t = string.Format("{0:X}", Convert.ToInt32(b, 2));
            return t.PadLeft(resLength, '0');//左补零

        }
        /// <summary>
        /// 解析系统参数配置是的返回
        /// </summary>
        /// <param name="strRecv"></param>
        /// <returns></returns>
        internal string RecvRightString_SystemParm(string strRecv)
        {
            string result = "";
            try
            {
                if (strRecv.Length < 12)
                {
                    return result;
                }

                string cmdtt = "";
                UtilConverter.ASCITOHex(strOper, out cmdtt);
                string strHeaderHex = "";
                UtilConverter.ASCITOHex(strRecvHeader, out strHeaderHex);
                int begin = strRecv.IndexOf(strHeaderHex);//返回包头在recv中的位置
                if (begin != -1)
                {
                    int cmdbegin = strRecv.IndexOf(cmdtt);//返回命令符在recv中的位置
                    if (cmdbegin != -1)
                    {
                        string strLengthField = strRecv.Substring(begin + 2, 4);
                        string d1 = strLengthField.Substring(0, 2);
                        string d2 = strLengthField.Substring(2, 2);
                        string strLength = d2 + d1;
                        // A non-hex length field throws here and ends in the catch with an empty
                        // result.
                        int N = Convert.ToInt32(strLength, 16) * 2;//N中是数据区加上dd的长度
                        // Rejects a reply that is shorter than the header, length field and N
                        // characters need.
                        if (begin + N + 2 + 4 > strRecv.Length)
                        {
                            return "返回不正确 长度不够"; ;

                        }
                        string checkContent = strRecv.Substring(begin + 2 + 4, N - 2);
                        string getCheckNum;
                        GetCheckNum2(checkContent, out getCheckNum);
                        // Substring without a length takes everything after the data, so the
                        // checksum matches only when the reply ends right after it.
                        if (getCheckNum == strRecv.Substring(begin + N + 4))
                        {
                            string eff = strRecv.Substring(begin + N + 2 + 4 - 4, 2);
                            // Status byte 01 gives "OK-" plus strOper, 00 gives "Error-" plus
                            // strOper, and any other value leaves the result empty.
                            if (eff == "00")
                            {
                                result = string.Format("Error-{0}", strOper);
                            }
                            else if (eff == "01")
                            {
                                result = string.Format("OK-{0}", strOper);
                            }
                            // This method works on its parameter, not the strRecv field, so
                            // nothing it trims here is kept between calls.
                            strRecv = "";
                        }
                        else
                        {
                            result = "返回不正确 校验错误";

                        }
                    }
                    else
                    {
                        result = "返回不正确 命令符不正确";
                        strRecv = strRecv.Substring(begin + 2);
                        if (strRecv.Length < 8)
                        {
                            return result;
                        }
                        // The retry runs on the local copy with the other frame format and its
                        // return value is not used, so the command-mismatch text is what gets
                        // returned.
                        AnalysisRecvString(ref strRecv);
                    }

                }
                else
                {
                    result = "返回不正确：没有包头";

                }

            }
            catch (Exception)
            {
            }
            return result;
        }
        #region 
        /// <summary>
        /// Overwritten on every chunk, so it shows only the latest read, not the accumulated
        /// buffer.
        /// </summary>
        internal String strRecvShow = "";//用于显示接收到的数据
        /// <summary>
        /// nCh through nFrameDelay are the read-back values; the 01 branch of both parsers passes
        /// them by ref to getreadInfo, which overwrites them in place.
        /// </summary>
        internal int nCh = 0;
        internal eTriggerMode eMode=eTriggerMode.TrigPulse;
        internal int nTriggerMode=0;
        internal int nSource=0;
        internal int nPhaseMode=0;
        internal int nfreqMode=0;
        internal int ndisfreq=0;
        internal int nPolar=0;
        internal int ninsourcefre=0;
        internal int nLinePulseWidth=0;
        internal int nFramePulseWidth=0;
        internal int nlinenum=0;
        internal int nlineperframe=0;
        internal int nFirstFrameDelay=0;
        internal int nLineDelay=0;
        internal int nFrameDelay=0;
        /// <summary>
        /// Receives the channel text and trigger mode of the last successful read; the other values
        /// go only to the int fields above.
        /// </summary>
        internal _stuTriggerParm stuTriggerParmRead ;
        /// <summary>
        /// Decodes the reply to command 01. The ref parameters share names with the fields and, as
        /// the parsers call it, are those fields, so each assignment changes class state directly.
        /// Returns false on a checksum mismatch, an empty channel or any exception; since fields
        /// are written in sequence, a failure partway leaves the earlier ones already updated.
        /// </summary>
        public bool getreadInfo(string str,
            ref int nCh,
            ref eTriggerMode eMode,
            ref int nTriggerMode
            , ref int nSource
            , ref int nPhaseMode
            , ref int nfreqMode
            , ref int ndisfreq
            , ref int nPolar
            ,
            ref int ninsourcefre
            , ref int nLinePulseWidth
            , ref int nFramePulseWidth
            , ref int nlinenum
            , ref int nlineperframe
            , ref int nFirstFrameDelay
            , ref int nLineDelay
            , ref int nFrameDelay
            )
        {
            try
            {
                // Each slice starts where the previous one ends (2+4=6, 6+4=10, … 106+4=110); the
                // field order matches DataSource.ToOrderString and each numeric width is twice the
                // IntToHex width used there, e.g. 16 here for its 8-digit line count. Characters
                // 110–111 are skipped and the checksum is read from 112.
                string cmd_str = UtilConverter.DivisonStr(str, 2, 4);
                string Ch_str = UtilConverter.DivisonStr(str, 6, 4);
                string RuleMode_str = UtilConverter.DivisonStr(str, 10, 2);
                string TriggerMode_str = UtilConverter.DivisonStr(str, 12, 2);
                string Source_str = UtilConverter.DivisonStr(str, 14, 2);
                string PhaseMode_Str = UtilConverter.DivisonStr(str, 16, 2);
                string FreqMode_str = UtilConverter.DivisonStr(str, 18, 2);
                string dis_str = UtilConverter.DivisonStr(str, 20, 8);
                string Sourcepolar_str = UtilConverter.DivisonStr(str, 28, 2);
                string sourcefre_str = UtilConverter.DivisonStr(str, 30, 12);
                string LinePulseWidth_str = UtilConverter.DivisonStr(str, 42, 8);
                string FramePulseWidth_str = UtilConverter.DivisonStr(str, 50, 8);
                string linenum_str = UtilConverter.DivisonStr(str, 58, 16);
                string lineperframe_str = UtilConverter.DivisonStr(str, 74, 16);
                string firstframedelay_str = UtilConverter.DivisonStr(str, 90, 12);
                string linedelay_str = UtilConverter.DivisonStr(str, 102, 4);
                string framedelay_str = UtilConverter.DivisonStr(str, 106, 4);

                string CheckNum_str = UtilConverter.DivisonStr(str, 112, 4);
                // The checksum is verified again over the command through the frame delay, the
                // same span AnalysisRecvString2 already checked.
                string checkcontent_str = cmd_str + Ch_str + RuleMode_str + TriggerMode_str + Source_str + PhaseMode_Str + FreqMode_str + dis_str + Sourcepolar_str
                            + sourcefre_str + LinePulseWidth_str + FramePulseWidth_str + linenum_str + lineperframe_str + firstframedelay_str
                            + linedelay_str + framedelay_str;
                string checkjieguo;
                UtilConverter.GetCheckNum(checkcontent_str, out checkjieguo);
                if (checkjieguo.Equals(CheckNum_str))
                {
                    string ChNum_hexchannel;
                    UtilConverter.HexToASCII(ref Ch_str, out ChNum_hexchannel);
                    if (ChNum_hexchannel != "")
                    {
                        // Only 01–04 set nCh; any other non-empty channel leaves nCh unchanged,
                        // yet parsing continues and strCh still records the text.
                        switch (ChNum_hexchannel)
                        {
                            case "01":
                                nCh =1;
                                break;
                            case "02":
                                nCh =2;
                                break;
                            case "03":
                                nCh =3;
                                break;
                            case "04":
                                nCh =4;
                                break;
                        }
                        stuTriggerParmRead.strCh = ChNum_hexchannel;

                        string SendMode;
                        UtilConverter.HexToASCII(ref RuleMode_str, out SendMode);
                        // The flag fields use A and 5 as their two states: A gives 1 (or
                        // TrigPulse), 5 gives 0 (or TrigLevel), and any other value leaves the
                        // previous setting untouched.
                        if (SendMode.Equals("A"))
                        {
                            eMode = eTriggerMode.TrigPulse;
                            stuTriggerParmRead.eMode = eTriggerMode.TrigPulse;
                        }
                        else if (SendMode.Equals("5"))
                        {
                            eMode = eTriggerMode.TrigLevel;
                            stuTriggerParmRead.eMode = eTriggerMode.TrigLevel;
                        }

                        string TrigerMode;
                        UtilConverter.HexToASCII(ref TriggerMode_str, out TrigerMode);
                        if (TrigerMode.Equals("A"))
                        {
                            nTriggerMode = 1;
                        }
                        else if (TrigerMode.Equals("5"))
                        {
                            nTriggerMode = 0;
                        }
                        string Sourcelevel;
                        UtilConverter.HexToASCII(ref Source_str, out Sourcelevel);
                        if (Sourcelevel.Equals("A"))
                        {
                            nSource = 1;
                        }
                        else if (Sourcelevel.Equals("5"))
                        {
                            nSource = 0;
                        }
                        string PhaseMode;
                        UtilConverter.HexToASCII(ref PhaseMode_Str, out PhaseMode);
                        if (PhaseMode.Equals("A"))
                        {
                            nPhaseMode = 1;
                        }
                        else if (PhaseMode.Equals("5"))
                        {
                            nPhaseMode = 0;
                        }
                        string FreqMode;
                        UtilConverter.HexToASCII(ref FreqMode_str, out FreqMode);
                        if (FreqMode.Equals("A"))
                        {
                            nfreqMode = 1;
                        }
                        else if (FreqMode.Equals("5"))
                        {
                            nfreqMode = 0;
                        }
                        string disFreqStr;
                        UtilConverter.HexToASCII(ref dis_str, out disFreqStr);
                        // Numeric fields are parsed as base 16; non-hex text or a value above
                        // int.MaxValue throws, returning false with the fields set so far already
                        // changed.
                        ndisfreq = Convert.ToInt32(disFreqStr, 16);
                        string SourcePolar;
                        UtilConverter.HexToASCII(ref Sourcepolar_str, out SourcePolar);
                        if (SourcePolar.Equals("A"))
                        {
                            nPolar = 1;
                        }
                        else if (SourcePolar.Equals("5"))
                        {
                            nPolar = 0;
                        }
                        string FreqSource;
                        UtilConverter.HexToASCII(ref sourcefre_str, out FreqSource);
                        ninsourcefre = Convert.ToInt32(FreqSource, 16);
                        string LinePulseWidth;
                        UtilConverter.HexToASCII(ref LinePulseWidth_str, out LinePulseWidth);
                        nLinePulseWidth = Convert.ToInt32(LinePulseWidth, 16);
                        string FramePulseWidth;
                        UtilConverter.HexToASCII(ref FramePulseWidth_str, out FramePulseWidth);
                        nFramePulseWidth = Convert.ToInt32(FramePulseWidth, 16);
                        string LineNum;
                        UtilConverter.HexToASCII(ref linenum_str, out LineNum);
                        nlinenum = Convert.ToInt32(LineNum, 16);
                        string FrameNum;
                        UtilConverter.HexToASCII(ref lineperframe_str, out FrameNum);
                        nlineperframe = Convert.ToInt32(FrameNum, 16);
                        string FirstFrameDelay;
                        UtilConverter.HexToASCII(ref firstframedelay_str, out FirstFrameDelay);
                        nFirstFrameDelay = Convert.ToInt32(FirstFrameDelay, 16);
                        string lineDelay;
                        UtilConverter.HexToASCII(ref linedelay_str, out lineDelay);
                        nLineDelay = Convert.ToInt32(lineDelay, 16);
                        string FrameDelay;
                        UtilConverter.HexToASCII(ref framedelay_str, out FrameDelay);
                        nFrameDelay = Convert.ToInt32(FrameDelay, 16);
                        // The static read flag in DataSource is cleared only after every field has
                        // parsed.
                        DataSource.isRead = false;

                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            { 
            return false;
            }
            return true;
        }
        #endregion
    }
}
