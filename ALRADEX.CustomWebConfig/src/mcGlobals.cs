/*
 * Exposes the attributes of one configuration element as typed, settable properties, each reading
 * and writing the base class's value store under the key its attribute declares. The static
 * GetSection call loads that element from the application configuration at webclass/mcGlobals.
 */
using System.Configuration;

namespace ALRADEX.CustomWebConfig
{
    public class mcGlobals : ConfigurationSection
    {
        public mcGlobals()
        {
        }
        /// <summary>
        /// Returning false lets the setters below change values on a section loaded through
        /// GetSection, which the base class would otherwise reject with an exception.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// The indexer key must match the attribute name exactly; that string, not the C# property
        /// name, ties each value to the configuration file.
        /// </summary>
        [ConfigurationProperty("enable")]
        public bool Enable
        {
            get { return (bool)this["enable"]; }
            set { this["enable"] = value; }
        }

        [ConfigurationProperty("rootSite")]
        public string rootSite
        {
            get { return (string)this["rootSite"]; }
            set { this["rootSite"] = value; }
        }

        [ConfigurationProperty("rootDir")]
        public string rootDir
        {
            get { return (string)this["rootDir"]; }
            set { this["rootDir"] = value; }
        }


        [ConfigurationProperty("rootOrg")]
        public string rootOrg
        {
            get { return (string)this["rootOrg"]; }
            set { this["rootOrg"] = value; }
        }

        [ConfigurationProperty("videoSite")]
        public string videoSite
        {
            get { return (string)this["videoSite"]; }
            set { this["videoSite"] = value; }
        }

        [ConfigurationProperty("videoDir")]
        public string videoDir
        {
            get { return (string)this["videoDir"]; }
            set { this["videoDir"] = value; }
        }

        [ConfigurationProperty("chatSite")]
        public string chatSite
        {
            get { return (string)this["chatSite"]; }
            set { this["chatSite"] = value; }
        }
        [ConfigurationProperty("helpMail")]
        public string helpMail
        {
            get { return (string)this["helpMail"]; }
            set { this["helpMail"] = value; }
        }
        [ConfigurationProperty("ftpRoot")]
        public string ftpRoot
        {
            get { return (string)this["ftpRoot"]; }
            set { this["ftpRoot"] = value; }
        }


        public static mcGlobals GetSection()
        {
            // The as cast yields null when the section is absent or handled by another type, so
            // callers must check for null.
            return ConfigurationManager.GetSection("webclass/mcGlobals") as mcGlobals;
        }
    }
}
