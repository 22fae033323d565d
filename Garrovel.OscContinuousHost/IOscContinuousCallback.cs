/*
 * Contract through which the host asks its managed owner for module data and Osc control. It
 * covers starting and stopping, directories, module identity lookups, channel definitions, bit
 * names and counts, baud rate and privileges. A module GUID string is the key that most methods
 * share.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using System.Runtime.InteropServices;


namespace Garrovel.OscContinuousHost
{
    public interface IOscContinuousCallback
    {
        OscModuleInfoManager GetOscModuleInfo();
        
        /// <summary>
        /// The U1 marshalling makes each bool return value one byte wide for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartOsc(OscModuleParamManager oscModuleParamManager, ref string errorMessage);

        [return: MarshalAs(UnmanagedType.U1)]
        bool StopOsc();

        string GetOscDir();

        string GetWaveDataDir();

        string GetModuleAddress(string moduleGuid);

        string GetElectronicTag(string moduleGuid);

        string GetModuleName(string moduleGuid);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsModuleOnline(string moduleGuid);

        string GetModuleGuid(string electronicTag, int slaveId);

        string GetParameterId(string moduleGuid, string parameterKey);

        /// <summary>
        /// May return null, which COscContinuousHost treats as a missing channel and answers with
        /// 0.
        /// </summary>
        OscChannel GetOscChannel(string moduleGuid, int channelId);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsAutoSave();

        int GetMaxChannelCount(string moduleGuid);

        string[] GetOscChannelBitNameCollection(string moduleGuid, int type);

        int GetOscChannelBitCount(string moduleGuid, int type);

        int GetCommunicationBaudRate();

        [return: MarshalAs(UnmanagedType.U1)]
        bool HasPrivilege(string moduleGuid, PrivilegeType privilegeType);
    }
}
