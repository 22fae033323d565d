/*
 * Collects the string keys of the function diagram as compile-time literals; every value is the
 * prefix FunctionDiagram_ followed by the constant's own name, so a new key should keep that
 * pattern to stay consistent with the rest.
 */
namespace Garrovel.FunctionChart
{
    /// <summary>
    /// Because these are const, their values are copied into each caller at compile time.
    /// </summary>
    internal static class Constants
    {
        public const string TerminalControlType = "FunctionDiagram_TerminalControlType";
        public const string CtrPRunState1 = "FunctionDiagram_CtrPRunState1";
        public const string CtrPRunState2 = "FunctionDiagram_CtrPRunState2";
        public const string DualLedDisplay = "FunctionDiagram_DualLedDisplay";
        public const string StopKeyMode = "FunctionDiagram_StopKeyMode";
        public const string MultiFuncKeySet = "FunctionDiagram_MultiFuncKeySet";
        public const string RunLedUpperDisplay = "FunctionDiagram_RunLedUpperDisplay";
        public const string StopLedUpperDisplay = "FunctionDiagram_StopLedUpperDisplay";
        public const string OutputDisplayFilterCoeff = "FunctionDiagram_OutputDisplayFilterCoeff";
        public const string KeyboardDefaultFreqAddr = "FunctionDiagram_KeyboardDefaultFreqAddr";
        public const string KeyboardRealtimeFreqAddr = "FunctionDiagram_KeyboardRealtimeFreqAddr";
    }
}
