/*
 * Builds a text by chaining calls that append plain strings or embedded resources of this assembly
 * to Content. AddFile first looks for a client-specific resource and falls back to the plain
 * prefixed name. The client id must therefore be set through AddClientId before AddFile for the
 * client-specific lookup to apply.
 */
using System;
using System.IO;
using System.Reflection;

namespace norsaFen.Shared
{
    public class ResourceHelper
    {
        private string _prefix;        
        /// <summary>
        /// Defaults to 0, so without AddClientId the client-specific name is built with 0.
        /// </summary>
        private long _clientId;

        static readonly Assembly assembly = typeof(ResourceHelper).GetTypeInfo().Assembly;

        public string Content { get; set; }

        public ResourceHelper()
        {
            _prefix = string.Empty;
            this.Content = string.Empty;
        }
        public ResourceHelper(string prefix)
        {
            _prefix = prefix;
            this.Content = string.Empty;
        }

        /// <summary>To Load a Template for a specific Client</summary> 
        public ResourceHelper AddClientId(long? clientId)
        {
            // A null id leaves any id set earlier in place.
            if (clientId != null)
                _clientId = (long)clientId;
            return this;
        }


        /// <summary>
        /// Add a File Template 
        /// </summary>        
        public ResourceHelper AddFile(string filename)
        {
            var resourceFileName = _prefix + filename;
            // Example: prefix "Tpl", client id 7 and filename "a.html" give "Tpl_7.a.html" first
            // and "Tpla.html" as the fallback.
            var resourceFileNameByClient = string.Format("{0}_{1}.{2}", _prefix, _clientId, filename);

            try
            {
                // A missing resource makes GetManifestResourceStream return null, and StreamReader
                // throws ArgumentNullException for it, which sends control to the fallback. If the
                // fallback is missing too, the exception reaches the caller.
                this.Content += ReadFile(resourceFileNameByClient);
            }
            catch (ArgumentNullException)
            {
                // use default file
                this.Content += ReadFile(resourceFileName);
            }

            return this;
        }

        public ResourceHelper AddString(string text)
        {
            this.Content += text;
            return this;
        }

        public static string ReadFile(string filename)
        {
            ApplicationLog.Track(filename, "ReadFile", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/ResourceHelper.cs", 60);

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(filename)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
