using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.ViewModels;
using Garrovel.ParameterList.Views;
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
        /// The module registers nothing and does nothing on initialization; its views and view
        /// models come in only through the using directives.
        /// </summary>
        public ParamListModule()
        {

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
