/*
 * Persists the object as JSON in the backend's file, and an empty or blank file loads as a new
 * TObj. For ModelBase objects, RevisionHash is stamped from GetHashCode on every load and save.
 * When EnableOptimisticConcurrencyChecking is set, a save is rejected if its hash differs from the
 * cached copy's.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models;
using BriteLio.Transport.Translation;

namespace BriteLio.Config.Data.Backend;

public abstract class JsonDataBackendBase<TObj> : FileDataBackendBase<TObj>, IInternalDataBackend<TObj>
    where TObj : class, new()
{
    public bool EnableOptimisticConcurrencyChecking { get; set; }

    public JsonDataBackendBase(ILogService logService, IFileSystem fs, string path)
        : base(logService, fs, path) {
    }

    public override void SaveData(TObj? value) {
        // LoadData returns a clone for ICloneable types, so this early return only fires for a
        // non-cloneable type whose caller passes back the cached instance itself.
        if (ReferenceEquals(this.LoadData(), value))
            return;
        base.SaveData(value);
    }

    protected override TObj? GetData() {
        TObj? tobj;
        tobj = null;
        string fileText = this.GetFileText();
        if (!string.IsNullOrWhiteSpace(fileText)) tobj = JsonConvert.DeserializeObject<TObj>(fileText);
        TObj? data = tobj ?? new TObj();
        tobj = data;
        if (tobj is ModelBase modelBase) modelBase.RevisionHash = modelBase.GetHashCode();
        return tobj;
    }

    protected override void SetData(TObj? data) {
        if (!this.CanSave(data))
            throw new ValidationException(TranslationKey.SaveErrorOutdated.ToString());
        // The hash is stamped after the check, so the copy the base then caches carries the hash
        // of what was written.
        if (data is ModelBase modelBase) modelBase.RevisionHash = modelBase.GetHashCode();
        string text = JsonConvert.SerializeObject(data);
        this.SetFileText(text);
    }

    public virtual int? GetNewHash(TObj data) => data.GetHashCode();

    public virtual int? GetOldHash(TObj data) =>
        data is ModelBase modelBase ? modelBase.RevisionHash : this.GetNewHash(data);

    public virtual bool IsNew(TObj data) => !this.GetOldHash(data).HasValue;

    public virtual bool CanSave(TObj data) {
        if (!this.EnableOptimisticConcurrencyChecking)
            return true;
        int? oldHash1 = this.GetOldHash(this.LoadData());
        int? oldHash2 = this.GetOldHash(data);
        int? nullable1 = oldHash1;
        int? nullable2 = oldHash2;
        // This is nullable equality: two nulls match and a single null does not. For example,
        // cached 42 and incoming 42 saves, while 42 against 17 throws.
        return nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() &&
               nullable1.HasValue == nullable2.HasValue;
    }
}
