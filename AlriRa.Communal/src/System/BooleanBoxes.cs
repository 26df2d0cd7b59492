using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// 永远不为<see langword="null"/>引用的已装箱的<see cref="bool"/>值。
    /// <para>此类型仅为装箱服务，请勿将其用于除此以外的任何用途。</para>
    /// </summary>
    public static class BooleanBoxes
    {
        /// <summary>
        /// 已装箱的<see cref="bool"/>值<see langword="true"/>
        /// </summary>
        public static readonly object TrueBox = true;

        /// <summary>
        /// 已装箱的<see cref="bool"/>值<see langword="false"/>
        /// </summary>
        public static readonly object FalseBox = false;

        /// <summary>
        /// 将<see cref="bool"/>值以无装箱方式转换为<see cref="object"/>。
        /// <para>此操作不会进行任何内存分配。</para>
        /// </summary>
        /// <param name="value">要装箱的布尔值</param>
        /// <returns>表示<paramref name="value"/>的<see cref="object"/></returns>
        public static object Box(this bool value)
        {
            // Returns the shared boxes, so equal values always give the same object reference.
            if (value)
            {
                return TrueBox;
            }
            return FalseBox;
        }
    }
}
