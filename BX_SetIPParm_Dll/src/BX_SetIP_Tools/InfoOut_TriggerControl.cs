/*
 * Appends text records to one log file. An empty strFile means init was not called or failed, and
 * every write is then skipped.
 */
using System.IO;

namespace BX_SetIP_Tools
{
    /// <summary>
    /// 通讯记录输出到文件
    /// </summary>
    class InfoOut_TriggerControl
    {
        private string strFile = "";
        private object oLock = new object();

        /// <summary>
        /// 初始化：创建文件夹，bNew 为 true 时清空原文件
        /// </summary>
        internal void InitInfoOut_TriggerControl(string strPath, string strFileName, bool bNew)
        {
            try
            {
                Directory.CreateDirectory(strPath);
                // strPath is joined as it stands, so it needs a trailing separator: "log\" +
                // "a.txt" gives "log\a.txt", but "log" + "a.txt" gives "loga.txt".
                strFile = strPath + strFileName;
                if (bNew)
                {
                    File.WriteAllText(strFile, "");
                }
            }
            catch
            {
                strFile = "";
            }
        }

        /// <summary>
        /// 写入一条记录，不加时间
        /// </summary>
        internal void putoutCommInfo_NoTime(string strInfo)
        {
            if (strFile == "")
            {
                return;
            }
            // The lock keeps appends from several threads apart. An IO error is dropped together
            // with its record.
            lock (oLock)
            {
                try
                {
                    File.AppendAllText(strFile, strInfo);
                }
                catch
                {
                }
            }
        }
    }
}
