/*
 * Exercises TriggerCh1_Dll against the board on the stubs/lan.sh LAN: writing and reading back
 * trigger parameters, heartbeat and disconnect, software trigger, EEPROM save, filter delay,
 * version and SN. It also makes offline checks of frame building, checksums, reply parsing, serial
 * settings and bad input. Connect registers a handler that queues every reply into replies, and
 * Send pairs each command with the next queued reply, so each command is expected to draw exactly
 * one reply. Tests that skip Connect use the DLL and helper classes without a socket.
 */
using System.Collections.Concurrent;
using BX_struct_space;
using TriggerCh1_Dll_Space;
using Xunit;

namespace TriggerCh1.Tests
{
    /// <summary>
    /// TriggerCh1_Dll 对板卡替身的各项命令，以及命令和返回的规则
    /// </summary>
    public class TriggerCh1_DllTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test owns a fresh DLL and an empty
        /// reply queue.
        /// </summary>
        TriggerCh1_Dll dll = new TriggerCh1_Dll();
        /// <summary>
        /// A thread-safe queue, because the receive handler may run on a thread other than the
        /// test's.
        /// </summary>
        BlockingCollection<string> replies = new BlockingCollection<string>();

        void Connect()
        {
            delegateRecvInfo1 recv = delegate (object o) { replies.Add((string)o); };
            dll.RegistEvent1(ref recv);
            Assert.True(dll.connectTCPIP(Lan.BOARD_IP, Lan.BOARD_PORT));
        }

        string Send(string strOrder)
        {
            dll.SendData(strOrder);
            string strReply;
            // Three seconds without a reply fails the test. A reply left unread would be taken by
            // the next Send and misattributed.
            Assert.True(replies.TryTake(out strReply, 3000), "no reply");
            return strReply;
        }

        static _stuTriggerParm Parm1()
        {
            // Fixed parameters for channel 01, shared by the read-back test and the exact-frame
            // test.
            return new _stuTriggerParm
            {
                strCh = "01", eMode = eTriggerMode.Continue, eTriggerControl = eTriggerMode.Soft, ePhaseMode = EPhaseMode.A,
                eSourceMode = ESourceMode.In, ePloarMode = EPloarMode.Low, eFrepMode = EFreqMode.Dis, nFreq = 3,
                nInSourceFre = 1000, nLineWidth = 10, nFrameWidth = 20, nLineNum = 100, nLinePerframe = 50,
                nFirstFrameDelay = 7, nLineDelay = 1, nFrameDelay = 2
            };
        }

        [Fact]
        public void WriteThenReadBack_TwoChannels()
        {
            Connect();
            // Channel 02 uses the other enum values, and 65535, 16777215 and 255, the tops of the
            // 16-, 24- and 8-bit ranges.
            _stuTriggerParm parm2 = new _stuTriggerParm
            {
                strCh = "02", eMode = eTriggerMode.Trigger, eTriggerControl = eTriggerMode.Hardware, ePhaseMode = EPhaseMode.B,
                eSourceMode = ESourceMode.Out, ePloarMode = EPloarMode.Height, eFrepMode = EFreqMode.Mult, nFreq = 65535,
                nInSourceFre = 70000, nLineWidth = 1500, nFrameWidth = 1999, nLineNum = 123456, nLinePerframe = 4096,
                nFirstFrameDelay = 16777215, nLineDelay = 255, nFrameDelay = 200
            };
            // Both channels are written before either is read, so the read-back also shows that
            // the board keeps its settings per channel.
            foreach (_stuTriggerParm parm in new[] { Parm1(), parm2 })
            {
                Assert.Equal("配置成功", Send(dll.getData(parm)));
            }
            foreach (_stuTriggerParm parm in new[] { Parm1(), parm2 })
            {
                // setCH chooses which channel getReadData asks for.
                dll.setCH(parm.strCh);
                Assert.Equal("返回正确", Send(dll.getReadData()));
                _stuTriggerParm read = new _stuTriggerParm();
                dll.getreadInfo(ref read);
                Assert.Equal(parm, read);
                // The raw reply, in hex text, starts with "$01" followed by the channel number as
                // two ASCII digits.
                Assert.StartsWith("243031" + (parm.strCh == "01" ? "3031" : "3032"), dll.RecvString());
            }
            int nCh = 0, nTriggerMode = 0, nSource = 0, nPhaseMode = 0, nfreqMode = 0, ndisfreq = 0, nPolar = 0, ninsourcefre = 0,
                nLinePulseWidth = 0, nFramePulseWidth = 0, nlinenum = 0, nlineperframe = 0, nFirstFrameDelay = 0, nLineDelay = 0, nFrameDelay = 0;
            eTriggerMode eMode = eTriggerMode.Continue;
            dll.getreadInfo(ref nCh, ref eMode, ref nTriggerMode, ref nSource, ref nPhaseMode, ref nfreqMode, ref ndisfreq, ref nPolar,
                ref ninsourcefre, ref nLinePulseWidth, ref nFramePulseWidth, ref nlinenum, ref nlineperframe, ref nFirstFrameDelay,
                ref nLineDelay, ref nFrameDelay);
            // These values come from the last read, channel 02: Hardware and Out come out as 0,
            // while B, Mult and Height come out as 1.
            Assert.Equal(new[] { 2, (int)eTriggerMode.Trigger, 0, 0, 1, 1, 65535, 1, 70000, 1500, 1999, 123456, 4096, 16777215, 255, 200 },
                new[] { nCh, (int)eMode, nTriggerMode, nSource, nPhaseMode, nfreqMode, ndisfreq, nPolar, ninsourcefre, nLinePulseWidth,
                    nFramePulseWidth, nlinenum, nlineperframe, nFirstFrameDelay, nLineDelay, nFrameDelay });
        }

