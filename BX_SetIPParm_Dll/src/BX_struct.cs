/*
 * Declares the value types shared by the trigger-board code: one channel's trigger settings with
 * their enums, the result of a version or SN read, and a language choice.
 */
using System.Collections.Generic;

namespace BX_struct_space
{
    /// <summary>
    /// 触发参数，一个通道
    /// </summary>
    public struct _stuTriggerParm
    {
        public string strCh;
        public eTriggerMode eMode;
        /// <summary>
        /// Uses the same enum as eMode. The example sets 0 or 1 (Continue, Trigger) in eMode and 2
        /// or 3 (Soft, Hardware) here.
        /// </summary>
        public eTriggerMode eTriggerControl;
        public EPhaseMode ePhaseMode;
        public ESourceMode eSourceMode;
        public EPloarMode ePloarMode;
        public EFreqMode eFrepMode;
        public int nLineWidth;
        public int nFrameWidth;
        public int nInSourceFre;
        public int nLinePerframe;
        public int nLineNum;
        public int nFreq;
        public int nFirstFrameDelay;
        public int nLineDelay;
        public int nFrameDelay;
    }

    /// <summary>
    /// 模式：连续 "A"，触发 "5"；触发控制：软件 "A"，硬件 "5"
    /// </summary>
    public enum eTriggerMode
    {
        /// <summary>
        /// Several names share each value, so Manual, Continue and TrigPulse are all 0, and
        /// ToString on such a value may print any one of its names. The numbers run 0 to 3, not the
        /// letters in the summary.
        /// </summary>
        TrigPulse = 0,
        Manual = TrigPulse,
        Continue = TrigPulse,
        TrigLevel = 1,
        Auto = TrigLevel,
        Trigger = TrigLevel,
        Chip_Soft = 2,
        Soft = Chip_Soft,
        Chip_Hard = 3,
        Hardware = Chip_Hard
    }

    /// <summary>
    /// 相位：A相 "5"，AB相 "A"
    /// </summary>
    public enum EPhaseMode
    {
        Delay = 0,
        A = Delay,
        Phase = 1,
        B = Phase
    }

    /// <summary>
    /// 信号源：内信号 "A"，外信号 "5"
    /// </summary>
    public enum ESourceMode
    {
        Interna = 0,
        In = Interna,
        External = 1,
        Out = External
    }

    /// <summary>
    /// 极性：低电平 "5"，高电平 "A"
    /// </summary>
    public enum EPloarMode
    {
        Negative = 0,
        Low = Negative,
        Positive = 1,
        Height = Positive
    }

    /// <summary>
    /// 分频 "5"，倍频 "A"
    /// </summary>
    public enum EFreqMode
    {
        PrepDivision = 0,
        Dis = PrepDivision,
        PrepMulti = 1,
        Mult = PrepMulti
    }

    /// <summary>
    /// 读版本号、SN 的返回
    /// </summary>
    public struct _stuReturnRes
    {
        public eRead_DeviceSN eRead;
        public List<object> list_oContent;
    }

    /// <summary>
    /// 0：既不是版本号也不是SN
    /// </summary>
    public enum eRead_DeviceSN
    {
        /// <summary>
        /// No member is 0, so a default _stuReturnRes has eRead 0, which is the
        /// neither-version-nor-SN case.
        /// </summary>
        DeviceVersion = 1,
        SN = 2
    }

    public enum eLangurage
    {
        eLangurage_zh,
        eLangurage_EN
    }
}
