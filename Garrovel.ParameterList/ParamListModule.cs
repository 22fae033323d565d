/*
 * Registers this module's page, view models and pop-up windows with the Prism container so other
 * code can resolve them by type or by window name. RegisterTypes does all the work during module
 * loading, and OnInitialized has nothing to do afterwards. Window names come from CommonHelper, so
 * a lookup must use those same constants to get the matching window.
 */
using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.ViewModels;
using Garrovel.ParameterList.Views;
using Garrovel.UILibrary;
using Prism.Ioc;
using Prism.Modularity;

namespace Garrovel.ParameterList
{
    /// <summary>
    /// 参数列表模块
    /// </summary>
    public class ParamListModule : IModule
    {
        /// <summary>
        /// The module does nothing on initialization; RegisterTypes registers its page, view
        /// models and named windows.
        /// </summary>
        public ParamListModule()
        {

        }

        /// <summary>
        /// Prism calls this before OnInitialized, so every type here is resolvable by the time the
        /// module is initialized.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register without a name or lifetime gives a new instance on each resolve, so each
            // request gets its own control and view model.
            containerRegistry.Register<ParameterListControl>();
            containerRegistry.Register<ParameterListControlViewModel>();
            containerRegistry.Register<CustomParameterWindowViewModel>();
            containerRegistry.Register<ParameterCompareWindowViewModel>();
            containerRegistry.Register<SelectParameterWindowViewModel>();
            containerRegistry.Register<ProgressWindowViewModel>();
            // Each window is registered under WindowBase with a name, so callers resolve the base
            // type by that name; reusing a name would let the later registration replace the
            // earlier one.
            containerRegistry.Register<WindowBase, CustomParameterWindow>(CommonHelper.CustomParameterWindow);
            containerRegistry.Register<WindowBase, SelectParameterWindow>(CommonHelper.SelectParameterWindow);
            containerRegistry.Register<WindowBase, ProgressWindow>(CommonHelper.ProgressWindow);
            containerRegistry.Register<WindowBase, ParameterCompareWindow>(CommonHelper.ParameterCompareWindow);
            containerRegistry.Register<WindowBase, ViewSettingWindow>(CommonHelper.ViewSettingWindow);
            containerRegistry.Register<WindowBase, UploadSelectWindow>(CommonHelper.UploadSelectWindow);
            containerRegistry.Register<WindowBase, MultiWriteWindow>(CommonHelper.MultiWriteWindow);
        }

        /// <summary>
        /// Left empty because all setup happens in RegisterTypes.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
