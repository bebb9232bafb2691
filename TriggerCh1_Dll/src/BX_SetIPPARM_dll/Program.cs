/*
 * Holds process-wide static settings, buffers and flags in one class with no methods. Of these,
 * BX_TCPIP.getHexData uses TempStr and TempByte as scratch space for every hex-to-byte conversion,
 * so two sends running at once share them.
 */
namespace TriggerCh1_Dll_Space
{
    internal class Program
    {         
        public static string IpPlc = string.Empty;
        public static string Port = string.Empty;
        public static string Header = string.Empty;
        public static string Data = string.Empty;
        public static string CheckMode = string.Empty;
        public static byte[] imbuffer = new byte[300];
        public static byte[] ombuffer = new byte[300];
        public static int CheckNum = 0;
        public static string EndByte;
        public static int EndByteSg = 0;
        public static string Send;
        public static int count = 0;
        public static byte[] TempByte = new byte[300];
        public static string TempStr;
        public static string Mac;
        public static string Licenses;
        public static bool IsReg = false;
        public static bool Runable=false;
        public static string OutDate="2013-12-31";
    }
}
