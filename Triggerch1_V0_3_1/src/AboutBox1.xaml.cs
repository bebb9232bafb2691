using System.Reflection;
using System.Windows;

namespace TriggerCh1_Space
{
    /// <summary>
    /// 关于：程序名和版本
    /// </summary>
    public partial class AboutBox1 : Window
    {
        public AboutBox1()
        {
            InitializeComponent();
            label_Version.Content = string.Format("版本 {0}", Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
