/*
 * Page that joins the trigger parameter view and the trigger chart view and receives trigger data
 * events for one module. The constructor registers with the trigger data event agent, subscribes
 * to the chart-load event for this page's module, and hooks the Loaded events of both child views
 * resolved from the container, handing them to the view model through a proxy. The chart is built
 * only after the chart view has loaded and a load request has arrived, in either order. Data for
 * this module goes to the chart view on the UI thread, and OnClosed undoes the registration,
 * closes the child views and drops the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Garrovel.ProjectEventAgent;
using Garrovel.TriggerOsc.ViewModels;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Ioc;

namespace Garrovel.TriggerOsc.Views
{
    [PageProperty(PageId = "53c2fc15-9dc1-4261-b40a-b66a8e38e766")]
    public partial class TriggerSettingControl : ModulePageView,
        ITriggerDataEvent
    {
        private TriggerOscControl _triggerOscControl;
        private bool _isLoadTriggerOscView;
        private TriggerParameterControl _triggerParameterControl;

        private readonly OscChartEvent _oscChartEvent;
        private readonly Prism.Events.SubscriptionToken _subscriptionToken;

        public TriggerSettingControl(IContainerProvider container, IEventAggregator eventAggregator)
        {
            InitializeComponent();

            ProjectEventAgentContainer.TriggerDataEventAgent.Register(this);

            _oscChartEvent = eventAggregator.GetEvent<OscChartEvent>();
            if (_oscChartEvent != null)
            {
                // The filter passes only trigger-type ModuleLoadTrend events whose ModuleGuid
                // equals this page's, so other pages' events do not build this chart; the payload
                // itself is ignored.
                _subscriptionToken = _oscChartEvent.Subscribe(
                    param => { LoadOscChartContainer(); },
                    p => p.OscType == OscChartType.Trigger && p.Type == EventType.ModuleLoadTrend &&
                         p.ModuleGuid == ModuleGuid);
            }

            // Both child views are resolved here, but the fields that reference them are set only
            // when their Loaded events fire, so they stay null until then.
            var parameterControl = container.Resolve<TriggerParameterControl>();
            if (parameterControl != null)
            {
                parameterControl.Loaded += OnTriggerParameterLoaded;
            }

            var oscChartControl = container.Resolve<TriggerOscControl>();
            if (oscChartControl != null)
            {
                oscChartControl.OwnerParent = this;
                oscChartControl.Loaded += OnOscChartContainerLoaded;
            }

            // The proxy and back-reference reach the view model only if the DataContext is already
            // a TriggerSettingControlViewModel at this point.
            if (DataContext is TriggerSettingControlViewModel viewModel)
            {
                viewModel.Proxy = new ViewProxy<TriggerParameterControl, TriggerOscControl>(
                    parameterControl,
                    oscChartControl
                );
                viewModel.Control = this;
            }
        }

        public void SetAutoGoToWaveDataFlag(bool flag)
        {
            _triggerOscControl?.SetAutoGoToWaveDataFlag(flag);
        }


        public void ClearAllTriggerData()
        {
            _triggerOscControl?.ClearAllTriggerData();
        }

        public void SelectTriggerDataPanelIndex(int selectedIndex)
        {
            // Runs synchronously on the UI thread, so callers on any thread can use it; the index
            // is assigned only when it differs from the current one.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (DataContext is TriggerSettingControlViewModel viewModel)
                {
                    if (viewModel.SelectTriggerDataPanelIndex != selectedIndex)
                    {
                        viewModel.SelectTriggerDataPanelIndex = selectedIndex;
                    }
                }
            }));
        }

        public void ReLoadOscChartView(int selectedIndex)
        {
            // Ignored until the chart container has been built, since before then there is no
            // chart or list to switch between.
            if (_isLoadTriggerOscView)
            {
                _triggerOscControl?.LoadOscChartView(selectedIndex);
            }
        }

        /// <summary>
        /// Runs from both the event and the chart's Loaded handler; the flag makes sure the chart
        /// is built once. Before the chart control is loaded it waits for the Loaded handler.
        /// </summary>
        private void LoadOscChartContainer()
        {
            if (!_isLoadTriggerOscView && _triggerOscControl != null)
            {
                _isLoadTriggerOscView = true;
                _triggerOscControl.LoadOscChartContainer(ModuleGuid);
            }
        }

        public override void OnLoadPage(string moduleGuid)
        {
            base.OnLoadPage(moduleGuid);
        }

        private void OnTriggerParameterLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is TriggerParameterControl view)
            {
                _triggerParameterControl = view;
                // The parameter view is loaded with this page's module GUID each time its Loaded
                // event fires.
                view.OnLoadPage(ModuleGuid);
            }
        }

        private void OnOscChartContainerLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is TriggerOscControl view)
            {
                _triggerOscControl = view;
                LoadOscChartContainer();
            }
        }

        public override void OnClosed()
        {
            // Unregistering first stops OnReadData from being called for this page while the child
            // views are closed and cleared below.
            ProjectEventAgentContainer.TriggerDataEventAgent.UnRegister(this);

            if (_triggerOscControl != null)
            {
                _triggerOscControl.OnClosed();
                _triggerOscControl = null;
            }

            if (_triggerParameterControl != null)
            {
                _triggerParameterControl.OnClosed();
                _triggerParameterControl = null;
            }

            if (_oscChartEvent != null && _subscriptionToken != null)
            {
                _oscChartEvent.Unsubscribe(_subscriptionToken);
            }
        }

        /// <summary>
        /// The start, stop, state and progress callbacks have no effect on this page; only
        /// OnReadData acts.
        /// </summary>
        public void OnStart(string moduleGuid)
        {
        }

        public void OnStop(string moduleGuid)
        {
        }

        public void OnStateChanged(string moduleGuid, int state, string message)
        {
        }

        public void OnStartReadData(string moduleGuid)
        {
        }

        public void OnReadDataProgress(string moduleGuid, double progress, double total)
        {
        }

        public void OnReadDataFinished(string moduleGuid, object result)
        {
        }

        /// <summary>
        /// Events for other modules are ignored. The data goes to the chart view, and if the main
        /// panel is at index 0 it is switched to 1; any other index is left as is.
        /// </summary>
        public void OnReadData(string moduleGuid, object triggerData)
        {
            if (moduleGuid == ModuleGuid)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _triggerOscControl?.LoadBlackBoxData(triggerData);
                    if (DataContext is TriggerSettingControlViewModel viewModel)
                    {
                        if (viewModel.SelectPanelIndex == 0)
                        {
                            viewModel.SelectPanelIndex = 1;
                        }
                    }
                }));
            }
        }
    }
}
