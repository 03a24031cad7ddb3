/*
 * Names the keys for the shell's localized strings, grouped by ribbon buttons, update checking,
 * settings and about, device selection, support, and device options. CommonServices uses Alert and
 * OK as the header and button text of its connect-failure dialog.
 */
namespace Thorlabs.Device.Shell.Localization
{
    /// <summary>
    /// Members take their numbers from declaration order, so inserting one shifts the value of
    /// every member after it.
    /// </summary>
    public enum ShellLocalizationKey
    {
        /// <summary>
        /// Because Empty is declared first, it has the value zero and is the enum's default.
        /// </summary>
        Empty,

        ConnectRibbonButton,
        DisconnectRibbonButton,
        SettingRibbonButton,
        UpdateRibbonButton,
        SupportRibbonButton,
        HelpRibbonButton,

        Update,
        Download,
        Help,
        CurrentVersion,
        LastestVersion,
        CanUpdate,
        CheckForUpdate,
        ForMoreInfomation,
        SoftwareWebpage,
        ServerUnavailable,
        NoSoftwareAvailable,
        ParsingError,
        NoNeedToUpdate,
        VersionNotFound,


        Settings,
        Miscellaneous,
        About,
        Options,
        Language,
        Theme,
        Dark,
        Light,

        Version,
        Manual,
        SeeTheManual,
        ViewCPPSDK,
        ViewLabViewSDK,
        ViewPythonSDK,
        License,
        ViewLicense,
        ViewDetailInfo,

        SelectDeviceWindowTitle,
        SN,
        FriendlyName,
        Description,
        Connection,
        Refresh,
        OK,
        Cancel,
        Port,

        Support,
        LogInfo,
        CopyToClipboard,
        SaveToDisk,
        SupportWindowDescription1,
        SupportWindowDescription2,

        Brightness,
        Timeout,
        ReStore,
        RestoreTips,
        RestoreMessge,
        ReStoreConfirm,
        Alert,
        ConnectFailed,
        ConnectLost,
        Rights,

        Never,
        KWL,
        AutoKWL,
        Connected,
        Disconnect
    }
}
