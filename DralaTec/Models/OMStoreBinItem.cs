/*
 * One stock lot in a store bin for a catalogue item. It holds the unit price, physical quantity
 * and cost, batch and expiry dates and lot number, plus links to its source document item and
 * purchase order.
 */
using System;

namespace DralaTec.Models
{
    public class OMStoreBinItem : OMPersistentObject
    {
        public string SourceObjectTypeName { get; set; }
        public Guid? SourceDocumentItemID { get; set; }
        public Guid? StoreID { get; set; }
        public Guid? StoreBinID { get; set; }
        public Guid? CatalogueID { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? PhysicalQuantity { get; set; }
        public decimal? TotalPhysicalCost { get; set; }
        public DateTime? BatchDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string LotNumber { get; set; }
        public Guid? PurchaseOrderID { get; set; }
    }
}
