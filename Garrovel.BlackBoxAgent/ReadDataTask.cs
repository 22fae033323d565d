/*
 * Pool task whose run calls OnReadData on the BlackBoxAgentImpl set through SetData; any other
 * data object does nothing.
 */
using Garrovel.CommonLibrary;

namespace Garrovel.BlackBoxAgent
{
    class ReadDataTask : ThreadPoolTask
    {
        protected override void OnExecute()
        {
            var agent = this.GetData() as BlackBoxAgentImpl;
            if (agent != null)
            {
                agent.OnReadData();
            }
        }
    }
}
