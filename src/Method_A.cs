/// <summary>
/// 通信用的字符串处理
/// </summary>
public static class Method_A
{
    /// <summary>
    /// 原样返回传入的文本
    /// </summary>
    public static string A_B(string str)
    {
        return str;
    }
}
