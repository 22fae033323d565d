using Garrovel.ConfigData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// What a drive model, found by its electronic tag, is: its product line, model and series, and
    /// its version; each is null for an unknown drive model.
    /// </summary>
    public interface IBootInfoAgent
    {
        (ProductInfo Line, ProductInfo Model, ProductInfo Series, string Version) GetBootInfo(string electronicTag);
    }
}
