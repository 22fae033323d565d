// Stand-in for the native continuous-oscilloscope dialog (CHostDialog) that COscContinuousHost
// owns: it draws nothing; it owns a window handle, an int at byte offset 32 as the host reads it,
// and keeps the notifications it was sent.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 36)]
public struct CHostDialog
{
    [FieldOffset(32)]
    public int m_hWnd;

    /// <summary>
    /// What each dialog was sent, by its window handle, in order ("StartOsc", ..., "Delete").
    /// </summary>
    public static readonly ConcurrentDictionary<int, ConcurrentQueue<string>> Log = new ConcurrentDictionary<int, ConcurrentQueue<string>>();
}
