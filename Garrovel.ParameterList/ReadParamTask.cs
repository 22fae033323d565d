/*
 * Thread-pool task whose execution hands control back to the parameter list view model to read
 * parameters.
 */
using Garrovel.CommonLibrary;
using Garrovel.ParameterList.ViewModels;

namespace Garrovel.ParameterList
{
    internal class ReadParamTask : ThreadPoolTask
    {
        protected override void OnExecute()
        {
            // The task data must be the ParameterListControlViewModel; any other value, or none,
            // leaves the task doing nothing.
            ParameterListControlViewModel viewModel = GetData() as ParameterListControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnExecuteReadParam();
            }
        }
    }
}
