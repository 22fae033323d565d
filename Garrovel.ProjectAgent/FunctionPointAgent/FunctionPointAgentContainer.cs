/*
 * Static holder for the function-point agent, set only within this assembly.
 */
using Garrovel.ProjectInterface;

namespace Garrovel.FunctionPointAgent
{
    public static class FunctionPointAgentContainer
    {
        public static IFunctionPointAgent FunctionPointAgent { get; internal set; }
    }
}
