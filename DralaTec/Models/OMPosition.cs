/*
 * Models a position that grants a role and access to sets of locations, equipment, business
 * entities, cost centres and type-of-service codes. Role loads from RoleID through LoadOneToOne.
 * Each access list loads through LoadManyToMany, which receives a link type, its table name, the
 * column holding this position's ID and the column holding the target's ID. The five small classes
 * after OMPosition are those link rows, each pairing a PositionID with one target ID.
 */
using System;
using DralaTec.Common;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMPosition : OMPersistentObject
    {
        #region Fields
        /// <summary>
        /// Caches for lazily loaded values; JsonIgnore keeps them out of serialised JSON.
        /// </summary>
        [JsonIgnore] private OMRole role;
        [JsonIgnore] private LazyList<OMLocation> locationAccess;
        [JsonIgnore] private LazyList<OMEquipment>  equipmentAccess;
        [JsonIgnore] private LazyList<OMBusinessEntity> businessEntityAccess;
        [JsonIgnore] private LazyList<OMCostCentre> costCenterAccess;
        [JsonIgnore] private LazyList<OMCode> typesOfServiceAccess;
        #endregion
        #region Properties
        /// <summary>
        /// OMUser.GetAccessibleTypeOfServices compares this with 1, where 1 means the position
        /// covers every type of service and TypesOfServiceAccess is not consulted.
        /// </summary>
        public Nullable<int> AppliesToAllTypeOfServices { get; set; }
        public Nullable<Guid> RoleID { get; set; }
        [JsonIgnore, Ignore] public OMRole Role { get { return LoadOneToOne(RoleID, ref role); } }

        /// <summary>
        /// Locations reached through OMPositionLocation rows whose PositionID is this position and
        /// whose LocationID names the target.
        /// </summary>
        [JsonIgnore, Ignore] public LazyList<OMLocation> LocationAccess { get { return LoadManyToMany(typeof(OMPositionLocation), "OMPositionLocation", "PositionID", "LocationID", ref locationAccess); } }
        [JsonIgnore, Ignore] public LazyList<OMEquipment> EquipmentAccess { get { return LoadManyToMany(typeof(OMPositionEquipment), "OMPositionEquipment", "PositionID", "EquipmentID", ref equipmentAccess); } }
        [JsonIgnore, Ignore] public LazyList<OMBusinessEntity> BusinessEntityAccess { get { return LoadManyToMany(typeof(OMPositionBusinessEntity), "OMPositionBusinessEntity", "PositionID", "BusinessEntityID", ref businessEntityAccess); } }
        [JsonIgnore, Ignore] public LazyList<OMCostCentre> CostCenterAccess { get { return LoadManyToMany(typeof(OMPositionCostCentre), "OMPositionCostCentre", "PositionID", "CostCentreID", ref costCenterAccess); } }
        /// <summary>
        /// The link row calls the target TypeOfServiceID, but the targets load as OMCode objects.
        /// </summary>
        [JsonIgnore, Ignore] public LazyList<OMCode> TypesOfServiceAccess { get { return LoadManyToMany(typeof(OMPositionTypeOfService), "OMPositionTypeOfService", "PositionID", "TypeOfServiceID", ref typesOfServiceAccess); } }
        #endregion
    }
    public class OMPositionBusinessEntity
    {
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<Guid> BusinessEntityID { get; set; }
    }

    public class OMPositionCostCentre
    {
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<Guid> CostCentreID { get; set; }
    }

    public class OMPositionEquipment
    {
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<Guid> EquipmentID { get; set; }
    }

    public class OMPositionLocation
    {
        public Nullable<Guid> LocationID { get; set; }
        public Nullable<Guid> PositionID { get; set; }
    }

    public class OMPositionTypeOfService
    {
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<Guid> TypeOfServiceID { get; set; }
    }
}
