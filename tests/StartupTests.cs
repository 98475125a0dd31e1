/*
 * Checks the add-in manifest copied beside the test binaries. It must declare an Application
 * add-in whose Assembly and FullClassName load, by reflection, an IExternalApplication that shuts
 * down with Succeeded and has Logo.png in its folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;
using Xunit;

namespace ZenriLin.Tests
{
    public class StartupTests
    {
        [Fact]
        public void ManifestNamesAnExternalApplicationThatStandsBesideItsLogo()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XElement addIn = XDocument.Load(Path.Combine(folder, "CreateView.addin")).Root.Element("AddIn");
            Assert.Equal("Application", (string)addIn.Attribute("Type"));
            // If the Assembly value is an absolute path, Path.Combine returns it unchanged.
            string assemblyPath = Path.Combine(folder, (string)addIn.Element("Assembly"));

            // The "as" cast gives null when the class is not found or does not implement the
            // interface, and the NotNull check then fails.
            IExternalApplication application = Assembly.LoadFrom(assemblyPath).CreateInstance((string)addIn.Element("FullClassName")) as IExternalApplication;

            Assert.NotNull(application);
            Assert.Equal(Result.Succeeded, application.OnShutdown(new UIControlledApplication()));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(assemblyPath), "Logo.png")));
        }
    }
}
