/*
 * Hosts a native oscilloscope chart window inside WPF and serves as the callback the native host
 * queries for project folders, channel and product properties, and bit names. BuildWindowCore
 * creates the COscAnalyzerHost on first use and asks it for a child window of the WPF parent;
 * DestroyWindowCore and CloseHostWnd both tear down the host and the window and clear the fields,
 * so a second teardown does nothing. Trigger data reaches the host through LoadBlackBoxData and is
 * freed with ReleaseBlackBoxData, and both are no-ops once the host is gone. A message with the
 * full-screen number floats the surrounding dock item and stretches it over the primary screen.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Garrovel.BootInfoAgent;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.UILibrary;
using Garrovel.WpfDocking.Windows.Docking;
using Garrovel.OscAnalyzerHost;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.TriggerOsc;
using Garrovel.TriggerOsc.Views;
using Garrovel.ProjectInterface;

namespace Garrovel.TriggerOsc.Views
{
    internal class OscChartHost : HwndHost,
        IOscAnalyzerCallback
    {
        private const int ID_FULLSCREEN = 1533;

        internal const int WS_CHILD = 0x40000000;
        internal const int WS_VISIBLE = 0x10000000;
        internal const int LBS_NOTIFY = 1;
        internal const int HOST_ID = 2;
        internal const int LISTBOX_ID = 1;
        internal const int WS_VSCROLL = 0x00200000;
        internal const int WS_BORDER = 0x00800000;

        private readonly string _moduleGuid;
        /// <summary>
        /// Zero until CreateWnd returns a window; both teardown paths destroy the window only when
        /// this is nonzero.
        /// </summary>
        private IntPtr _hwndControl;
        private COscAnalyzerHost _host;

        #region Win32 API

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);


        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hWnd, string lpString);


        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);


        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        #endregion

        public OscChartHost(string moduleGuid)
        {
            this._moduleGuid = moduleGuid;
        }

        /// <summary>
        /// Called by the page after each resize. Before the handle exists nothing happens;
        /// afterwards a window with an empty title gets a fixed text, and one that already has a
        /// title is left as is.
        /// </summary>
        internal void Size()
        {
            if (Handle != IntPtr.Zero)
            {
                StringBuilder sb = new StringBuilder(256);
                // Reads at most 255 characters into the 256-slot buffer, leaving room for the
                // terminating null.
                GetWindowText(Handle, sb, 255);
                if (sb.Length <= 0)
                {
                    SetWindowText(Handle, "HWndHost");
                }
            }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Reset first so a failed CreateWnd leaves a zero handle, which is what gets returned
            // to HwndHost.
            _hwndControl = IntPtr.Zero;

            // The host object is reused across window rebuilds and is created again only after a
            // teardown has set it to null.
            if (_host == null)
            {
                _host = new COscAnalyzerHost(this);
            }

            var hwnd = _host.CreateWnd(hwndParent.Handle);
            if (hwnd != IntPtr.Zero)
            {
                _hwndControl = hwnd;
            }

            return new HandleRef(this, _hwndControl);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            if (_host != null)
            {
                _host.DestroyWnd();
                _host = null;
            }

            if (_hwndControl != IntPtr.Zero)
            {
                // Destroys the handle HwndHost passes in, which is the one BuildWindowCore
                // returned.
                DestroyWindow(hwnd.Handle);
                _hwndControl = IntPtr.Zero;
            }
        }

        private void OnFullScreen()
        {
            // Does nothing unless the chart sits inside a DockItem. After toggling, the last
            // floating window of the dock control is taken as the one just floated, moved to the
            // top-left corner and sized to the primary screen.
            var dockItem = UIUtility.GetParentObject<DockItem>(this);
            if (dockItem != null)
            {
                dockItem.ToggleFloating();
                var floatingWindow = dockItem.DockControl.FloatingWindows.LastOrDefault();
                if (floatingWindow != null)
                {
                    floatingWindow.Left = 0;
                    floatingWindow.Top = 0;
                    floatingWindow.Width = SystemParameters.PrimaryScreenWidth;
                    floatingWindow.Height = SystemParameters.PrimaryScreenHeight;
                }
            }
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;
            switch (msg)
            {
                // ID_FULLSCREEN is compared with the message number itself, so full-screen happens
                // only when the native window sends this value as a message.
                case ID_FULLSCREEN:
                    OnFullScreen();
                    break;
            }

            return IntPtr.Zero;
        }

        #region IOscAnalyzerCallback

        /// <summary>
        /// Same teardown as DestroyWindowCore, but started from the native side and using the
        /// stored handle; a later BuildWindowCore then creates a fresh host.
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
            // Both directory lookups return an empty string while no project is open.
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
            if (project == null)
            {
                return string.Empty;
            }

            return project.GetContinuousDataDir();
        }

        public bool GetChannelProperty(string electronicTag, int channelId, ref double maximum,
            ref double minimum, ref int precision, ref bool signed, ref int bitLength, ref string unit)
        {
            var channel = BootInfoAgentContainer.DeviceInfoAgent.GetOscChannel(electronicTag, channelId);
            // An unknown channel gets unsigned 16-bit defaults with range 0 to 65535 and no unit,
            // and false tells the caller they are only defaults.
            if (channel == null)
            {
                maximum = 65535;
                minimum = 0;
                precision = 0;
                signed = false;
                bitLength = 16;
                unit = "";
                return false;
            }

            maximum = channel.Maximum;
            minimum = channel.Minimum;
            precision = channel.Precision;
            // A GetSign result of 1 marks a signed type; any other value is treated as unsigned.
            signed = DataTypeConverter.GetSign(channel.DataType) == 1;
            bitLength = DataTypeConverter.GetBitLength(channel.DataType);
            unit = channel.Unit;
            return true;
        }

        public string GetChannelUnit(string electronicTag, int channelId)
        {
            var channel = BootInfoAgentContainer.DeviceInfoAgent.GetOscChannel(electronicTag, channelId);
            if (channel == null)
            {
                return string.Empty;
            }

            return channel.Unit;
        }

        public bool GetProductProperty(string electronicTag, ref string productLine,
            ref string productModel, ref string productSeries)
        {
            // The fourth element of the boot info tuple is discarded. Each null part becomes an
            // empty string, and the method reports true even when all three are missing.
            var (bootProductLine, bootProductModel, bootProductSeries, _) =
                BootInfoAgentContainer.BootInfoAgent.GetBootInfo(electronicTag);
            productLine = bootProductLine == null ? string.Empty : bootProductLine.Name;
            productModel = bootProductModel == null ? string.Empty : bootProductModel.Name;
            productSeries = bootProductSeries == null ? string.Empty : bootProductSeries.Name;
            return true;
        }


        public void LoadBlackBoxData(object triggerData)
        {
            // Anything that is not a TriggerData is ignored, as is any call after the host has
            // been destroyed.
            if (triggerData is TriggerData data)
            {
                _host?.LoadTriggerData(data);
            }
        }

        public void ReleaseBlackBoxData()
        {
            _host?.ReleaseBlackBoxData();
        }

        public string[] GetOscChannelBitNameCollection(string electronicTag, int slaveId, int type)
        {
            // Returns null when there is no continuous oscilloscope agent; when there is no module
            // agent, the lookup still runs with an empty module GUID.
            var continuousOscAgent = ProjectAgentContainer.ProjectAgent.ContinuousOscAgent;
            if (continuousOscAgent == null)
            {
                return null;
            }

            string moduleGuid = GetModuleGuid(electronicTag, slaveId);
            return continuousOscAgent.GetOscChannelBitNameCollection(moduleGuid, type);
        }

        private string GetModuleGuid(string electronicTag, int slaveId)
        {
            var moduleAgent = ProjectAgentContainer.ProjectAgent.ModuleAgent;
            if (moduleAgent == null)
            {
                return string.Empty;
            }

            return moduleAgent.FindModuleGuid(electronicTag, slaveId);
        }

        #endregion
    }
}
