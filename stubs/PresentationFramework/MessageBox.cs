// 替身：Mono 下代替 PresentationFramework 的 System.Windows.MessageBox（版本 4.0.0.0，不签名）。
// 只含 Class_UDPServer 用到的 MessageBox.Show(string)，用 WinForms 的 MessageBox 显示。
// 只放在测试和示例的 .exe 旁边；WPF 程序用真正的 PresentationFramework。
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            System.Windows.Forms.MessageBox.Show(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
