namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The kinds of argument the host's script language hands to .NET calls.
    /// </summary>
    internal enum MbParamType
    {
        Integer,
        SmallInt,
        LargeInt,
        Float,
        Logical,
        String,
        StringFixed,
        IntPtr,
        This,
        RefPtr,
        Struct,
        Array
    }
}
