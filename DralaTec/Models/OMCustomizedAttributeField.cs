/*
 * Describes a configurable extra field: its order, control type and caption, option text and value
 * lists, validation and length limit, current value and the main object it belongs to. Options
 * such as IsActive and IsVisible are nullable ints, not bools.
 */
using System;

namespace DralaTec.Models
{
    public class OMCustomizedAttributeField : OMPersistentObject
    {

        public int? DisplayOrder { get; set; }
        public int? IsActive { get; set; }
        public int? IsVisible { get; set; }
        public string ControlType { get; set; }
        public string ControlCaption { get; set; }
        public string TextList { get; set; }
        public string ValueList { get; set; }
        public int? ValidateRequiredField { get; set; }
        public string FieldValue { get; set; }
        public int? MaxLength { get; set; }
        public Guid? MainObjectID { get; set; }
        public int? IsPopulatedByCode { get; set; }
    }
}
