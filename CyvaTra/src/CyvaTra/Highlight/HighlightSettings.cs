/*
 * Reads and writes per-category highlight styles through a native library, falling back to
 * built-in defaults whenever the native read reports failure or throws. Colors cross the native
 * boundary as packed uint values with red in the low byte, and the bold and enabled flags cross as
 * ints where nonzero means true. HighlightManager reads these styles through GetStyle when it
 * installs rules.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace CyvaTra.Highlight {
    /// <summary>
    /// The fields are mutable; Clone copies all four into a new instance, so edits to the copy
    /// leave the original unchanged.
    /// </summary>
    public sealed class HighlightCategoryStyle {
        public Color BgColor;
        public Color TextColor;
        public bool  Bold;
        public bool  Enabled;

        public HighlightCategoryStyle Clone() => new HighlightCategoryStyle {
            BgColor   = BgColor,
            TextColor = TextColor,
            Bold      = Bold,
            Enabled   = Enabled,
        };
    }

    public static class HighlightSettings {
        const string StandAloneDll = "ModelRisk_StandAlone.dll";

        /// <summary>
        /// The return value is marshalled as a one-byte boolean; when it is false, GetStyle ignores
        /// the out values.
        /// </summary>
        [DllImport(StandAloneDll, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool MRHighlight_GetStyle(int cat,
                                                out uint bg, out uint fg,
                                                out int  bold, out int  enabled);

        [DllImport(StandAloneDll, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool MRHighlight_SetStyle(int cat, uint bg, uint fg,
                                                int bold, int enabled);

        /// <summary>
        /// Every category starts enabled, with black non-bold text on a light blue fill; only
        /// Inputs, Outputs and ImpactAnalysisCells override the fill and turn bold.
        /// </summary>
        public static HighlightCategoryStyle DefaultStyle(HighlightCategoryId cat) {
            var def = new HighlightCategoryStyle {
                BgColor   = Color.FromArgb(  0xD9, 0xEA, 0xF7),  // D9EAF7 light blue
                TextColor = Color.FromArgb(  0x00, 0x00, 0x00),
                Bold      = false,
                Enabled   = true,
            };
            switch (cat) {
                case HighlightCategoryId.Inputs:
                    def.BgColor = Color.FromArgb(0xE2, 0xF0, 0xD9);  // E2F0D9 light green
                    def.Bold    = true;
                    break;
                case HighlightCategoryId.Outputs:
                    def.BgColor = Color.FromArgb(0xF4, 0xCC, 0xCC);  // F4CCCC light red
                    def.Bold    = true;
                    break;
                case HighlightCategoryId.ImpactAnalysisCells:
                    def.BgColor = Color.FromArgb(0xFF, 0xF2, 0xCC);  // FFF2CC yellow
                    def.Bold    = true;
                    break;
            }
            return def;
        }

        public static HighlightCategoryStyle GetStyle(HighlightCategoryId cat) {
            // Any exception, such as the DLL or its entry point failing to load, is caught here
            // and also leads to the default style.
            try {
                bool ok = MRHighlight_GetStyle((int)cat,
                                               out uint bgRef, out uint fgRef,
                                               out int  boldInt, out int  enabledInt);
                if (ok) {
                    return new HighlightCategoryStyle {
                        BgColor   = ColorFromColorRef(bgRef),
                        TextColor = ColorFromColorRef(fgRef),
                        Bold      = boldInt    != 0,
                        Enabled   = enabledInt != 0,
                    };
                }
            } catch { }
            return DefaultStyle(cat);
        }

        /// <summary>
        /// Any exception, including one from a null style, is caught and dropped, so the method
        /// returns normally whether or not the write happened.
        /// </summary>
        public static void SetStyle(HighlightCategoryId cat, HighlightCategoryStyle style) {
            try {
                uint bgRef = ColorRefFromColor(style.BgColor);
                uint fgRef = ColorRefFromColor(style.TextColor);
                MRHighlight_SetStyle((int)cat, bgRef, fgRef,
                                     style.Bold    ? 1 : 0,
                                     style.Enabled ? 1 : 0);
            } catch { }
        }

        /// <summary>
        /// The top byte is ignored and the result is opaque. Example: 0x00CCCCF4 gives r = 0xF4, g
        /// = 0xCC, b = 0xCC.
        /// </summary>
        static Color ColorFromColorRef(uint cref) {
            int r =  (int)(cref        & 0xFF);
            int g =  (int)((cref >> 8) & 0xFF);
            int b =  (int)((cref >> 16) & 0xFF);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// This is the inverse of ColorFromColorRef; alpha is dropped. Example: (0xF4, 0xCC, 0xCC)
        /// packs to 0xCCCCF4.
        /// </summary>
        static uint ColorRefFromColor(Color c) {
            return (uint)(c.R | (c.G << 8) | (c.B << 16));
        }
    }
}
