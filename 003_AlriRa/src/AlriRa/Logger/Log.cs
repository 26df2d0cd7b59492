namespace AlriRa.Logger;

/// <summary>
/// 提供一系列动态管理日志记录和记录输出的方法。此类不能被继承。
/// </summary>
public sealed class Log : Log<Default>
{
}
