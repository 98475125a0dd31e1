/*
 * Implements a Revit command that builds a perspective 3D view from a camera family instance the
 * user picks. Execute reads the resolution, name and field-of-view parameters from the picked
 * element, deletes any view already carrying the chosen name, then walks three levels of nested
 * family instances. For each third-level instance with a point location it derives the viewing
 * direction from a line in its geometry and calls CreateIxdalin3DView inside a transaction. The
 * new view is then renamed and made active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace ZenriLin
{
    /// <summary>
    /// the revit command that creates a 3D view of the camera's perspective
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateView2 : IExternalCommand
    {
        /// <summary>
        /// Returns Failed with the exception message if anything inside the traversal throws;
        /// otherwise Succeeded, even when no nested instance qualifies and no view is created.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet element)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            View3D view3D;

            // Blocks until the user picks one element; that element is treated as the camera and
            // must carry the parameters read below.
            Reference reference = uiDoc.Selection.PickObject(ObjectType.Element);
            // Takes the first three-dimensional view family type in the document; First throws if
            // the document has none.
            var viewFamilyType = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewFamilyType))
                        .Cast<ViewFamilyType>()
                        .First(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            ElementId elementId = reference.ElementId;
            Element camera = doc.GetElement(elementId);
            // Only the ratio of these two values matters later, where it shapes the crop box
            // aspect.
            double width_resolution = camera.LookupParameter("Width_Resolution").AsDouble();
            double high_resolution = camera.LookupParameter("High_Resolution").AsDouble();

            string cameraData = camera.LookupParameter("Camera Data").AsString();
            string numberData = camera.LookupParameter("Number Data").AsString();

            string viewName;

            // Name precedence: both values give "number_camera" (e.g. "12" and "North" give
            // "12_North"), then either one alone, then the element name joined with its id. An
            // existing view with that name is deleted first so the new view can take the name.
            if (!string.IsNullOrEmpty(numberData) && !string.IsNullOrEmpty(cameraData))
            {
                // DeleteElement opens and commits its own transaction, so it has to run before the
                // creation transaction below is started.
                DeleteElement(doc, numberData + "_" + cameraData);
                viewName = numberData + "_" + cameraData;
            }
            else if (!string.IsNullOrEmpty(numberData))
            {
                DeleteElement(doc, numberData);
                viewName = numberData;
            }
            else if (!string.IsNullOrEmpty(cameraData))
            {
                DeleteElement(doc, cameraData);
                viewName = cameraData;
            }
            else
            {
                DeleteElement(doc, camera.Name + "_" + elementId);
                viewName = camera.Name + "_" + elementId;
            }

            // Re-fetched as a FamilyInstance to reach its nested subcomponents.
            FamilyInstance fi = doc.GetElement(elementId) as FamilyInstance;
            ICollection<ElementId> ids = fi.GetSubComponentIds();

            try
            {
                if (reference != null)
                {
                    // Descends three levels of nesting; only instances at the third level are used
                    // as the eye position.
                    foreach (ElementId id in ids)
                    {
                        Element el = doc.GetElement(id);
                        if (el is FamilyInstance)
                        {
                            FamilyInstance subfam = doc.GetElement(id) as FamilyInstance;
                            ICollection<ElementId> ids2 = subfam.GetSubComponentIds();

                            foreach (ElementId id2 in ids2)
                            {
                                FamilyInstance subfam2 = doc.GetElement(id2) as FamilyInstance;
                                ICollection<ElementId> ids3 = subfam2.GetSubComponentIds();

                                foreach (ElementId id3 in ids3)
                                {
                                    FamilyInstance subfam3 = doc.GetElement(id3) as FamilyInstance;

                                    if (subfam3 != null)
                                    {
                                        LocationPoint locationPoint = subfam3.Location as LocationPoint;
                                        Element el3 = doc.GetElement(subfam3.Id);

                                        if (locationPoint != null)
                                        {
                                            // One transaction per qualifying third-level instance,
                                            // so each created view is committed separately.
                                            using (Transaction t = new Transaction(doc, "Create 3D view"))
                                            {
                                                t.Start("Create 3D Camera View");
                                                XYZ cameraPosition = locationPoint.Point;
                                                XYZ cameraDirection = new XYZ();
                                                XYZ horizontalVector = new XYZ();
                                                Options opt = new Options();
                                                opt.ComputeReferences = true;
                                                opt.IncludeNonVisibleObjects = true;

                                                // Geometry is read as seen in the active view when
                                                // there is one, otherwise at fine detail.
                                                if (el3.Document.ActiveView != null)
                                                    opt.View = el3.Document.ActiveView;
                                                else
                                                    opt.DetailLevel = ViewDetailLevel.Fine;

                                                GeometryElement geomElem = el3.get_Geometry(opt);
                                                foreach (GeometryObject geomObj in geomElem)
                                                {
                                                    GeometryInstance geomInst = geomObj as GeometryInstance;
                                                    if (geomInst != null)
                                                    {
                                                        GeometryElement instGeomEle = geomInst.GetInstanceGeometry();
                                                        foreach (GeometryObject instGeomObj in instGeomEle)
                                                        {
                                                            Line inst = instGeomObj as Line;
                                                            if (inst != null)
                                                            {
                                                                // When several lines are present, the last one found
                                                                // wins, because each match overwrites the previous
                                                                // values.
                                                                horizontalVector = inst.GetEndPoint(1);
                                                                // The line's direction becomes the camera's forward
                                                                // vector; if no line is found it stays the zero
                                                                // vector from its declaration.
                                                                cameraDirection = inst.Direction;
                                                            }
                                                        }
                                                    }
                                                }

                                                // get the FOV based on the parameter
                                                double horizontalResolution = width_resolution;
                                                double verticalResolution = high_resolution;
                                                // Read as a double in Revit's internal angle unit
                                                // (radians), which Math.Tan in CreateIxdalin3DView
                                                // expects.
                                                double horizontalFOV = camera.LookupParameter("FOV Actual Horizontal Angle").AsDouble();

                                                // calculate the vectors
                                                XYZ eyePosition = new XYZ(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);
                                                XYZ forwardDirection = cameraDirection;
                                                // forward × Z × forward is the part of world Z
                                                // perpendicular to forward. For forward (1,0,0):
                                                // (1,0,0)×(0,0,1) = (0,-1,0), then (0,-1,0)×(1,0,0)
                                                // = (0,0,1), so up is Z.
                                                XYZ crossProduct = forwardDirection.CrossProduct(XYZ.BasisZ).CrossProduct(forwardDirection);
                                                // A vertical forward vector makes the cross product
                                                // zero, so world Y is used as up instead.
                                                XYZ upDirection = crossProduct.IsZeroLength() ? XYZ.BasisY : crossProduct.Normalize();

                                                // Hides the first-level subcomponent (subfam) in the
                                                // new view, not the third-level instance that
                                                // supplies the eye position.
                                                view3D = CreateIxdalin3DView(doc, viewFamilyType, subfam.Id, horizontalResolution, verticalResolution, horizontalFOV, eyePosition, forwardDirection, upDirection);

                                                view3D.Name = viewName;
                                                t.Commit();
                                                // Switched only after Commit, once the view exists
                                                // in the committed document.
                                                uiDoc.ActiveView = view3D;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
        }

        private double ConvertRadianToDegrees(double radian)
        {
            return radian * 180.0 / Math.PI;
        }

        /// <summary>
        /// Returns the first element of the given class whose name equals TargetName exactly
        /// (ordinal, case-sensitive), or null if none matches.
        /// </summary>
        public Element FindElementByName(Document doc, Type TargetType, string TargetName)
        {
            return new FilteredElementCollector(doc).OfClass(TargetType)
                .FirstOrDefault(e => e.Name.Equals(TargetName));
        }

        /// <summary>
        /// Looks only among View elements; does nothing when no view has that name, otherwise
        /// deletes it in its own committed transaction.
        /// </summary>
        public void DeleteElement(Document doc, string TargetName)
        {
            Element e = FindElementByName(doc, typeof(View), TargetName);
            if (e != null)
            {
                using (Transaction t = new Transaction(doc, "Delete element"))
                {
                    t.Start();
                    doc.Delete(e.Id);
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// function for creating a Ixdalin's camera 3D View based on horizontal and vertical resolution, field of view, eyePosition, forwardDirection and up direction
        /// </summary>
        /// <param name="document"> the revit document </param>
        /// <param name="viewFamily"> the family that the view will belong to </param>
        /// <param name="elementId"> Element Id of the camera part hidden in the generated view </param>
        /// <param name="horizontalResolution"> Width Resolution of the Camera </param>
        /// <param name="verticalResolution"> Height Resolution of the Camera </param>
        /// <param name="horizontalFOVangle"> Field of View of the Camera Lense </param>
        /// <param name="eyePosition"> the camera's position </param>
        /// <param name="forwardDirection"> the forwardDirection </param>
        /// <param name="upDirection"> the upDirection</param>
        public View3D CreateIxdalin3DView(Document document, ViewFamilyType viewFamily,  ElementId elementId, double horizontalResolution, double verticalResolution, double horizontalFOVangle, XYZ eyePosition, XYZ forwardDirection, XYZ upDirection)
        {
            // create a 3D perspective view
            View3D view3D = View3D.CreatePerspective(document, viewFamily.Id);

            // set the camera position & orientation using the given parameters
            ViewOrientation3D orientation = new ViewOrientation3D(eyePosition, upDirection, forwardDirection);
            // The eye, up and forward vectors are passed in the order the ViewOrientation3D
            // constructor takes them.
            view3D.SetOrientation(orientation);

            // create the 3D viewport (crop box) based on the resolution & FOV
            BoundingBoxXYZ cropBox = new BoundingBoxXYZ();
            // Half-width of the crop box on a plane at distance 0.1 in view coordinates. A 90° FOV
            // (π/2 radians) gives 0.1 × tan(π/4) = 0.1.
            double horizontalSpan = (0.1 * Math.Tan(horizontalFOVangle / 2.0));
            // Half-height keeps the resolution aspect ratio: 1920 by 1080 with the 0.1 above gives
            // 0.1 × 1080 / 1920 = 0.05625.
            double verticalSpan = horizontalSpan * verticalResolution / horizontalResolution;

            // Centred on the view axis, so the box spans ±horizontalSpan by ±verticalSpan.
            cropBox.Max = new XYZ(horizontalSpan, verticalSpan, 0);
            cropBox.Min = new XYZ(-horizontalSpan, -verticalSpan, 0);

            view3D.CropBox = cropBox;

            Parameter farClip = view3D.LookupParameter("Far Clip Active");
            Parameter fcOffset = view3D.LookupParameter("Far Clip Offset");

            // Sets the far clip offset to 1 and the far clip active flag to 0; both parameters
            // must exist on the view, or Set is called on null.
            fcOffset.Set(1);
            farClip.Set(0);

            // Temporary hiding applies only to this view, so the camera body does not block its
            // own line of sight.
            view3D.HideElementTemporary(elementId);

            // Re-centres the camera target after the orientation and crop box changes.
            view3D.ResetCameraTarget();

            return view3D;
        }
    }
}
