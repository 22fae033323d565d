using Garrovel.ProjectData;
using Garrovel.TranslatorLibrary;

namespace Garrovel
{
    /// <summary>
    /// The trigger condition: relation 0 triggers at once, 1 on A, 2 on A and B, 3 on A or B.
    /// It lives in Garrovel itself, so that the pages, which import System.Windows (with its own
    /// ConditionCollection) next to Garrovel.ProjectData, find this one.
    /// </summary>
    public class ConditionCollection
    {
        public int RelationType { get; set; }
        public ConditionObject ConditionA { get; set; } = new ConditionObject();
        public ConditionObject ConditionB { get; set; } = new ConditionObject();

        public override string ToString()
        {
            switch (this.RelationType)
            {
                case 0:
                    return Translator.Translate("TriggerOsc_Relation0");
                case 1:
                    return this.ConditionA.ToString();
                case 2:
                    return this.ConditionA + " && " + this.ConditionB;
                default:
                    return this.ConditionA + " || " + this.ConditionB;
            }
        }
    }
}
