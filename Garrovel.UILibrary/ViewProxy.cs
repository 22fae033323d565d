namespace Garrovel.UILibrary
{
    /// <summary>
    /// Holds two views of a page for its XAML to show.
    /// </summary>
    public class ViewProxy<T1, T2>
    {
        public ViewProxy(T1 view1, T2 view2)
        {
            this.View1 = view1;
            this.View2 = view2;
        }

        public T1 View1 { get; }
        public T2 View2 { get; }
    }
}
