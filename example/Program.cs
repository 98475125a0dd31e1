/*
 * Builds an in-memory model that holds one camera, marks the camera as the user's pick, runs the
 * create-view command on it and prints what the command left behind. BuildModel returns a
 * UIDocument whose selection already holds the camera, and ClickCreate3DView hands that document
 * to the command. Main reads the active view and the document's views afterwards, so BuildModel
 * must run first. The tests call the same two methods.
 */
using System;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ZenriLin.Example
{
    /// <summary>
    /// plays Revit's part: builds a model holding one camera, has the user pick it and clicks "Create 3D View"
    /// </summary>
    public static class Program
    {
        public static UIDocument BuildModel(string numberData, string cameraData, XYZ position, XYZ lensDirection, double fovDegrees, double widthResolution, double heightResolution)
        {
            // The document numbers elements in the order they are constructed, so the view family
            // type gets id 1, the camera 2, body 3, lens 4 and sensor 5.
            Document doc = new Document();
            // The object is not stored in a variable, but its constructor adds it to the
            // document's element list, where it stays reachable.
            new ViewFamilyType(doc) { ViewFamily = ViewFamily.ThreeDimensional };

            FamilyInstance camera = new FamilyInstance(doc) { Name = "Ixdalin Camera" };
            camera.Parameters["Width_Resolution"] = new Parameter(widthResolution);
            camera.Parameters["High_Resolution"] = new Parameter(heightResolution);
            // The angle is stored in radians: 90 degrees becomes π/2 ≈ 1.5708.
            camera.Parameters["FOV Actual Horizontal Angle"] = new Parameter(fovDegrees * Math.PI / 180.0);
            camera.Parameters["Camera Data"] = new Parameter(cameraData);
            camera.Parameters["Number Data"] = new Parameter(numberData);

            FamilyInstance body = new FamilyInstance(doc) { Name = "body" };
            FamilyInstance lens = new FamilyInstance(doc) { Name = "lens" };
            // Only the sensor gets a location and geometry, and it sits three levels down the
            // chain camera → body → lens → sensor.
            FamilyInstance sensor = new FamilyInstance(doc) { Name = "sensor", Location = new LocationPoint(position) };
            // The lens direction is added without normalizing it, so its length only sets the
            // line's length; Line.Direction normalizes, so (2, 0, 0) still gives (1, 0, 0).
            XYZ lensEnd = new XYZ(position.X + lensDirection.X, position.Y + lensDirection.Y, position.Z + lensDirection.Z);
            // The line is wrapped in a GeometryInstance, so a reader must call GetInstanceGeometry
            // to reach it.
            sensor.Geometry = new GeometryElement { new GeometryInstance(new GeometryElement { new Line(position, lensEnd) }) };
            camera.SubComponentIds.Add(body.Id);
            body.SubComponentIds.Add(lens.Id);
            lens.SubComponentIds.Add(sensor.Id);

            UIDocument uiDoc = new UIDocument(doc);
            // The stub's PickObject returns a reference to this element, so the pick needs no
            // user.
            uiDoc.Selection.PickedElement = camera;
            return uiDoc;
        }

        public static Result ClickCreate3DView(UIDocument uiDoc, ref string message)
        {
            // The command data carries only the application, and that application carries only
            // this document as its active document.
            ExternalCommandData commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uiDoc } };
            return new CreateView2().Execute(commandData, ref message, new ElementSet());
        }

        public static int Main(string[] args)
        {
            if (args.Length < 11)
            {
                Console.WriteLine("usage: Example.exe NUMBER_DATA CAMERA_DATA X Y Z LENS_X LENS_Y LENS_Z FOV_DEGREES WIDTH HEIGHT");
                return 1;
            }
            // Every argument after the first two is parsed with the invariant culture, so "1.5"
            // reads the same on any machine. n[0..2] is the position, n[3..5] the lens direction,
            // n[6] the field of view in degrees, and n[7] and n[8] the width and height.
            double[] n = args.Skip(2).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            UIDocument uiDoc = BuildModel(args[0], args[1], new XYZ(n[0], n[1], n[2]), new XYZ(n[3], n[4], n[5]), n[6], n[7], n[8]);

            string message = "";
            Result result = ClickCreate3DView(uiDoc, ref message);
            // When the message is empty, TrimEnd drops the space left after the result.
            Console.WriteLine(("Result: " + result + " " + message).TrimEnd());

            // If the command set no 3D view, ActiveView is null or another kind of view and the
            // details are skipped.
            View3D view = uiDoc.ActiveView as View3D;
            if (view != null)
            {
                Console.WriteLine("Active view: " + view.Name);
                Console.WriteLine("Eye: " + view.Orientation.EyePosition);
                Console.WriteLine("Forward: " + view.Orientation.ForwardDirection);
                Console.WriteLine("Up: " + view.Orientation.UpDirection);
                Console.WriteLine("Crop box: " + view.CropBox.Min + " to " + view.CropBox.Max);
                Console.WriteLine("Far Clip Active: " + view.LookupParameter("Far Clip Active").AsDouble() + ", Far Clip Offset: " + view.LookupParameter("Far Clip Offset").AsDouble());
                Console.WriteLine("Hidden: " + string.Join(", ", view.TemporarilyHiddenIds.Select(id => uiDoc.Document.GetElement(id).Name)));
            }
            // OfClass keeps subclasses as well, so View3D elements are listed along with plain
            // views.
            Console.WriteLine("Views: " + string.Join(", ", new FilteredElementCollector(uiDoc.Document).OfClass(typeof(View)).Select(v => v.Name)));
            return result == Result.Succeeded ? 0 : 1;
        }
    }
}
