/*
 * Describes a catalogue entry as a persistent object with plain settable fields: an optional
 * unit-of-measure ID, a unit price, codes, descriptions and an integer RFID-scan flag.
 */
using System;
namespace DralaTec.Models
{
    public class OMCatalogue : OMPersistentObject
    {
        #region Properties
        public Nullable<Guid> UnitOfMeasureID { get; set; }
        public decimal UnitPrice { get; set; }
        public string StockCode { get; set; }
        public string MaterialDescription { get; set; }
        public string MaterialNumber { get; set; }
        public string MaterialType { get; set; }
        public int IsRFIDScanRequired { get; set; }
        #endregion
    }
}
