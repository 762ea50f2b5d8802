/*
 * JSON file backend: reads the file at Path into a TObj and writes it back as one serialized line,
 * using Newtonsoft.Json.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using DalroTo.BriteLio.Config.Data.Backend;

namespace DalroTo.LorriVel.Backend
{
    public abstract class JsonDataBackendBase<TObj> : DataBackendBase<TObj>, IInternDataBackend<TObj> where TObj : class, new()
    {
        protected override TObj GetData()
        {
            if (!Exists)
            {
                return new TObj();
            }

            try
            {
                using (var fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        // A JSON null deserializes to null and is replaced by a new default
                        // instance.
                        return JsonConvert.DeserializeObject<TObj>(sr.ReadToEnd()) ?? new TObj();
                    }
                }
            }
            catch (Exception)
            {
                // Read and parse failures are swallowed, so a corrupt file reads the same as an
                // absent one: a fresh TObj.
                return new TObj();
            }
        }

        protected override void SetData(TObj data)
        {
            // FileMode.Create truncates or creates the file, and FileShare.None keeps other
            // readers out while writing. Errors here propagate to the caller.
            using (var fs = new FileStream(Path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                using (var sr = new StreamWriter(fs))
                {
                    var serializedObject = JsonConvert.SerializeObject(data);
                    sr.WriteLine(serializedObject);
                }
            }
        }
    }
}
