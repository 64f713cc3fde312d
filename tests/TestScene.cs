/*
 * Builds the host side of the opening tests. The constructor makes one Revit document with its
 * levels, wall, floor, pipe, view and line style, all in a single transaction, so every scene
 * starts from the same state. Make assembles an opening of one of four kinds, with a profile sized
 * and placed for a wall or a floor and cut by the pipe. Place turns an opening into its 3D family
 * instance. InstanceCount and XData let tests read back what was created and the extensible
 * storage data on an element.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using SeltaZo.DataEnum;
using SeltaZo.DbOpening;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using Xunit;

namespace Openings.Tests
{
    /// <summary>
    /// The host's part: a document with two levels, a wall along X, a floor on 2F, a pipe on 1F,
    /// a view and a line style, and one opening of each kind on the pipe.
    /// </summary>
    public class TestScene
    {
        public readonly Document m_doc = new Document();
        public readonly Level m_level1;
        public readonly Level m_level2;
        public readonly Wall m_wall;
        public readonly Floor m_floor;
        public readonly Pipe m_pipe;
        public readonly View m_view;
        public readonly GraphicsStyle m_lineStyle;

        public TestScene()
        {
            Transaction trans = new Transaction(m_doc, "host");
            trans.Start();
            m_level1 = new Level(m_doc, "1F", 0);
            // 2F stands at 10 feet, 3.048 m, so floor openings placed at z 10 are level with it.
            m_level2 = new Level(m_doc, "2F", 10);
            m_wall = new Wall(m_doc, m_level1.Id);
            m_floor = new Floor(m_doc, m_level2.Id);
            // Both thickness parameters carry the same "200", so the labels come out the same
            // whichever one is read.
            m_floor.AddParameter("结构厚度").Set("200");
            m_floor.AddParameter("厚度").Set("200");
            m_pipe = new Pipe(m_doc);
            // The pipe reports 1F as its level. One test changes this to 2F.
            m_pipe.AddParameter(ConstString.strParaLevel).Set("1F");
            m_view = new View(m_doc);
            m_lineStyle = new GraphicsStyle(m_doc, "预览线");
            trans.Commit();
        }

        public static readonly string[] m_strKinds = { "RectWall", "CircleWall", "RectFloor", "CircleFloor" };

        /// <summary>
        /// Supplies the four kinds to xUnit theories.
        /// </summary>
        public static TheoryData<string> Kinds => new TheoryData<string>(m_strKinds);

        /// <summary>
        /// Wall openings stand at (5, 0, 4), floor openings at (5, 5, 10); rectangles are 2X6 in
        /// the wall and 3X2 in the floor, circles 0.5 and 1 across (feet).
        /// </summary>
        public DbFamilyOpening Make(string strKind)
        {
            // Kinds are told apart by suffix and prefix. Any kind not starting with Rect gets a
            // circle profile, and the switch below turns any unmatched string into a circle floor
            // opening.
            bool isWall = strKind.EndsWith("Wall");
            OpeningProfileBase profile;
            if (strKind.StartsWith("Rect"))
            {
                profile = new OpeningProfileRect { m_dPoleSize = isWall ? "2X6" : "3X2", m_cutWidth = 1, m_cutHeight = 0.5, m_angle = 0.5 };
            }
            else
            {
                profile = new OpeningProfileCircle { m_dPoleSize = isWall ? "0.5" : "1", m_dCutDiameter = 0.25 };
            }
            profile.m_position = isWall ? new XYZ(5, 0, 4) : new XYZ(5, 5, 10);
            // The wall runs along X, so a wall profile faces Y, while floor profiles face Z.
            profile.m_directionProfile = isWall ? XYZ.BasisY : XYZ.BasisZ;
            profile.m_cutElement = m_pipe;

            DbFamilyOpening opening = strKind switch
            {
                "RectWall" => new DbRectWallOpening(),
                "CircleWall" => new DbCircleWallOpening(),
                "RectFloor" => new DbRectFloorOpening(),
                _ => new DbCircleFloorOpening()
            };
            opening.m_profile = profile;
            opening.m_strHostUniqueId = isWall ? m_wall.UniqueId : m_floor.UniqueId;
            opening.m_dHostWidth = 0.8;
            opening.m_strSpecialty = "给排水";
            opening.m_eHostObject = isWall ? EHostObject.eArchWall : EHostObject.eArchFloor;
            opening.m_strFloorPlan = "1F";
            return opening;
        }

        public FamilyInstance Place(DbOpeningBase opening)
        {
            // The test fails unless creation succeeds, gives no 2D element and gives a
            // FamilyInstance, which is then returned.
            Assert.True(opening.CreateOpeningFamilyInstance(new ViewScene { m_viewOpening2D = m_view }, out Element elem3D, out Element elem2D, "1F"));
            Assert.Null(elem2D);
            return Assert.IsType<FamilyInstance>(elem3D);
        }

        public int InstanceCount()
        {
            return new FilteredElementCollector(m_doc).OfClass(typeof(FamilyInstance)).Count();
        }

        public static T XData<T>(Element elem, string strField)
        {
            // Reads one field of type T from the entity stored on the element under the schema
            // found by OpeningXData.m_guidSchema.
            return elem.GetEntity(Schema.Lookup(OpeningXData.m_guidSchema)).Get<T>(strField);
        }
    }
}
