namespace System
{
    /// <summary>
    /// Shared boxed Int32 values for dependency property defaults.
    /// </summary>
    public static class Int32Boxes
    {
        public static readonly object ZeroBox = 0;
        public static readonly object OneBox = 1;
        public static readonly object FiveBox = 5;
        public static readonly object NineBox = 9;
    }
}
