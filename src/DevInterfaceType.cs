namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The kinds of interface definitions that the panel creates with its own dialogs.
    /// </summary>
    internal enum DevInterfaceType
    {
        RniInterface,
        LonScannerInterface,
        Ip852Interface
    }
}
