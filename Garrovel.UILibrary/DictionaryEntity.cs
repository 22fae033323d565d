namespace Garrovel.UILibrary
{
    /// <summary>
    /// An id with its shown name, for drop-down lists.
    /// </summary>
    public class DictionaryEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
