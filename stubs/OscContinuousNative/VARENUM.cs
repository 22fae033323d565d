// Stand-in for the VARENUM of the Windows SDK (wtypes.h), with the values the host uses.
internal enum VARENUM
{
    VT_I2 = 2,
    VT_I4 = 3,
    VT_R4 = 4,
    VT_BOOL = 11,
    VT_UI2 = 18,
    VT_UI4 = 19,
}
