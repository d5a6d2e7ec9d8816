// Stand-in for System.DirectoryServices over the IIS metabase (no IIS here): an unsigned assembly of
// the same name with only the members the installer calls. The metabase is kept as folders under the
// folder named by the IIS_METABASE environment variable: "IIS://Localhost/W3SVC/1/ROOT" is the folder
// W3SVC/1/ROOT, matched ignoring case; each folder's "class" file holds its schema class and its
// "properties" file holds one name=value line per property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private string folder;
        private string schemaClassName;
        private PropertyCollection properties;

        public DirectoryEntry(string path)
        {
            string root = Environment.GetEnvironmentVariable("IIS_METABASE") ?? "metabase";
            string rest = path.Substring(path.IndexOf("://") + 3);
            folder = root;
            // The first segment names the host, which is always this machine.
            foreach (string segment in rest.Split('/').Skip(1).Where(s => s != ""))
                folder = Find(folder, segment);
        }

        internal DirectoryEntry(string folder, string schemaClassName)
        {
            this.folder = folder;
            this.schemaClassName = schemaClassName;
        }

        private static string Find(string parent, string name)
        {
            if (Directory.Exists(parent))
                foreach (string d in Directory.GetDirectories(parent))
                    if (string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase))
                        return d;
            return Path.Combine(parent, name);
        }

        public string Name
        {
            get { return Path.GetFileName(folder); }
        }

        public string SchemaClassName
        {
            get
            {
                if (schemaClassName == null)
                {
                    if (!Directory.Exists(folder))
                        throw new DirectoryNotFoundException("No metabase entry at " + folder);
                    schemaClassName = File.ReadAllText(Path.Combine(folder, "class")).Trim();
                }
                return schemaClassName;
            }
        }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                    properties = new PropertyCollection(Path.Combine(folder, "properties"));
                return properties;
            }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(folder); }
        }

        /// <summary>
        /// Writes the entry, its class and its cached properties to the metabase.
        /// </summary>
        public void CommitChanges()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "class"), SchemaClassName);
            Properties.Save();
        }

        public void DeleteTree()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The IIS ADSI methods the installer calls: AppCreate3(mode, pool, createPool) makes this
        /// entry an application in the pool, and Delete(class, name) removes a child entry.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "AppCreate3":
                    string pool = (string)args[1];
                    DirectoryEntry pools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    if ((bool)args[2] && !pools.Children.Cast<DirectoryEntry>().Any(p => string.Equals(p.Name, pool, StringComparison.OrdinalIgnoreCase)))
                        pools.Children.Add(pool, "IIsApplicationPool").CommitChanges();
                    PropertyCollection saved = new PropertyCollection(Path.Combine(folder, "properties"));
                    saved["AppIsolated"].Value = args[0].ToString();
                    saved["AppPoolId"].Value = pool;
                    saved.Save();
                    return null;
                case "Delete":
                    DirectoryEntry child = new DirectoryEntry(Find(folder, (string)args[1]), null);
                    if (!string.Equals(child.SchemaClassName, (string)args[0], StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException(child.Name + " is not of class " + args[0]);
                    child.DeleteTree();
                    return null;
            }
            // Any other method name throws NotSupportedException here, whereas the real Invoke
            // passes the name on to the ADSI object and runs whatever method it has.
            throw new NotSupportedException(methodName);
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        private string folder;

        internal DirectoryEntries(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The new entry is written by its CommitChanges.
        /// </summary>
        public DirectoryEntry Add(string name, string schemaClassName)
        {
            return new DirectoryEntry(Path.Combine(folder, name), schemaClassName);
        }

        public IEnumerator GetEnumerator()
        {
            string[] folders = Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0];
            return folders.Select(d => new DirectoryEntry(d, null)).GetEnumerator();
        }
    }

    public class PropertyCollection
    {
        private string file;
        private Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    this[line.Substring(0, eq)].Value = line.Substring(eq + 1);
                }
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection v;
                if (!values.TryGetValue(propertyName, out v))
                    values[propertyName] = v = new PropertyValueCollection(propertyName);
                return v;
            }
        }

        internal void Save()
        {
            // Each value is written with ToString and read back as a string, whereas the real
            // metabase keeps each property's type, such as an integer for AppIsolated.
            File.WriteAllLines(file, values.Values.Where(v => v.Value != null).Select(v => v.PropertyName + "=" + v.Value));
        }
    }

    public class PropertyValueCollection
    {
        private object value;

        internal PropertyValueCollection(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// The index is ignored and the one stored value is returned or replaced, whereas the real
        /// collection holds a list of values reached by position.
        /// </summary>
        public object this[int index]
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
