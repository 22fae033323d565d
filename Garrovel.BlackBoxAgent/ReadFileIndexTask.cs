/*
 * Pool task that, when run, calls OnReadFileIndex on the BlackBoxAgentImpl given through SetData
 * and does nothing for any other object.
 */
using Garrovel.CommonLibrary;

namespace Garrovel.BlackBoxAgent
{
    class ReadFileIndexTask : ThreadPoolTask
    {
        protected override void OnExecute()
        {
            BlackBoxAgentImpl blackBoxAgent = GetData() as BlackBoxAgentImpl;
            if (blackBoxAgent != null)
            {
                blackBoxAgent.OnReadFileIndex();
            }
        }
    }
}