        [Fact]
        public void WriteWithSetCalls()
        {
            Connect();
            dll.setCH("03");
            dll.setCHMode(eTriggerMode.Auto);
            dll.setTriggerMode(eTriggerMode.Chip_Hard);
            dll.setPhaseMode(EPhaseMode.Phase);
            dll.setSource(ESourceMode.External);
            dll.setPolar(EPloarMode.Positive);
            // setFreq(1, 9) reads back as EFreqMode.PrepMulti with nFreq 9.
            dll.setFreq(1, 9);
            dll.setInSourceFre(500);
            dll.setLinePulseWidth(11);
            dll.setFramePulseWidth(12);
            dll.setLineNum(13);
            dll.setLinePerframe(14);
            dll.setFirstFrameDelay(15);
            dll.setlineDelay(16);
            dll.setFrameDelay(17);
            Assert.Equal("配置成功", Send(dll.getData()));
            Assert.Equal("返回正确", Send(dll.getReadData()));
            _stuTriggerParm read = new _stuTriggerParm();
            dll.getreadInfo(ref read);
            Assert.Equal(new _stuTriggerParm
            {
                strCh = "03", eMode = eTriggerMode.Auto, eTriggerControl = eTriggerMode.Chip_Hard, ePhaseMode = EPhaseMode.Phase,
                eSourceMode = ESourceMode.External, ePloarMode = EPloarMode.Positive, eFrepMode = EFreqMode.PrepMulti, nFreq = 9,
                nInSourceFre = 500, nLineWidth = 11, nFrameWidth = 12, nLineNum = 13, nLinePerframe = 14,
                nFirstFrameDelay = 15, nLineDelay = 16, nFrameDelay = 17
            }, read);
        }

        [Fact]
        public void Heartbeat_ThenDisconnect()
        {
            Connect();
            Assert.Equal("OK-heart", Send(dll.HeartOrder()));
            Assert.True(dll.UnconnectTCP());
            dll.SendData(dll.HeartOrder());
            string strReply;
            // After UnconnectTCP, a heartbeat must draw no reply within one second.
            Assert.False(replies.TryTake(out strReply, 1000));
        }

        [Fact]
        public void SoftwareTrigger_Save_FilterDelay()
        {
            Connect();
            dll.setCH("02");
            Assert.Equal("配置成功", Send(dll.getsoftTriggerData()));
            Assert.Equal("配置成功", Send(dll.saveToEEPROM()));
            Assert.Equal("配置成功", Send(dll.SetFilterDelayData(300)));
        }

        [Fact]
        public void DeviceVersion_And_SN()
        {
            Connect();
            string strVersion = "", strSN = "";
            string strReply = Send(dll.getDeviceVersion());
            // Each parser accepts only its own reply. The version reply yields "1.0.0" and is
            // refused by getSNRecv; the SN reply works the other way round.
            Assert.True(dll.getDeviceVersionRecv(strReply, ref strVersion));
            Assert.Equal("1.0.0", strVersion);
            Assert.False(dll.getSNRecv(strReply, ref strSN));

            strReply = Send(dll.getSN());
            Assert.True(dll.getSNRecv(strReply, ref strSN));
            // The board's SN is "SN" followed by its MAC without colons, in upper case.
            Assert.Equal("SN" + Lan.BOARD_MAC.Replace(":", "").ToUpper(), strSN);
            Assert.False(dll.getDeviceVersionRecv(strReply, ref strVersion));
        }

