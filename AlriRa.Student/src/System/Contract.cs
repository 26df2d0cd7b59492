namespace System
{
    /// <summary>
    /// 参数约定。
    /// </summary>
    internal static class Contract
    {
        /// <summary>
        /// 要求参数不为 <c>null</c>。
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> 为 <c>null</c>。</exception>
        public static void Requires<T>(T value, string name)
        {
            if (value is null) throw new ArgumentNullException(name);
        }
    }
}
