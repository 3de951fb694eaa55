// Stand-in for Microsoft.Web.Administration.ServerManager (IIS configuration API): the sites,
// applications and application pools of an applicationHost.config file, read and written here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The configuration file is the one the environment variable APPLICATIONHOST_CONFIG names, else
    /// applicationHost.config beside the program. A missing file is IIS's first state: the pool
    /// DefaultAppPool and the site "Default Web Site" with its root application.
    /// </summary>
    public class ServerManager
    {
        private readonly string fileName;
        private readonly XDocument document;

        public ServerManager()
        {
            fileName = Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG") ??
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config");
            document = File.Exists(fileName)
                ? XDocument.Load(fileName)
                : new XDocument(new XElement("configuration", new XElement("system.applicationHost",
                    new XElement("applicationPools", new XElement("add", new XAttribute("name", "DefaultAppPool"))),
                    new XElement("sites", new XElement("site", new XAttribute("name", "Default Web Site"), new XAttribute("id", 1),
                        new XElement("application", new XAttribute("path", "/"), new XAttribute("applicationPool", "DefaultAppPool"),
                            new XElement("virtualDirectory", new XAttribute("path", "/"),
                                new XAttribute("physicalPath", Path.Combine(Path.GetPathRoot(Environment.CurrentDirectory), "inetpub", "wwwroot")))))))));
            var host = document.Root.Element("system.applicationHost");
            Sites = new SiteCollection(host.Element("sites"));
            ApplicationPools = new ApplicationPoolCollection(host.Element("applicationPools"));
        }

        public SiteCollection Sites { get; }

        public ApplicationPoolCollection ApplicationPools { get; }

        public void CommitChanges()
        {
            document.Save(fileName);
        }
    }

    public class SiteCollection : IEnumerable<Site>
    {
        private readonly XElement element;

        internal SiteCollection(XElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Null when no site has the name.
        /// </summary>
        public Site this[string name] => this.FirstOrDefault(x => x.Name == name);

        public IEnumerator<Site> GetEnumerator() => element.Elements("site").Select(x => new Site(x)).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Site
    {
        private readonly XElement element;

        internal Site(XElement element)
        {
            this.element = element;
            Applications = new ApplicationCollection(element);
        }

        public string Name => (string)element.Attribute("name");

        public ApplicationCollection Applications { get; }
    }

    public class ApplicationCollection : IEnumerable<Application>
    {
        private readonly XElement site;

        internal ApplicationCollection(XElement site)
        {
            this.site = site;
        }

        public Application Add(string path, string physicalPath)
        {
            var element = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            // The path is not checked against the site's other applications. IIS's configuration
            // API refuses a second application with the same path.
            site.Add(element);
            return new Application(element);
        }

        public IEnumerator<Application> GetEnumerator() => site.Elements("application").Select(x => new Application(x)).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Application
    {
        private readonly XElement element;

        internal Application(XElement element)
        {
            this.element = element;
        }

        public string Path => (string)element.Attribute("path");

        public string ApplicationPoolName
        {
            get => (string)element.Attribute("applicationPool");
            set => element.SetAttributeValue("applicationPool", value);
        }

        public IEnumerable<VirtualDirectory> VirtualDirectories => element.Elements("virtualDirectory").Select(x => new VirtualDirectory(x));
    }

    public class VirtualDirectory
    {
        private readonly XElement element;

        internal VirtualDirectory(XElement element)
        {
            this.element = element;
        }

        public string PhysicalPath => (string)element.Attribute("physicalPath");
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly XElement element;

        internal ApplicationPoolCollection(XElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Null when no pool has the name.
        /// </summary>
        public ApplicationPool this[string name] => this.FirstOrDefault(x => x.Name == name);

        public ApplicationPool Add(string name)
        {
            var pool = new XElement("add", new XAttribute("name", name));
            // A name already in use adds a second pool entry here, whereas IIS's configuration API
            // refuses a duplicate pool name.
            element.Add(pool);
            return new ApplicationPool(pool);
        }

        public IEnumerator<ApplicationPool> GetEnumerator() => element.Elements("add").Select(x => new ApplicationPool(x)).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ApplicationPool
    {
        private readonly XElement element;

        internal ApplicationPool(XElement element)
        {
            this.element = element;
        }

        public string Name => (string)element.Attribute("name");

        public string ManagedRuntimeVersion
        {
            // An unset version reads as null here, whereas IIS's configuration API returns the
            // schema's default value for the attribute.
            get => (string)element.Attribute("managedRuntimeVersion");
            set => element.SetAttributeValue("managedRuntimeVersion", value);
        }
    }
}
