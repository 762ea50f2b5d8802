/*
 * Chains several config sources into one, asking them in order and using the first that returns a
 * stream.
 */
using System.Linq;

namespace DalroTo.Common.Config
{
    public class MultiConfigSource: IConfigSource
    {
        private readonly IConfigSource[] _sources;
        
        /// <summary>
        /// Nulls are dropped first. If none are left the result is null, and a single source is
        /// returned unwrapped, so a wrapper always holds two or more.
        /// </summary>
        public static IConfigSource Combine(params IConfigSource[] sources)
        {
            if(sources == null)
                return null;
            
            sources = sources.Where(s=>s != null).ToArray();
            switch(sources.Length)
            {
                case 0: return null;
                case 1: return sources[0];
                default: return new MultiConfigSource(sources);
            }
        }
        
        protected MultiConfigSource(IConfigSource[] sources)
        {
            if(sources == null)
                throw new System.ArgumentNullException("sources");
            
            _sources = sources;
        }
        
        /// <summary>
        /// Select is lazy, so sources after the first non-null stream are never asked to open one.
        /// </summary>
        public System.IO.Stream Read(string id)
        {
            return 
                this._sources.Select(
                    configSource=>
                        configSource.Read(id)).FirstOrDefault(
                    strm=>
                        strm != null);
        }
        
        
        /// <summary>
        /// A FolderConfigSource returns a stream or throws, so any sources placed after it never
        /// receive writes.
        /// </summary>
        public System.IO.Stream Write(string id)
        {
            return this._sources.Select(configSource=>
                                            configSource.Write(id)).FirstOrDefault(strm=>strm != null);
        }
        
        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, this._sources.Cast< object>().ToArray());
        }
    }
}
