/*
 * Helpers for the recorder pages: a pass-through to the function point agent, and a builder of
 * channel leaves from oscilloscope info.
 */
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.FunctionPointAgent;
using System.Collections.ObjectModel;
using System.Linq;

namespace Garrovel.DataRecorder
{
    internal static class Utility
    {
        public static bool HasFunctionPoint(string moduleGuid, string functionPointId)
        {
            return FunctionPointAgentContainer.FunctionPointAgent.HasFunctionPoint(moduleGuid, functionPointId);
        }

        /// <summary>
        /// The channels, loose and grouped, that the user type may see, as leaves of the module
        /// group; empty for no oscilloscope info.
        /// </summary>
        public static ObservableCollection<ChannelItem> GetChannelItems(OscInfo oscInfo, ModuleGroupItem parent, UserType userType)
        {
            var items = new ObservableCollection<ChannelItem>();
            if (oscInfo == null)
            {
                return items;
            }

            // Loose channels come first, then each group's channels in group order; groups
            // themselves get no node of their own.
            var channels = oscInfo.OscChannels.Concat(oscInfo.OscChannelGroups.SelectMany(g => g.OscChannels));
            // Channels whose privilege the user type lacks, as decided by UtilHelper.HasPrivilege,
            // are left out.
            foreach (var channel in channels.Where(c => UtilHelper.HasPrivilege(userType, c.PrivilegeType)))
            {
                // The leaf name joins id and name with an underscore, e.g. channel 3 named Speed
                // shows as "3_Speed".
                items.Add(new LeafChannelItem { Name = string.Format("{0}_{1}", channel.Id, channel.Name), ChannelId = channel.Id, Parent = parent });
            }
            return items;
        }
    }
}
