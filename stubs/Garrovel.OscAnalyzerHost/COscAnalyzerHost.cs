// Stand-in for the native oscilloscope analyzer (a renderer) behind the C++/CLI COscAnalyzerHost:
// a plain child window drawing nothing, and the data it was handed.
using System;
using System.Runtime.InteropServices;
using Garrovel.ProjectData;

namespace Garrovel.OscAnalyzerHost
{
    public class COscAnalyzerHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        private readonly IOscAnalyzerCallback _callback;
        private IntPtr _hwnd;
        private ContinuousData _continuousData;
        private TriggerData _triggerData;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr hwndParent, IntPtr menu, IntPtr instance, IntPtr param);

        public COscAnalyzerHost(IOscAnalyzerCallback callback)
        {
            this._callback = callback;
        }

        /// <summary>
        /// Makes a plain child window of the parent (a Win32 "STATIC" window, so it needs Windows) and
        /// returns its handle, or 0 when it can't be made (a child window needs a parent, so a parent
        /// of 0 gives 0). The host destroys the window itself after DestroyWnd.
        /// </summary>
        public IntPtr CreateWnd(IntPtr hwndParent)
        {
            this._hwnd = hwndParent == IntPtr.Zero ? IntPtr.Zero : CreateWindowEx(0, "STATIC", string.Empty, WS_CHILD | WS_VISIBLE, 0, 0, 0, 0, hwndParent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return this._hwnd;
        }

        public void DestroyWnd()
        {
            this.ReleaseBlackBoxData();
            this._hwnd = IntPtr.Zero;
        }

        public void LoadContinuousData(ContinuousData data)
        {
            this._continuousData = data;
            this.QueryProperties(data.ElectronicTag, data.ChannelIds);
        }

        public void LoadTriggerData(TriggerData data)
        {
            this._triggerData = data;
            this.QueryProperties(data.ElectronicTag, data.ChannelIds);
        }

        public void ReleaseBlackBoxData()
        {
            this._continuousData = null;
            this._triggerData = null;
        }

        /// <summary>
        /// As the analyzer does before it draws: the product of the data and each channel's range,
        /// precision, sign, bit length and unit.
        /// </summary>
        private void QueryProperties(string electronicTag, int[] channelIds)
        {
            string line = null, model = null, series = null;
            this._callback.GetProductProperty(electronicTag, ref line, ref model, ref series);
            foreach (var channelId in channelIds ?? [])
            {
                double maximum = 0, minimum = 0;
                int precision = 0, bitLength = 0;
                bool signed = false;
                string unit = null;
                this._callback.GetChannelProperty(electronicTag, channelId, ref maximum, ref minimum, ref precision, ref signed, ref bitLength, ref unit);
            }
        }
    }
}
