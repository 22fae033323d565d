/*
 * Tree nodes for the channel lists, raising change notification through Prism's SetProperty; a
 * module group holds child items and a module guid, a leaf carries a channel id, and every node
 * can point back to its parent.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// A node of the channel trees: a module group or a channel leaf.
    /// </summary>
    public class ChannelItem : BindableBase
    {
        private string _name;
        private bool _isExpanded;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Parent and the plain properties below raise no change notification.
        /// </summary>
        public ChannelItem Parent { get; set; }
    }

    public class LeafChannelItem : ChannelItem
    {
        public int ChannelId { get; set; }
    }

    public class ModuleGroupItem : ChannelItem
    {
        private ObservableCollection<ChannelItem> _items;

        public string ModuleGuid { get; set; }

        public ObservableCollection<ChannelItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }
    }
}
