namespace CYREDEX
{
    /// <summary>
    /// A Router Settings ablak megjelenítéséért felelős delegate.
    /// Free Pascal-ból Marshal.GetDelegateForFunctionPointer-rel alakítjuk át függvénymutatóvá.
    /// </summary>
    public delegate void ShowRouterSettingsDelegate(System.IntPtr ShowRSFunc, ref int nNetsCount, ref int nNetsToRoute);

    /// <summary>
    /// A TNet window callback delegate.
    /// Free Pascal-ból Marshal.GetDelegateForFunctionPointer-rel alakítjuk át függvénymutatóvá.
    /// </summary>
    public delegate string TNetDialogCallbackDelegate(string Data, System.IntPtr DialogCallBack);
}
