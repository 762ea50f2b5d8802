/*
 * Caches one object per backend: it is loaded lazily through the subclass GetData and handed out
 * as a clone when the type is ICloneable. Saving clones the input, passes the copy to SetData and
 * caches it.
 */
using System;

namespace BriteLio.Config.Data.Backend;

public abstract class DataBackendBase<TObj> : IDataBackend<TObj> where TObj : class, new()
{
    protected abstract TObj? GetData();
    protected abstract void SetData(TObj? data);
    private TObj? DataInstance { get; set; }

    public virtual TObj LoadData() {
        // A null from GetData is not cached, so the next call reads again.
        if (this.DataInstance is null) this.DataInstance = this.GetData();
        TObj? returnValue = (this.DataInstance as ICloneable)?.Clone() as TObj;
        return returnValue ?? this.DataInstance!;
    }

    public virtual void SaveData(TObj? value) {
        TObj? toSave = (value as ICloneable)?.Clone() as TObj;
        TObj? toSave2 = toSave ?? value;
        if (toSave2 == null) return;
        this.SetData(toSave2);
        this.DataInstance = toSave2;
    }
}
