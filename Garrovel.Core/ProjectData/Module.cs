/*
 * Holds the state of one drive module. UtilHelper.HasPrivilege compares its UserType with the
 * PrivilegeType of a parameter or channel, and its FunctionVariableManager and TriggerInfo stay
 * null until assigned.
 */
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// One drive module of the project.
    /// </summary>
    public class Module
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string ElectronicTag { get; set; }
        public string Version { get; set; }
        public int SlaveId { get; set; }
        public bool IsOnline { get; set; }
        public UserType UserType { get; set; }
        public FunctionVariableManager FunctionVariableManager { get; set; }
        public TriggerInfo TriggerInfo { get; set; }
        public bool IsModified { get; set; }
    }
}
