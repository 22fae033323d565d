using System;

namespace Garrovel.OscContinuousHost
{
    public partial class COscContinuousHost
    {
        /// <summary>
        /// Creates the native dialog as a child of hwndParent and returns its window handle.
        /// </summary>
        public unsafe IntPtr CreateWnd(IntPtr hwndParent)
        {
            this.m_pDialog = Module.CreateHostDialog((int)hwndParent);
            IntPtr hwnd = new IntPtr(*(int*)((byte*)this.m_pDialog + 32));
            GC.KeepAlive(this);
            return hwnd;
        }

        /// <summary>
        /// Deletes the native dialog once; later calls, from either teardown path, find it gone.
        /// </summary>
        private unsafe void Release()
        {
            CHostDialog* dialog = this.m_pDialog;
            if (null != dialog)
            {
                this.m_pDialog = null;
                Module.DeleteHostDialog(dialog);
            }
        }
    }
}
