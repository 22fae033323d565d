using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;

namespace Garrovel.TriggerOsc
{
    public partial class TriggerOscModule : IModule
    {
        /// <summary>
        /// Neither the container nor the event aggregator is used here; the module does no
        /// start-up work (RegisterTypes registers its pages and view models).
        /// </summary>
        public TriggerOscModule(IContainerExtension container, IEventAggregator eventAggregator)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
