/*
 * Holds a user's contact details and positions, and answers permission questions by walking
 * Positions, then Role, RoleFunctions and Function. HasAccess looks for role functions whose
 * function ObjectTypeName matches the object type case-insensitively and checks one named Allow
 * flag. The Has…Access helpers pass fixed flag names. IsFMSSRRequestor requires a role code and
 * also requires the user to lack both view-all and edit-all access on OCase.
 */
using System;
using DralaTec.Extensions;
using System.Linq;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMUser : OMPersistentObject
    {
        #region Properties
        public string Phone { get; set; }
        public string Cellphone { get; set; }
        public string Email { get; set; }
        public Nullable<Guid> CraftID { get; set; }

        /// <summary>
        /// Must be set before any check below runs, because each check iterates it directly.
        /// </summary>
        public List<OMPosition> Positions { get; set; }
        public bool IsFMSSRRequestor
        {
            get
            {
                return HasRole("FMSSRREQUESTOR") && !HasViewAllAccess("OCase") && !HasEditAllAccess("OCase");
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Compares RoleCode exactly and case-sensitively, and reads p.Role without a null check,
        /// so every position is expected to have a Role.
        /// </summary>
        public bool HasRole(string roleCode)
        {
            foreach (var p in Positions)
            {
                if (p.Role.RoleCode == roleCode) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any position's role code passes the Is check against roleCodes.
        /// </summary>
        public bool HasRole(params string[] roleCodes)
        {
            foreach (var p in Positions)
            {
                if (p.Role.RoleCode.Is(roleCodes)) return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty accessType returns true for any matching function. Otherwise only the
        /// named flag equal to 1 counts, and an unrecognised name never matches. Example:
        /// HasAccess("OCase", "AllowEditAll") is true if any role function for object type "ocase"
        /// has AllowEditAll 1.
        /// </summary>
        public bool HasAccess(string objectType, string accessType)
        {
            foreach (var p in Positions)
            {
                if (p.Role != null)
                {
                    foreach (var rf in p.Role.RoleFunctions)
                    {
                        if (rf.Function != null && !string.IsNullOrEmpty(rf.Function.ObjectTypeName) && rf.Function.ObjectTypeName.Equals(objectType, StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(accessType)) return true;

                            if (accessType == "AllowCreate" && rf.AllowCreate == 1) return true;
                            if (accessType == "AllowDeleteAll" && rf.AllowDeleteAll == 1) return true;
                            if (accessType == "AllowEditAll" && rf.AllowEditAll == 1) return true;
                            if (accessType == "AllowViewAll" && rf.AllowViewAll == 1) return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool HasCreateAccess(string objectType)
        {
            return HasAccess(objectType, "AllowCreate");
        }

        public bool HasDeleteAllAccess(string objectType)
        {
            return HasAccess(objectType, "AllowDeleteAll");
        }

        public bool HasEditAllAccess(string objectType)
        {
            return HasAccess(objectType, "AllowEditAll");
        }

        public bool HasViewAllAccess(string objectType)
        {
            return HasAccess(objectType, "AllowViewAll");
        }

        /// <summary>
        /// Gathers the distinct positions whose role has a function named exactly objectTypeName,
        /// which is case-sensitive here unlike HasAccess. It then unions their type-of-service
        /// codes by ObjectID. If one such position has AppliesToAllTypeOfServices 1, the method
        /// returns null instead. With no matching positions the result is an empty list.
        /// </summary>
        public List<OMCode> GetAccessibleTypeOfServices(string objectTypeName)
        {
            var dicCode = new Dictionary<Guid, OMCode>();
            var dicPosition = new Dictionary<Guid, OMPosition>();
            foreach (var p in Positions)
            {
                if (p.Role != null)
                {
                    foreach (var rf in p.Role.RoleFunctions)
                    {
                        if (rf.Function != null && rf.Function.ObjectTypeName == objectTypeName)
                        {
                            // Keying on ObjectID keeps each position once even when several of its
                            // role functions match.
                            if (!dicPosition.ContainsKey(p.ObjectID.Value)) dicPosition[p.ObjectID.Value] = p;
                        }
                    }
                }
            }

            foreach (var p in dicPosition.Values)
            {
                if (p.AppliesToAllTypeOfServices == 1) return null; // Means can access all.
                foreach (var tos in p.TypesOfServiceAccess)
                {
                    if (!dicCode.ContainsKey(tos.ObjectID.Value)) dicCode[tos.ObjectID.Value] = tos;
                }
            }
            return dicCode.Values.ToList();
        }
        #endregion
    }
}
