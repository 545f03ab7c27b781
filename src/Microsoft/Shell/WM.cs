namespace Microsoft.Shell
{
    /// <summary>
    /// Window message numbers, as NativeMethods.MessageHandler receives them.
    /// </summary>
    internal enum WM
    {
    }
}