        [Fact]
        public void VersionRecv_RefusesStatusReply()
        {
            string strVersion = "";
            //"$00" 01 00 "*" 校验 回车换行：写入的状态回复
            Assert.False(dll.getDeviceVersionRecv("24303030313030" + "2a" + "3031" + "0D0A", ref strVersion));
        }

        [Fact]
        public void GetData_BuildsExactFrame()
        {
            // Pins the whole hex-text frame for Parm1, so any change in how getData encodes the
            // parameters or its checksum breaks this test.
            Assert.Equal("243030303141414135353030303335303030334538303030413030313430303030303036343030303030303332303030303037303130322a37420D0A",
                dll.getData(Parm1()));
        }

        [Fact]
        public void GetCheckNum_XorOfCharsAsTwoHexChars()
        {
            string strCheck;
            // Worked example: '0'^'2' is 0x02 and the four '5's cancel in pairs, leaving 0x02.
            // That is written as "02" and returned in hex text as "3032".
            UtilConverter.GetCheckNum("303235353535", out strCheck);//"025555"
            Assert.Equal("3032", strCheck);
            UtilConverter.GetCheckNum("3238", out strCheck);//"28"：0x0A
            Assert.Equal("3041", strCheck);
        }

        [Theory]
        [InlineData("303030300D0A", "返回不正确：没有包头")]
        [InlineData("24303241414141", "返回不正确：没有包尾")]
        [InlineData("243033414141412a30320D0A", "返回不正确：命令符有误")]
        [InlineData("243032414141412a30330D0A", "返回不正确：校验码不正确")]
        [InlineData("243032414141412a30320D0A", "OK-heart")]
        public void JudgeString_ErrorPaths(string strRecv, string strResult)
        {
            Class_MyJudgeString judge = new Class_MyJudgeString();
            // strOper is the command the reply must carry. In these rows the characters "02AAAA"
            // XOR to 0x02, so checksum "3032" passes and "3033" fails.
            judge.strOper = "02";
            Assert.Equal(strResult, judge.RecvRightString(strRecv));
        }

        [Fact]
        public void JudgeString_FramesAcrossReceives()
        {
            Class_MyJudgeString judge = new Class_MyJudgeString();
            judge.strOper = "02";
            //一帧分两次收到
            Assert.Equal("返回不正确：没有包尾", judge.RecvRightString("2430324141"));
            // The judge keeps the unfinished first half of the frame and completes it with this
            // second part.
            Assert.Equal("OK-heart", judge.RecvRightString("41412a30320D0A"));
            //校验错的帧后面跟着正确的帧
            Assert.Equal("OK-heart", judge.RecvRightString("243032414141412a30330D0A" + "243032414141412a30320D0A"));
            //包头之前有上一帧剩下的包尾
            Assert.Equal("OK-heart", judge.RecvRightString("0D0A" + "243032414141412a30320D0A"));
            //太短的帧之后，下一帧照样解析
            judge.RecvRightString("243032" + "0D0A");
            // The short frame's result is ignored; only the frame that follows must still parse.
            Assert.Equal("OK-heart", judge.RecvRightString("243032414141412a30320D0A"));
        }

        [Fact]
        public void JudgeReadInfor_Checksum()
        {
            //"$00" 01 00 "*" 校验 回车换行
            Assert.Equal("配置成功", dll.JudgeReadInfor("24303030313030" + "2a" + "3031" + "0D0A"));
            Assert.Equal("校验码错误", dll.JudgeReadInfor("24303030313030" + "2a" + "3039" + "0D0A"));
        }

        [Fact]
        public void SerialPort_TransferData_MissingPort()
        {
            string bau = "9600", stop = "1.5", check = "Mark", data = "7";
            // TransferData turns the text settings into static SerialPortUtils values, e.g. "1.5"
            // becomes StopBits.OnePointFive.
            Assert.True(SerialPortUtils.TransferData(ref bau, ref stop, ref check, ref data));
            Assert.Equal(9600, SerialPortUtils.BauValue);
            Assert.Equal(System.IO.Ports.StopBits.OnePointFive, SerialPortUtils.StopBit);
            Assert.Equal(System.IO.Ports.Parity.Mark, SerialPortUtils.CheckBit);
            Assert.Equal(7, SerialPortUtils.DataBit);
            // Opening a device that does not exist returns false rather than throwing.
            Assert.False(dll.openSerialPort("/dev/ttyNoSuchPort", "115200", "1", "None", "8"));
        }

        [Fact]
        public void ConnectTCPIP_BadIPText_ReturnsFalse()
        {
            // An incomplete IP text makes connectTCPIP return false instead of throwing.
            Assert.False(dll.connectTCPIP("192.168.0.", 2000));
        }
    }
}
