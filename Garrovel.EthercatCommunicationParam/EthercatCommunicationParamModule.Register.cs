/*
 * Registers the EtherCAT communication parameter page, its view models and its two dialogs with
 * the Prism container. The dialogs are registered as WindowBase under names, so callers resolve
 * them by name, as the page view model does with "ParameterCompareWindow_Ethercat".
 */
using Prism.Ioc;
using Garrovel.UILibrary;
using Garrovel.EthercatCommunicationParam.ViewModels;
using Garrovel.EthercatCommunicationParam.Views;

namespace Garrovel.EthercatCommunicationParam
{
    public partial class EthercatCommunicationParamModule
    {
        /// <summary>
        /// The page, its view models and the dialogs the view models resolve by name.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<EthercatCommunicationParamControl>();
            containerRegistry.Register<EthercatCommunicationParamControlViewModel>();
            containerRegistry.Register<ParameterCompareWindowViewModel>();
            containerRegistry.Register<ProgressWindowViewModel>();
            containerRegistry.Register<WindowBase, ParameterCompareWindow>("ParameterCompareWindow_Ethercat");
            containerRegistry.Register<WindowBase, ProgressWindow>("ProgressWindow_Ethercat");
        }
    }
}
