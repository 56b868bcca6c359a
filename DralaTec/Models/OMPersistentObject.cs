/*
 * Base class for the stored models: a nullable Guid primary key, a name and number, deletion and
 * version markers, and audit fields. Its protected loaders let subclasses expose related objects
 * as properties. These query OfflineService on demand and cache the result in a backing field
 * passed by ref. One-to-one links check the cache against the current foreign key, while list
 * links are cached only after a non-null result.
 */
using DralaTec.Common;
using DralaTec.DataFramework;
using SQLite;
using System;
using System.Linq;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMPersistentObject : NotifyPropertyChangedExtension
    {
        [PrimaryKey]
        public Guid? ObjectID { get; set; }
        public string ObjectName { get; set; }
        public string ObjectNumber { get; set; }

        public int? IsDeleted { get; set; }
        public int? VersionNumber { get; set; }

        public DateTime? CreatedDateTime { get; set; }
        public string CreatedUser { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public string ModifiedUser { get; set; }

        #region helper methods
        /// <summary>
        /// A null key clears the cache and returns null. A cached object is reused only while its
        /// ObjectID equals the key, so changing the key from A to B triggers a new lookup. If the
        /// lookup yields null, that null is stored and the next read queries again.
        /// </summary>
        protected R LoadOneToOne<R>(Guid? foreignKey, ref R field) where R : OMPersistentObject
        {
            if (!foreignKey.HasValue)
            {
                return field = null;
            }

            if (field != null && field.ObjectID == foreignKey)
            {
                return field;
            }

            return field = (R)OfflineService.Instance.GetOneToOne(typeof(R), foreignKey.Value);
        }

        protected LazyList<R> LoadOneToMany<R>(string inverseForeignKeyName, ref LazyList<R> field) where R : OMPersistentObject
        {
            // A new list is allocated on each call, even when the cached list is returned.
            LazyList<R> list = new LazyList<R>();

            // An unsaved object gets an empty list that is not marked loaded, so it is queried
            // once it has an ID.
            if (this.ObjectID == null)
            {
                return field = list;
            }

            if (field != null && field.IsLoaded)
            {
                return field;
            }

            List<object> objs = OfflineService.Instance.GetOneToMany(typeof(R), inverseForeignKeyName, this.ObjectID.Value);

            // A null result leaves the list empty and not loaded, so the next read tries again.
            // Once loaded, the list is never refreshed by this method.
            if (objs != null)
            {
                list.AddRange(objs.Cast<R>());
                list.IsLoaded = true;
            }

            return field = list;
        }

        protected LazyList<R> LoadManyToMany<R>(Type foreignTableType, string intermediateTableName, string keyName, string foreignKeyName, ref LazyList<R> field) where R : OMPersistentObject
        {
            LazyList<R> list = new LazyList<R>();

            if (this.ObjectID == null)
            {
                return field = list;
            }

            if (field != null && field.IsLoaded)
            {
                return field;
            }

            // Passes this object's runtime type and its ID as a string, whereas LoadOneToMany
            // passes the Guid.
            List<object> objs = OfflineService.Instance.GetManyToMany(this.GetType(), foreignTableType, intermediateTableName, keyName, foreignKeyName, this.ObjectID.ToString());

            if (objs != null)
            {
                list.AddRange(objs.Cast<R>());
                list.IsLoaded = true;
            }

            return field = list;
        }

        /// <summary>
        /// Public entry point that forwards to OnPropertyChanged, so code can raise changes for
        /// computed properties such as UserNames.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion
    }
}
