/*
 * Holds one shared string constant used as a key by this module.
 */
namespace Garrovel.ParameterList
{
    internal class Constant
    {
        public const string RestoreDefaultValue = "RestoreDefaultValue";
    }
}
