using System.Configuration;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Reads the configuration file of the program.
    /// </summary>
    public static class ConfigurationSettingsHelper
    {
        /// <summary>
        /// Gets the section <paramref name="sectionName"/> of the configuration file, or null when it is not there.
        /// </summary>
        public static T GetSection<T>(string sectionName)
            where T : ConfigurationSection
            => ConfigurationManager.GetSection(sectionName) as T;
    }
}
