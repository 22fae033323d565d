/*
 * Ids of the module function variables the agent reads or writes: state, frequency and trigger for
 * data, and state and trigger for the file index.
 */
namespace Garrovel.BlackBoxAgent
{
    class Constant
    {
        public const string DataState = "BlackBoxAgent_DataState";
        public const string DataFrequency = "BlackBoxAgent_Frequency";
        public const string DataOperation = "BlackBoxAgent_DataTrigger";

        public const string FileIndexState = "BlackBoxAgent_FileIndexState";
        public const string FileIndexOperation = "BlackBoxAgent_FileIndexTrigger";
    }
}
