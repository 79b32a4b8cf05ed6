namespace weldaTix
{
    /// <summary>
    /// BSEC is zero, so an unset VpnMode field or default value means BSEC.
    /// </summary>
    internal enum VpnMode
    {
        BSEC = 0,
        TV = 1
    }
}
