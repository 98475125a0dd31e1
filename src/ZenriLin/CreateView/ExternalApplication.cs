/*
 * Registers the add-in's ribbon entry at Revit startup. OnStartup creates an "IXDALIN" tab and a
 * panel, then adds one push button that runs the CreateView2 command from this assembly, using a
 * Logo.png image stored next to the assembly. OnShutdown does nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ZenriLin
{
    class ExternalApplication : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            application.CreateRibbonTab("IXDALIN");

            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            // The last argument is the full class name Revit loads from assemblyLocation when the
            // button is clicked, so it must match CreateView2's namespace and name.
            PushButtonData buttonData = new PushButtonData("Button1", "Create 3D View", assemblyLocation, "ZenriLin.CreateView2");
            buttonData.ToolTip = "Create a 3D view from the perspective of a Ixdalin camera";

            RibbonPanel ribbonPanel = application.CreateRibbonPanel("IXDALIN", "Ixdalin Tools");

            // The icon must sit in the same folder as the add-in DLL; the image is loaded from
            // that absolute path.
            string imagePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Logo.png");
            Uri uriImage = new Uri(imagePath);
            BitmapImage largeImage = new BitmapImage(uriImage);

            buttonData.LargeImage = largeImage;

            ribbonPanel.AddItem(buttonData);

            return Result.Succeeded;
        }
    }
}
