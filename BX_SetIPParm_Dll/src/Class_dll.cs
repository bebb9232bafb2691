/*
 * Builds the binary frames that configure a networked device and drives a shared Class_UDPServer
 * through its mode flags. Each operation first resets the server's flags and receive counters,
 * then either gives it frames to send or starts a search. Setting a new address concatenates four
 * command frames into bufCmd and records their boundaries in list_nIndex before SetNewIP is
 * called, and a parameter read sends a single frame with SendAsync. Apart from setIP's frame,
 * every frame has the same layout: 0xff, two command bytes, the six MAC bytes, a fixed twelve-byte
 * block, a payload and a closing checksum. Every method except getHostAllIP catches and discards
 * its exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using TriggerCh1_Dll_Space;

namespace BX_SetIPParm_Dll_space
{
    class Class_dll
    {
        /// <summary>
        /// Unlike the other methods here, this pass-through has no try/catch, so an exception from
        /// the server reaches the caller.
        /// </summary>
        public List<string> getHostAllIP()
        {
            return cls_UDPServer.getHostAllIP();
        }
        /// <summary>
        /// Assembles the four commands back to back in bufCmd, 89 + 85 + 107 + 22 = 303 bytes.
        /// list_nIndex ends up as 0, 89, 174, 281, 303, which is each command's start offset plus
        /// the total length, so neighbouring entries bound one command.
        /// </summary>
        public void setIP_new1(IPAddress reIP, UInt16 rePort, IPBlock ipBlock)
        {
            try
            {
                
                // Only bSetParam is raised; lowering the other two mode flags and zeroing the
                // counters keeps state left by an earlier search or read out of this exchange.
                cls_UDPServer.bSetParam = true;
                cls_UDPServer.breadParm = false;
                cls_UDPServer.bFindDevice = false;
                cls_UDPServer.nrecvReadIndex = 0;
                cls_UDPServer.nBytesTransferred = 0;
                cls_UDPServer.nIndex_Com = 0;
                // Emptied because the offsets are rebuilt from scratch below; any entries left
                // over would precede the new ones.
                cls_UDPServer.list_nIndex.Clear();
                //命令1：设置服务器IP地址，服务器PORT，        
                //命令2：设置PORT目的IP地址，目的PORT，PORT工作模式，波特率
                //命令3：设置设备网关和子网掩码        
                //命令4：使设置生效

                int nlen1 = 89;
                int nlen2 = 85;
                int nlen3 = 107;
                int nlen4 = 22;
                int nlentotal = nlen1 + nlen2 + nlen3 + nlen4;
                
                // A fresh buffer of the exact total size replaces any earlier command buffer on
                // the server.
                cls_UDPServer.bufCmd= new byte[nlentotal];
                
                //命令1：设置服务器IP地址，服务器PORT
                cls_UDPServer.list_nIndex.Add(0);
                byte[] buffer1 = new byte[nlen1];
                // The builders write into a buffer of exactly this length and never change nlen1.
                // If one of them throws partway, its partly filled buffer is still copied into
                // bufCmd.
                setIP_Cmd1(reIP, ipBlock, ref buffer1, ref nlen1);
                Buffer.BlockCopy(buffer1, 0, cls_UDPServer.bufCmd, 0, nlen1);
                
                //命令2：设置PORT
                cls_UDPServer.list_nIndex.Add(nlen1);
                byte[] buffer2 = new byte[nlen2];
                setIP_Cmd2(rePort, ipBlock, ref buffer2, ref nlen2);
                Buffer.BlockCopy(buffer2, 0, cls_UDPServer.bufCmd, nlen1, nlen2);

                //命令3：设置设备网关和子网掩码
                cls_UDPServer.list_nIndex.Add(nlen1+nlen2);
                byte[] buffer3 = new byte[nlen3];
                setIP_Cmd3(ipBlock, ref  buffer3, ref nlen3);
                Buffer.BlockCopy(buffer3, 0, cls_UDPServer.bufCmd, nlen1 + nlen2, nlen3);

                //命令4：使设置生效
                cls_UDPServer.list_nIndex.Add(nlen1 + nlen2+nlen3);
                byte[] buffer4 = new byte[nlen4];
                setIP_Cmd4(ipBlock,ref buffer4,ref nlen4);
                Buffer.BlockCopy(buffer4, 0, cls_UDPServer.bufCmd, nlen1 + nlen2 + nlen3, nlen4);
                cls_UDPServer.list_nIndex.Add(nlen1 + nlen2 + nlen3+ nlen4);

                // Runs only after bufCmd and list_nIndex are complete, and passes the device's
                // local address from the IP block.
                cls_UDPServer.SetNewIP(ipBlock.IP_Address_Local);
               
                return;
              

            }
            catch (Exception ex)
            {
                
            }
        }
        
        /// <summary>
        /// Command 4 is a 22-byte frame: 0xff, command bytes 0x13 0x02, the MAC in bytes 3-8, the
        /// fixed block in 9-20 and the checksum in byte 21. It differs from the ReadParm frame only
        /// in byte 2.
        /// </summary>
        private void setIP_Cmd4(IPBlock ipBlock,ref byte[] buffer,ref int nlen)
        {
            try
            {
                // Needs a MAC string that yields at least six bytes; with fewer, the indexing
                // below throws, the catch swallows the error and the buffer stays partly filled.
                byte[] macBytes = getHexData(ipBlock.Mac_Address);               

                buffer[0] = (byte)0xff;
                buffer[1] = (byte)0x13;
                buffer[2] = (byte)0x02;
                buffer[3] = macBytes[0];
                buffer[4] = macBytes[1];
                buffer[5] = macBytes[2];
                buffer[6] = macBytes[3];
                buffer[7] = macBytes[4];
                buffer[8] = macBytes[5];

                buffer[9] = (byte)0x61;
                buffer[10] = (byte)0x64;
                buffer[11] = (byte)0x6d;
                buffer[12] = (byte)0x69;
                buffer[13] = (byte)0x6e;
                buffer[14] = (byte)0x00;
                buffer[15] = (byte)0x61;
                buffer[16] = (byte)0x64;
                buffer[17] = (byte)0x6d;
                buffer[18] = (byte)0x69;
                buffer[19] = (byte)0x6e;
                buffer[20] = (byte)0x00;
                // The checksum adds bytes 1-20, leaving out the 0xff header byte.
                int nsum = 0;
                for(int i=1;i<21 ;i++)
                {
                    nsum+= buffer[i];                    
                }

                string strSum;
                // X2 writes the sum in hex with at least two digits, and the last two digits are
                // parsed back, which gives the low byte of the sum. A sum of 419 = 0x1A3 gives
                // "A3", stored as 0xA3.
                strSum = nsum.ToString("X2");
                byte.TryParse(strSum.Substring(strSum.Length-2,2), System.Globalization.NumberStyles.HexNumber,
                    null, out buffer[21]);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Command 3 is 107 bytes: the common 21-byte head, a fixed payload in bytes 21-105 that
        /// takes nothing from the IP block except the MAC, and a checksum in byte 106.
        /// </summary>
        private void setIP_Cmd3(IPBlock ipBlock, ref byte[] buffer, ref int nlen)
        {
            try
            {
                byte[] macBytes = getHexData(ipBlock.Mac_Address);

                buffer[0] = (byte)0xff;
                buffer[1] = (byte)0x68;
                buffer[2] = (byte)0x21;
                buffer[3] = macBytes[0];
                buffer[4] = macBytes[1];
                buffer[5] = macBytes[2];
                buffer[6] = macBytes[3];
                buffer[7] = macBytes[4];
                buffer[8] = macBytes[5];
                buffer[9] = (byte)0x61;
                buffer[10] = (byte)0x64;
                buffer[11] = (byte)0x6d;
                buffer[12] = (byte)0x69;
                buffer[13] = (byte)0x6e;
                buffer[14] = (byte)0x00;
                buffer[15] = (byte)0x61;
                buffer[16] = (byte)0x64;
                buffer[17] = (byte)0x6d;
                buffer[18] = (byte)0x69;
                buffer[19] = (byte)0x6e;
                buffer[20] = (byte)0x00;


                buffer[21] = (byte)0x04;
                buffer[22] = (byte)0x1e;
                buffer[23] = (byte)0x0a;
                buffer[24] = (byte)0x0a;
                buffer[25] = (byte)0x30;
                buffer[26] = (byte)0x31;
                buffer[27] = (byte)0x32;
                buffer[28] = (byte)0x33;
                buffer[29] = (byte)0x34;
                buffer[30] = (byte)0x35;
                buffer[31] = (byte)0x36;
                buffer[32] = (byte)0x37;
                buffer[33] = (byte)0x38;
                buffer[34] = (byte)0x39;
                for(int i=35;i< 65;i++)
                {
                    buffer[i] = (byte)0x00;
                }
                buffer[65] = (byte)0x30;
                buffer[66] = (byte)0x31;
                buffer[67] = (byte)0x32;
                buffer[68] = (byte)0x33;
                buffer[69] = (byte)0x34;
                buffer[70] = (byte)0x35;
                buffer[71] = (byte)0x36;
                buffer[72] = (byte)0x37;
                buffer[73] = (byte)0x38;
                buffer[74] = (byte)0x39;
                for(int i = 75; i < 105; i++)
                {
                    buffer[i] = (byte)0x00;
                }
               
                int nsum = 0;
                // The same low-byte checksum, summed over bytes 1-105.
                for (int i = 1; i < 106; i++)
                {
                    nsum += buffer[i];
                }
                string strSum;
                strSum = nsum.ToString("X2");
                byte.TryParse(strSum.Substring(strSum.Length - 2, 2), System.Globalization.NumberStyles.HexNumber,
                    null, out buffer[106]);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Command 2 is 85 bytes: the common head, a mostly fixed payload with the new port in
        /// bytes 33-34, and a checksum in byte 84 taken over bytes 1-83.
        /// </summary>
        private void setIP_Cmd2(UInt16 rePort, IPBlock ipBlock, ref byte[] buffer, ref int nlen) 
        {
            try
            {
                // A port that fails to convert makes this array null, and the indexing at byte 33
                // then throws into the catch.
                byte[] portString = getByteFromPortstring(rePort.ToString());

                byte[] macBytes = getHexData(ipBlock.Mac_Address);

                buffer[0] = (byte)0xff;
                buffer[1] = (byte)0x52;
                buffer[2] = (byte)0x06;
                buffer[3] = macBytes[0];
                buffer[4] = macBytes[1];
                buffer[5] = macBytes[2];
                buffer[6] = macBytes[3];
                buffer[7] = macBytes[4];
                buffer[8] = macBytes[5];

                buffer[9] = (byte)0x61;
                buffer[10] = (byte)0x64;
                buffer[11] = (byte)0x6d;
                buffer[12] = (byte)0x69;
                buffer[13] = (byte)0x6e;
                buffer[14] = (byte)0x00;
                buffer[15] = (byte)0x61;
                buffer[16] = (byte)0x64;
                buffer[17] = (byte)0x6d;
                buffer[18] = (byte)0x69;
                buffer[19] = (byte)0x6e;
                buffer[20] = (byte)0x00;
                buffer[21] = (byte)0x00;
                buffer[22] = (byte)0xc2;
                buffer[23] = (byte)0x01;
                buffer[24] = (byte)0x00;
                buffer[25] = (byte)0x08;
                buffer[26] = (byte)0x01;
                buffer[27] = (byte)0x01;
                buffer[28] = (byte)0x01;
                buffer[29] = (byte)0x00;
                buffer[30] = (byte)0x00;
                buffer[31] = (byte)0x00;
                buffer[32] = (byte)0x00;

              

                // getByteFromPortstring returns the high byte first, so reading index 1 and then
                // index 0 stores the port low byte first: 8080 (0x1F90) is written as 0x90, 0x1F.
                buffer[33] = portString[1];
                buffer[34] = portString[0];


                buffer[35] = (byte)0x2a;
                buffer[36] = (byte)0x20;
                buffer[37] = (byte)0x31;
                buffer[38] = (byte)0x39;
                buffer[39] = (byte)0x32;
                buffer[40] = (byte)0x2e;
                buffer[41] = (byte)0x31;
                buffer[42] = (byte)0x36;
                buffer[43] = (byte)0x38;
                buffer[44] = (byte)0x2e;
                buffer[45] = (byte)0x30;
                buffer[46] = (byte)0x2e;
                buffer[47] = (byte)0x32;
                buffer[48] = (byte)0x30;
                buffer[49] = (byte)0x31;
                buffer[50] = (byte)0x00;
                buffer[51] = (byte)0x00;
                buffer[52] = (byte)0x00;
                buffer[53] = (byte)0x00;
                buffer[54] = (byte)0x00;
                buffer[55] = (byte)0x00;
                buffer[56] = (byte)0x00;
                buffer[57] = (byte)0x00;
                buffer[58] = (byte)0x00;
                buffer[59] = (byte)0x00;
                buffer[60] = (byte)0x00;
                buffer[61] = (byte)0x00;
                buffer[62] = (byte)0x00;
                buffer[63] = (byte)0x00;
                buffer[64] = (byte)0x00;
                buffer[65] = (byte)0x00;
                buffer[66] = (byte)0x00;
                buffer[67] = (byte)0xc9;
                buffer[68] = (byte)0x00;
                buffer[69] = (byte)0xa8;
                buffer[70] = (byte)0xc0;
                buffer[71] = (byte)0x20;
                buffer[72] = (byte)0x03;
                buffer[73] = (byte)0x00;
                buffer[74] = (byte)0x04;
                buffer[75] = (byte)0x00;
                buffer[76] = (byte)0x00;
                buffer[77] = (byte)0x00;
                buffer[78] = (byte)0x00;
                buffer[79] = (byte)0x00;
                buffer[80] = (byte)0x00;
                buffer[81] = (byte)0x00;
                buffer[82] = (byte)0x00;
                buffer[83] = (byte)0x00;

                int nsum = 0;
                // The same low-byte checksum, summed over bytes 1-83.
                for (int i = 1; i < 84; i++)
                {
                    nsum += buffer[i];
                }
                string strSum;
                strSum = nsum.ToString("X2");
                byte.TryParse(strSum.Substring(strSum.Length - 2, 2), System.Globalization.NumberStyles.HexNumber,
                    null, out buffer[84]);

               

                return;
            }
            catch
            {

            }

        }
        /// <summary>
        /// Command 1 is 89 bytes: the common head, then a payload carrying the new IP address, a
        /// repeat of the fixed block in bytes 58-69 and the MAC again in bytes 74-79, with the
        /// checksum in byte 88 taken over bytes 1-87.
        /// </summary>
        private void setIP_Cmd1(IPAddress reIP, IPBlock ipBlock, ref byte[] buffer, ref int nlen) 
        { 
            try
            {
                
                byte[] reIPBytes = getByteFromIPstring(reIP.ToString());
                


                byte[] macBytes = getHexData(ipBlock.Mac_Address);

                buffer[0] = (byte)0xff;
                buffer[1] = (byte)0x56;
                buffer[2] = (byte)0x05;
                buffer[3] = macBytes[0];
                buffer[4] = macBytes[1];
                buffer[5] = macBytes[2];
                buffer[6] = macBytes[3];
                buffer[7] = macBytes[4];
                buffer[8] = macBytes[5];

                buffer[9] = (byte)0x61;
                buffer[10] = (byte)0x64;
                buffer[11] = (byte)0x6d;
                buffer[12] = (byte)0x69;
                buffer[13] = (byte)0x6e;
                buffer[14] = (byte)0x00;
                buffer[15] = (byte)0x61;
                buffer[16] = (byte)0x64;
                buffer[17] = (byte)0x6d;
                buffer[18] = (byte)0x69;
                buffer[19] = (byte)0x6e;
                buffer[20] = (byte)0x00;

                // Bytes 21-29 are copied verbatim; in this frame only the address and MAC
                // positions depend on the arguments.
                buffer[21] = (byte)0x95;
                buffer[22] = (byte)0x63;
                buffer[23] = (byte)0x03;
                buffer[24] = (byte)0x90;
                buffer[25] = (byte)0x00;
                buffer[26] = (byte)0x00;
                buffer[27] = (byte)0x50;
                buffer[28] = (byte)0x00;
                buffer[29] = (byte)0x00;
                buffer[30] = reIPBytes[3];
                buffer[31] = reIPBytes[2];
                buffer[32] = reIPBytes[1];
                buffer[33] = reIPBytes[0];
                buffer[34] = (byte)0x01;
                buffer[35] = reIPBytes[2];
                buffer[36] = reIPBytes[1];
                buffer[37] = reIPBytes[0];
                buffer[38] = (byte)0x00;
                buffer[39] = (byte)0xff;
                buffer[40] = (byte)0xff;
                buffer[41] = (byte)0xff;
                buffer[42] = (byte)0x4b;
                buffer[43] = (byte)0x32;
                buffer[44] = (byte)0x00;
                buffer[45] = (byte)0x00;
                buffer[46] = (byte)0x00;
                buffer[47] = (byte)0x00;
                buffer[48] = (byte)0x00;
                buffer[49] = (byte)0x00;
                buffer[50] = (byte)0x00;
                buffer[51] = (byte)0x00;
                buffer[52] = (byte)0x00;
                buffer[53] = (byte)0x00;
                buffer[54] = (byte)0x00;
                buffer[55] = (byte)0x00;
                buffer[56] = (byte)0x00;
                buffer[57] = (byte)0x00;

                buffer[58] = (byte)0x61;
                buffer[59] = (byte)0x64;
                buffer[60] = (byte)0x6d;
                buffer[61] = (byte)0x69;
                buffer[62] = (byte)0x6e;
                buffer[63] = (byte)0x00;
                buffer[64] = (byte)0x61;
                buffer[65] = (byte)0x64;
                buffer[66] = (byte)0x6d;
                buffer[67] = (byte)0x69;
                buffer[68] = (byte)0x6e;
                buffer[69] = (byte)0x00;
                buffer[70] = (byte)0x00;
                buffer[71] = (byte)0x01;
                buffer[72] = (byte)0x00;
                buffer[73] = (byte)0x80;
                buffer[74] = macBytes[0];
                buffer[75] = macBytes[1];
                buffer[76] = macBytes[2];
                buffer[77] = macBytes[3];
                buffer[78] = macBytes[4];
                buffer[79] = macBytes[5];
                buffer[80] = (byte)0xde;
                buffer[81] = (byte)0xde;
                buffer[82] = (byte)0x43;
                buffer[83] = (byte)0xd0;
                buffer[84] = (byte)0x03;
                buffer[85] = (byte)0x00;
                buffer[86] = (byte)0x00;
                buffer[87] = (byte)0x00;


                int nsum = 0;
                // The same low-byte checksum, summed over bytes 1-87.
                for(int i=1;i<88;i++)
                {
                    nsum+= buffer[i];                    
                }
                string strSum;
                strSum = nsum.ToString("X2");
                byte.TryParse(strSum.Substring(strSum.Length - 2, 2), System.Globalization.NumberStyles.HexNumber,
                    null, out buffer[88]);

                return;
                

                
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds a different 40-byte frame that has no 0xff header and no checksum and takes most
        /// of its fields from the IP block. The frame is sent immediately with SendAsync instead of
        /// being staged in bufCmd, and unlike the other send paths it leaves the server's mode
        /// flags unchanged.
        /// </summary>
        public void setIP(IPAddress reIP, UInt16 rePort, IPBlock ipBlock)
        {
            try
            {
                
                int nlen = 40;
                byte[] buffer = new byte[nlen];

              

                byte[] macBytes = getHexData(ipBlock.Mac_Address);
                for (int i = 0; i < 6; i++)
                {
                    buffer[0 + i] = macBytes[i];
                }

                buffer[6] = (byte)0x31;
                buffer[7] = (byte)0x31;
                buffer[8] = (byte)0x30;
                buffer[9] = (byte)0x34;
                buffer[10] = (byte)0x31;
                buffer[11] = (byte)0x35;


                // AimIPPort_Adress, netIP and subIP must hold four bytes, AimPort two, ID three
                // and PortParam one; a shorter array throws, and nothing is sent.
                buffer[12] = ipBlock.AimIPPort_Adress[0];
                buffer[13] = ipBlock.AimIPPort_Adress[1];
                buffer[14] = ipBlock.AimIPPort_Adress[2];
                buffer[15] = ipBlock.AimIPPort_Adress[3];

                buffer[16] = ipBlock.AimPort[0];
                buffer[17] = ipBlock.AimPort[1];


                byte[] reIPBytes = getByteFromIPstring(reIP.ToString());
                // Uses the same encodings as commands 1 and 2: reversed octet order for the
                // address and the port low byte first.
                buffer[18] = reIPBytes[3];
                buffer[19] = reIPBytes[2];
                buffer[20] = reIPBytes[1];
                buffer[21] = reIPBytes[0];
                byte[] rePortBytes = getByteFromPortstring(rePort.ToString());
                buffer[22] = rePortBytes[1];
                buffer[23] = rePortBytes[0];

                buffer[24] = ipBlock.netIP[0];
                buffer[25] = ipBlock.netIP[1];
                buffer[26] = ipBlock.netIP[2];
                buffer[27] = ipBlock.netIP[3];

                buffer[28] = (byte)0x03;
                buffer[29] = (byte)0x00;
                buffer[30] = (byte)0xc2;
                buffer[31] = (byte)0x01;
                buffer[32] = ipBlock.PortParam[0];
                
                buffer[33] = ipBlock.ID[0];
                buffer[34] = ipBlock.ID[1];
                buffer[35] = ipBlock.ID[2];


                buffer[36] = ipBlock.subIP[0];
                buffer[37] = ipBlock.subIP[1];
                buffer[38] = ipBlock.subIP[2];
                buffer[39] = ipBlock.subIP[3];



                // Sent to the device's local address with the full 40-byte length.
                cls_UDPServer.SendAsync(ipBlock.IP_Address_Local, nlen, buffer);
                return;
            }
            catch (Exception ex)
            { 
            
            }
            
        }

        /// <summary>
        /// Strips spaces and then parses two-character hex pairs, so "00 1A 2B 3C 4D 5E" gives six
        /// bytes. A trailing odd character is ignored, and other separators such as colons are not
        /// removed. A pair that fails to parse becomes 0, because TryParse zeroes its output. The
        /// working string and array are kept in Program.TempStr and Program.TempByte, which each
        /// call overwrites with new values.
        /// </summary>
        internal byte[] getHexData(string strData)
        {
            try
            {
                Program.TempStr = strData;
                Program.TempStr = Program.TempStr.Replace(" ", "");

                Program.TempByte = new byte[Program.TempStr.Length / 2];

                for (int i = 0; i < Program.TempStr.Length / 2; i++)
                {

                    byte.TryParse(Program.TempStr.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber,
                    null, out Program.TempByte[i]);



                }
                return Program.TempByte;
            }
            catch
            {

            }
            // Reached only after an exception has been caught. Callers index the result right
            // away, so a null here makes them throw into their own catch.
            return null;
        }
        private byte[] getByteFromIPstring(string ipstring)
        {
            byte[] bytes = new byte[4];
            try
            {
                string[] iprecong = new string[4];//把字符串分开的数组
                int k = 0;
                int j = 0;
                while (ipstring.Length > 0)
                {
                    k++;

                    if (k >= ipstring.Length)
                    {
                        break;
                    }
                    if (ipstring[k] == '.')
                    {
                        iprecong[j] = ipstring.Substring(0, k);

                        ipstring = ipstring.Substring(k + 1, ipstring.Length - k - 1);
                        j++;
                        k = 0;
                    }

                }//end while

                iprecong[j] = ipstring;
                k = 0;
                // Each part must be a decimal number from 0 to 255. A failure stops the
                // conversion, leaving the bytes already converted in place and the later ones at
                // 0, because the exception is swallowed.
                while (k < 4)
                {
                    bytes[k] = Convert.ToByte(iprecong[k]);

                    k++;

                }//end while
            }
            catch (Exception ex)
            {

            }
            return bytes;
        }
        /// <summary>
        /// Turns a decimal port string into two bytes, high byte first. c10_c16 produces unpadded
        /// hex, which is left-padded with zeros to four digits and passed to getHexData, so 80
        /// becomes "50", then "0050", then {0x00, 0x50}.
        /// </summary>
        private byte[] getByteFromPortstring(string port)
        {
            byte[] bytes = new byte[2];
            try
            {

                int portnum = int.Parse(port);
                string returnStr = c10_c16(portnum);
                StringBuilder sb = new StringBuilder();

                
                // Padding to four digits means any ushort port yields exactly two bytes from
                // getHexData.
                if (returnStr.Length < 4)
                {
                    for (int s = 0; s < 4 - returnStr.Length; s++)
                    {
                        sb.Append("0");
                    }
                    sb.Append(returnStr);
                    returnStr = sb.ToString();
                }
                bytes = getHexData(returnStr);
            }
            catch (Exception ex)
            {

            }
            return bytes;
        }
        /// <summary>
        /// Produces hex digits from least to most significant, prepending each one, while i takes
        /// the values 1, 16, 256, ... up to num. 8080 gives the digits 0, 9, F, 1 in that order,
        /// which builds "1F90". For 0 or a negative number the loop never runs and the result is
        /// empty, which the caller pads to "0000".
        /// </summary>
        private string c10_c16(int num)  //十进制转换十六进制的方法
        {
            string backStr = "";
            try
            {

                for (int i = 1; i <= num; i *= 16)
                {
                    int j = (num / i) % 16;
                    string k = "";
                    switch (j)
                    {
                        case 10:
                            k = "A";
                            break;
                        case 11:
                            k = "B";
                            break;
                        case 12:
                            k = "C";
                            break;
                        case 13:
                            k = "D";
                            break;
                        case 14:
                            k = "E";
                            break;
                        case 15:
                            k = "F";
                            break;

                        default:
                            k = j + "";
                            break;

                    }
                    backStr = k + backStr;

                }
            }
            catch
            {
            }

            return backStr;
        }
        /// <summary>
        /// Puts the server into search mode with zeroed counters and empty offsets before starting
        /// the search; results arrive through the delegates that the wrapper class attaches.
        /// </summary>
        public void FindAllClient()
        {
            try
            {
                
                cls_UDPServer.bSetParam = false;
                cls_UDPServer.breadParm = false;
                cls_UDPServer.bFindDevice = true;
                cls_UDPServer.nrecvReadIndex = 0;
                cls_UDPServer.nBytesTransferred = 0;
                cls_UDPServer.nIndex_Com = 0;
                cls_UDPServer.list_nIndex.Clear();
                cls_UDPServer.FindAllClient();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Puts the server into read mode and sends a 22-byte request laid out like command 4 but
        /// with 0x03 in byte 2. Unlike the other entry points, it leaves nIndex_Com and list_nIndex
        /// as they were.
        /// </summary>
        internal void ReadParm(IPBlock iPBlockIn)
        {
            try
            {
                
                cls_UDPServer.bSetParam = false;
                cls_UDPServer.breadParm = true;
                cls_UDPServer.bFindDevice = false;
                cls_UDPServer.nrecvReadIndex = 0;
                cls_UDPServer.nBytesTransferred = 0;
                
                byte[] buffer = new byte[22];
                buffer[0] = (byte)0xff;
                buffer[1] = (byte)0x13;
                buffer[2] = (byte)0x03;
                // The same six-byte MAC requirement applies as in the command builders; a short or
                // null result throws, and nothing is sent.
                byte[] macBytes = getHexData(iPBlockIn.Mac_Address);
                for (int i = 0; i < 6; i++)
                {
                    buffer[3 + i] = macBytes[i];
                }
                buffer[9] = (byte)0x61;
                buffer[10] = (byte)0x64;
                buffer[11] = (byte)0x6d;
                buffer[12] = (byte)0x69;
                buffer[13] = (byte)0x6e;
                buffer[14] = (byte)0x00;
                buffer[15] = (byte)0x61;
                buffer[16] = (byte)0x64;
                buffer[17] = (byte)0x6d;
                buffer[18] = (byte)0x69;
                buffer[19] = (byte)0x6e;
                buffer[20] = (byte)0x00;

                // The same low-byte checksum as the other frames, summed over bytes 1-20.
                int nsum= 0;
                for (int i = 1; i < 21; i++)
                {
                    nsum += buffer[i];
                }
                string strSum;
                strSum = nsum.ToString("X2");
                byte.TryParse(strSum.Substring(strSum.Length - 2, 2), System.Globalization.NumberStyles.HexNumber,
                    null, out buffer[21]);        



                cls_UDPServer.SendAsync(iPBlockIn.IP_Address_Local, buffer.Length, buffer);
                return;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lowers all three mode flags and clears the counters and command offsets before stopping
        /// the listener; the dialog path in the wrapper calls this right before the form opens.
        /// </summary>
        internal void UDPUnConnect()
        {
            try
            {
                
                cls_UDPServer.bSetParam = false;
                cls_UDPServer.breadParm = false;
                cls_UDPServer.bFindDevice = false;
                cls_UDPServer.nrecvReadIndex = 0;
                cls_UDPServer.nBytesTransferred = 0;
                cls_UDPServer.nIndex_Com = 0;
                cls_UDPServer.list_nIndex.Clear();
                cls_UDPServer.UDPUnListen();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Each Class_dll owns one server, and every operation method here, along with the
        /// wrapper's delegate subscriptions, goes through it, so its flags reflect whichever
        /// operation ran last.
        /// </summary>
        public Class_UDPServer cls_UDPServer = new Class_UDPServer(0);
    }
}
