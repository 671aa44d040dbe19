namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The interface kind picked in the New Interface Wizard (AddInterfaceForm).
    /// </summary>
    internal enum AddInterfaceFormResult
    {
        RniSelected,
        LonScannerSelected,
        Ip852Selected
    }
}
