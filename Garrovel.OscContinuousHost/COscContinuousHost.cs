/*
 * Connects a native host dialog to a managed IOscContinuousCallback. Native CString module
 * identifiers are copied into managed strings and forwarded to the callback. Its answers go back
 * as 0/1 ints, bit lengths or plain values, and a fixed default is used when no callback is set.
 * Notifications run the other way, to the CHostDialog pointer through Module functions, and only
 * while that pointer is non-null. Disposal, whether explicit or from the finalizer, calls Release
 * and then clears the callback. Private helpers turn a channel DataType into a sign code, a bit
 * length or a VARIANT type.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security;
using System.Diagnostics;


using Garrovel.ProjectData;
using Garrovel.ConfigData;

namespace Garrovel.OscContinuousHost
{
    public partial class COscContinuousHost : IDisposable
    {
        /// <summary>
        /// Only the callback is supplied here; the dialog pointer starts null, so DestroyWnd and
        /// the three On* notifications do nothing until it is assigned.
        /// </summary>
        public unsafe COscContinuousHost(IOscContinuousCallback callback)
        {
            this.m_pDialog = null;
            this.m_callback = callback;
        }

        /// <summary>
        /// Runs on the explicit Dispose path: Release first, then the callback is dropped so later
        /// queries fall back to their no-callback defaults.
        /// </summary>
        private void DestroyHost()
        {
            Release();

            if (null != this.m_callback)
            {
                this.m_callback = null;
            }
        }

        /// <summary>
        /// Runs on the finalizer path and takes the same steps as DestroyHost.
        /// </summary>
        private void FinalizeHost()
        {
            Release();

            if (null != this.m_callback)
            {
                this.m_callback = null;
            }
        }

        ~COscContinuousHost()
        {
            Dispose(false);
        }

        /// <summary>
        /// The flag is true when called from Dispose() and false when called from the finalizer;
        /// both branches currently do the same work.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DestroyHost();
            else
                this.FinalizeHost();
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit dispose keeps the finalizer from running
            // Release a second time.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public unsafe void DestroyWnd()
        {
            CHostDialog* dialog = this.m_pDialog;
            // The dialog is destroyed only when the pointer is set and Module.IsWindow returns
            // nonzero for the value read from inside the dialog; m_pDialog is not cleared
            // afterwards.
            if (dialog != null && Module.IsWindow(*(int*)((byte*)dialog + 32)) != 0)
            {
                Module.DestroyHostDialog(this.m_pDialog);
            }
            GC.KeepAlive(this);
        }

        public int StopOsc()
        {
            // The callback is copied into a local so that the null check and the call use the same
            // reference.
            IOscContinuousCallback callback = this.m_callback;
            if (null == callback) return 0;
            int result;
            if (!callback.StopOsc())
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            // Keeps this object reachable until the callback returns, so the finalizer cannot
            // clear the callback in the middle of the call.
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int IsModuleOnline(ATL.CString* moduleGuid)
        {
            if (null == this.m_callback) return 0;
            // new string(char*) copies characters from the CString buffer up to the first null
            // character.
            string guid = new string((char*)Module.GetString((ATL.CSimpleString*)moduleGuid));
            int result;
            if (!this.m_callback.IsModuleOnline(guid))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int GetOscChannelBitLength(ATL.CString* moduleGuid, int channelId)
        {
            // Gives 0 both when there is no callback and when the callback finds no matching
            // channel.
            OscChannel oscChannel = GetOscChannel(moduleGuid, channelId);
            if (null == oscChannel)
            {
                return 0;
            }
            // Uses the same mapping as ConvertToBitLength: Float gives 32, Switch gives 1, and any
            // DataType not listed stays at 16.
            int result = 16;
            switch (oscChannel.DataType)
            {
                case DataType.Int16:
                case DataType.UInt16:
                    result = 16;
                    break;
                case DataType.Int32:
                case DataType.UInt32:
                case DataType.Float:
                    result = 32;
                    break;
                case DataType.Switch:
                    result = 1;
                    break;
            }
            GC.KeepAlive(this);
            return result;
        }

        public int IsAutoSave()
        {
            IOscContinuousCallback callback = this.m_callback;
            if (null == callback) return 0;
            bool isAutoSave = callback.IsAutoSave();
            GC.KeepAlive(this);
            int result;
            if (!isAutoSave)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        public int GetCommunicationBaudRate()
        {
            IOscContinuousCallback callback = this.m_callback;
            // 115200 is the value reported when no callback is set.
            if (null == callback) return 115200;
            int communicationBaudRate = callback.GetCommunicationBaudRate();
            GC.KeepAlive(this);
            return communicationBaudRate;
        }

        public unsafe void OnStartOsc()
        {
            CHostDialog* dialog = this.m_pDialog;
            if (null != dialog)
            {
                Module.NotifyStartOsc(dialog);
            }
            GC.KeepAlive(this);
        }

        public unsafe void OnStopOsc()
        {
            CHostDialog* dialog = this.m_pDialog;
            if (null != dialog)
            {
                Module.NotifyStopOsc(dialog);
            }
            GC.KeepAlive(this);
        }

        public unsafe void OnUserTypeChanged()
        {
            CHostDialog* dialog = this.m_pDialog;
            if (null != dialog)
            {
                Module.NotifyUserTypeChanged(dialog);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sign code: 0 for the signed types and Switch, 1 for the unsigned types, 2 for Float; any
        /// value not listed yields 0.
        /// </summary>
        private int ConvertToSign(DataType dataType)
        {
            int result = 0;
            switch (dataType)
            {
                case DataType.Int16:
                case DataType.Int32:
                case DataType.Switch:
                    result = 0;
                    break;
                case DataType.UInt16:
                case DataType.UInt32:
                    result = 1;
                    break;
                case DataType.Float:
                    result = 2;
                    break;
            }
            return result;
        }

        private int ConvertToBitLength(DataType dataType)
        {
            int result = 16;
            switch (dataType)
            {
                case DataType.Int16:
                case DataType.UInt16:
                    result = 16;
                    break;
                case DataType.Int32:
                case DataType.UInt32:
                case DataType.Float:
                    result = 32;
                    break;
                case DataType.Switch:
                    result = 1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Int16 maps to VT_I2 and UInt16 to VT_UI2 (likewise the 32-bit pair).
        /// </summary>
        private VARENUM ConvertToVarType(DataType dataType)
        {
            // Any value not listed falls back to VT_UI2; for example, Switch becomes VT_BOOL and
            // Float becomes VT_R4.
            VARENUM result = VARENUM.VT_UI2;
            switch (dataType)
            {
                case DataType.Int16:
                    result = VARENUM.VT_I2;
                    break;
                case DataType.UInt16:
                    result = VARENUM.VT_UI2;
                    break;
                case DataType.Int32:
                    result = VARENUM.VT_I4;
                    break;
                case DataType.UInt32:
                    result = VARENUM.VT_UI4;
                    break;
                case DataType.Float:
                    result = VARENUM.VT_R4;
                    break;
                case DataType.Switch:
                    result = VARENUM.VT_BOOL;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps 0 to 1000, 1 to 2000 and 2 to 100; any other input falls back to 1000.
        /// </summary>
        private int ConvertToUnit(int samplingIntervalUnit)
        {
            int result = 1000;
            switch (samplingIntervalUnit)
            {
                case 0:
                    result = 1000;
                    break;
                case 1:
                    result = 2000;
                    break;
                case 2:
                    result = 100;
                    break;
            }
            return result;
        }

        private unsafe OscChannel GetOscChannel(ATL.CString* moduleGuid, int channelId)
        {
            if (null == this.m_callback)
                return null;

            string guid = new string((char*)Module.GetString((ATL.CSimpleString*)moduleGuid));
            OscChannel oscChannel = this.m_callback.GetOscChannel(guid, channelId);
            // The returned channel can be null, and callers such as GetOscChannelBitLength check
            // for that.
            GC.KeepAlive(this);

            return oscChannel;
        }

        private unsafe int GetMaxChannelCount(ATL.CString* moduleGuid)
        {
            // 6 is the channel count reported when no callback is set.
            if (null == this.m_callback) return 6;

            string guid = new string((char*)Module.GetString((ATL.CSimpleString*)moduleGuid));
            int maxChannelCount = this.m_callback.GetMaxChannelCount(guid);
            GC.KeepAlive(this);

            return maxChannelCount;
        }

        /// <summary>
        /// Becomes null after disposal, and from then on every query returns its fixed default
        /// instead of calling out.
        /// </summary>
        private IOscContinuousCallback m_callback;
        /// <summary>
        /// Native dialog pointer; this class only reads it and hands it to Module functions.
        /// </summary>
        private unsafe CHostDialog* m_pDialog;
    }
}
