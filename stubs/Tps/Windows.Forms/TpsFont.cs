// Stand-in for the pendant SDK's fixed UI fonts (DRAVEVIO.Robotics.Tps.Windows.Forms).
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The fixed fonts of the pendant UI; the number is the size in pixels, "b" means bold.
    /// </summary>
    public static class TpsFont
    {
        private static readonly Font _font10 = Make(10f, FontStyle.Regular);
        private static readonly Font _font10b = Make(10f, FontStyle.Bold);
        private static readonly Font _font11b = Make(11f, FontStyle.Bold);
        private static readonly Font _font12 = Make(12f, FontStyle.Regular);
        private static readonly Font _font12b = Make(12f, FontStyle.Bold);
        private static readonly Font _font14 = Make(14f, FontStyle.Regular);
        private static readonly Font _font14b = Make(14f, FontStyle.Bold);
        private static readonly Font _font16b = Make(16f, FontStyle.Bold);
        private static readonly Font _font18b = Make(18f, FontStyle.Bold);

        public static Font Font10 { get { return _font10; } }
        public static Font Font10b { get { return _font10b; } }
        public static Font Font11b { get { return _font11b; } }
        public static Font Font12 { get { return _font12; } }
        public static Font Font12b { get { return _font12b; } }
        public static Font Font14 { get { return _font14; } }
        public static Font Font14b { get { return _font14b; } }
        public static Font Font16b { get { return _font16b; } }
        public static Font Font18b { get { return _font18b; } }

        private static Font Make(float size, FontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel);
        }
    }
}
