/*
 * Holds one static read flag, separate from DataSource.isRead.
 */
namespace TriggerCh1_Dll_Space
{
    internal class Flag
    {
        public static bool isRead = false;
    }
}
