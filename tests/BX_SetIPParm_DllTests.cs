/*
 * Drives BX_SetIPParm_Dll and Form1 against the Ethernet module on the LAN that stubs/lan.sh
 * builds. It covers search, parameter read, address change, 35-byte search records, getRealIP's
 * return codes and the message language. The DLL reports results through
 * delegateRecvfromUDPClientOut, which the constructor points at list_IPBlock and nType. Each step
 * resets nType to -1, starts a request, then pumps with Lan.Pump until nType reaches that step's
 * value: 0 after a search, 1 after a parameter read, 2 after an acknowledged set. Form tests
 * instead click buttons and pump WinForms events until the controls fill.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using BX_SetIPParm_Dll_space;
using BX_struct_space;
using TriggerCh1_Dll_Space;
using Xunit;

namespace TriggerCh1.Tests
{
    /// <summary>
    /// BX_SetIPParm_Dll 在 stubs/lan.sh 的局域网里对以太网模块替身的搜索、读取、设置，以及 IP 检查和语言
    /// </summary>
    public class BX_SetIPParm_DllTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own DLL
        /// object and callback wiring.
        /// </summary>
        BX_SetIPParm_Dll dll = new BX_SetIPParm_Dll();
        List<IPBlock> list_IPBlock;
        /// <summary>
        /// Holds the last type the DLL reported; -1 means nothing has been reported since the
        /// current step began.
        /// </summary>
        int nType = -1;

        public BX_SetIPParm_DllTests()
        {
            dll.delegateRecvfromUDPClientOut = delegate (List<IPBlock> list, int ntype)
            {
                list_IPBlock = list;
                nType = ntype;
            };
        }

        IPBlock Find()
        {
            nType = -1;
            dll.FindAllIP();
            Assert.True(Lan.Pump(() => nType == 0), "no search result");
            // Picks the last block whose MAC, with spaces removed, equals BOARD_MAC with colons
            // removed and letters in upper case. This compares the list's spaced display form with
            // the colon form from the environment.
            return list_IPBlock.Last(b => b.Mac_Address.Replace(" ", "") == Lan.BOARD_MAC.Replace(":", "").ToUpper());
        }

        [Fact]
        public void FindAllIP_FindsModule()
        {
            IPBlock ipBlock = Find();
            Assert.Equal(Lan.BOARD_IP, ipBlock.IP_Address);
            Assert.Equal(Lan.BOARD_PORT.ToString(), ipBlock.Port_Address);
            Assert.Equal(Lan.PC_IP, ipBlock.IP_Address_Local.ToString());
        }

        [Fact]
        public void FindDeviceParm_ReadsIPAndPort()
        {
            IPBlock ipBlock = Find();
            nType = -1;
            dll.FindDeviceParm(ipBlock);
            Assert.True(Lan.Pump(() => nType == 1), "no parameters read");
            Assert.Equal(Lan.BOARD_IP, list_IPBlock[0].IP_Address);
            Assert.Equal(Lan.BOARD_PORT.ToString(), list_IPBlock[0].Port_Address);
        }

        void SetNewIP(IPBlock ipBlock, string strIP, int nPort)
        {
            nType = -1;
            // SetNewIP must return true, and the module must then acknowledge with nType 2 before
            // the pump times out.
            Assert.True(dll.SetNewIP(ipBlock, strIP, nPort));
            Assert.True(Lan.Pump(() => nType == 2), "set not acknowledged");
        }

        [Fact]
        public void SetNewIP_NextSearchShowsIt()
        {
            IPBlock ipBlock = Find();
            try
            {
                SetNewIP(ipBlock, "10.77.0.50", 2048);
                IPBlock ipBlockNew = Find();
                Assert.Equal("10.77.0.50", ipBlockNew.IP_Address);
                Assert.Equal("2048", ipBlockNew.Port_Address);
            }
            finally
            {
                // Puts the original address back so that later tests still find the module at
                // BOARD_IP and BOARD_PORT, even when an assert above failed.
                SetNewIP(ipBlock, Lan.BOARD_IP, Lan.BOARD_PORT);
            }
        }

        [Fact]
        public void Form1_FindThenRead()
        {
            Form1 frm = new Form1();
            frm.Show();
            try
            {
                ListView listView_IP = (ListView)frm.Controls.Find("listView_IP", true)[0];
                Control textBox_IP = frm.Controls.Find("textBox_IP", true)[0];
                Control textBox_Port = frm.Controls.Find("textBox_Port", true)[0];

                ((Button)frm.Controls.Find("btn_Find", true)[0]).PerformClick();
                // Calling DoEvents inside the predicate lets the form handle its own messages
                // while Lan.Pump runs the dispatcher.
                Assert.True(Lan.Pump(() => { Application.DoEvents(); return listView_IP.Items.Count > 0; }), "no module listed");
                ListViewItem item = listView_IP.Items[0];
                Assert.Equal(Lan.BOARD_IP, item.SubItems[0].Text);
                Assert.Equal(Lan.BOARD_PORT.ToString(), item.SubItems[1].Text);
                // The columns are IP, port, then the MAC shown with spaces between bytes.
                Assert.Equal(Lan.BOARD_MAC.Replace(":", "").ToUpper(), item.SubItems[2].Text.Replace(" ", ""));

                item.Selected = true;
                ((Button)frm.Controls.Find("btn_Read", true)[0]).PerformClick();
                // btn_Read is clicked with the module's row selected; textBox_Port turning
                // non-empty marks that the reply arrived.
                Assert.True(Lan.Pump(() => { Application.DoEvents(); return textBox_Port.Text != ""; }), "no parameters read");
                Assert.Equal(Lan.BOARD_IP, textBox_IP.Text);
                Assert.Equal(Lan.BOARD_PORT.ToString(), textBox_Port.Text);
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void Form1_Find_35ByteRecordsListedOnce()
        {
            Form1 frm = new Form1();
            frm.Show();
            try
            {
                ListView listView_IP = (ListView)frm.Controls.Find("listView_IP", true)[0];
                ((Button)frm.Controls.Find("btn_Find", true)[0]).PerformClick();
                Assert.True(Lan.Pump(() => { Application.DoEvents(); return listView_IP.Items.Count > 0; }), "no module listed");
                //另两个模块用35字节的记录回答搜索：MAC在0-5，IP倒序在13-16，端口在17-18
                using (UdpClient udp = new UdpClient())
                {
                    foreach (byte nLast in new byte[] { 51, 52 })
                    {
                        // Worked example for nLast 51: the last MAC byte is 51. Bytes 13-16 hold
                        // 51, 0, 77, 10, which read in reverse give 10.77.0.51. Port bytes 0xD0,
                        // 0x07 read little-endian give 2000.
                        byte[] rec = new byte[35];
                        rec[5] = nLast;
                        rec[13] = nLast;
                        rec[15] = 77;
                        rec[16] = 10;
                        rec[17] = 0xD0;
                        rec[18] = 0x07;
                        int nCount = listView_IP.Items.Count;
                        udp.Send(rec, rec.Length, Lan.PC_IP, 1501);
                        // Waiting until the row count grows means each record is handled before
                        // the next is sent. The wait's result is not asserted; the final list
                        // check covers it.
                        Lan.Pump(() => { Application.DoEvents(); return listView_IP.Items.Count > nCount; });
                    }
                }
                // The exact sequence proves that each fake module appears once, in sending order,
                // after the real module.
                Assert.Equal(new[] { Lan.BOARD_IP, "10.77.0.51", "10.77.0.52" },
                    listView_IP.Items.Cast<ListViewItem>().Select(item => item.SubItems[0].Text));
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void GetRealIP_ThreeAnswers()
        {
            string strResult = "";
            // Expected codes: 0 for the board's IP, -1 with a message for the PC's own IP, and -2
            // for 10.77.0.99.
            Assert.Equal(0, new TriggerCh1_Dll().getRealIP(Lan.BOARD_IP, ref strResult));
            Assert.Equal(-1, dll.getRealIP(Lan.PC_IP, ref strResult));
            Assert.Equal("电脑IP与设置的IP不匹配", strResult);
            Assert.Equal(-2, dll.getRealIP("10.77.0.99", ref strResult));
        }

        [Fact]
        public void SetLanguage_SwitchesMessages()
        {
            string strResult = "";
            try
            {
                dll.setLanguage(eLangurage.eLangurage_EN);
                dll.getRealIP(Lan.PC_IP, ref strResult);
                Assert.Equal("The PC's IP does not match the IP set", strResult);
            }
            finally
            {
                // Restores Chinese even if the English assert failed; the two lines below check
                // that switching back takes effect.
                dll.setLanguage(eLangurage.eLangurage_zh);
            }
            dll.getRealIP(Lan.PC_IP, ref strResult);
            Assert.Equal("电脑IP与设置的IP不匹配", strResult);
        }
    }
}
