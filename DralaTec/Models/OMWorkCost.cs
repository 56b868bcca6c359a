/*
 * Represents one cost line on a work record. It holds estimated and actual cost figures plus
 * references to the catalogue item, craft, fixed rate, store, bin, unit of measure and user
 * involved. The ten decimal figures are set through SetProperty with private backing fields, while
 * the other scalar properties are plain auto-properties. Each reference has a nullable ID that is
 * stored and serialised, and a matching object property that loads through LoadOneToOne into a
 * cached field. JsonIgnore and Ignore keep the loaded objects out of JSON and the table.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMWorkCost : OMPersistentObject
    {
        #region Fields
        /// <summary>
        /// Backing fields for the ten figures whose setters go through SetProperty.
        /// </summary>
        [JsonIgnore] private Nullable<decimal> actualCostFactor;
        [JsonIgnore] private Nullable<decimal> actualCostTotal;
        [JsonIgnore] private Nullable<decimal> actualQuantity;
        [JsonIgnore] private Nullable<decimal> actualUnitCost;
        [JsonIgnore] private Nullable<decimal> actualOriginalUnitCost;
        [JsonIgnore] private Nullable<decimal> estimatedCostFactor;
        [JsonIgnore] private Nullable<decimal> estimatedCostTotal;
        [JsonIgnore] private Nullable<decimal> estimatedQuantity;
        [JsonIgnore] private Nullable<decimal> estimatedUnitCost;
        [JsonIgnore] private Nullable<decimal> estimatedOriginalUnitCost;

        /// <summary>
        /// Caches for the related objects, filled by LoadOneToOne from the matching ID properties.
        /// </summary>
        [JsonIgnore] private OMCatalogue catalogue;
        [JsonIgnore] private OMCraft craft;
        [JsonIgnore] private OMFixedRate fixedRate;
        [JsonIgnore] private OMStoreBin storeBin;
        [JsonIgnore] private OMStore store;
        [JsonIgnore] private OMCode unitOfMeasure;
        [JsonIgnore] private OMUser user;
        #endregion
        #region Properties
        /// <summary>
        /// The actual and estimated sides each carry a cost factor, total, quantity, unit cost and
        /// original unit cost. Nothing in this class derives the total from quantity and unit cost,
        /// so each value is set on its own.
        /// </summary>
        public Nullable<decimal> ActualCostFactor { get { return actualCostFactor; } set { SetProperty(ref actualCostFactor, value); } }
        public Nullable<decimal> ActualCostTotal { get { return actualCostTotal; } set { SetProperty(ref actualCostTotal, value); } }
        public Nullable<decimal> ActualQuantity { get { return actualQuantity; } set { SetProperty(ref actualQuantity, value); } }
        public Nullable<decimal> ActualUnitCost { get { return actualUnitCost; } set { SetProperty(ref actualUnitCost, value); } }
        public Nullable<decimal> ActualOriginalUnitCost { get { return actualOriginalUnitCost; } set { SetProperty(ref actualOriginalUnitCost, value); } }
        public Nullable<decimal> EstimatedCostFactor { get { return estimatedCostFactor; } set { SetProperty(ref estimatedCostFactor, value); } }
        public Nullable<decimal> EstimatedCostTotal { get { return estimatedCostTotal; } set { SetProperty(ref estimatedCostTotal, value); } }
        public Nullable<decimal> EstimatedQuantity { get { return estimatedQuantity; } set { SetProperty(ref estimatedQuantity, value); } }
        public Nullable<decimal> EstimatedUnitCost { get { return estimatedUnitCost; } set { SetProperty(ref estimatedUnitCost, value); } }
        public Nullable<decimal> EstimatedOriginalUnitCost { get { return estimatedOriginalUnitCost; } set { SetProperty(ref estimatedOriginalUnitCost, value); } }
        /// <summary>
        /// Plain auto-properties; unlike the decimal figures above, assigning them does not call
        /// SetProperty.
        /// </summary>
        public Nullable<int> ActualOvertime { get; set; }
        public Nullable<int> CostType { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public Nullable<int> EstimatedOvertime { get; set; }
        public Nullable<int> GeneratedStoreCheckOut { get; set; }
        public Nullable<int> GeneratedStoreReturn { get; set; }

        /// <summary>
        /// Stored ID; the Catalogue property resolves it on demand and caches the result in the
        /// catalogue field.
        /// </summary>
        public Nullable<Guid> CatalogueID { get; set; }
        [JsonIgnore, Ignore] public OMCatalogue Catalogue { get { return LoadOneToOne(CatalogueID, ref catalogue); } }
        public string CheckOutStatus { get; set; }
        public string CostDescription { get; set; }
        public string CostTypeText { get; set; }
        public Nullable<Guid> CraftID { get; set; }
        [JsonIgnore, Ignore] public OMCraft Craft { get { return LoadOneToOne(CraftID, ref craft); } }
        public Nullable<Guid> FixedRateID { get; set; }
        [JsonIgnore, Ignore] public OMFixedRate FixedRate { get { return LoadOneToOne(FixedRateID, ref fixedRate); } }
        public Nullable<Guid> StoreBinID { get; set; }
        [JsonIgnore, Ignore] public OMStoreBin StoreBin { get { return LoadOneToOne(StoreBinID, ref storeBin); } }
        /// <summary>
        /// StoreBinReservationID and WorkID have no loaded-object counterpart in this class.
        /// </summary>
        public Nullable<Guid> StoreBinReservationID { get; set; }
        public Nullable<Guid> StoreID { get; set; }
        [JsonIgnore, Ignore] public OMStore Store { get { return LoadOneToOne(StoreID, ref store); } }
        public Nullable<Guid> UnitOfMeasureID { get; set; }
        [JsonIgnore, Ignore] public OMCode UnitOfMeasure { get { return LoadOneToOne(UnitOfMeasureID, ref unitOfMeasure); } }
        public Nullable<Guid> UserID { get; set; }
        /// <summary>
        /// Loads the full OMUser for UserID, including its Positions only if the loader fills them.
        /// </summary>
        [JsonIgnore, Ignore] public OMUser User { get { return LoadOneToOne(UserID, ref user); } }
        public Nullable<Guid> WorkID { get; set; }
        #endregion
    }
}
