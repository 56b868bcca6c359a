/*
 * Holds pricing data for a catalogue entry linked by CatalogueID: selling, discounted and monthly
 * renting prices, their validity start dates, a tax code and a tax-inclusive indicator, all
 * nullable.
 */
using System;
namespace DralaTec.Models
{
    public class OMCataloguePrice : OMPersistentObject
    {
        public Nullable<Guid> CatalogueID { get; set; }
        public Nullable<int> CataloguePriceType { get; set; }
        public Nullable<decimal> UnitPrice { get; set; }
        public Nullable<decimal> DiscountedUnitPrice { get; set; }
        public Nullable<DateTime> SellingPriceValidityStartDate { get; set; }
        public Nullable<decimal> MonthlyUnitPrice { get; set; }
        public Nullable<DateTime> RentingPriceValidityStartDate { get; set; }
        public Nullable<Guid> TaxCodeID { get; set; }
        public Nullable<int> TaxInclusiveIndicator { get; set; }
    }
}
