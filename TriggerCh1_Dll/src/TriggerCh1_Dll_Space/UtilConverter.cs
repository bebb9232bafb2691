/*
 * Static helpers that convert between decimal, hex, binary and character text; SerialPortUtils
 * uses IntToHex to render each received byte. Several helpers chain: ASCII2Int goes through
 * ASCITOHex, then HexStringToInt, which itself calls HexToASCII. GetCheckNum combines HexToASCII,
 * IntToHex and ASCITOHex. Error handling differs by method: some return "error", "", -1 or the
 * exception text, while others let the conversion exception escape.
 */
using System;
using System.Linq;
using System.Text;

namespace TriggerCh1_Dll_Space
{
    class UtilConverter
    {
        /// <summary>  
        /// 十进制转换成16进制,高位补0  
        /// </summary>  
        /// <param name="value">要转换的值</param>  
        /// <param name="length">期望字符串长度</param>  
        /// <returns>16进制字符串</returns>  
        public static string IntToHex(string value, int length)
        {
            try
            {
                // value is parsed as decimal text, written in uppercase hex, then left-padded with
                // zeros to length. "5" gives "05", "255" gives "FF", and "4096" gives "1000",
                // which is never trimmed to length. Any parse failure returns "error".
                int v = Convert.ToInt32(value);
                string result = string.Format("{0:X}", v);
                int len = result.Length;
                if (result.Length < length)
                {
                    for (int i = 0; i < length - len; i++)
                    {
                        result = "0" + result;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                return "error";
            }
        }

        /// <summary>
        /// ASCII字符转换为HEXString
        /// </summary>
        /// <param name="valueASC"></param>
        /// <param name="HexString"></param>
        public static void ASCITOHex(string valueASC, out string HexString)
        {
            // Encoding.Default depends on the platform, so non-ASCII characters may give different
            // bytes. Each byte is written as lowercase hex with no padding: "A1" gives "4131", but
            // a tab (0x09) gives the single digit "9".
            byte[] strByte = Encoding.Default.GetBytes(valueASC);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in strByte)
            {
                sb.Append(b.ToString("x"));
            }
            HexString = sb.ToString().Trim();
        }

        /// <summary>
        /// ASC码转换成
        /// </summary>
        /// <param name="ASCIIStr">ASC码16进制字符串</param>
        /// <param name="intValue">转换为的10进制数字</param>
        public static void ASCII2Int(string ASCIIStr,out int intValue )
        {
            // The text is hex-encoded and then decoded back, so the net effect is int.Parse of the
            // original text. "123" gives 123, empty text gives -1, and non-digit text makes
            // int.Parse throw.
            intValue = -1;
            string strHex = "";
            ASCITOHex(ASCIIStr, out strHex);
            if (strHex!="")
            {
                intValue = HexStringToInt(strHex);
            }
        }

        public static string DivisonStr(string strData, int start, int end)
        {
            // end is passed as the length, not an end index: ("ABCDEF", 1, 3) gives "BCD".
            string result = strData.Substring(start, end);
            return result;
        }
        /// <summary>
        /// 16进制的字符串转为10进制
        /// </summary>
        /// <param name="hexString">16进制得字符串</param>
        /// <returns></returns>
        public static int HexStringToInt(string hexString)
        {
            // Pairs are decoded to characters, which are then parsed as decimal: "3132" decodes to
            // "12" and returns 12. Invalid hex or empty input returns -1, and decoded text that is
            // not a number throws.
            string strHex = "";//要转换的字符串
            HexToASCII(ref hexString, out strHex);
            if (strHex != "")
            {
                int nnchar = int.Parse(strHex);
                return nnchar;
            }
            else
                return -1;
        }

        /// <summary>
        /// 长度变成一个字节
        /// </summary>
        /// <param name="checkNum">要计算的内容异或的值</param>
        /// <param name="check">异或的结果</param>
        public static void GetCheckNum(string checkNum, out string check)
        {
            // XORs the character codes of the decoded text, then encodes the result twice: first
            // as two hex digits, then as the hex of those digits' characters. For example, "3132"
            // decodes to "12", 0x31 ^ 0x32 = 3, IntToHex gives "03" and ASCITOHex gives "3033".
            // Any exception yields "".
            check = "";
            try
            {
                string checkStr = "";
                //将16进制的字符串转为10进制的数字
                HexToASCII(ref checkNum, out checkStr);
                int checkInt = 0;

                for (int i = 0; i < checkStr.Length; i++)
                {
                    //获取当前char
                    char charA = checkStr[i];
                    checkInt ^= charA;
                }
                string strA = "";
                // The leading zero only changes the text; IntToHex parses it back to the same
                // number.
                if (checkInt < 10)
                {
                    strA = "0" + checkInt;
                }
                else
                {
                    strA = checkInt.ToString();
                }

                string strA2 = "";
                strA2 = IntToHex(strA, 2);
                ASCITOHex(strA2, out check);
            }
            catch (Exception ex)
            {
                check = "";
            }
        }
        /// <summary>  
        /// 16进制转string  
        /// </summary>  
        /// <param name="str">要转换的字符串，16进制形式的字符串</param>  
        /// <param name="ASCII">转换出来的字符串</param>  
        public static void HexToASCII(ref string str,out string ASCII)
        {
            try
            {
                string str1 = "";//str的字符部分
                // An odd length makes the last Substring throw, and a bad pair is caught too, so
                // the whole result becomes "" rather than a partial string. "4142" gives "AB", and
                // "00" pairs are removed from the result.
                for (int i = 0; i < str.Length; i += 2)
                {
                    string ss = str.Substring(i, 2);//i字符
                    string nnchar = Convert.ToChar(Int32.Parse(ss, System.Globalization.NumberStyles.HexNumber)).ToString();
                    str1 += nnchar;
                }
                ASCII = str1.Replace("\0", "");
            }
            catch (Exception ex)
            {
                ASCII = "";
            }
        }
        /// <summary>
        /// 10进制转ACSII字符对应的字符串
        /// </summary>
        /// <param name="value">10进制</param>
        /// <param name="str">返回的字符串</param>
        public static void Int2ASCII(int value, out string str)
        {
            str = "";
            // The value is cast straight to a char code: 65 gives "A".
            Char a = (char)value;
            str = a.ToString();
        }
        /// <summary>
        /// 转换成字节并且生成数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] strToToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // An odd count is padded on the right, so "ABC" becomes the bytes 0xAB, 0xC0.
            // Convert.ToByte throws on non-hex pairs.
            if ((hexString.Length % 2) != 0)
                hexString += "0";
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return bytes;
        }
        /// <summary>
        /// 2制字符串转16进制
        /// </summary>
        /// <param name="BindyString">要转换的2进制字符串</param>
        /// <returns></returns>
        public static void Bindery2HexString(string BindyString, out string HexString)
        {
            HexString = "";
            // "1010" gives "a", in lowercase with no padding. Invalid binary text throws.
            HexString = string.Format("{0:x}", Convert.ToInt32(BindyString, 2));
        }
        /// <summary>
        /// 2进字符串换成16字符数字
        /// </summary>
        /// <param name="BindyString"></param>
        /// <param name="intValue"></param>
        public static void Bindy2Int(string BindyString, out int intValue)
        {
            intValue = -1;
            // "1010" gives 10. Invalid binary text throws, so the -1 above is never returned.
            intValue = Convert.ToInt32(BindyString, 2);
        }
        /// <summary>
        /// 将string 转为ASCII码
        /// </summary>
        /// <param name="str"></param>
        /// <param name="ASCII"></param>
        public static void Sting2ASCII(string str, out string ASCII)
        {
            ASCII = "";
            string cmd;
            string stringAll = "";
            for (int i = 0; i < str.Length; i++)
            {
                ASCITOHex(str[i].ToString(), out cmd);
                stringAll += cmd;
            }
            // Each character is hex-encoded, then "30", the code of '0', is prefixed until there
            // are 8 hex digits: "12" gives "3132", two pads, and "30303132". Text of 4 or more
            // characters gets no padding, and an odd digit count rounds the pad count down.
            int stringPadding = (8 - stringAll.Length) / 2;
            for (int i = 0; i < stringPadding; i++)
            {
                stringAll = "30" + stringAll;
            }
            ASCII = stringAll;
        }
        /// <summary>
        /// 将十进制转换成二进制字符串，然后左侧补0直到长度为nResLength
        /// </summary>
        /// <param name="nDec"></param>
        /// <param name="nResLength"></param>
        internal static string Decimal2Bin(int nDec, int nResLength)
        {
            string str = "";
            //这里调用了库函数
            str = Convert.ToString(nDec, 2);
            // (5, 8) gives "00000101". Negative numbers come out as 32 two's-complement bits.
            return str.PadLeft(nResLength, '0');
        }
        /// <summary>
        /// 将16进制的字符串转换成2进制
        /// </summary>
        /// <param name="strHexIn"></param>
        /// <returns></returns>
        public static string Hex2Binary(string strHexIn)
        {
            try
            {
                // "0F" gives "1111", with no leading zeros. On failure the exception text is
                // returned instead of throwing, so callers must tell it apart from a binary
                // result.
                int nHex = Convert.ToInt32(strHexIn, 16);//转化为10进制
                string strBinary = Convert.ToString(nHex, 2);
                return strBinary;
            }
            catch (Exception	ex)
            {
                string	strError = string.Format("{0}", ex.ToString());
                return strError;
            }
        }
    }
}
