namespace Garrovel.ConfigData
{
    /// <summary>
    /// A product line, model or series that a drive model belongs to.
    /// </summary>
    public class ProductInfo
    {
        public string Name { get; set; }
    }
}
