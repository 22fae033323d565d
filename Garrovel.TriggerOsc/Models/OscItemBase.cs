/*
 * Base for tree items: Name is plain, while IsExpanded raises change notification for bound views.
 */
using Prism.Mvvm;

namespace Garrovel.TriggerOsc.Models
{
    public class OscItemBase : BindableBase
    {
        private bool _isExpanded;
        public string Name { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }
    }
}
