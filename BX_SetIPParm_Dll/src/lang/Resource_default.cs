namespace BX_SetIPParm_Dll_space.lang
{
    /// <summary>
    /// 中文字符串资源，内容在 Resource_default.resx，由 ResourceManager 读取
    /// </summary>
    internal class Resource_default
    {
    }
}
