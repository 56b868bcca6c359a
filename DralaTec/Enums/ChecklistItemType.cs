/*
 * Integer codes 0 to 5 for the kinds of checklist item, from selection lists through free text to
 * none.
 */
namespace DralaTec.Enums
{
    public class ChecklistItemType
    {
        public const int SingleSelectionFewChoices = 0;
        public const int SingleSelectionManyChoices = 1;
        public const int MultipleSelections = 2;
        public const int SingleLineFreeText = 3;
        public const int MultiLineFreeText = 4;
        public const int None = 5;
    }
}
