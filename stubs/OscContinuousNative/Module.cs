// Stand-in for the native functions of the mixed C++/CLI assembly (its <Module> class) that
// COscContinuousHost calls: the dialog's creation, window check, destruction, deletion and
// notifications, and ATL's CSimpleString::GetString. Internal, so it never hides ProjectData.Module.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

internal static unsafe class Module
{
    private static readonly HashSet<int> s_windows = new HashSet<int>();
    private static int s_lastWindow;

    internal static CHostDialog* CreateHostDialog(int hWndParent)
    {
        var dialog = (CHostDialog*)NativeMemory.AllocZeroed((nuint)sizeof(CHostDialog));
        dialog->m_hWnd = Interlocked.Increment(ref s_lastWindow);
        CHostDialog.Log[dialog->m_hWnd] = new ConcurrentQueue<string>();
        lock (s_windows) s_windows.Add(dialog->m_hWnd);
        return dialog;
    }

    internal static int IsWindow(int hWnd)
    {
        lock (s_windows) return s_windows.Contains(hWnd) ? 1 : 0;
    }

    internal static void DestroyHostDialog(CHostDialog* dialog)
    {
        lock (s_windows) s_windows.Remove(dialog->m_hWnd);
        Send(dialog, "Destroy");
    }

    /// <summary>
    /// Deletes the dialog object, and with it its window if that is still open.
    /// </summary>
    internal static void DeleteHostDialog(CHostDialog* dialog)
    {
        lock (s_windows) s_windows.Remove(dialog->m_hWnd);
        Send(dialog, "Delete");
        NativeMemory.Free(dialog);
    }

    internal static void NotifyStartOsc(CHostDialog* dialog) => Send(dialog, "StartOsc");

    internal static void NotifyStopOsc(CHostDialog* dialog) => Send(dialog, "StopOsc");

    internal static void NotifyUserTypeChanged(CHostDialog* dialog) => Send(dialog, "UserTypeChanged");

    internal static ushort* GetString(ATL.CSimpleString* str) => str->m_pszData;

    private static void Send(CHostDialog* dialog, string notification) => CHostDialog.Log[dialog->m_hWnd].Enqueue(notification);
}
