/*
 * Creates a ComponentLoader for the given assembly path and passes the shadow-copy choice through
 * unchanged.
 */
namespace Sap.Plc.LauncherLib.DllLoading
{
    public class ComponentLoaderFactory
    {
        public ComponentLoader Create(string assemblyPath, bool useShadowCopy = true)
        {
            return new ComponentLoader(assemblyPath, useShadowCopy);
        }
    }
}
