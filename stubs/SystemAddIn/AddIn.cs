// Stand-in for System.AddIn (System.AddIn.dll of .NET), which Mono lacks. Add-ins live in
// "<root>/AddIns/<folder>/*.dll": each public class marked [AddIn] that can be used as the host's view type is
// an add-in. Rebuild/Update index the folder into "<root>/AddIns.store" (one line per add-in: view type,
// name, version, assembly path, class), FindAddIns reads that index, and Activate creates the add-in in the
// host's application domain (AddInSecurityLevel.Host; no isolation, no contract adapters).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.AddIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public AddInAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Version { get; set; }
    }
}

namespace System.AddIn.Hosting
{
    /// <summary>
    /// Unlike System.AddIn, which also offers Internet, Intranet and FullTrust, this stub defines
    /// only Host.
    /// </summary>
    public enum AddInSecurityLevel
    {
        Host
    }

    public static class AddInStore
    {
        const string StoreFile = "AddIns.store";

        /// <summary>Indexes the add-ins under addInRoot afresh; returns warnings for assemblies that could not be read.</summary>
        public static string[] Rebuild(string addInRoot)
        {
            var warnings = new List<string>();
            var lines = new List<string>();
            string addIns = Path.Combine(addInRoot, "AddIns");
            if (Directory.Exists(addIns))
            {
                foreach (var dll in Directory.GetDirectories(addIns).SelectMany(d => Directory.GetFiles(d, "*.dll")))
                {
                    try
                    {
                        var assembly = Assembly.LoadFrom(dll);
                        foreach (var type in assembly.GetExportedTypes())
                        {
                            var attribute = type.GetCustomAttribute<AddInAttribute>();
                            if (attribute == null || type.IsAbstract)
                                continue;
                            foreach (var view in type.GetInterfaces().Concat(BaseTypes(type)))
                                lines.Add(string.Join("|", view.FullName, attribute.Name, attribute.Version ?? "", dll, type.FullName));
                        }
                    }
                    catch (Exception ex)
                    {
                        warnings.Add(string.Format("{0}: {1}", dll, ex.Message));
                    }
                }
            }
            Directory.CreateDirectory(addInRoot);
            File.WriteAllLines(Path.Combine(addInRoot, StoreFile), lines);
            return warnings.ToArray();
        }

        /// <summary>Indexes the add-ins when there is no index yet.</summary>
        public static string[] Update(string addInRoot)
        {
            // Once an index file exists, this stub returns no warnings and does not rescan, so
            // add-ins added later stay unlisted until Rebuild is called; System.AddIn's Update
            // indexes newly installed add-ins.
            if (File.Exists(Path.Combine(addInRoot, StoreFile)))
                return new string[0];
            return Rebuild(addInRoot);
        }

        /// <summary>
        /// Unlike System.AddIn, this stub matches the view type by full name alone and checks no
        /// pipeline segments.
        /// </summary>
        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string addInRoot)
        {
            var tokens = new Collection<AddInToken>();
            string store = Path.Combine(addInRoot, StoreFile);
            if (!File.Exists(store))
                return tokens;
            foreach (var line in File.ReadAllLines(store))
            {
                var parts = line.Split('|');
                if (parts.Length == 5 && parts[0] == hostViewOfAddIn.FullName)
                    tokens.Add(new AddInToken(parts[1], parts[2], parts[3], parts[4]));
            }
            return tokens;
        }

        static IEnumerable<Type> BaseTypes(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                yield return t;
        }
    }

    public sealed class AddInToken
    {
        internal AddInToken(string name, string version, string assemblyPath, string typeName)
        {
            Name = name;
            Version = version;
            AssemblyPath = assemblyPath;
            TypeName = typeName;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        internal string AssemblyPath { get; private set; }
        internal string TypeName { get; private set; }

        /// <summary>
        /// Unlike System.AddIn, this stub ignores trustLevel and always creates the add-in in the
        /// calling application domain with its parameterless constructor.
        /// </summary>
        public T Activate<T>(AddInSecurityLevel trustLevel)
        {
            var type = Assembly.LoadFrom(AssemblyPath).GetType(TypeName, true);
            var addIn = (T)Activator.CreateInstance(type);
            AddInController.Register(addIn, this);
            return addIn;
        }
    }

    public sealed class AddInController
    {
        static readonly ConditionalWeakTable<object, AddInController> controllers = new ConditionalWeakTable<object, AddInController>();

        readonly object addIn;

        AddInController(object addIn, AddInToken token)
        {
            this.addIn = addIn;
            Token = token;
        }

        public AddInToken Token { get; private set; }

        internal static void Register(object addIn, AddInToken token)
        {
            controllers.Add(addIn, new AddInController(addIn, token));
        }

        public static AddInController GetAddInController(object addInView)
        {
            AddInController controller;
            if (addInView == null || !controllers.TryGetValue(addInView, out controller))
                throw new ArgumentException("The object is not an activated add-in.");
            return controller;
        }

        /// <summary>Ends the add-in: it is disposed if it can be, and no longer has a controller.</summary>
        public void Shutdown()
        {
            controllers.Remove(addIn);
            var disposable = addIn as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
