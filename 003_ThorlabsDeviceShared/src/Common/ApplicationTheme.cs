/*
 * Dark and Light enums for the Material and Fluent Telerik themes, plus setters that write one
 * Segoe UI font at size 12 and a dark or light set of colours straight into the shared
 * MaterialPalette or FluentPalette. The Material and Fluent setters write identical values, each
 * into its own palette, so changing a colour in one pair needs the same change in the other to
 * keep both themes alike.
 */
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Thorlabs.Device.Shared.Common
{
    public enum MaterialColorStyle
    {
        Dark,
        Light,
    }

    public enum FluentColorStyle
    {
        Dark,
        Light,
    }

    /// <summary>
    /// Fonts and the dark or light colours of the Telerik theme palettes.
    /// </summary>
    public static class ApplicationTheme
    {
        /// <summary>
        /// One FontFamily instance serves both palettes.
        /// </summary>
        private static readonly FontFamily font = new FontFamily("Segoe UI");

        public static void SetMaterialFontFamily()
        {
            MaterialPalette.Palette.FontFamily = font;
            MaterialPalette.Palette.FontSize = 12;
        }

        public static void SetFluentFontFamily()
        {
            FluentPalette.Palette.FontFamily = font;
            FluentPalette.Palette.FontSize = 12;
        }

        public static void SetMaterialColorStyle(MaterialColorStyle style)
        {
            // Any value other than Dark, such as an integer cast to the enum, gives the light
            // colours.
            bool dark = style == MaterialColorStyle.Dark;
            // Dark uses near-black greys for the backgrounds with white markers; light uses white
            // and near-white backgrounds with black markers, so markers contrast with the
            // background in either style.
            MaterialPalette.Palette.MainColor = dark ? Color.FromRgb(0x25, 0x25, 0x25) : Colors.White;
            MaterialPalette.Palette.PrimaryColor = dark ? Color.FromRgb(0x0D, 0x0D, 0x0D) : Color.FromRgb(0xFA, 0xFA, 0xFA);
            MaterialPalette.Palette.AlternativeColor = dark ? Color.FromRgb(0x3F, 0x3F, 0x3F) : Color.FromRgb(0xF5, 0xF5, 0xF5);
            MaterialPalette.Palette.MarkerColor = dark ? Colors.White : Colors.Black;
        }

        public static void SetFluentColorStyle(FluentColorStyle style)
        {
            // Same values as the Material setter, applied to the Fluent palette.
            bool dark = style == FluentColorStyle.Dark;
            FluentPalette.Palette.MainColor = dark ? Color.FromRgb(0x25, 0x25, 0x25) : Colors.White;
            FluentPalette.Palette.PrimaryColor = dark ? Color.FromRgb(0x0D, 0x0D, 0x0D) : Color.FromRgb(0xFA, 0xFA, 0xFA);
            FluentPalette.Palette.AlternativeColor = dark ? Color.FromRgb(0x3F, 0x3F, 0x3F) : Color.FromRgb(0xF5, 0xF5, 0xF5);
            FluentPalette.Palette.MarkerColor = dark ? Colors.White : Colors.Black;
        }
    }
}
