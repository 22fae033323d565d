/*
 * View model that forwards recorded continuous data to an attached curve control; its lifecycle
 * overrides only call the base class.
 */
namespace Garrovel.DataRecorder
{
    class CurveViewModel : Garrovel.UILibrary.ModuleDataContextBase
    {
        public CurveViewModel() : base() 
        {
            Init();
        }
        private void Init()
        {

        }

        internal CurveControl Control { get; set; }

        public override void OnInitialized()
        {
            base.OnInitialized();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
        }
        public override void OnUnloaded()
        {
            base.OnUnloaded();
        }

        internal void LoadBlackBoxData(object continuousData)
        {
            // When Control has not been assigned, the call is skipped and the data is not kept for
            // later.
            Control?.LoadBlackBoxData(continuousData);
        }

    }
}
