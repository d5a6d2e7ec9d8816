/*
 * Maps the configuration section registered as "ADSection" to a typed object holding an enable
 * flag and a keyed list of connection string entries, loaded through GetSection.
 */
using System.Configuration;

namespace ALRADEX.CustomWebConfig
{
    public class ADSection : ConfigurationSection
    {
        /// <summary>
        /// Returning false lets code change Enable at runtime after the section is loaded.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        [ConfigurationProperty("enable")]
        public bool Enable
        {
            get { return (bool)base["enable"]; }
            set { base["enable"] = value; }
        }

        [ConfigurationProperty("AdConnStrCollection", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AdConnStrCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public AdConnStrCollection AdConnStrings
        {
            get { return (AdConnStrCollection)base["AdConnStrCollection"]; }
        }

        public static ADSection GetSection()
        {
            // The as cast yields null when the section is missing or is of another type.
            return ConfigurationManager.GetSection("ADSection") as ADSection;
        }
    }
}
