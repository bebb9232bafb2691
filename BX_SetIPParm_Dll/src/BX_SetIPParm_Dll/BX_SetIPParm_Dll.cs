/*
 * Public entry point for configuring networked devices over UDP: it can open a dialog for manual
 * setup, search for devices, read one device's parameters or push a new server IP and port. The
 * search, read and set calls set the static bOnlySetNewIP flag and pass the work to a Class_dll
 * instance. That instance's UDP server reports back through two handlers, which FindAllIP
 * attaches. Search replies are merged into a running device list, while read and set replies are
 * forwarded to delegateRecvfromUDPClientOut. Messages come from resManagerA, which setLanguage
 * swaps.
 */
using BX_SetIPParm_Dll_space.lang;
using BX_struct_space;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Windows.Forms;


namespace BX_SetIPParm_Dll_space
{
    public class BX_SetIPParm_Dll
    {
        /// <summary>
        /// Caller-supplied sink that receives the merged device list as type 0, a read result as
        /// type 1 or a null list as type 2; while it is null, every result is dropped.
        /// </summary>
        public DelegateRecvfromUDPClient delegateRecvfromUDPClientOut = null;

        /// <summary>
        /// Clears bOnlySetNewIP and stops the UDP listener before the form opens; ShowDialog is
        /// modal, so the call blocks until the dialog closes.
        /// </summary>
        public void setIPParm()
        {
            bOnlySetNewIP = false;
            dll_out.UDPUnConnect();
            frm.clearParam();
            frm.ShowDialog();
           
            
                
        }
        /// <summary>
        /// Returns -1 when strIP is one of this machine's IPv4 addresses, 0 when it answers a ping
        /// and -2 otherwise; strResult gets the same resource message for -1 and -2 and is left
        /// untouched for 0.
        /// </summary>
        public int getRealIP(string strIP,ref string strResult)
        {
            int nresult = cls_IPComm.getRealIP(strIP);
            if(nresult == -1)
            {                
                strResult = resManagerA.GetString("电脑IP与设置的IP不匹配");
                
            }
            if (nresult == -2)
            {
                
                strResult = resManagerA.GetString("电脑IP与设置的IP不匹配");
            }

            return nresult;
        }
        public bool SetNewIP(IPBlock IPBlockIn, string strNewIP, int nNewPort)
        {
            System.Net.IPAddress newIP;
            if (!System.Net.IPAddress.TryParse(strNewIP, out newIP))
            {
                MessageBox.Show(resManagerA.GetString("无效的IP地址"));
                return false;
            }

            ushort newPort;
            // Converting the int back through a string makes ushort.TryParse reject anything
            // outside 0..65535, such as 70000 or -1.
            if (!ushort.TryParse(nNewPort.ToString(), out newPort))
            {
                MessageBox.Show(resManagerA.GetString("无效的端口号"));
                return false;
            }

            bOnlySetNewIP = true;
            dll_out.setIP_new1(newIP, newPort, IPBlockIn);

            // True only means both values parsed; setIP_new1 swallows its own exceptions, so this
            // does not confirm that anything reached the device.
            return true;
        }
        public void FindAllIP()
        {
            try
            {
                bOnlySetNewIP = true;
                // Handlers are attached only while the receive delegate is still null, so repeated
                // searches don't subscribe them twice. These are the only subscriptions this class
                // makes, so replies to FindDeviceParm and SetNewIP reach
                // delegateRecvfromUDPClientOut only after FindAllIP has run once.
                if (dll_out.cls_UDPServer.delegateRecvfromUDPClient == null)
                {
                    dll_out.cls_UDPServer.delegateRecvfromUDPClient += new DelegateRecvfromUDPClient(delegateRecvfromUDPClient_out);
                    dll_out.cls_UDPServer.delegateFindAll += new DelegateFindAll(delegateFindAll_out);
                }

                dll_out.FindAllClient();
            }
            catch (Exception ex)
            {

            }
        }
        private void delegateRecvfromUDPClient_out(List<IPBlock> list_ipBlockIn, int ntypeIn)
        {
            if (ntypeIn == 0)//客户端接收已连接客户端列表
            {
                #region           
                // Removes from the incoming list every entry whose IP and MAC both match a stored
                // device, then appends what is left; stored [A] plus incoming [A, B] gives [A, B].
                // The caller's list is modified in place, and j-- revisits the element that slid
                // into the freed slot. Duplicates within one incoming batch are kept. Nothing in
                // this class clears list_IPBlock, so devices accumulate across searches.
                if (list_IPBlock.Count > 0)
                {
                    for (int i = 0; i < list_IPBlock.Count; i++)
                    {
                        for (int j = 0; j < list_ipBlockIn.Count; j++)
                        {
                            if (list_IPBlock[i].IP_Address == list_ipBlockIn[j].IP_Address &&
                                list_IPBlock[i].Mac_Address == list_ipBlockIn[j].Mac_Address)
                            {
                                list_ipBlockIn.RemoveAt(j);
                                j--;

                            }

                        }

                    }
                }

                list_IPBlock.AddRange(list_ipBlockIn);
                #endregion
                
                return;

            }
            if(ntypeIn == 1)
            {
                // Expects at least one entry; an empty list throws here before anything is
                // forwarded.
                ipBlock_parm = list_ipBlockIn[0];
                if (delegateRecvfromUDPClientOut != null)
                {
                    delegateRecvfromUDPClientOut(list_ipBlockIn, ntypeIn);
                }
                return;
            }
            if (ntypeIn == 2)
            {
                if (delegateRecvfromUDPClientOut != null)
                {
                    delegateRecvfromUDPClientOut(null, ntypeIn);
                }
                return;
            }

        }
        private void delegateFindAll_out()
        {
            if (delegateRecvfromUDPClientOut != null)
            {
                // Hands over the live accumulated list, not a copy, tagged as type 0.
                delegateRecvfromUDPClientOut(list_IPBlock, 0);
            }
        }
        public void FindDeviceParm(IPBlock ipBlock)
        {
            bOnlySetNewIP = true;
            ipBlock_parm = ipBlock;
            dll_out.ReadParm(ipBlock);
        }


      

        private Form1 frm = new Form1();
        private Class_IPComm cls_IPComm = new Class_IPComm();
        List<IPBlock> list_IPBlock = new List<IPBlock>();
        /// <summary>
        /// Holds the block last requested by FindDeviceParm or last received in a type-1 reply.
        /// </summary>
        private IPBlock ipBlock_parm = new IPBlock();
        internal Class_dll dll_out = new Class_dll();

               
        /// <summary>
        /// Static, so every instance and the rest of the assembly use the language chosen by the
        /// most recent setLanguage call.
        /// </summary>
        internal static ResourceManager resManagerA = new ResourceManager(typeof(Resource_default));
        /// <summary>
        /// Static and shared by all instances: set to true by the search, read and set-IP calls and
        /// to false when the dialog opens.
        /// </summary>
        internal static bool bOnlySetNewIP=false;

        public void setLanguage(eLangurage elang)
        {
            // Any value other than eLangurage_zh selects English; the form is then disposed and
            // rebuilt, so the next dialog is constructed after the resource manager has changed.
            if(elang == eLangurage.eLangurage_zh)
            {
                resManagerA = new ResourceManager(typeof(Resource_default));
            }
            else
            {
                resManagerA = new ResourceManager(typeof(Resource_EN));
            }

            frm.Dispose();
            frm = new Form1();
        }
    }
}
