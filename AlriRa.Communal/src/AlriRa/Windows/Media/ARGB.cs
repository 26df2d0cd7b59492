/*
 * Holds a 32-bit ARGB value whose A, R, G and B bytes overlay that value, and turns it into a hex
 * string, a WPF Color or a new SolidColorBrush.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace AlriRa.Windows.Media
{
    [StructLayout(LayoutKind.Explicit)]
    public readonly struct ARGB
    {
        [FieldOffset(0)]
        private readonly uint value;

        [FieldOffset(3)]
        public readonly byte A;
        [FieldOffset(2)]
        public readonly byte R;
        [FieldOffset(1)]
        public readonly byte G;
        /// <summary>
        /// B shares offset 0 with value, so on a little-endian machine 0xFF336699 reads as A=FF,
        /// R=33, G=66, B=99, and ToString gives #FF336699.
        /// </summary>
        [FieldOffset(0)]
        public readonly byte B;

        public ARGB(uint argb)
        {
            this = default;
            value = argb;
        }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";

        public static implicit operator ARGB(uint val) => new ARGB(val);

        public static implicit operator Color(ARGB val) => Color.FromArgb(val.A, val.R, val.G, val.B);

        public static implicit operator SolidColorBrush(ARGB val) => new SolidColorBrush(Color.FromArgb(val.A, val.R, val.G, val.B));
    }
}
