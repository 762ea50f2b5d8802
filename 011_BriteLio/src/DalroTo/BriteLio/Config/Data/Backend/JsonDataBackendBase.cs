/*
 * Stores one object as JSON in a single file and, when checking is turned on, refuses saves whose
 * revision hash no longer matches the cached copy. Objects deriving from ModelBase get
 * RevisionHash set from GetHashCode on every load and every save, and CanSave compares that
 * stamped value on both sides.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Config.Data.Backend
{
    public abstract class JsonDataBackendBase<TObj> 
        : FileDataBackendBase<TObj>, IInternDataBackend<TObj>
        where TObj : class, new()
    {
        public JsonDataBackendBase(ILogService logService, IFileSystem fs, String path) 
            : base(logService, fs, path)
        { }

        public Boolean EnableOptimisticConcurrencyChecking { get; set; }

        /// <summary>
        /// The comparison is by reference, so the save is skipped only when the caller passes back
        /// the very instance LoadData returned. LoadData hands out a clone for ICloneable types, so
        /// such saves normally go through.
        /// </summary>
        public override void SaveData(TObj value)
        {
            if (LoadData() != value)
            {
                base.SaveData(value);
            }
        }

        #region File backend implementation

        /// <summary>
        /// An empty or whitespace-only file, or JSON that deserializes to null, yields new TObj()
        /// rather than null.
        /// </summary>
        protected override TObj GetData()
        {
            var result = default(TObj);
            var text = GetFileText();
            if (!String.IsNullOrWhiteSpace(text))
            {
                result = JsonConvert.DeserializeObject<TObj>(text);
            }

            result = result ?? new TObj();

            var mbase = result as ModelBase;
            if (mbase != null)
            {
                mbase.RevisionHash = mbase.GetHashCode();
            }

            return result;
        }

        protected override void SetData(TObj data)
        {
            // With checking on, a mismatch aborts the save before the file is touched.
            if (!CanSave(data))
            {
                throw new ValidationException(TranslationKey.Error_DM_OutdatedData.ToString());
            }

            var modelBase = data as ModelBase;
            if (modelBase != null)
            {
                modelBase.RevisionHash = modelBase.GetHashCode();
            }

            var text = JsonConvert.SerializeObject(data);

            SetFileText(text);
        }

        #endregion

        public virtual int? GetNewHash(TObj data)
        {
            return data.GetHashCode();
        }

        public virtual int? GetOldHash(TObj data)
        {
            var mbase = data as ModelBase;
            if (mbase == null)
            {
                return GetNewHash(data);
            }

            return mbase.RevisionHash;
        }

        public virtual Boolean IsNew(TObj data)
        {
            var hash = GetOldHash(data);

            return hash == null;
        }

        public virtual Boolean CanSave(TObj data)
        {
            if (!EnableOptimisticConcurrencyChecking)
            {
                return true;
            }

            // Compares the stamp on the cached object with the stamp on the incoming one; for
            // types that are not ModelBase, both values are plain GetHashCode results.
            var oldHash = GetOldHash(LoadData());
            var newHash = GetOldHash(data);

            if (oldHash != newHash)
            {
                return false;
            }

            return (oldHash != null) == (newHash != null);
        }
    }
}
