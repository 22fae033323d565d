using System.Collections.Generic;
using Garrovel.ConfigData;
using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The trigger oscilloscope of the project's modules: arms the drive with a TriggerInfo, tells
    /// the TriggerDataEventAgent when the capture is taken and reads it; Start, Stop and the
    /// device queries throw TriggerOscAgentException when the module's drive is offline.
    /// </summary>
    public interface ITriggerAgent
    {
        OscInfo GetOscInfo(string moduleGuid);
        OscChannel[] GetTriggerChannel(string moduleGuid, UserType userType);
        OscChannel[] GetConditionChannel(string moduleGuid, UserType userType);
        RelationTypeInfo[] GetRelationTypes();
        IEnumerable<ConditionTypeInfo> GetConditionTypes();
        double GetTimeMinInterval(string moduleGuid);
        int GetMaxChannelCount(string moduleGuid);
        bool Start(string moduleGuid, TriggerInfo triggerInfo);
        bool Stop(string moduleGuid);
        void ReadData(string moduleGuid);
        void CancelReadTriggerData(string moduleGuid);
        TriggerInfo LoadTriggerInfoFile(string fileName);
        void SaveTriggerInfo(string fileName, string moduleGuid, TriggerInfo triggerInfo);
    }

    /// <summary>
    /// The state of a trigger capture that listeners are told of; CONFIGED: the capture is taken.
    /// </summary>
    public enum OscState
    {
        CONFIGED,
    }
}
