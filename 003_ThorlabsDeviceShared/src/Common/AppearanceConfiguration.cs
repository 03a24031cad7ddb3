namespace Thorlabs.Device.Shared.Common
{
    /// <summary>
    /// Theme and ribbon look shared by the shell and the plug-in.
    /// </summary>
    public static class AppearanceConfiguration
    {
        public static string ThemeName { get; set; } = "Material";

        public static bool IsButtonTextDisplay { get; private set; }

        public static int RibbonButtonSize { get; private set; }

        public static int RibbonIconSize { get; private set; }

        public static int RibbonHeight { get; private set; }

        public static bool IsMenuDisplay { get; private set; }

        /// <summary>
        /// Standard buttons are large with their text; the others are small icons only.
        /// </summary>
        public static void SetRibbonAppearance(bool isStandardButton)
        {
            IsButtonTextDisplay = isStandardButton;
            RibbonButtonSize = isStandardButton ? 64 : 36;
            RibbonIconSize = isStandardButton ? 32 : 24;
            RibbonHeight = isStandardButton ? 90 : 48;
        }

        public static void SetShowHideMenu(bool isShow)
        {
            IsMenuDisplay = isShow;
        }
    }
}
