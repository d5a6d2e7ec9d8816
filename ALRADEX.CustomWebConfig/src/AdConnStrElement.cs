/*
 * Defines a configuration element with two string attributes, name and adconnstr, each read and
 * written through the base indexer and given a default when the attribute is absent.
 */
using System.Configuration;

namespace ALRADEX.CustomWebConfig
{
    public class AdConnStrElement : ConfigurationElement
    {
        #region Override Functions
        /// <summary>
        /// Returning false lets the setters change values even after the element has been loaded
        /// from a configuration file, where the base class would otherwise reject writes.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// IsKey makes name the value that identifies this element when it sits in an element
        /// collection.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, DefaultValue="mc")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("adconnstr", IsKey = false, DefaultValue="ADconnStr")]
        public string ADConnStr
        {
            get { return (string)this["adconnstr"]; }
            set { this["adconnstr"] = value; }
        }

        #endregion
    }
}
