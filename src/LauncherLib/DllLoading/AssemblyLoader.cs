using Sap.Plc.LauncherLib.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sap.Plc.LauncherLib.DllLoading
{
    /// <summary>
    /// Created inside the component's AppDomain via CreateInstanceAndUnwrap, so the assembly is
    /// loaded there and not into the caller's domain.
    /// </summary>
    internal class AssemblyLoader : MarshalByRefObject
    {
        private readonly string path;
        private Assembly assembly;

        public AssemblyLoader(string path)
        {
            this.path = path;
        }

        public TInterface Create<TInterface>()
        {
            if (assembly == null)
            {
                // Loaded once on first use and reused for every later Create call.
                assembly = LoadAssembly(path);
            }
            var contractTypes = GetTypes<TInterface>(assembly);
            if (contractTypes.Count <= 0)
            {
                throw new EntryPointNotFoundException($"No class with the interface {typeof(TInterface)} is available in the " +
                                                      $"assembly {assembly.FullName}. The class must be not abstract, public, " +
                                                      $"derive from MarshalByRef and have a parameterless constructor.");
            }
            // When several types qualify, the first one returned by GetTypes is used and the
            // others are ignored.
            var contractType = contractTypes.First();

            // Instantiated inside this loader's AppDomain. Because the type must be MarshalByRef,
            // the caller receives a proxy rather than a copy.
            return (TInterface)Activator.CreateInstance(contractType);
        }

        /// <summary>
        /// Loads an assembly without locking the file within the file system.
        /// Based upon final answer of: https://stackoverflow.com/questions/3900342/loadfrom-locks-the-assembly-fix
        /// </summary>
        /// <param name="assemblyPath">The fully quallified path to the assembly file.</param>
        /// <returns></returns>
        private Assembly LoadAssembly(string assemblyPath)
        {
            //Get the AssemblyName without locking the file.
            AssemblyName an = AssemblyName.GetAssemblyName(assemblyPath);
            //Load AssemblyName instead of loading the file itself.
            //The runtime will select the already loaded assembly from the LoadedAssemblyList or
            //will parse it (and add it to the list) if it has not been loaded yet.
            //Since it does not parse the file itself, no locking on the file takes place.
            return AppDomain.CurrentDomain.Load(an);
        }
        private static List<Type> GetTypes<T>(Assembly assembly)
        {
            // These conditions match the requirements listed in the exception message in Create.
            return assembly.GetTypes()
                .Where(
                    type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract && type.IsClass && type.IsPublic && type.IsMarshalByRef &&
                            type.GetConstructor(Type.EmptyTypes) != null).ToList();
        }
    }
}
