/*
 * Hosts a native chart window from COscAnalyzerHost inside WPF through HwndHost. BuildWindowCore
 * creates the COscAnalyzerHost on demand, passing this object as its IOscAnalyzerCallback, and
 * returns the window handle that host creates. DestroyWindowCore and CloseHostWnd tear both down.
 * The public Get methods return project directories, channel ranges and units, product names and
 * bit names from the project and boot-info agents, falling back to empty strings, defaults or null
 * when a source is missing. Loaded data reaches the native host only while that host exists.
 */
using Garrovel.BootInfoAgent;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.OscAnalyzerHost;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Garrovel.WpfDocking.Windows.Docking;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace Garrovel.DataRecorder
{
    class OscChartHost : HwndHost, IOscAnalyzerCallback
    {
        /// <summary>
        /// WndProc compares each incoming message number with this value and enters full screen on
        /// a match.
        /// </summary>
        const int ID_FULLSCREEN = 0x05fd;
        private IntPtr _hwndControl;
        internal const int
            WS_CHILD = 0x40000000,
            WS_VISIBLE = 0x10000000,

            LBS_NOTIFY = 0x00000001,
            HOST_ID = 0x00000002,
            LISTBOX_ID = 0x00000001,
            WS_VSCROLL = 0x00200000,
            WS_BORDER = 0x00800000;
        /// <summary>
        /// Null before the first BuildWindowCore and after either teardown path, so the next build
        /// starts a new native host.
        /// </summary>
        private COscAnalyzerHost _host;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        public OscChartHost()
        {
        }

        /// <summary>
        /// Gives the hosted window the text HWndHost only when it has none. The 256-character
        /// buffer with a limit of 255 leaves room for the terminating null.
        /// </summary>
        internal void Size()
        {
            if (Handle != IntPtr.Zero)
            {
                StringBuilder strBuild = new StringBuilder(256);
                GetWindowText(Handle, strBuild, 255);
                if (strBuild.Length <= 0)
                {
                    SetWindowText(Handle, "HWndHost");
                }
            }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Cleared first so that a failed CreateWnd returns a zero handle instead of a stale
            // one from an earlier build.
            _hwndControl = IntPtr.Zero;

            if(_host == null)
            {
                _host = new COscAnalyzerHost(this);
            }
            var hwndControl = _host.CreateWnd(hwndParent.Handle);
            if (hwndControl != IntPtr.Zero)
            {
                _hwndControl = hwndControl;
            }

            return new HandleRef(this, _hwndControl);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The native host is told to destroy its window before the handle itself is destroyed;
            // the handle here is the one WPF passes in.
            if (_host != null)
            {
                _host.DestroyWnd();
                _host = null;
            }

            if (_hwndControl != IntPtr.Zero)
            {
                DestroyWindow(hwnd.Handle);

                _hwndControl = IntPtr.Zero;
            }
        }

        private void OnFullScreen()
        {
            // Does nothing unless this host sits inside a DockItem. After the item is toggled to
            // floating, the last window in the dock control's floating list is moved to the
            // top-left corner and sized to the primary screen.
            var dockItem = UIUtility.GetParentObject<DockItem>(this);
            if (dockItem != null)
            {
                dockItem.ToggleFloating();
                var window = dockItem.DockControl.FloatingWindows.LastOrDefault();
                if (window != null)
                {
                    window.Left = 0;
                    window.Top = 0;
                    window.Width = SystemParameters.PrimaryScreenWidth;
                    window.Height = SystemParameters.PrimaryScreenHeight;
                }
            }
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Leaving handled false lets every message, including the full-screen one, go on to
            // default processing.
            handled = false;

            if (msg == ID_FULLSCREEN)
            {
                OnFullScreen();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Does the same teardown as DestroyWindowCore but through the stored handle, and is called
        /// when the curve page closes. Both fields end up cleared, so a second call does nothing
        /// more.
        /// </summary>
        public void CloseHostWnd()
        {
            if (_host != null)
            {
                _host.DestroyWnd();
                _host = null;
            }

            if (_hwndControl != IntPtr.Zero)
            {
                DestroyWindow(_hwndControl);

                _hwndControl = IntPtr.Zero;
            }
        }

        public string GetOscDir()
        {
            var project = ProjectAgentContainer.ProjectAgent.Project;
            if (project == null)
            {
                return string.Empty;
            }

            return project.GetOscConfigDir();
        }

        public string GetWaveDataDir()
        {
            var project = ProjectAgentContainer.ProjectAgent.Project;
            if(project == null)
            {
                return string.Empty;
            }

            return project.GetContinuousDataDir();
        }

        /// <summary>
        /// For an unknown channel the outputs fall back to unsigned, 16-bit, 0 to 65535, no
        /// decimals and no unit. The method then returns false so the caller can tell defaults
        /// apart.
        /// </summary>
        public bool GetChannelProperty(string electronicTag, int channelId, ref double maximum, ref double minimum, ref int precision, ref bool signed, ref int bitLength, ref string unit)
        {
            var oscChannel = BootInfoAgentContainer.DeviceInfoAgent.GetOscChannel(electronicTag, channelId);
            if (oscChannel == null)
            {
                maximum = 65535;
                minimum = 0;
                precision = 0;
                signed = false;
                bitLength = 16;
                unit = "";
                return false;
            }

            maximum = oscChannel.Maximum;
            minimum = oscChannel.Minimum;
            precision = oscChannel.Precision;
            // Signed only when GetSign returns exactly 1; the range, precision and unit come
            // straight from the channel record.
            signed = DataTypeConverter.GetSign(oscChannel.DataType) == 1;
            bitLength = DataTypeConverter.GetBitLength(oscChannel.DataType);
            unit = oscChannel.Unit;
            return true;
        }

        public string GetChannelUnit(string electronicTag, int channelId)
        {
            var oscChannel = BootInfoAgentContainer.DeviceInfoAgent.GetOscChannel(electronicTag, channelId);
            if (oscChannel == null)
            {
                return string.Empty;
            }

            return oscChannel.Unit;
        }

        public bool GetProductProperty(string electronicTag, ref string productLine, ref string productModel, ref string productSeries)
        {
            // The fourth element of the boot info is not used. Each missing part gives an empty
            // name, and the method returns true in every case.
            var (line, model, series, _) = BootInfoAgentContainer.BootInfoAgent.GetBootInfo(electronicTag);

            productLine = line == null ? string.Empty : line.Name;
            productModel = model == null ? string.Empty : model.Name;
            productSeries = series == null ? string.Empty : series.Name;

            return true;
        }

        public string[] GetOscChannelBitNameCollection(string electronicTag, int slaveId, int type)
        {
            var continuousOscAgent = ProjectAgentContainer.ProjectAgent.ContinuousOscAgent;
            if (continuousOscAgent == null)
            {
                return null;
            }
            // The module is found by electronic tag and slave id; with no module agent, the lookup
            // uses an empty GUID.
            var moduleGuid = GetModuleGuid(electronicTag, slaveId);
            return continuousOscAgent.GetOscChannelBitNameCollection(moduleGuid, type);
        }

        private string GetModuleGuid(string electronicTag, int slaveId)
        {
           var moduleAgent = ProjectAgentContainer.ProjectAgent.ModuleAgent;
            if(moduleAgent == null)
            {
                return string.Empty;
            }

            return moduleAgent.FindModuleGuid(electronicTag, slaveId);
        }

        public void LoadBlackBoxData(object continuousData)
        {
            // Anything other than ContinuousData is ignored, as is any data that arrives while no
            // native host exists.
            if (continuousData is ContinuousData data)
            {
                _host?.LoadContinuousData(data);
            }
        }

        public void ReleaseBlackBoxData()
        {
            _host?.ReleaseBlackBoxData();
        }
    }
}
