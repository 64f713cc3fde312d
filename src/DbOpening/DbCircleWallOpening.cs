/*
 * Places a circular opening family instance in a wall, records its size and vertical extent as
 * extended data on the instance, and fills its shared text parameters with size and elevation
 * labels. The profile in m_profile must be an OpeningProfileCircle, whose position, direction and
 * diameter strings drive placement, the red-line preview, the labels and the 3D outline alike.
 * GetDimLabelItem is the single source of elevation text, and both shared-parameter methods call
 * it once each for top, centre and bottom. Each Revit change runs in its own transaction and is
 * rolled back if an exception escapes.
 */
using SeltaZo.Assist;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using WelviVio.Revit;
using SeltaZo.DataEnum;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using HYOpeningCreate.Public;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using WGkqoiJqJFXJubfZhO;

namespace SeltaZo.DbOpening
{
    public class DbCircleWallOpening : DbFamilyOpening
    {
        /// <summary>
        /// Finds the family symbol before opening the transaction, so a failed symbol lookup
        /// returns false without touching the document. Inside the transaction it places the
        /// instance on the host wall at the profile position, sets its radius parameter and writes
        /// the extended data. If the host is not a Wall, if m_dPoleSize is not a number, or if any
        /// API call throws, the catch rolls back and returns false with elem3D null. elem2D is
        /// never filled by this override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CreateOpeningFamilyInstance(ViewScene ViewScene, out Element elem3D, out Element elem2D, string strFloorLevel)
        {
            elem2D = null;
            elem3D = null;
            View opening2D = ViewScene.m_viewOpening2D;
            if (opening2D == null)
            {
                elem3D = null;
                return false;
            }
            Document doc = opening2D.Document;
            OpeningXData openingXData = new OpeningXData();
            GetOpeningXDataBase(ref openingXData);
            Transaction transaction = new Transaction(doc, "创建开洞实例");
            try
            {
                FamilySymbolOperator familySymbolOperator = new FamilySymbolOperator(doc, this);
                if (!familySymbolOperator.DoCalculate()) return false;
                FamilySymbol familySymbol = familySymbolOperator.GetFamilySymble();
                transaction.Start();
                OpeningProfileCircle openingProfileCircle = m_profile as OpeningProfileCircle;
                Wall wall = doc.GetElement(m_strHostUniqueId) as Wall;
                Level level = doc.GetElement(wall.LevelId) as Level;
                // The symbol is activated before NewFamilyInstance, because the instance is
                // created from it in the next step.
                UnifiedModified.ActivateFamilySymbol(familySymbol);
                FamilyInstance familyInstance = doc.Create.NewFamilyInstance(openingProfileCircle.m_position, familySymbol, wall, level, StructuralType.NonStructural);
                double dRadius = 0.0;
                // m_dPoleSize is a string holding the diameter, parsed with double.Parse under the
                // current culture; "0.5" gives a radius of 0.25.
                dRadius = double.Parse(openingProfileCircle.m_dPoleSize) / 2.0;
                // Three parameter names are tried in turn and the radius goes to the first one the
                // instance has. If it has none, the instance keeps its family default size while
                // the extended data still records this radius.
                Parameter parameter = familyInstance.GetParameter(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6144));
                if (parameter == null)
                {
                    parameter = familyInstance.GetParameter(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6156));
                }
                if (parameter == null)
                {
                    parameter = familyInstance.GetParameter(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6162));
                }
                if (parameter != null)
                {
                    parameter.Set(dRadius);
                }
                openingXData.m_eOpeningProfile = (int)EOpeningProfile.eCircle;
                openingXData.m_dPenetrationThickness = 0.0;
                // Width and height both equal the diameter. MinZ and MaxZ are the centre plus or
                // minus the radius: with Z = 10 and a radius of 0.25 they come out as 9.75 and
                // 10.25.
                openingXData.m_dHeight = openingXData.m_dWidth = 2.0 * dRadius;
                openingXData.m_dMinZ = openingProfileCircle.m_position.Z - dRadius;
                openingXData.m_dMaxZ = openingProfileCircle.m_position.Z + dRadius;
                openingXData.WriteOpeningXData(familyInstance);
                transaction.Commit();
                elem3D = familyInstance;
                return true;
            }
            catch (Exception)
            {
                elem3D = null;
                if (transaction.HasStarted()) transaction.RollBack();
                return false;
            }
        }

        /// <summary>
        /// Sets the family name before the base class loads the symbol, so the base lookup searches
        /// for the circular-opening family.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool LoadOpeningFamily(Document doc, ref FamilySymbol familySymbol)
        {
            SetFamilyName("圆形洞口");
            return base.LoadOpeningFamily(doc, ref familySymbol);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCreateFamily()
        {
            return false;
        }

        /// <summary>
        /// Draws two circles of half the cut diameter, one on each face of the host, and groups
        /// them into a single preview element. Each plane lies half the host width plus the preview
        /// offset from the centre along the profile direction, with its normal pointing outward.
        /// With a host width of 0.8 and an offset of 0.1, the planes sit at +0.5 and -0.5. The
        /// radius comes from m_dCutDiameter here, whereas placement uses m_dPoleSize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CreateOpeningPreviewInstance(out Element elemPreview, PreViewScene preViewScene)
        {
            OpeningProfileCircle openingProfileCircle = m_profile as OpeningProfileCircle;
            XYZ position = openingProfileCircle.m_position;
            XYZ directionProfile = openingProfileCircle.m_directionProfile;
            XYZ.BasisZ.CrossProduct(directionProfile);
            double radius = openingProfileCircle.m_dCutDiameter / 2.0;
            Transaction transaction = new Transaction(preViewScene.m_doc, "创建开洞预览线");
            try
            {
                XYZ origin = position + directionProfile * (m_dHostWidth / 2.0 + preViewScene.m_offset);
                Plane plane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(directionProfile, origin);
                if (plane == null)
                {
                    elemPreview = null;
                    return false;
                }
                List<ElementId> lstCurveIds = new List<ElementId>();
                if (!CommonInterface.CreateModelCurve(radius, preViewScene.m_doc, plane, ref lstCurveIds, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }
                XYZ origin2 = position + directionProfile.Negate() * (m_dHostWidth / 2.0 + preViewScene.m_offset);
                plane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(directionProfile.Negate(), origin2);
                if (plane == null)
                {
                    elemPreview = null;
                    return false;
                }
                if (!CommonInterface.CreateModelCurve(radius, preViewScene.m_doc, plane, ref lstCurveIds, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }
                // The transaction wraps only the grouping step. On any exception it is rolled back
                // if it has started, and false is returned.
                transaction.Start();
                elemPreview = preViewScene.m_doc.Create.NewGroup(lstCurveIds);
                transaction.Commit();
                return true;
            }
            catch (Exception)
            {
                if (transaction.HasStarted()) transaction.RollBack();
                elemPreview = null;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only the base export runs. The try converts any exception into a false result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Export2XmlNode(XmlElement xmlNode)
        {
            try
            {
                if (!base.Export2XmlNode(xmlNode))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                xmlNode = null;
                return false;
            }
        }

        /// <summary>
        /// Only the base import runs. As with export, any exception becomes false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            try
            {
                if (!base.ImportByXmlNode(xmlNode, doc))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns null when the profile is not circular, and an empty string for any dimension
        /// type other than top, middle or bottom. The centre elevation is the feetToMM result
        /// divided by 1000. If feetToMM(10) is 3048, dElev is 3.048, and with a radius of 0.25 the
        /// top and bottom are 3.048 plus or minus feetToMM(0.25)/1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDimLabelItem(EDimItemType eDimItemTyppe, string strFloorLevel)
        {
            OpeningProfileCircle openingProfileCircle = m_profile as OpeningProfileCircle;
            if (openingProfileCircle == null)
            {
                return null;
            }
            double dRadius = double.Parse(openingProfileCircle.m_dPoleSize) / 2.0;
            string strLabel = string.Empty;
            double dElev = AssistFunc.feetToMM(openingProfileCircle.m_position.Z) / 1000.0;
            Element cutElement = openingProfileCircle.m_cutElement;
            // The level collector is built once here and reused by both the first branch and the
            // last branch below.
            FilteredElementCollector levelCollector = new FilteredElementCollector(cutElement.Document).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType();
            // In mode 0, the elevation is measured from the level named in the cut element's level
            // parameter, provided that parameter exists and its value string matches a level name.
            // Otherwise the absolute elevation computed above is kept.
            if (OpeningProfileBase.PublicPageData.checkLevel == 0)
            {
                IList<Parameter> orderedParameters = cutElement.GetOrderedParameters();
                bool hasLevelPara = false;
                // The scan only checks whether the parameter is present; it does not stop at the
                // first match.
                foreach (Parameter para in orderedParameters)
                {
                    if (para.Definition.Name == w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6132))
                    {
                        hasLevelPara = true;
                    }
                }
                if (hasLevelPara)
                {
                    Parameter parameter = cutElement.GetParameter(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6132));
                    if (parameter != null)
                    {
                        string strLevelName = parameter.AsValueString();
                        foreach (Element elemLevel in levelCollector)
                        {
                            Level level = elemLevel as Level;
                            if (strLevelName == level.Name)
                            {
                                dElev = AssistFunc.feetToMM(openingProfileCircle.m_position.Z - level.Elevation) / 1000.0;
                                break;
                            }
                        }
                    }
                }
            }
            else if (OpeningProfileBase.PublicPageData.checkLevel == 1)
            {
                dElev = AssistFunc.feetToMM(openingProfileCircle.m_position.Z) / 1000.0;
            }
            else
            {
                double dLevelElev = 0.0;
                string strSelLevel = OpeningProfileBase.PublicPageData.strSelLevel;
                foreach (Element elemLevel in levelCollector)
                {
                    Level level = elemLevel as Level;
                    // If no level name matches, dLevelElev stays 0 and the elevation is absolute;
                    // when several match, the last one wins.
                    if (strSelLevel == level.Name)
                    {
                        dLevelElev = level.Elevation;
                    }
                }
                dElev = AssistFunc.feetToMM(openingProfileCircle.m_position.Z - dLevelElev) / 1000.0;
            }
            // Top and bottom are derived from the centre after the reference level has been
            // chosen, so all three labels share the same reference.
            double dElevTop = dElev + AssistFunc.feetToMM(dRadius) / 1000.0;
            double dElevBottom = dElev - AssistFunc.feetToMM(dRadius) / 1000.0;
            // Unless strFloorLevel equals the fixed comparison string, all three values are
            // shifted together by TransformElev2Relative.
            if (strFloorLevel != w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(5994))
            {
                TransformElev2Relative(ref dElev, ref dElevTop, ref dElevBottom, strFloorLevel);
            }
            switch (eDimItemTyppe)
            {
                case EDimItemType.eTop:
                    strLabel = w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6004) + dElevTop.ToString(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6016));
                    break;
                case EDimItemType.eMid:
                    strLabel = w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6024) + dElev.ToString(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6016));
                    break;
                case EDimItemType.eBottom:
                    strLabel = w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6036) + dElevBottom.ToString(w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6016));
                    break;
            }
            return strLabel;
        }
        
        /// <summary>
        /// All fields are written in one transaction, so an exception in any step, the base call
        /// included, rolls back every field set in this call. Elevation texts come from this
        /// opening's own profile through GetDimLabelItem, and the plain elevation field is cleared
        /// to an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddSharedParameters(Element elem, string strFloorLevel)
        {
            // Calling this while another transaction is already open makes Start throw; the
            // catch then rolls back only a transaction that has started.
            Transaction transaction = new Transaction(elem.Document, w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6048));
            try
            {
                transaction.Start();
                base.AddSharedParameters(elem, strFloorLevel);
                Parameter parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningMajor);
                if (parameter != null)
                {
                    parameter.Set(m_strSpecialty);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningSize);
                if (parameter != null)
                {
                    // The size text is a fixed prefix followed by GetOpeningSize, asked not to use
                    // feet.
                    string strOpeningSize = w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6088) + GetOpeningSize(bIsFeet: false, m_eHostObject);
                    parameter.Set(strOpeningSize);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevTop);
                if (parameter != null)
                {
                    string strElevTop = GetDimLabelItem(EDimItemType.eTop, strFloorLevel);
                    parameter.Set(strElevTop);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevCenter);
                if (parameter != null)
                {
                    string strElevCenter = GetDimLabelItem(EDimItemType.eMid, strFloorLevel);
                    parameter.Set(strElevCenter);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevBottom);
                if (parameter != null)
                {
                    string strElevBottom = GetDimLabelItem(EDimItemType.eBottom, strFloorLevel);
                    parameter.Set(strElevBottom);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElev);
                if (parameter != null)
                {
                    parameter.Set("");
                }
                transaction.Commit();
            }
            catch
            {
                if (transaction.HasStarted()) transaction.RollBack();
            }
        }

        /// <summary>
        /// Works like AddSharedParameters, but the size and the floor plan come from openingBase.
        /// Elevations still come from this object's m_profile, because GetDimLabelItem reads
        /// m_profile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddSharedParametersCircle(Element elem,DbOpeningBase openingBase)
        {
            Transaction transaction = new Transaction(elem.Document, w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6048));
            try
            {
                transaction.Start();
                base.AddSharedParametersCircle(elem, openingBase);
                Parameter parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningMajor);
                if (parameter != null)
                {
                    parameter.Set(m_strSpecialty);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningSize);
                if (parameter != null)
                {
                    // The size is openingBase's pole-size string, parsed and passed through
                    // feetToMM, then written with default ToString formatting. A non-numeric
                    // string throws and rolls back the whole transaction.
                    string strOpeningSize = w5ZKg3pW0ZFXIXnktL.mgwGjaKeXN(6088) + AssistFunc.feetToMM(double.Parse(openingBase.m_profile.m_dPoleSize)).ToString();
                    parameter.Set(strOpeningSize);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevTop);
                if (parameter != null)
                {
                    string strElevTop = GetDimLabelItem(EDimItemType.eTop, openingBase.m_strFloorPlan);
                    parameter.Set(strElevTop);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevCenter);
                if (parameter != null)
                {
                    string strElevCenter = GetDimLabelItem(EDimItemType.eMid, openingBase.m_strFloorPlan);
                    parameter.Set(strElevCenter);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevBottom);
                if (parameter != null)
                {
                    string strElevBottom = GetDimLabelItem(EDimItemType.eBottom, openingBase.m_strFloorPlan);
                    parameter.Set(strElevBottom);
                }
                parameter = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElev);
                if (parameter != null)
                {
                    parameter.Set("");
                }
                transaction.Commit();
            }
            catch
            {
                if (transaction.HasStarted()) transaction.RollBack();
            }
        }

        /// <summary>
        /// Maps the profile outline, which is built on the XOY plane, into 3D and appends the
        /// points without clearing the list. When no transform is supplied, it builds one whose
        /// local Y is world up and whose local Z is the profile direction, with local X as Y cross
        /// Z, and hands it back through ref. For direction (1,0,0), local X becomes (0,1,0), so an
        /// outline point (0,1,0) lands at the position plus (0,0,1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetProfileOutLine3D(ref List<XYZ> lstOutLineView3DPt, ref Transform transform, bool isAddExtend, XYZ location = null)
        {
            List<XYZ> lstOutLineOnXOY = new List<XYZ>();
            m_profile.GetProfileOutLineOnXOY(ref lstOutLineOnXOY, isAddExtend);
            if (transform == null)
            {
                transform = Transform.CreateRotation(XYZ.BasisZ, 0.0);
                transform.BasisY = XYZ.BasisZ;
                transform.BasisZ = m_profile.m_directionProfile;
                transform.BasisX = transform.BasisY.CrossProduct(transform.BasisZ);
                transform.Origin = m_profile.m_position;
            }
            else if (location != null)
            {
                transform.Origin = location;
            }
            foreach (XYZ pt in lstOutLineOnXOY)
            {
                lstOutLineView3DPt.Add(transform.OfPoint(pt));
            }
        }

    }
}
