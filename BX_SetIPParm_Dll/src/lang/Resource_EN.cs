namespace BX_SetIPParm_Dll_space.lang
{
    /// <summary>
    /// 英文字符串资源，内容在 Resource_EN.resx，由 ResourceManager 读取
    /// </summary>
    internal class Resource_EN
    {
    }
}
