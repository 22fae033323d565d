using Prism.Mvvm;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// View model of a module page; ModulePageView sets ModuleGuid and calls OnInitialized when the
    /// page is loaded, and OnClosed when it is closed.
    /// </summary>
    public class ModuleDataContextBase : BindableBase
    {
        public string ModuleGuid { get; set; }

        public virtual void OnInitialized()
        {
        }

        public virtual void OnLoaded()
        {
        }

        public virtual void OnUnloaded()
        {
        }

        public virtual void OnClosed()
        {
        }
    }
}
