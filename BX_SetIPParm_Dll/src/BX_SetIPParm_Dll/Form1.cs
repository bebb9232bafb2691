/*
 * Lets the user search for modules, list each reply, and read or write the IP and port of the
 * selected one through a Class_dll instance. Results come back through two delegates on
 * dll.cls_UDPServer. The constructor subscribes them, and they move the work onto the form's
 * thread with BeginInvoke. Closing the form calls UDPUnConnect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace BX_SetIPParm_Dll_space
{
    /// <summary>
    /// IP参数设置对话框：搜索局域网内的模块，读取、设置选中模块的IP和端口
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Field initializers run before this body, so dll and list_IPBlock already exist when the
        /// handlers are subscribed. Each caption is looked up by its Chinese key in resManagerA.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            this.Text = BX_SetIPParm_Dll.resManagerA.GetString("IP参数设置");
            columnHeader_IP.Text = BX_SetIPParm_Dll.resManagerA.GetString("IP地址");
            columnHeader_Port.Text = BX_SetIPParm_Dll.resManagerA.GetString("端口");
            columnHeader_Mac.Text = BX_SetIPParm_Dll.resManagerA.GetString("MAC地址");
            label_IP.Text = BX_SetIPParm_Dll.resManagerA.GetString("IP地址");
            label_Port.Text = BX_SetIPParm_Dll.resManagerA.GetString("端口");
            btn_Find.Text = BX_SetIPParm_Dll.resManagerA.GetString("搜索");
            btn_Read.Text = BX_SetIPParm_Dll.resManagerA.GetString("读取");
            btn_Set.Text = BX_SetIPParm_Dll.resManagerA.GetString("设置");

            dll.cls_UDPServer.delegateRecvfromUDPClient += new DelegateRecvfromUDPClient(delegateRecvfromUDPClient);
            dll.cls_UDPServer.delegateFindAll += new DelegateFindAll(delegateFindAll);
        }

        /// <summary>
        /// Clears the IPBlock list and the rows together. The two must keep the same length and
        /// order, because a selected row index is used to index list_IPBlock.
        /// </summary>
        internal void clearParam()
        {
            list_IPBlock.Clear();
            listView_IP.Items.Clear();
            textBox_IP.Text = "";
            textBox_Port.Text = "";
        }

        private void btn_Find_Click(object sender, EventArgs e)
        {
            clearParam();
            // The button stays disabled until delegateFindAll enables it again.
            btn_Find.Enabled = false;
            dll.FindAllClient();
        }

        private void btn_Read_Click(object sender, EventArgs e)
        {
            // With no row selected nothing is sent. MultiSelect is off, so index 0 is the only
            // selection. The answer arrives later through delegateRecvfromUDPClient with type 1.
            if (listView_IP.SelectedIndices.Count == 0)
            {
                return;
            }
            dll.ReadParm(list_IPBlock[listView_IP.SelectedIndices[0]]);
        }

        private void btn_Set_Click(object sender, EventArgs e)
        {
            if (listView_IP.SelectedIndices.Count == 0)
            {
                return;
            }
            IPAddress newIP;
            if (!IPAddress.TryParse(textBox_IP.Text, out newIP))
            {
                MessageBox.Show(BX_SetIPParm_Dll.resManagerA.GetString("无效的IP地址"));
                return;
            }
            ushort newPort;
            // The port must parse as 0 to 65535, so "70000" or "-1" shows the port message and
            // nothing is sent.
            if (!ushort.TryParse(textBox_Port.Text, out newPort))
            {
                MessageBox.Show(BX_SetIPParm_Dll.resManagerA.GetString("无效的端口号"));
                return;
            }
            dll.setIP_new1(newIP, newPort, list_IPBlock[listView_IP.SelectedIndices[0]]);
        }

        //接收在socket线程，交给窗体线程
        private void delegateRecvfromUDPClient(List<IPBlock> list_ipBlockIn, int ntypeIn)
        {
            this.BeginInvoke(new Action(
                delegate
                {
                    if (ntypeIn == 0)//模块列表
                    {
                        foreach (IPBlock ipBlock in list_ipBlockIn)
                        {
                            // Rows are appended in the same order as list_IPBlock, which keeps row
                            // indices aligned. Type 1 uses only the first entry, and any other
                            // type is ignored here.
                            list_IPBlock.Add(ipBlock);
                            listView_IP.Items.Add(new ListViewItem(new string[] { ipBlock.IP_Address, ipBlock.Port_Address, ipBlock.Mac_Address }));
                        }
                    }
                    else if (ntypeIn == 1)//读取的参数
                    {
                        textBox_IP.Text = list_ipBlockIn[0].IP_Address;
                        textBox_Port.Text = list_ipBlockIn[0].Port_Address;
                    }
                }
                ));
        }

        private void delegateFindAll()
        {
            this.BeginInvoke(new Action(
                delegate
                {
                    btn_Find.Enabled = true;
                }
                ));
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            dll.UDPUnConnect();
        }

        private Class_dll dll = new Class_dll();
        private List<IPBlock> list_IPBlock = new List<IPBlock>();
    }
}
