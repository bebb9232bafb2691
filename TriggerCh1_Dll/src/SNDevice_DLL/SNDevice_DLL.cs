/*
 * Builds the read-version and read-SN commands through DataSource.ToOrderRead with an empty
 * channel, and parses a board reply given as hex text back into a _stuReturnRes.
 */
using System;
using System.Collections.Generic;
using BX_struct_space;
using TriggerCh1_Dll_Space;

namespace SNDevice_DLL_Space
{
    /// <summary>
    /// 读取板卡的固件版本和SN，帧格式与其它命令相同：
    /// "$" + 命令 + 数据 + "*" + 校验(UtilConverter.GetCheckNum) + 回车换行，以十六进制字符串收发。
    /// 命令 06：读固件版本，板卡回复 "$06" + 版本 + "*" + 校验 + 回车换行
    /// 命令 07：读SN，板卡回复 "$07" + SN + "*" + 校验 + 回车换行
    /// </summary>
    public class SNDevice_DLL
    {
        private const string strCmdVersion = "06";
        private const string strCmdSN = "07";

        public string getDeviceVersion()
        {
            return getOrder(strCmdVersion);
        }

        public string getSN()
        {
            return getOrder(strCmdSN);
        }

        /// <summary>
        /// 解析板卡返回的十六进制字符串，是版本或SN时填入 stuReturnRes
        /// </summary>
        public void getRecvInfo(ref string strRecv, ref _stuReturnRes stuReturnRes)
        {
            try
            {
                string strHeader;
                UtilConverter.ASCITOHex("$", out strHeader);
                int begin = strRecv.IndexOf(strHeader);//包头
                int end = strRecv.IndexOf("0D0A");//包尾
                // If either marker is missing, or the frame is so short that Substring throws into
                // the catch, stuReturnRes keeps whatever it held.
                if (begin == -1 || end == -1)
                {
                    return;
                }
                // Offsets count hex characters, two per byte. begin+2 skips "$", end-4 is the
                // start of the 4-character checksum, and end-6 also skips "*". For "$06" "1.0"
                // "*": "3036312E30" starts at 2, "2A" at 12, the checksum at 14 and "0D0A" at 18,
                // so the length is 18-6-0-2 = 10.
                string strContent = strRecv.Substring(begin + 2, end - 6 - begin - 2);//命令+数据
                string strCheck;
                UtilConverter.GetCheckNum(strContent, out strCheck);
                if (strCheck != strRecv.Substring(end - 4, 4))
                {
                    return;
                }
                // The first 4 hex characters are the two ASCII digits of the command, which are
                // compared as text with "06" and "07".
                string strCmdHex = strContent.Substring(0, 4);
                string strCmd;
                UtilConverter.HexToASCII(ref strCmdHex, out strCmd);
                string strDataHex = strContent.Substring(4);
                string strData;
                UtilConverter.HexToASCII(ref strDataHex, out strData);
                if (strCmd == strCmdVersion)
                {
                    stuReturnRes.eRead = eRead_DeviceSN.DeviceVersion;
                }
                else if (strCmd == strCmdSN)
                {
                    stuReturnRes.eRead = eRead_DeviceSN.SN;
                }
                else
                {
                    return;
                }
                stuReturnRes.list_oContent = new List<object>();
                stuReturnRes.list_oContent.Add(strData);
            }
            catch (Exception)
            {
            }
        }

        //与读命令同一格式，没有通道号
        private string getOrder(string strCmd)
        {
            string strNoChannel = "";
            string strOrder;
            DataSource.ToOrderRead(strCmd, ref strNoChannel, out strOrder);
            return strOrder;
        }
    }
}
