/*
 * Holds the add, clear and remove entries of the section's connection string list, creating each
 * entry as an AdConnStrElement keyed by its Name.
 */
using System.Configuration;

namespace ALRADEX.CustomWebConfig
{
    public class AdConnStrCollection : ConfigurationElementCollection
    {
        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new AdConnStrElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are identified by Name, so the base class matches on that value.
            return ((AdConnStrElement)element).Name;
        }

        /// <summary>
        /// The index is a position in the list, not an entry name.
        /// </summary>
        public AdConnStrElement this[int pos]
        {
            get { return (AdConnStrElement)BaseGet(pos); }
        }

        public void Add(AdConnStrElement element)
        {
            BaseAdd(element);
        }

        public void Add(int index, AdConnStrElement element)
        {
            BaseAdd(index, element);
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
