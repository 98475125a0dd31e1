// A plain stand-in of Revit's API (RevitAPI.dll and RevitAPIUI.dll), which exists only inside Revit on Windows:
// the members that the add-in calls, and those a host needs to build a model and read a result.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { ThreeDimensional }

    public enum ViewDetailLevel { Fine }

    public class Document
    {
        private long lastId;
        internal List<Element> Elements = new List<Element>();

        public View ActiveView { get; internal set; }

        internal ElementId Add(Element element)
        {
            Elements.Add(element);
            return new ElementId(++lastId);
        }

        public Element GetElement(ElementId id)
        {
            return Elements.Find(e => e.Id.Equals(id));
        }

        /// <summary>
        /// This removes the element at once with no transaction open, whereas Revit throws when a
        /// document is changed outside a started transaction.
        /// </summary>
        public void Delete(ElementId id)
        {
            Elements.RemoveAll(e => e.Id.Equals(id));
        }
    }

    public class ElementId
    {
        public ElementId(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class Element
    {
        public Element(Document document)
        {
            Document = document;
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        public Document Document { get; }
        public string Name { get; set; }
        public Location Location { get; set; }
        public GeometryElement Geometry { get; set; }
        public Dictionary<string, Parameter> Parameters { get; } = new Dictionary<string, Parameter>();

        public Parameter LookupParameter(string name)
        {
            Parameters.TryGetValue(name, out Parameter parameter);
            return parameter;
        }

        /// <summary>
        /// The options are ignored and the stored geometry is returned as is, whereas Revit uses
        /// them to choose the view and level of detail of the geometry it computes.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            return Geometry;
        }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document) : base(document)
        {
        }

        public List<ElementId> SubComponentIds { get; } = new List<ElementId>();

        public ICollection<ElementId> GetSubComponentIds()
        {
            return SubComponentIds;
        }
    }

    public class ViewFamilyType : Element
    {
        public ViewFamilyType(Document document) : base(document)
        {
        }

        public ViewFamily ViewFamily { get; set; }
    }

    public class View : Element
    {
        public View(Document document) : base(document)
        {
        }
    }

    public class View3D : View
    {
        private View3D(Document document) : base(document)
        {
        }

        public ViewOrientation3D Orientation { get; private set; }
        public BoundingBoxXYZ CropBox { get; set; }
        public List<ElementId> TemporarilyHiddenIds { get; } = new List<ElementId>();

        /// <summary>
        /// The view family type id is ignored here, whereas Revit uses it as the new view's type.
        /// </summary>
        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId)
        {
            View3D view = new View3D(document);
            view.Name = "3D View " + view.Id;
            view.Parameters["Far Clip Active"] = new Parameter(1);
            view.Parameters["Far Clip Offset"] = new Parameter(0.0);
            return view;
        }

        public void SetOrientation(ViewOrientation3D orientation)
        {
            Orientation = orientation;
        }

        public void HideElementTemporary(ElementId id)
        {
            TemporarilyHiddenIds.Add(id);
        }

        /// <summary>
        /// The body is empty, whereas Revit moves the camera target to the centre of the field of
        /// view.
        /// </summary>
        public void ResetCameraTarget()
        {
        }
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class XYZ
    {
        public XYZ() : this(0, 0, 0)
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ CrossProduct(XYZ other)
        {
            return new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public bool IsZeroLength()
        {
            return X == 0 && Y == 0 && Z == 0;
        }

        public XYZ Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            return new XYZ(X / length, Y / length, Z / length);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }

    public class Parameter
    {
        private object value;

        public Parameter(object value)
        {
            this.value = value;
        }

        public double AsDouble()
        {
            return Convert.ToDouble(value);
        }

        public string AsString()
        {
            return value as string;
        }

        public bool Set(int value)
        {
            this.value = value;
            return true;
        }
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public class GeometryObject
    {
    }

    public class GeometryElement : List<GeometryObject>
    {
    }

    public class GeometryInstance : GeometryObject
    {
        private GeometryElement geometry;

        public GeometryInstance(GeometryElement geometry)
        {
            this.geometry = geometry;
        }

        public GeometryElement GetInstanceGeometry()
        {
            return geometry;
        }
    }

    public class Line : GeometryObject
    {
        private XYZ start;
        private XYZ end;

        public Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
            Direction = new XYZ(end.X - start.X, end.Y - start.Y, end.Z - start.Z).Normalize();
        }

        public XYZ Direction { get; }

        public XYZ GetEndPoint(int index)
        {
            return index == 0 ? start : end;
        }
    }

    public class FilteredElementCollector : List<Element>
    {
        public FilteredElementCollector(Document document) : base(document.Elements)
        {
        }

        public FilteredElementCollector OfClass(Type type)
        {
            RemoveAll(e => !type.IsInstanceOfType(e));
            return this;
        }
    }

    /// <summary>
    /// Start, Commit and Dispose do nothing, whereas Revit opens, applies or rolls back the
    /// changes.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name)
        {
        }

        public void Start(string name = null)
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }
    }

    public class ElementSet
    {
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public class Selection
    {
        public Element PickedElement { get; set; }

        /// <summary>
        /// This returns the preset element at once, whereas Revit waits for the user to pick one
        /// and throws if the user cancels.
        /// </summary>
        public Reference PickObject(ObjectType objectType)
        {
            return new Reference(PickedElement);
        }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        public View ActiveView
        {
            get
            {
                return Document.ActiveView;
            }
            set
            {
                Document.ActiveView = value;
            }
        }
    }

    public class UIControlledApplication
    {
        public List<string> Tabs { get; } = new List<string>();
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public void CreateRibbonTab(string tabName)
        {
            Tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel { Name = tabName + "/" + panelName };
            Panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        public string Name { get; set; }
        public List<PushButtonData> Items { get; } = new List<PushButtonData>();

        public void AddItem(PushButtonData item)
        {
            Items.Add(item);
        }
    }

    public class PushButtonData
    {
        /// <summary>
        /// Only the class name is kept, whereas Revit keeps the name, text and assembly name as
        /// well.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
        public string ToolTip { get; set; }
        public ImageSource LargeImage { get; set; }
    }
}
