/*
 * Holds one module as the UDP search reports it, with IP, port and MAC as display text beside raw
 * byte fields. It also declares the two callbacks that pass results and the end of a search on.
 */
using BX_struct_space;
using System;
using System.Collections.Generic;

namespace BX_SetIPParm_Dll_space
{
    public class IPBlock
    {
        public System.Net.IPAddress IP_Address_Local  { get; set; }
        public string IP_Address { get; set; }
        public string Port_Address { get; set; }
        public string Mac_Address { get; set; }
        public string CopyNum { get; set; }
        public Byte[] AimIPPort_Adress { get; set; }
        public Byte[] AimPort { get; set; }
        public Byte[] netIP { get; set; }
        public Byte[] workMode { get; set; }
        public Byte[] baud { get; set; }
        public Byte[] PortParam { get; set; }
        public Byte[] ID { get; set; }
        public Byte[] subIP { get; set; }

    }
    
   
    /// <summary>
    /// Form1 reads ntypeIn 0 as a search list and 1 as read parameters.
    /// </summary>
    public delegate void DelegateRecvfromUDPClient(List<IPBlock> list_ipBlockIn, int ntypeIn);
    public delegate void DelegateFindAll();
}
