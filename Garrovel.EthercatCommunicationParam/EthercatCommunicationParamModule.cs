using Prism.Ioc;
using Prism.Modularity;
using Garrovel.UILibrary;
using Garrovel.EthercatCommunicationParam.Views;

namespace Garrovel.EthercatCommunicationParam
{
    /// <summary>
    /// 模块注册相关类
    /// </summary>
    public partial class EthercatCommunicationParamModule : IModule
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public EthercatCommunicationParamModule()
        { 
            
        }
        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <param name="containerProvider"></param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        
    }
}
