/*
 * Registers the motor parameter page with the Prism container and defines a set of internal string
 * constants; module initialization itself does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;


using Garrovel.MotorParam.Views;
using Garrovel.UILibrary;
using Garrovel.ProjectAgent;
using Garrovel.ProjectInterface;
using Garrovel.CommonLibrary;
using Garrovel.MotorParam.ViewModels;

namespace Garrovel.MotorParam
{
    public class MotorParamModule : IModule
    {
        public MotorParamModule()
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register with no lifetime argument is a transient registration, so each resolve
            // creates a new control.
            containerRegistry.Register<MotorParamControl>();
        }
    }

    internal class Constant
    {
        public const string MotorInit = "MotorInit";
        public const string SuperUserPasswordStatus = "SuperUserPasswordStatus";
        public const string MotorEncoderStatus = "MotorEncoderStatus";
        public const string ServoSuperUser = "ServoSuperUser";
    }
}
