/*
 * Gives UpdaterUI's settings a provider that passes the fixed name "UpdaterUI" to
 * ProductSettingsProvider.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace UpdaterUI.Properties
{
    class UpdaterUISettingsProvider : ProductSettingsProvider
    {
        public UpdaterUISettingsProvider()
            : base("UpdaterUI")
        { }
    }
}
