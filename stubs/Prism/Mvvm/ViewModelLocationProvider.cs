// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Mvvm
{
    /// <summary>
    /// Finds and creates the view model of a view by name: X.Views.Name → X.ViewModels.NameViewModel
    /// in the view's assembly, created by the default factory (the start sets it to the container).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static Func<Type, object> _defaultViewModelFactory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewModelType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            if (viewModelType != null)
            {
                setDataContextCallback(view, _defaultViewModelFactory(viewModelType));
            }
        }
    }
}
