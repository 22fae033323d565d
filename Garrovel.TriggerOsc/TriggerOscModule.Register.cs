using Garrovel.TriggerOsc.ViewModels;
using Garrovel.TriggerOsc.Views;
using Prism.Ioc;

namespace Garrovel.TriggerOsc
{
    public partial class TriggerOscModule
    {
        /// <summary>
        /// The settings page, the two panels it resolves, and their view models (AutoWireViewModel
        /// resolves them through the container).
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<TriggerSettingControl>();
            containerRegistry.Register<TriggerParameterControl>();
            containerRegistry.Register<TriggerOscControl>();
            containerRegistry.Register<TriggerSettingControlViewModel>();
            containerRegistry.Register<TriggerParameterControlViewModel>();
        }
    }
}
