/*
 * Turns an OscInfo into the item list for a trigger channel tree: loose channels come first as
 * channel items, then one group item per channel group holding that group's channels. A channel is
 * kept only if it is trigger-visible and the user type has its privilege, and the same filter runs
 * for loose and grouped channels. The list is built in one pass and returned as is.
 */
using Garrovel.BootInfoAgent;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using System.Collections.Generic;
using System.Linq;
using Garrovel.TriggerOsc.Models;

namespace Garrovel.TriggerOsc
{
    internal static class OscInfoExtension
    {
        /// <summary>
        /// 获取通道列表
        /// </summary>
        /// <param name="oscInfo"></param>
        /// <param name="userType">用户类型</param>
        /// <returns></returns>
        public static IList<OscItemBase> GetOscItems(this OscInfo oscInfo, UserType userType)
        {
            var items = new List<OscItemBase>();
            // A null OscInfo yields an empty list rather than null, so callers can iterate or bind
            // the result without a check.
            if (oscInfo == null)
            {
                return items;
            }

            if (oscInfo.OscChannels != null && oscInfo.OscChannels.Any())
            {
                foreach (var oscChannel in oscInfo.OscChannels)
                {
                    if (oscChannel == null)
                    {
                        continue;
                    }

                    // The same test is repeated for grouped channels below; a hidden channel, or
                    // one whose privilege type the user lacks, is left out of the tree entirely.
                    if (!oscChannel.TriggerVisible || !UtilHelper.HasPrivilege(userType, oscChannel.PrivilegeType))
                    {
                        continue;
                    }

                    // The display name joins Id and Name with an underscore, so a channel with Id
                    // 3 and Name Speed shows as 3_Speed.
                    items.Add(new OscChannelItem
                    {
                        Name = string.Format("{0}_{1}", oscChannel.Id, oscChannel.Name),
                        Channel = oscChannel
                    });
                }
            }

            if (oscInfo.OscChannelGroups != null && oscInfo.OscChannelGroups.Any())
            {
                foreach (var oscChannelGroup in oscInfo.OscChannelGroups)
                {
                    if (oscChannelGroup == null)
                    {
                        continue;
                    }

                    var gItem = new OscGroupItem
                    {
                        Items = new List<OscItemBase>(),
                        Name = oscChannelGroup.Name,
                        IsExpanded = true
                    };

                    if (oscChannelGroup.OscChannels != null && oscChannelGroup.OscChannels.Any())
                    {
                        foreach (var oscChannel in oscChannelGroup.OscChannels)
                        {
                            if (oscChannel == null)
                            {
                                continue;
                            }

                            if (!oscChannel.TriggerVisible || !UtilHelper.HasPrivilege(userType, oscChannel.PrivilegeType))
                            {
                                continue;
                            }

                            gItem.Items.Add(new OscChannelItem
                            {
                                Name = string.Format("{0}_{1}", oscChannel.Id, oscChannel.Name),
                                Channel = oscChannel
                            });
                        }
                    }

                    // A group whose channels were all filtered out, or that had none, is not
                    // added, so the tree never shows an empty group.
                    if (gItem.Items.Any())
                    {
                        items.Add(gItem);
                    }
                }
            }

            // Once the list holds at least one group, every top-level item, loose channels and
            // groups alike, is set to collapsed; a list with only loose channels keeps each item's
            // IsExpanded untouched.
            if (items.OfType<OscGroupItem>().Any())
            {
                foreach (var itm in items)
                {
                    itm.IsExpanded = false;
                }
            }

            return items;
        }
    }
}
