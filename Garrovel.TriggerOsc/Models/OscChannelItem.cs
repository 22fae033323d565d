/*
 * Tree leaf wrapping one OscChannel; IsVisible raises change notification, while Channel does not.
 */
using Garrovel.ConfigData;
using Prism.Mvvm;

namespace Garrovel.TriggerOsc.Models
{
    public class OscChannelItem : OscItemBase
    {
        private bool _isVisible;

        public OscChannel Channel { get; set; }
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }
    }
}
