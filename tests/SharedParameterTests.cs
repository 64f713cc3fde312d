/*
 * Checks the label strings that wall and floor openings write into six shared parameters, and how
 * the elevation labels follow the static level settings in PublicPageData. xUnit builds a new
 * instance of this class for every test, so each test gets a fresh TestScene and runs the
 * constructor's reset of the two static settings. Written reads the parameters back in one fixed
 * order: index 0 is the specialty, 1 the size, 2 to 4 top, centre and bottom, and 5 the plain
 * elevation. Number turns a prefixed elevation label into a double so it can be compared within a
 * tolerance.
 */
using System.Linq;
using Autodesk.Revit.DB;
using SeltaZo.DataEnum;
using SeltaZo.DbOpening;
using SeltaZo.OpeningProfile;
using WGkqoiJqJFXJubfZhO;
using WelviVio.Revit;
using Xunit;

namespace Openings.Tests
{
    /// <summary>
    /// Every test that reads or sets the static PublicPageData is in this class, so none of them
    /// runs in parallel with another.
    /// </summary>
    public class SharedParameterTests
    {
        private readonly TestScene m_scene = new TestScene();

        /// <summary>
        /// The order matters: Written returns values in this order, and the asserts index into the
        /// result by position.
        /// </summary>
        private static readonly string[] m_strNames =
        {
            DbOpeningBase.m_strSharedParaOpeningMajor, DbOpeningBase.m_strSharedParaOpeningSize,
            DbOpeningBase.m_strSharedParaOpeningElevTop, DbOpeningBase.m_strSharedParaOpeningElevCenter,
            DbOpeningBase.m_strSharedParaOpeningElevBottom, DbOpeningBase.m_strSharedParaOpeningElev
        };

        public SharedParameterTests()
        {
            // Static state outlives each test, so without this reset a test that sets checkLevel 1
            // or 2 or a selected level would change the labels of whichever test runs next.
            OpeningProfileBase.PublicPageData.checkLevel = 0;
            OpeningProfileBase.PublicPageData.strSelLevel = string.Empty;
        }

        private static string[] Written(Element elem)
        {
            return m_strNames.Select(strName => elem.GetParameter(strName).AsString()).ToArray();
        }

        private static double Number(string strLabel, int nPrefixId)
        {
            // Drops as many leading characters as the string returned for nPrefixId has, then
            // parses the rest. With a prefix of k characters, a label of those k characters
            // followed by 1.2192 gives 1.2192.
            return double.Parse(strLabel.Substring(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(nPrefixId).Length));
        }

        [Fact]
        public void SharedParametersAreWrittenForEachKind()
        {
            string[][] written = new string[4][];
            // Index ii follows TestScene.m_strKinds: 0 RectWall, 1 CircleWall, 2 RectFloor, 3
            // CircleFloor.
            for (int ii = 0; ii < 4; ii++)
            {
                DbFamilyOpening opening = m_scene.Make(TestScene.m_strKinds[ii]);
                FamilyInstance ins = m_scene.Place(opening);
                opening.AddSharedParameters(ins, "1F");
                written[ii] = Written(ins);
            }

            // The pipe stands on 1F at 0, so the labels read from project zero, in metres.
            Assert.Equal(new[] { "给排水", "610X1829", "洞口顶标高：2", "洞口中心标高：1", "洞口底标高：0", "" }, written[0]);
            // The wall circle is 0.5 feet across, which is 152.4 mm and is written as 152. The
            // wall rectangle's 2X6 feet became 610X1829 above.
            Assert.Equal(new[] { "给排水", w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6088) + "152", "" }, new[] { written[1][0], written[1][1], written[1][5] });
            // The wall circle's centre is at 4 feet, 1.2192 m. Half of the 0.5 foot diameter puts
            // the top at 4.25 feet, 1.2954 m, and the bottom at 3.75 feet, 1.143 m.
            Assert.Equal(1.2954, Number(written[1][2], 6004), 9);
            Assert.Equal(1.2192, Number(written[1][3], 6024), 9);
            Assert.Equal(1.143, Number(written[1][4], 6036), 9);
            // Floor labels step down by the 200 slab thickness read as 0.1.
            Assert.Equal(new[] { "给排水", "914X610", "上：H=3.048", "中：H=2.948", "下：H=2.848", "" }, written[2]);
            // The circle floor labels start one 0.1 step lower than the rectangle's, so its top
            // already reads 2.948.
            Assert.Equal(new[] { "给排水", "D305", "Elev 2.948", "Elev 2.848", "Elev 2.748", "" }, written[3]);
        }

