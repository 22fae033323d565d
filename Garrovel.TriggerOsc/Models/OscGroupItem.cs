/*
 * Tree node whose Items can hold channels or nested groups.
 */
using Prism.Mvvm;
using System.Collections.Generic;
namespace Garrovel.TriggerOsc.Models
{
    public class OscGroupItem : OscItemBase
    {
        public IList<OscItemBase> Items { get; set; }
    }
}
