/*
 * Supplies the app's default machinery for loading assemblies, resolving type names and creating
 * instances. Each capability is a chain kept as a stack: a lookup asks its members from the top
 * down and returns the first non-null answer. Each chain is served both as the service itself and
 * as an IAgency, so other plugins can push their own members in front. The type resolver holds the
 * loader chain itself, so loaders pushed later also take part in resolving assembly-qualified
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DalroTo.Common.Execution.Plugins
{
    public class EssentialsPlugin : Plugin, IFactoryService
    {
        private readonly ChainActivator _activatorChain;
        private readonly ChainResolver _resolverChain;
        private readonly ChainLoader _loaderChain;

        #region chain entities

        private class BasicTypeActivator : ITypeActivator
        {
            #region ITypeActivator

            public TExpected Activate<TExpected>(Type implementationtype)
            {
                // A null type throws; a type not assignable to TExpected gives default rather than
                // an error.
                if (implementationtype == null)
                    throw new ArgumentNullException(nameof(implementationtype));
                if (!typeof(TExpected).IsAssignableFrom(implementationtype))
                    return default(TExpected);
                // Value types are created with their zero-initialized default; reference types
                // need a public parameterless constructor, otherwise default is returned.
                if (implementationtype.IsValueType)
                    return (TExpected)Activator.CreateInstance(implementationtype);
                var ctor = implementationtype.GetConstructor(Type.EmptyTypes);
                if (ctor != null)
                    return (TExpected)ctor.Invoke(new Object[0]);
                return default(TExpected);
            }

            #endregion
        }

        private class BasicTypeResolver : ITypeResolver
        {
            private readonly IAssemblyLoader _loader;

            public BasicTypeResolver(IAssemblyLoader loader)
            {
                _loader = loader;
            }

            public Type Resolve(string typename)
            {
                if (typename == null)
                    throw new ArgumentNullException(nameof(typename));
                if (string.IsNullOrWhiteSpace(typename))
                    return null;
                // Splits only at the first comma outside generic argument brackets, e.g.
                // "Ns.T, Asm, Version=1.0" gives type "Ns.T"
                // and assembly "Asm, Version=1.0".
                var comma = TopLevelComma(typename);
                // The text after the split is the assembly name and is passed to the loader; with
                // no top-level comma, the whole string goes to Type.GetType.
                var parts = comma < 0 ? new[] { typename } : new[] { typename.Substring(0, comma), typename.Substring(comma + 1) };
                if (2 == parts.Length) {
                    var asmname = parts[1].Trim();
                    typename = parts[0].Trim();
                    // A blank half, as in ", Asm" or "Ns.T,", gives null.
                    if (string.IsNullOrEmpty(typename))
                        return null;
                    if (string.IsNullOrEmpty(asmname))
                        return null;
                    var asm = _loader.Load(asmname);
                    return asm?.GetType(typename);
                }

                return Type.GetType(typename);
            }

            /// <summary>
            /// Depth counts open brackets, so in "G`1[[A, B]], C" the comma inside the brackets is
            /// skipped and the one after "]]" is returned.
            /// </summary>
            private static int TopLevelComma(string s)
            {
                var depth = 0;
                for (var i = 0; i < s.Length; i++) {
                    if (s[i] == '[') depth++;
                    else if (s[i] == ']') depth--;
                    else if (s[i] == ',' && depth == 0) return i;
                }
                return -1;
            }
        }

        private class BasicAssemblyLoader : IAssemblyLoader
        {
            public Assembly Load(string asmname)
            {
                if (asmname == null)
                    throw new ArgumentNullException(nameof(asmname));
                if (string.IsNullOrWhiteSpace(asmname))
                    return null;
                var an = new AssemblyName(asmname);
                // An already loaded assembly is reused when its name matches by reference rules
                // or, for a non-dynamic assembly, when its file path ends with the given text
                // ignoring case, so "Foo.dll" can match a loaded file named Foo.dll.
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a =>
                                                                                     AssemblyName.ReferenceMatchesDefinition(a.GetName(), an)
                                                                                  || (!a.IsDynamic && a.Location.EndsWith(asmname, StringComparison.InvariantCultureIgnoreCase))
                );

                try {
                    // Only a missing file is turned into null; other load errors propagate to the
                    // caller.
                    return asm ?? Assembly.Load(asmname);
                }
                catch (FileNotFoundException) {
                    return null;
                }
            }
        }

        #endregion

        private class ChainLoader : IAssemblyLoader, IAgency<IAssemblyLoader>
        {
            private readonly Stack<IAssemblyLoader> _stack = new Stack<IAssemblyLoader>();

            public ChainLoader(params IAssemblyLoader[] participants)
            {
                Register(participants);
            }

            /// <summary>
            /// The search is lazy: loaders below the first one that returns an assembly are not
            /// called.
            /// </summary>
            public Assembly Load(string asmname)
            {
                // The first loader that returns an assembly wins.
                return _stack.Where(l => l != null).Select(l => l.Load(asmname)).FirstOrDefault(a => a != null);
            }

            public void Register(params IAssemblyLoader[] participants)
            {
                // Pushing in reverse keeps each call's order at the top while newer calls go in
                // front: Register(a, b) then Register(c) gives the search order c, a, b.
                foreach (var p in participants.Reverse())
                    _stack.Push(p);
            }
        }

        private class ChainResolver : ITypeResolver, IAgency<ITypeResolver>
        {
            private readonly Stack<ITypeResolver> _stack = new Stack<ITypeResolver>();

            public ChainResolver(params ITypeResolver[] participants)
            {
                Register(participants);
            }

            public Type Resolve(string typename)
            {
                return _stack.Where(l => l != null).Select(l => l.Resolve(typename)).FirstOrDefault(r => r != null);
            }

            public void Register(params ITypeResolver[] participants)
            {
                foreach (var p in participants.Reverse())
                    _stack.Push(p);
            }
        }

        private class ChainActivator : ITypeActivator, IAgency<ITypeActivator>
        {
            private readonly Stack<ITypeActivator> _stack = new Stack<ITypeActivator>();

            public ChainActivator(params ITypeActivator[] participants)
            {
                Register(participants);
            }

            public T Activate<T>(Type type)
            {
                // For a value type T, the default result is not null, so the top activator's
                // answer always ends the search.
                return _stack.Where(l => l != null).Select(l => l.Activate<T>(type)).FirstOrDefault(r => r != null);
            }

            public void Register(params ITypeActivator[] participants)
            {
                foreach (var p in participants.Reverse())
                    _stack.Push(p);
            }
        }

        public EssentialsPlugin()
        {
            _loaderChain = new ChainLoader(
                new BasicAssemblyLoader()
            );
            _activatorChain = new ChainActivator(
                new BasicTypeActivator()
            );
            _resolverChain = new ChainResolver(
                new BasicTypeResolver(_loaderChain)
            );
        }

        public IEnumerable<object> Provide(Type serviceType)
        {
            // The IsAssignableFrom checks also match base types: a request for object passes every
            // check and yields each chain twice.
            if (serviceType.IsAssignableFrom(typeof(ITypeResolver)))
                yield return _resolverChain;
            if (serviceType.IsAssignableFrom(typeof(ITypeActivator)))
                yield return _activatorChain;
            if (serviceType.IsAssignableFrom(typeof(IAssemblyLoader)))
                yield return _loaderChain;

            if (serviceType.IsAssignableFrom(typeof(IAgency<IAssemblyLoader>)))
                yield return _loaderChain;
            if (serviceType.IsAssignableFrom(typeof(IAgency<ITypeResolver>)))
                yield return _resolverChain;
            if (serviceType.IsAssignableFrom(typeof(IAgency<ITypeActivator>)))
                yield return _activatorChain;
        }
    }
}
