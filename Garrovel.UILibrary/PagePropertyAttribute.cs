using System;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// Marks a ModulePageView with the function point (page id) it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PagePropertyAttribute : Attribute
    {
        public string PageId { get; set; }
    }
}
