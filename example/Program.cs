/*
 * Builds a small model in one committed transaction, then runs four openings, a rectangle and a
 * circle in the wall and in the floor, through placement, stored data, shared parameters, preview,
 * 3D outline and an XML round trip into a fresh object of the same type, printing each result.
 * Last, the two wall openings are joined into a composite, and its cut size is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using SeltaZo.DataEnum;
using SeltaZo.DbOpening;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using WelviVio.Revit;

namespace Example
{
    /// <summary>
    /// Does the host's part on the Revit stand-in: a document with two levels, a wall, a floor, a
    /// pipe through both and a view, then runs each job of one opening of every kind.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// These names are read back after AddSharedParameters. A name missing from the instance
        /// gives a null parameter, and AsString then throws.
        /// </summary>
        private static readonly string[] m_strSharedParas =
        {
            DbOpeningBase.m_strSharedParaOpeningMajor, DbOpeningBase.m_strSharedParaOpeningSize,
            DbOpeningBase.m_strSharedParaOpeningElevTop, DbOpeningBase.m_strSharedParaOpeningElevCenter,
            DbOpeningBase.m_strSharedParaOpeningElevBottom, DbOpeningBase.m_strSharedParaOpeningElev
        };

        /// <summary>
        /// An empty subclass, so that Main can create a composite opening.
        /// </summary>
        private class TwoOpenings : DbCompositeOpening { }

        public static void Main()
        {
            Document doc = new Document();
            Transaction trans = new Transaction(doc, "host");
            trans.Start();
            Level level1 = new Level(doc, "1F", 0);
            Level level2 = new Level(doc, "2F", 10);
            Wall wall = new Wall(doc, level1.Id);
            Floor floor = new Floor(doc, level2.Id);
            floor.AddParameter("结构厚度").Set("200");
            floor.AddParameter("厚度").Set("200");
            Pipe pipe = new Pipe(doc);
            pipe.AddParameter(ConstString.strParaLevel).Set("1F");
            View view = new View(doc);
            // The model is committed before the openings are used because LoadOpeningFamily and
            // the CommonInterface helpers start their own transactions, and Start throws while
            // another transaction is open.
            trans.Commit();

            // Sizes in feet: the wall (0.8 thick, normal along Y) at 4 feet up, the floor on 2F.
            List<DbFamilyOpening> openings = new List<DbFamilyOpening>
            {
                Opening(new DbRectWallOpening(), new OpeningProfileRect { m_dPoleSize = "2X6", m_cutWidth = 1, m_cutHeight = 0.5 }, wall, pipe),
                Opening(new DbCircleWallOpening(), new OpeningProfileCircle { m_dPoleSize = "0.5", m_dCutDiameter = 0.25 }, wall, pipe),
                Opening(new DbRectFloorOpening(), new OpeningProfileRect { m_dPoleSize = "3X2", m_cutWidth = 1, m_cutHeight = 0.5, m_angle = 0.5 }, floor, pipe),
                Opening(new DbCircleFloorOpening(), new OpeningProfileCircle { m_dPoleSize = "1", m_dCutDiameter = 0.25 }, floor, pipe)
            };

            foreach (DbFamilyOpening opening in openings)
            {
                Console.WriteLine("== " + opening.GetType().Name);
                bool isPlaced = opening.CreateOpeningFamilyInstance(new ViewScene { m_viewOpening2D = view }, out Element elem3D, out _, "1F");
                // If placement gives no element, the cast yields null and the next line throws.
                FamilyInstance ins = (FamilyInstance)elem3D;
                Console.WriteLine($"placed: {isPlaced}, family {ins.Symbol.Family.Name}, host {ins.Host.GetType().Name}, at {((LocationPoint)ins.Location).Point}");
                Console.WriteLine("parameters: " + string.Join(", ", ins.GetOrderedParameters().Select(p => $"{p.Definition.Name}={p.AsValueString()}")));
                // The schema is found by the id that WriteOpeningXData registers. The profile
                // number is 0 for a circle and 1 for a rectangle.
                Entity entity = ins.GetEntity(Schema.Lookup(OpeningXData.m_guidSchema));
                Console.WriteLine($"opening data: profile {entity.Get<int>("m_eOpeningProfile")}, width {entity.Get<double>("m_dWidth")}, height {entity.Get<double>("m_dHeight")}, "
                    + $"Z {entity.Get<double>("m_dMinZ")} to {entity.Get<double>("m_dMaxZ")}, thickness {entity.Get<double>("m_dPenetrationThickness")}, angle {entity.Get<double>("m_dAngle")}");

                opening.AddSharedParameters(ins, "1F");
                Console.WriteLine("shared parameters: " + string.Join(", ", m_strSharedParas.Select(s => $"{s}={ins.GetParameter(s).AsString()}")));

                opening.CreateOpeningPreviewInstance(out Element elemPreview, new PreViewScene { m_doc = doc, m_offset = 0.1 });
                Console.WriteLine($"preview group: {((Group)elemPreview).GetMemberIds().Count} curves");

                List<XYZ> lstPt = new List<XYZ>();
                Transform transform = null;
                // The list starts empty and the transform starts null; both are filled through
                // ref. Passing false leaves out the rectangle's extend distance.
                opening.GetProfileOutLine3D(ref lstPt, ref transform, false);
                Console.WriteLine("outline 3D: " + string.Join(" ", lstPt.Take(4)) + (lstPt.Count > 4 ? $" ... {lstPt.Count} points" : ""));

                XmlElement node = new XmlDocument().CreateElement("Opening");
                opening.Export2XmlNode(node);
                Console.WriteLine("xml: " + node.OuterXml);
                // This needs a public parameterless constructor on the runtime type, so the import
                // starts from an empty object rather than from the exported one.
                DbFamilyOpening loaded = (DbFamilyOpening)Activator.CreateInstance(opening.GetType());
                // The profile's import finds the cut element again by its UniqueId in doc, so the
                // pipe must still be in the document.
                loaded.ImportByXmlNode(node, doc);
                Console.WriteLine($"loaded: opening size {loaded.GetOpeningSize(false, loaded.m_eHostObject)}, cut size {loaded.GetCutSize(false)}");
            }

            // The list holds the same objects used in the loop, not copies, and the composite
            // shares the first opening's profile.
            TwoOpenings composite = new TwoOpenings { m_lstDbFamilyOpening = new List<DbOpeningBase> { openings[0], openings[1] }, m_profile = openings[0].m_profile };
            Console.WriteLine("== composite of the two wall openings: cut size " + composite.GetCutSize(false));
        }

        /// <summary>
        /// Fills the fields common to every opening and returns the same object, so the list above
        /// can be built in one expression.
        /// </summary>
        private static DbFamilyOpening Opening(DbFamilyOpening opening, OpeningProfileBase profile, Element host, Element cutElement)
        {
            bool isWall = host is Wall;
            // The floor opening's Z of 10 is the value level 2F was created with. Both kinds get a
            // host width of 0.8 and floor plan 1F.
            profile.m_position = isWall ? new XYZ(5, 0, 4) : new XYZ(5, 5, 10);
            profile.m_directionProfile = isWall ? XYZ.BasisY : XYZ.BasisZ;
            profile.m_cutElement = cutElement;
            opening.m_profile = profile;
            opening.m_strHostUniqueId = host.UniqueId;
            opening.m_dHostWidth = 0.8;
            opening.m_strSpecialty = "给排水";
            opening.m_eHostObject = isWall ? EHostObject.eArchWall : EHostObject.eArchFloor;
            opening.m_strFloorPlan = "1F";
            return opening;
        }
    }
}
