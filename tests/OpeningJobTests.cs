/*
 * Tests for the opening objects' jobs that need no placed family. A preview should come back as a
 * group of model curves drawn on both faces of the host. The 3D outline should lie in the wall
 * plane or flat at the floor position. An opening written to XML should load back unchanged, and
 * XML missing data should be refused. A composite should join its members' cut sizes. Every scene
 * object comes from TestScene, and each test builds its opening with Make from a kind name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using SeltaZo.DataEnum;
using SeltaZo.DbOpening;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using WGkqoiJqJFXJubfZhO;
using Xunit;

namespace Openings.Tests
{
    public class OpeningJobTests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so every test works on its
        /// own scene and document.
        /// </summary>
        private readonly TestScene m_scene = new TestScene();

        [Theory]
        [InlineData("RectWall", 8)]
        [InlineData("CircleWall", 2)]
        [InlineData("RectFloor", 8)]
        [InlineData("CircleFloor", 2)]
        public void PreviewGroupsTheOutlineOnBothFaces(string strKind, int nCurves)
        {
            // The 0.1 offset pushes each outline off the host's faces, and the line style id
            // should come back on every curve of the group.
            PreViewScene preViewScene = new PreViewScene { m_doc = m_scene.m_doc, m_offset = 0.1, m_modelLineElemId = m_scene.m_lineStyle.Id };

            Assert.True(m_scene.Make(strKind).CreateOpeningPreviewInstance(out Element elemPreview, preViewScene));

            Group group = Assert.IsType<Group>(elemPreview);
            List<ModelCurve> members = group.GetMemberIds().Select(id => (ModelCurve)m_scene.m_doc.GetElement(id)).ToList();
            // Rectangles give four lines on each of two faces (8). Circles give one curve per face
            // (2), and each is its own loop because its start and end points meet.
            Assert.Equal(nCurves, members.Count);
            Assert.All(members, mc => Assert.Same(m_scene.m_lineStyle, mc.LineStyle));
            List<Curve> curves = members.Select(mc => mc.GeometryCurve).ToList();
            // Each curve ends where one starts: closed loops of lines, or whole circles.
            Assert.All(curves, c => Assert.Contains(curves, o => o.GetEndPoint(0).IsAlmostEqualTo(c.GetEndPoint(1))));
            // The faces lie the host width (0.8) plus twice the offset apart along the normal.
            XYZ normal = strKind.EndsWith("Wall") ? XYZ.BasisY : XYZ.BasisZ;
            // Rounding to 9 places keeps float noise from splitting one face into two values
            // before Distinct counts them.
            List<double> faces = curves.Select(c => Math.Round(c.GetEndPoint(0).DotProduct(normal), 9)).Distinct().ToList();
            Assert.Equal(2, faces.Count);
            Assert.Equal(1.0, Math.Abs(faces[0] - faces[1]), 9);
        }

        [Theory]
        [InlineData("RectWall")]
        [InlineData("RectFloor")]
        public void PreviewOfUnreadableSizeFails(string strKind)
        {
            PreViewScene preViewScene = new PreViewScene { m_doc = m_scene.m_doc, m_offset = 0.1 };
            DbFamilyOpening opening = m_scene.Make(strKind);
            // A size text that cannot be read as numbers has to make the preview fail, with the
            // out element left null.
            opening.m_profile.m_dPoleSize = "大";

            Assert.False(opening.CreateOpeningPreviewInstance(out Element elemPreview, preViewScene));
            Assert.Null(elemPreview);
        }

        /// <summary>
        /// The transform is passed by ref. The first call fills it, and a later call can hand the
        /// same one back to test reuse.
        /// </summary>
        private List<XYZ> OutLine3D(string strKind, ref Transform transform, XYZ location = null)
        {
            List<XYZ> lstPt = new List<XYZ>();
            m_scene.Make(strKind).GetProfileOutLine3D(ref lstPt, ref transform, false, location);
            return lstPt;
        }

        /// <summary>
        /// Rounding, dropping duplicates and sorting lets the asserts compare with exact arrays
        /// whatever order the outline points come in.
        /// </summary>
        private static double[] Distinct(IEnumerable<double> values)
        {
            return values.Select(v => Math.Round(v, 9)).Distinct().OrderBy(v => v).ToArray();
        }

        [Fact]
        public void WallOutLineStandsInTheWallPlane()
        {
            Transform transform = null;
            List<XYZ> rect = OutLine3D("RectWall", ref transform);
            // The 2X6 rectangle around (5, 0, 4): width along the wall, height up, in y = 0.
            Assert.Equal(new[] { 0.0 }, Distinct(rect.Select(p => p.Y)));
            // A width of 2 centred at x = 5 gives 4 and 6, and a height of 6 centred at z = 4
            // gives 1 and 7.
            Assert.Equal(new[] { 4.0, 6.0 }, Distinct(rect.Select(p => p.X)));
            Assert.Equal(new[] { 1.0, 7.0 }, Distinct(rect.Select(p => p.Z)));

            Transform circleTransform = null;
            List<XYZ> circle = OutLine3D("CircleWall", ref circleTransform);
            // CircleWall has radius 0.25, so every outline point lies that far from the centre.
            Assert.All(circle, p => Assert.Equal(0.25, p.DistanceTo(new XYZ(5, 0, 4)), 9));
            Assert.Equal(new[] { 0.0 }, Distinct(circle.Select(p => p.Y)));

            // A given transform keeps its axes and moves to the given location.
            List<XYZ> moved = OutLine3D("RectWall", ref transform, new XYZ(5, 3, 4));
            // The axes from the first call are kept, so the rectangle now lies in the plane y = 3.
            Assert.Equal(new[] { 3.0 }, Distinct(moved.Select(p => p.Y)));
        }

        [Fact]
        public void FloorOutLineLiesFlatAtThePosition()
        {
            Transform transform = null;
            List<XYZ> rect = OutLine3D("RectFloor", ref transform);
            // The 3X2 rectangle around (5, 5, 10).
            Assert.Equal(new[] { 10.0 }, Distinct(rect.Select(p => p.Z)));
            // A width of 3 around x = 5 gives 3.5 and 6.5, and a depth of 2 around y = 5 gives 4
            // and 6.
            Assert.Equal(new[] { 3.5, 6.5 }, Distinct(rect.Select(p => p.X)));
            Assert.Equal(new[] { 4.0, 6.0 }, Distinct(rect.Select(p => p.Y)));

            Transform circleTransform = null;
            Assert.All(OutLine3D("CircleFloor", ref circleTransform), p => Assert.Equal(0.5, p.DistanceTo(new XYZ(5, 5, 10)), 9));

            // A given transform is always moved back to the opening's position.
            List<XYZ> again = OutLine3D("RectFloor", ref transform, new XYZ(0, 0, 0));
            // The location passed in is the origin, but the points still lie at z = 10, not 0.
            Assert.Equal(new[] { 10.0 }, Distinct(again.Select(p => p.Z)));
        }

        [Theory]
        [MemberData(nameof(TestScene.Kinds), MemberType = typeof(TestScene))]
        public void SavedOpeningLoadsBackTheSame(string strKind)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement node = xml.CreateElement("Opening");
            DbFamilyOpening opening = m_scene.Make(strKind);
            Assert.True(opening.Export2XmlNode(node));

            // Activator needs a public parameterless constructor on the opening's runtime type, so
            // each kind is loaded into a fresh object of its own class.
            DbFamilyOpening loaded = (DbFamilyOpening)Activator.CreateInstance(opening.GetType());
            Assert.True(loaded.ImportByXmlNode(node, m_scene.m_doc));

            Assert.IsType(opening.m_profile.GetType(), loaded.m_profile);
            // The cut element is found again through the document, so it has to be the scene's
            // very pipe and not a copy.
            Assert.Same(m_scene.m_pipe, loaded.m_profile.m_cutElement);
            XmlElement again = xml.CreateElement("Opening");
            loaded.Export2XmlNode(again);
            // Writing the loaded opening again must give byte-identical XML, which shows that no
            // attribute was lost or changed on the way.
            Assert.Equal(node.OuterXml, again.OuterXml);
        }

        [Fact]
        public void XmlNodeLackingTheOpeningIsRefused()
        {
            XmlDocument xml = new XmlDocument();
            // An empty node carries no opening data at all.
            Assert.False(new DbRectWallOpening().ImportByXmlNode(xml.CreateElement("Opening"), m_scene.m_doc));

            XmlElement node = xml.CreateElement("Opening");
            m_scene.Make("CircleFloor").Export2XmlNode(node);
            // Only the size attribute is taken out of a good export, so the refusal rests on that
            // one attribute alone.
            node.RemoveAttribute("PoleSize");
            Assert.False(new DbCircleFloorOpening().ImportByXmlNode(node, m_scene.m_doc));
        }

        /// <summary>
        /// An empty subclass lets the test make a composite with no behaviour of its own.
        /// </summary>
        private class TwoOpenings : DbCompositeOpening { }

        [Fact]
        public void CompositeJoinsItsMembersCutSizes()
        {
            TwoOpenings composite = new TwoOpenings
            {
                m_lstDbFamilyOpening = new List<DbOpeningBase> { m_scene.Make("RectWall"), m_scene.Make("CircleWall") },
                m_profile = new OpeningProfileRect { m_dPoleSize = "3X2" }
            };

            // Cuts of 1X0.5 and 0.25 feet, in millimetres.
            Assert.Equal("305X152" + w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6184) + "76", composite.GetCutSize(false));
            // The composite's own 3X2 foot profile: 3 × 304.8 = 914.4 rounds to 914, and 2 × 304.8
            // = 609.6 rounds to 610.
            Assert.Equal("914X610", composite.GetOpeningSize(false, EHostObject.eArchWall));
        }
    }
}
