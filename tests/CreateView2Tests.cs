/*
 * Drives the create-view command through Program.BuildModel and Program.ClickCreate3DView, then
 * checks the view it leaves active. The tests cover its name, eye, forward and up directions, crop
 * box, far clip, hidden sub-components, a second run, and failure when the field of view is
 * missing. Each test builds a fresh document, so no state carries over between them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZenriLin.Example;
using Xunit;

namespace ZenriLin.Tests
{
    public class CreateView2Tests
    {
        /// <summary>
        /// By default the camera sits at (10, 5, 3) looking along +X, with a 90° horizontal field
        /// of view at 1920 × 1080.
        /// </summary>
        private static UIDocument BuildLobbyCamera(string numberData = "01", string cameraData = "Lobby")
        {
            return Program.BuildModel(numberData, cameraData, new XYZ(10, 5, 3), new XYZ(1, 0, 0), 90, 1920, 1080);
        }

        private static void AssertXYZ(double x, double y, double z, XYZ actual)
        {
            // Nine decimal places allow for rounding left by normalization and trigonometry.
            Assert.Equal(x, actual.X, 9);
            Assert.Equal(y, actual.Y, 9);
            Assert.Equal(z, actual.Z, 9);
        }

        [Fact]
        public void CreatesThePerspectiveViewSeenFromTheCamera()
        {
            UIDocument uiDoc = BuildLobbyCamera();
            string message = "";

            Assert.Equal(Result.Succeeded, Program.ClickCreate3DView(uiDoc, ref message));

            View3D view = Assert.IsType<View3D>(uiDoc.ActiveView);
            Assert.Equal("01_Lobby", view.Name);
            AssertXYZ(10, 5, 3, view.Orientation.EyePosition);
            AssertXYZ(1, 0, 0, view.Orientation.ForwardDirection);
            AssertXYZ(0, 0, 1, view.Orientation.UpDirection);
            // The expected half-height of 0.05625 is the half-width of 0.1 times 1080 / 1920,
            // which keeps the crop box at the resolution's aspect ratio.
            AssertXYZ(0.1, 0.05625, 0, view.CropBox.Max);
            AssertXYZ(-0.1, -0.05625, 0, view.CropBox.Min);
            // The stub creates views with Far Clip Active 1 and Far Clip Offset 0, so these values
            // hold only if the command changed both.
            Assert.Equal(0, view.LookupParameter("Far Clip Active").AsDouble());
            Assert.Equal(1, view.LookupParameter("Far Clip Offset").AsDouble());
            FamilyInstance camera = (FamilyInstance)uiDoc.Selection.PickedElement;
            // GetSubComponentIds gives only direct sub-components, here just the body's id; the
            // lists are compared in order using ElementId.Equals.
            Assert.Equal(camera.GetSubComponentIds(), view.TemporarilyHiddenIds);
        }

        [Theory]
        [InlineData("01", "Lobby", "01_Lobby")]
        [InlineData("01", "", "01")]
        [InlineData("", "Lobby", "Lobby")]
        [InlineData("", "", null)]
        [InlineData(null, null, null)]
        public void NamesTheViewFromNumberAndCameraData(string numberData, string cameraData, string expected)
        {
            UIDocument uiDoc = BuildLobbyCamera(numberData, cameraData);
            Element camera = uiDoc.Selection.PickedElement;
            string message = "";

            Program.ClickCreate3DView(uiDoc, ref message);

            // A null expected value stands for the fallback name, which is the element name, "_"
            // and its id, for example "Ixdalin Camera_2".
            Assert.Equal(expected ?? "Ixdalin Camera_" + camera.Id.Value, uiDoc.ActiveView.Name);
        }

        [Theory]
        [InlineData(1, 0, -1, 1 / 1.4142135623730951, 0, 1 / 1.4142135623730951)]
        [InlineData(0, 0, -1, 0, 1, 0)]
        public void KeepsTheViewUprightWhereverTheCameraLooks(double lensX, double lensY, double lensZ, double upX, double upY, double upZ)
        {
            UIDocument uiDoc = Program.BuildModel("01", "Lobby", new XYZ(10, 5, 3), new XYZ(lensX, lensY, lensZ), 90, 1920, 1080);
            string message = "";

            Assert.Equal(Result.Succeeded, Program.ClickCreate3DView(uiDoc, ref message));

            AssertXYZ(upX, upY, upZ, ((View3D)uiDoc.ActiveView).Orientation.UpDirection);
        }

        [Fact]
        public void RunningAgainReplacesTheViewOfThatName()
        {
            UIDocument uiDoc = BuildLobbyCamera();
            string message = "";

            Program.ClickCreate3DView(uiDoc, ref message);
            View first = uiDoc.ActiveView;
            Program.ClickCreate3DView(uiDoc, ref message);

            // A new id shows that a new view was made, and Assert.Single shows that only one view
            // named "01_Lobby" is left in the document.
            Assert.NotEqual(first.Id, uiDoc.ActiveView.Id);
            Assert.Single(new FilteredElementCollector(uiDoc.Document).OfClass(typeof(View)), v => v.Name == "01_Lobby");
        }

        [Fact]
        public void CameraWithoutFieldOfViewFailsWithTheMessage()
        {
            UIDocument uiDoc = BuildLobbyCamera();
            // Only the picked camera loses the parameter; its sub-components are untouched.
            uiDoc.Selection.PickedElement.Parameters.Remove("FOV Actual Horizontal Angle");
            string message = "";

            Assert.Equal(Result.Failed, Program.ClickCreate3DView(uiDoc, ref message));

            Assert.False(string.IsNullOrEmpty(message));
            // Because the document's active view starts as null, this shows that no view was
            // activated.
            Assert.Null(uiDoc.ActiveView);
        }
    }
}