        [Fact]
        public void RoundSharedParametersComeFromTheOtherOpening()
        {
            DbFamilyOpening other = m_scene.Make("CircleFloor");
            // The labels below take the diameter and floor plan from other, while the position
            // comes from the opening being written.
            other.m_strFloorPlan = "2F";

            DbFamilyOpening wall = m_scene.Make("CircleWall");
            FamilyInstance wallIns = m_scene.Place(wall);
            wall.AddSharedParametersCircle(wallIns, other);
            DbFamilyOpening floor = m_scene.Make("CircleFloor");
            FamilyInstance floorIns = m_scene.Place(floor);
            floor.AddSharedParametersCircle(floorIns, other);

            // The other opening is 1 foot across, and its floor plan 2F stands at 10 feet.
            string[] wallWritten = Written(wallIns);
            Assert.Equal(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6088) + "304.8", wallWritten[1]);
            // The wall centre at 4 feet, measured from 2F at 10 feet, gives 1.2192 - 3.048 =
            // -1.8288 m.
            Assert.Equal(1.2192 - 3.048, Number(wallWritten[3], 6024), 9);
            // The floor opening sits at 10 feet, level with 2F. Subtracting the 0.1 steps from 0
            // gives -0.100, -0.200 and -0.300, written with three decimals.
            Assert.Equal(new[] { "给排水", "D304.8", "Elev -0.100", "Elev -0.200", "Elev -0.300", "" }, Written(floorIns));
        }

        [Fact]
        public void ElevationFollowsTheChosenLevelAndFloor()
        {
            Transaction trans = new Transaction(m_scene.m_doc, "host");
            trans.Start();
            // B1 at -10 feet is the level selected at the end of the test, and the pipe's level
            // moves from 1F to 2F.
            new Level(m_scene.m_doc, "B1", -10);
            m_scene.m_pipe.GetParameter(ConstString.strParaLevel).Set("2F");
            trans.Commit();
            DbFamilyOpening opening = m_scene.Make("RectFloor");
            string Mid(string strFloorLevel) => opening.GetDimLabelItemFloor(EDimItemType.eMid, strFloorLevel, m_scene.m_floor);

            // Position 10 feet (3.048 m), less the 0.1 slab step.
            Assert.Equal("中：H=-0.100", Mid("绝对标高"));
            // With checkLevel 1, an absolute request gives 3.048 less 0.1. A known level gives the
            // value relative to that level. An unknown level name gives the same value as the
            // absolute request.
            OpeningProfileBase.PublicPageData.checkLevel = 1;
            Assert.Equal("中：H=2.948", Mid("绝对标高"));
            Assert.Equal("中：H=-0.100", Mid("2F"));
            Assert.Equal("中：H=2.948", Mid("无此标高"));
            OpeningProfileBase.PublicPageData.checkLevel = 2;
            OpeningProfileBase.PublicPageData.strSelLevel = "B1";
            // With checkLevel 2 the label is measured from strSelLevel: 3.048 - (-3.048) - 0.1 =
            // 5.996.
            Assert.Equal("中：H=5.996", Mid("绝对标高"));
        }

        [Fact]
        public void ProfileOfTheOtherShapeGivesNoLabel()
        {
            DbFamilyOpening rectWall = m_scene.Make("RectWall");
            // Each opening gets the profile of the other shape, and its label methods then return
            // null.
            rectWall.m_profile = m_scene.Make("CircleWall").m_profile;
            DbFamilyOpening circleWall = m_scene.Make("CircleWall");
            circleWall.m_profile = m_scene.Make("RectWall").m_profile;
            DbFamilyOpening rectFloor = m_scene.Make("RectFloor");
            rectFloor.m_profile = m_scene.Make("CircleFloor").m_profile;
            DbFamilyOpening circleFloor = m_scene.Make("CircleFloor");
            circleFloor.m_profile = m_scene.Make("RectFloor").m_profile;

            Assert.Null(rectWall.GetDimLabelItem(EDimItemType.eTop, "1F"));
            Assert.Null(circleWall.GetDimLabelItem(EDimItemType.eTop, "1F"));
            Assert.Null(rectFloor.GetDimLabelItemFloor(EDimItemType.eTop, "1F", m_scene.m_floor));
            Assert.Null(circleFloor.GetDimLabelItemFloor(EDimItemType.eTop, "1F", m_scene.m_floor));
        }

        [Fact]
        public void ElementThatIsNoFamilyInstanceGetsNothing()
        {
            foreach (string strKind in TestScene.m_strKinds)
            {
                // The view is not a FamilyInstance, so no kind may add any parameter to it.
                m_scene.Make(strKind).AddSharedParameters(m_scene.m_view, "1F");
            }

            Assert.Empty(m_scene.m_view.GetOrderedParameters());
        }
    }
}
