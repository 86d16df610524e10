/*
 * Configuration section holding the global data connector settings, read from the
 * "fendaVia.em2s.connectors" section on first access of Current and kept in a static field for
 * every later access.
 */
using System.Configuration;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents a configuration section for connectors.
    /// </summary>
    public sealed class ConnectorsSection : ConfigurationSection
    {
        private const string SectionName = "fendaVia.em2s.connectors";
        private const string GlobalDataConnectorsSettingsElementName = "globalDataConnectorsSettings";
        private static ConnectorsSection? current;
        private static readonly object currentLock = new object();

        /// <summary>
        /// Gets the current <see cref="ConnectorsSection"/> settings.
        /// </summary>
        public static ConnectorsSection? Current
        {
            get
            {
                // Double-checked locking: the outer check avoids the lock once the section is
                // loaded, and the inner check keeps a second waiting thread from loading it again.
                // If GetSection yields null, current stays null and each later access tries again.
                if (current == null)
                {
                    lock (currentLock)
                    {
                        if (current == null) current = ConfigurationSettingsHelper.GetSection<ConnectorsSection>(SectionName);
                    }
                }

                return current;
            }
        }

        /// <summary>
        /// Gets the global connectors settings.
        /// </summary>
        [ConfigurationProperty(GlobalDataConnectorsSettingsElementName)]
        public GlobalDataConnectorsSettings GlobalDataConnectorsSettings
        {
            get => (GlobalDataConnectorsSettings)this[GlobalDataConnectorsSettingsElementName];
        }
    }
}
