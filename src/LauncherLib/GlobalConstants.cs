/*
 * Holds shared names: AppDomain data keys copied into new component domains, and the log config
 * file name.
 */
namespace Sap.Plc.LauncherLib
{
    public class GlobalConstants
    {
        public const string LogConfigPathKey = "logConfigPath";
        public const string LogConfigFileName = "log4Net.config";
        public const string LauncherPathKey = "launcherPath";
    }
}
