/*
 * Tests that place each kind of opening as a family instance through the scene's Place helper.
 * They check its host, family name, location and plan rotation, the family parameters it sets, and
 * the XData it writes. One test checks that the loaded family is reused. The last checks that
 * every failing case returns false, gives a null element and leaves no instance in the document.
 */
using Autodesk.Revit.DB;
using SeltaZo.DbOpening;
using SeltaZo.OpeningEX;
using SeltaZo.Public;
using WGkqoiJqJFXJubfZhO;
using WelviVio.Revit;
using Xunit;

namespace Openings.Tests
{
    public class PlaceOpeningTests
    {
        private readonly TestScene m_scene = new TestScene();

        /// <summary>
        /// XData values are read back under the OpeningXData field names, so a renamed field breaks
        /// these checks.
        /// </summary>
        private static void AssertPlaced(FamilyInstance ins, Element host, string strFamily, XYZ position, int nProfile, double dThickness)
        {
            Assert.Same(host, ins.Host);
            Assert.Equal(strFamily, ins.Symbol.Family.Name);
            Assert.True(position.IsAlmostEqualTo(((LocationPoint)ins.Location).Point));
            Assert.Equal(nProfile, TestScene.XData<int>(ins, nameof(OpeningXData.m_eOpeningProfile)));
            Assert.Equal(dThickness, TestScene.XData<double>(ins, nameof(OpeningXData.m_dPenetrationThickness)));
        }

        /// <summary>
        /// Width and height are the opening's size, and MinZ and MaxZ are its lowest and highest
        /// points.
        /// </summary>
        private static void AssertExtent(FamilyInstance ins, double dWidth, double dHeight, double dMinZ, double dMaxZ)
        {
            Assert.Equal(dWidth, TestScene.XData<double>(ins, nameof(OpeningXData.m_dWidth)));
            Assert.Equal(dHeight, TestScene.XData<double>(ins, nameof(OpeningXData.m_dHeight)));
            Assert.Equal(dMinZ, TestScene.XData<double>(ins, nameof(OpeningXData.m_dMinZ)));
            Assert.Equal(dMaxZ, TestScene.XData<double>(ins, nameof(OpeningXData.m_dMaxZ)));
        }

        [Fact]
        public void RectWallOpeningStandsInTheWall()
        {
            FamilyInstance ins = m_scene.Place(m_scene.Make("RectWall"));

            AssertPlaced(ins, m_scene.m_wall, "矩形实体墙体预留孔洞", new XYZ(5, 0, 4), 1, 0.8);
            Assert.Equal(6, ins.GetParameter("高度").AsDouble());
            Assert.Equal(2, ins.GetParameter("宽度").AsDouble());
            // The 2 by 6 rectangle is centred at z = 4, so it runs from 4 − 3 = 1 up to 4 + 3 = 7.
            AssertExtent(ins, 2, 6, 1, 7);
        }

        [Fact]
        public void CircleWallOpeningStandsInTheWall()
        {
            FamilyInstance ins = m_scene.Place(m_scene.Make("CircleWall"));

            AssertPlaced(ins, m_scene.m_wall, "圆形洞口", new XYZ(5, 0, 4), 0, 0);
            // The radius goes to the family's radius parameter, named in the hidden string table.
            Assert.Equal(0.25, ins.GetParameter(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6144)).AsDouble());
            // A radius of 0.25 gives a width and height of 0.5, and z runs from 4 − 0.25 to 4 +
            // 0.25.
            AssertExtent(ins, 0.5, 0.5, 3.75, 4.25);
        }

        [Fact]
        public void RectFloorOpeningStandsInTheFloorTurned()
        {
            FamilyInstance ins = m_scene.Place(m_scene.Make("RectFloor"));

            AssertPlaced(ins, m_scene.m_floor, "常规矩形洞口带竖井", new XYZ(5, 5, 10), 1, 0.8);
            Assert.Equal(2, ins.GetParameter("洞口深度").AsDouble());
            Assert.Equal(3, ins.GetParameter("宽度").AsDouble());
            // The axis points down, so the turn reads as clockwise seen from above.
            Assert.Equal(-0.5, ((LocationPoint)ins.Location).Rotation, 9);
            // The XData keeps the angle as it was given, positive, unlike the location's rotation.
            Assert.Equal(0.5, TestScene.XData<double>(ins, nameof(OpeningXData.m_dAngle)));
            // A floor opening is a flat outline, so its lowest and highest z are both the floor's
            // 10.
            AssertExtent(ins, 3, 2, 10, 10);
        }

        [Fact]
        public void CircleFloorOpeningStandsInTheFloor()
        {
            FamilyInstance ins = m_scene.Place(m_scene.Make("CircleFloor"));

            AssertPlaced(ins, m_scene.m_floor, "HY_楼板圆形洞口", new XYZ(5, 5, 10), 0, 0.8);
            Assert.Equal(1, ins.GetParameter("直径").AsDouble());
            AssertExtent(ins, 1, 1, 10, 10);
        }

        [Fact]
        public void LoadedFamilyIsReusedForTheNextOpening()
        {
            FamilyInstance first = m_scene.Place(m_scene.Make("RectWall"));
            FamilyInstance second = m_scene.Place(m_scene.Make("RectWall"));

            // The second opening gets the very same symbol object, so the family was not loaded a
            // second time.
            Assert.Same(first.Symbol, second.Symbol);
        }

        [Theory]
        [MemberData(nameof(TestScene.Kinds), MemberType = typeof(TestScene))]
        public void PlacingFailsAndLeavesNothing(string strKind)
        {
            ViewScene noView = new ViewScene();
            // A ViewScene with no 2D view set must be refused for every kind.
            Assert.False(m_scene.Make(strKind).CreateOpeningFamilyInstance(noView, out Element elem3D, out _, "1F"));
            Assert.Null(elem3D);

            ViewScene viewScene = new ViewScene { m_viewOpening2D = m_scene.m_view };
            DbFamilyOpening onPipe = m_scene.Make(strKind);
            // A pipe is neither wall nor floor, so placing on it must fail.
            onPipe.m_strHostUniqueId = m_scene.m_pipe.UniqueId;
            Assert.False(onPipe.CreateOpeningFamilyInstance(viewScene, out elem3D, out _, "1F"));
            Assert.Null(elem3D);

            DbFamilyOpening badSize = m_scene.Make(strKind);
            badSize.m_profile.m_dPoleSize = "大";
            Assert.False(badSize.CreateOpeningFamilyInstance(viewScene, out elem3D, out _, "1F"));
            Assert.Null(elem3D);

            // None of the three refused placements may leave an instance behind in the document.
            Assert.Equal(0, m_scene.InstanceCount());
        }
    }
}
