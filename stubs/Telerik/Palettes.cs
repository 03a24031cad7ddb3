// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>Settings of the Material theme; plain values, set by the program's theme code.</summary>
    public class MaterialPalette
    {
        private MaterialPalette() { }

        public static MaterialPalette Palette { get; } = new MaterialPalette();

        /// <summary>
        /// Every value here starts at its default (colors transparent black, doubles zero,
        /// FontFamily null), unlike Telerik, whose palette starts with the Material theme's own
        /// colors and sizes.
        /// </summary>
        public Color AccentNormalColor { get; set; }
        public Color AccentHoverColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color DividerColor { get; set; }
        public Color DividerSolidColor { get; set; }
        public Color IconColor { get; set; }
        public Color MainColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color ValidationColor { get; set; }
        public Color ComplementaryColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color MarkerInvertedColor { get; set; }
        public Color PrimaryColor { get; set; }
        public Color PrimaryNormalColor { get; set; }
        public Color PrimaryFocusColor { get; set; }
        public Color PrimaryHoverColor { get; set; }
        public Color PrimaryPressedColor { get; set; }
        public Color RippleColor { get; set; }
        public Color ReadOnlyBackgroundColor { get; set; }
        public Color ReadOnlyBorderColor { get; set; }
        public double PrimaryOpacity { get; set; }
        public double SecondaryOpacity { get; set; }
        public double DisabledOpacity { get; set; }
        public double DividerOpacity { get; set; }
        public double FontSizeS { get; set; }
        public double FontSize { get; set; }
        public double FontSizeL { get; set; }
        public FontFamily FontFamily { get; set; }
    }

    /// <summary>Settings of the Fluent theme; plain values, set by the program's theme code.</summary>
    public class FluentPalette
    {
        private FluentPalette() { }

        public static FluentPalette Palette { get; } = new FluentPalette();

        /// <summary>
        /// As above, these start at defaults, not Fluent's own values.
        /// </summary>
        public Color MainColor { get; set; }
        public Color PrimaryColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color AlternativeColor { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
    }
}
