/*
 * Offers serial-port settings from fixed lists and preselects the current values through InitPort.
 * On OK it passes the four selections to the main window's setPortParam, then closes.
 */
using System.Windows;

namespace TriggerCh1_Space
{
    /// <summary>
    /// 串口参数设置窗口
    /// </summary>
    public partial class WndPort : Window
    {
        public WndPort()
        {
            InitializeComponent();
            comboBox_Baud.ItemsSource = new string[] { "9600", "19200", "38400", "57600", "115200" };
            comboBox_StopBit.ItemsSource = new string[] { "1", "1.5", "2" };
            comboBox_CheckBit.ItemsSource = new string[] { "None", "Even", "Odd", "Mark", "Space" };
            comboBox_DataBit.ItemsSource = new string[] { "5", "6", "7", "8" };
        }

        /// <summary>
        /// 显示当前的串口参数
        /// </summary>
        public void InitPort(string bauValue, string stopBit, string checkBit, string dataBit)
        {
            // Items are matched by string value, so a value that is not in the list, such as
            // "4800", leaves that box unselected.
            comboBox_Baud.SelectedItem = bauValue;
            comboBox_StopBit.SelectedItem = stopBit;
            comboBox_CheckBit.SelectedItem = checkBit;
            comboBox_DataBit.SelectedItem = dataBit;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).setPortParam((string)comboBox_Baud.SelectedItem, (string)comboBox_StopBit.SelectedItem,
                (string)comboBox_CheckBit.SelectedItem, (string)comboBox_DataBit.SelectedItem, sender, e);
            this.Close();
        }
    }
}
