/*
 * Resolves a typed config value by asking each handler to read it from each source, stopping at
 * the first success. Handlers and sources sit in stacks, so the most recently registered is tried
 * first. With none registered, the default folder source and XML handler are used. Loading makes
 * two passes, first with fallback false, then true.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalroTo.Common.Config
{
    public class ConfigService : IConfigService
    {

        public void RegisterHandler(IConfigHandler handler)
        {
            handlers.Push(handler);
        }

        public void RegisterSource(IConfigSource source)
        {
            sources.Push(source);
        }
        
        public bool TryLoad(System.Type type, string key, out object value)
        {
            if (type == null)
                throw new System.ArgumentNullException("type");
            if (key == null)
                throw new System.ArgumentNullException("key");

            var srcs = this.sources.Any() ? this.sources.ToArray() : new IConfigSource[] { FolderConfigSource.Default };
            var hdlr = this.handlers.Any() ? this.handlers.ToArray() : new IConfigHandler[] { XmlConfigHandler.Default };
        
            // The pass is the outer loop: every handler-source pair is tried with fallback false
            // before any is retried with true.
            foreach (var fallback in new[] {false, true})
            {
                foreach (var hdlrInstance in hdlr)
                {
                    foreach (var source in srcs)
                    {
                        if (hdlrInstance.TryLoad(source, type, key, fallback, out value))
                            return true;
                    }
                }
            }
            
            // No pair succeeded, so the out value gets the type's zero value, or null for
            // reference types.
            value = type.GetDefault();
            return false;
        }
        
        public bool TrySave(System.Type type, string key, object value)
        {
            throw new System.NotSupportedException();
        }
        
        protected readonly Stack< IConfigHandler> handlers = new Stack<IConfigHandler>();
        
        protected readonly Stack<IConfigSource> sources = new Stack<IConfigSource>();
        
    }
}
