namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The function points (page ids) that each module's drive model offers.
    /// </summary>
    public interface IFunctionPointAgent
    {
        bool HasFunctionPoint(string moduleGuid, string pageId);
    }
}
