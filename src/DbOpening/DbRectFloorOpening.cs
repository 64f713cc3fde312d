/*
 * Creates and describes floor-hosted rectangular openings in a Revit document, as a family
 * instance with a matching preview outline. The size string m_dPoleSize holds two numbers split on
 * 'X', width first and depth second. CreateOpeningFamilyInstance, CreateOpeningPreviewInstance and
 * the outline helper all read this string or m_cutWidth, m_cutHeight and m_dExtendDist from the
 * shared OpeningProfileRect in m_profile. AddSharedParameters fills the label parameters by
 * calling GetDimLabelItemFloor once each for the top, middle and bottom elevation. Each method
 * that edits the model opens its own transaction, and on failure it rolls back and reports false
 * instead of throwing.
 */
using SeltaZo.Assist;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using WelviVio.Revit;
using SeltaZo.DataEnum;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using System;
using System.Collections.Generic;
using System.Xml;

namespace SeltaZo.DbOpening
{
    /// <summary>
    /// Rectangular floor opening that assumes m_profile is an OpeningProfileRect and that
    /// m_strHostUniqueId names a Floor; if either is otherwise, the casts yield null and the
    /// methods fail through their catch blocks.
    /// </summary>
    public class DbRectFloorOpening : DbFamilyOpening
    {
        /// <summary>
        /// Places the opening family on the host floor at its level, sizes it, rotates it and
        /// writes its XData; elem2D is always left null and only elem3D is returned. The symbol is
        /// resolved before the transaction starts, so an early failure there returns false with
        /// nothing to roll back.
        /// </summary>
        public override bool CreateOpeningFamilyInstance(ViewScene ViewScene, out Element elem3D, out Element elem2D, string strFloorLevel)
        {
            elem2D = null;
            elem3D = null;
            Autodesk.Revit.DB.View view_2d = ViewScene.m_viewOpening2D;
            if (view_2d == null)
            {
                elem3D = null;
                return false;
            }
            Document doc = view_2d.Document;
            OpeningXData openingXData = new OpeningXData();
            // Base XData fields are filled first; the rectangle-specific fields below overwrite or
            // add to them before writing.
            GetOpeningXDataBase(ref openingXData);
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "创建矩形洞口");
            try
            {
                HYOpeningCreate.Public.FamilySymbolOperator familySymbolOperator = new HYOpeningCreate.Public.FamilySymbolOperator(doc, this);
                if (!familySymbolOperator.DoCalculate())
                {
                    return false;
                }
                FamilySymbol symbol = familySymbolOperator.GetFamilySymble();
                transaction.Start();
                OpeningProfileRect profileRect = m_profile as OpeningProfileRect;
                Autodesk.Revit.DB.Floor floor = doc.GetElement(m_strHostUniqueId) as Autodesk.Revit.DB.Floor;
                Level level = doc.GetElement(floor.LevelId) as Level;
                symbol.ActivateFamilySymbol();
                FamilyInstance ins = doc.Create.NewFamilyInstance(profileRect.m_position, symbol, floor, level, StructuralType.NonStructural);
                double lenthOfY = 0, lenthOfX = 0;
                // For a size string of "800X600", lenthOfX becomes 800 and lenthOfY becomes 600; a
                // string without 'X' throws here and the catch rolls the whole creation back.
                lenthOfY = double.Parse(profileRect.m_dPoleSize.Split('X')[1]);
                lenthOfX = double.Parse(profileRect.m_dPoleSize.Split('X')[0]);
                ins.GetParameter("洞口深度").Set(lenthOfY);
                ins.GetParameter("宽度").Set(lenthOfX);
                // The axis runs from one unit above the insertion point down to it, so the
                // instance spins in place about a vertical line through m_position.
                Autodesk.Revit.DB.Line axis = Autodesk.Revit.DB.Line.CreateBound(profileRect.m_position + Autodesk.Revit.DB.XYZ.BasisZ, profileRect.m_position);
                ElementTransformUtils.RotateElement(doc, ins.Id, axis, profileRect.m_angle);

                openingXData.m_eOpeningProfile = (int)EOpeningProfile.eRect;
                openingXData.m_dHeight = lenthOfY;
                openingXData.m_dWidth = lenthOfX;
                openingXData.m_dAngle = profileRect.m_angle;
                // A floor opening is treated as flat, so top and bottom Z both equal the insertion
                // point's height.
                openingXData.m_dMaxZ = openingXData.m_dMinZ = profileRect.m_position.Z;

                // The XData is written inside the same transaction as the instance, so a rollback
                // discards both together.
                openingXData.WriteOpeningXData(ins);
                transaction.Commit();
                elem3D = ins;
            }
            catch (Exception)
            {
                elem3D = null;
                if (transaction.HasStarted()) transaction.RollBack();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Draws two rectangles of model lines, one above the opening point and one below the
        /// floor, and groups them as a preview. Their corners are built axis-aligned from the
        /// position without using m_angle.
        /// </summary>
        public override bool CreateOpeningPreviewInstance(out Element elemPreview, PreViewScene preViewScene)
        {
            OpeningProfileRect profile = m_profile as OpeningProfileRect;
            Autodesk.Revit.DB.XYZ pos = profile.m_position;
            var doc = preViewScene.m_doc;
            Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc, "Create Preview Opening");
            try
            {
                // The upper rectangle sits m_offset above the insertion point.
                XYZ posUpPrevie = pos + XYZ.BasisZ * preViewScene.m_offset;
                XYZ up0, up1, up2, up3;
                // A non-zero extension enlarges the cut size by m_dExtendDist on every side; for
                // example, a cut of 1.0 by 2.0 with an extension of 0.1 gives a 1.2 by 2.2
                // rectangle whose first corner is 0.6 and 1.1 back from the centre.
                if (profile.m_dExtendDist != 0)
                {
                    up0 = posUpPrevie + XYZ.BasisX.Negate() * (profile.m_dExtendDist + profile.m_cutWidth / 2) + XYZ.BasisY.Negate() * (profile.m_dExtendDist + profile.m_cutHeight / 2);
                    up1 = up0 + XYZ.BasisX * (profile.m_dExtendDist * 2 + profile.m_cutWidth);
                    up2 = up1 + XYZ.BasisY * (profile.m_dExtendDist * 2 + profile.m_cutHeight);
                    up3 = up0 + XYZ.BasisY * (profile.m_dExtendDist * 2 + profile.m_cutHeight);
                }
                else
                {
                    // Without an extension the pole size string is used instead; "2X3" gives
                    // corners starting at (-1, -1.5) from the centre, then 2 along X and 3 along
                    // Y.
                    up0 = posUpPrevie + XYZ.BasisX.Negate() * (double.Parse(profile.m_dPoleSize.Split('X')[0]) / 2) + XYZ.BasisY.Negate() * (double.Parse(profile.m_dPoleSize.Split('X')[1]) / 2);
                    up1 = up0 + XYZ.BasisX * double.Parse(profile.m_dPoleSize.Split('X')[0]);
                    up2 = up1 + XYZ.BasisY * double.Parse(profile.m_dPoleSize.Split('X')[1]);
                    up3 = up0 + XYZ.BasisY * double.Parse(profile.m_dPoleSize.Split('X')[1]);
                }

                // lstLines collects the ids from both rectangles, so the group made at the end
                // holds all eight edges.
                List<ElementId> lstLines = new List<ElementId>();
                List<XYZ> linePts = new List<XYZ>();
                linePts.Add(up0);
                linePts.Add(up1);
                linePts.Add(up2);
                linePts.Add(up3);
                SketchPlane plane = null;
                // Each rectangle needs its own horizontal sketch plane through its own centre, so
                // the plane is recreated for the lower outline.
                if (!CommonInterface.CreateSketchPlane(doc, XYZ.BasisZ, posUpPrevie, ref plane) || plane == null)
                {
                    elemPreview = null;
                    return false;
                }
                if (!CommonInterface.CreateModelLine(linePts, doc, plane, ref lstLines, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }

                // The lower rectangle is pushed below the point by the host thickness plus the
                // same offset, so it clears the floor's underside by the same margin as the upper
                // one clears the top.
                XYZ posDownPrevie = pos + XYZ.BasisZ.Negate() * (preViewScene.m_offset + m_dHostWidth);
                XYZ down0, down1, down2, down3;
                if (profile.m_dExtendDist != 0)
                {
                    down0 = posDownPrevie + XYZ.BasisX.Negate() * (profile.m_dExtendDist + profile.m_cutWidth / 2) + XYZ.BasisY.Negate() * (profile.m_dExtendDist + profile.m_cutHeight / 2);
                    down1 = down0 + XYZ.BasisX * (profile.m_dExtendDist * 2 + profile.m_cutWidth);
                    down2 = down1 + XYZ.BasisY * (profile.m_dExtendDist * 2 + profile.m_cutHeight);
                    down3 = down0 + XYZ.BasisY * (profile.m_dExtendDist * 2 + profile.m_cutHeight);
                }
                else
                {
                    down0 = posDownPrevie + XYZ.BasisX.Negate() * (double.Parse(profile.m_dPoleSize.Split('X')[0]) / 2) + XYZ.BasisY.Negate() * (double.Parse(profile.m_dPoleSize.Split('X')[1]) / 2);
                    down1 = down0 + XYZ.BasisX * double.Parse(profile.m_dPoleSize.Split('X')[0]);
                    down2 = down1 + XYZ.BasisY * double.Parse(profile.m_dPoleSize.Split('X')[1]);
                    down3 = down0 + XYZ.BasisY * double.Parse(profile.m_dPoleSize.Split('X')[1]);
                }

                linePts.Clear();
                linePts.Add(down0);
                linePts.Add(down1);
                linePts.Add(down2);
                linePts.Add(down3);
                plane = null;
                if (!CommonInterface.CreateSketchPlane(doc, XYZ.BasisZ, posDownPrevie, ref plane) || plane == null)
                {
                    elemPreview = null;
                    return false;
                }
                if (!CommonInterface.CreateModelLine(linePts, doc, plane, ref lstLines, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }

                // Only grouping the lines is wrapped in this method's transaction; the sketch
                // planes and lines are made by CommonInterface before it starts.
                trans.Start();
                elemPreview = doc.Create.NewGroup(lstLines);
                trans.Commit();
                return true;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                elemPreview = null;
                return false;
            }
        }

        /// <summary>
        /// Sets the family name before delegating, so the base loader works with this name.
        /// </summary>
        public override bool LoadOpeningFamily(Document doc, ref FamilySymbol familySymbol)
        {
            SetFamilyName("常规矩形洞口带竖井");
            return base.LoadOpeningFamily(doc, ref familySymbol);
        }
        /// <summary>
        /// Returns false, so this opening type never asks for a family to be generated.
        /// </summary>
        public override bool IsNeedCreateFamily()
        {
            return false;
        }

        /// <summary>
        /// Equality and hashing defer entirely to the base class; this override adds no fields to
        /// the comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Fills the opening's shared parameters inside one transaction: specialty, size text, and
        /// top, middle and bottom elevation labels, each set only when the parameter exists on the
        /// element. The plain elevation parameter is cleared to an empty string. Any exception
        /// rolls back every change, including those made by the base call, without reporting
        /// failure.
        /// </summary>
        public override void AddSharedParameters(Element elem, string strFloorLevel)
        {
            Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(elem.Document, "DbCirFloorOpening::AddSharedParameters");
            try
            {
                // The floor is taken from the instance's host and passed on to the elevation label
                // calls.
                Autodesk.Revit.DB.Floor floor = (elem as FamilyInstance).Host as Autodesk.Revit.DB.Floor;
                trans.Start();
                base.AddSharedParameters(elem, strFloorLevel);
                Parameter para = elem.GetParameter(m_strSharedParaOpeningMajor);
                if (para != null)
                {
                    para.Set(m_strSpecialty);
                }
                para = elem.GetParameter(m_strSharedParaOpeningSize);
                if (para != null)
                {
                    string strOpeningType = GetOpeningSize(false, m_eHostObject);
                    para.Set(strOpeningType);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElevTop);
                if (para != null)
                {
                    string elevTop = GetDimLabelItemFloor(EDimItemType.eTop, strFloorLevel, floor);
                    para.Set(elevTop);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElevCenter);
                if (para != null)
                {
                    string elevCenter = GetDimLabelItemFloor(EDimItemType.eMid, strFloorLevel, floor);
                    para.Set(elevCenter);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElevBottom);
                if (para != null)
                {
                    string elevBottom = GetDimLabelItemFloor(EDimItemType.eBottom, strFloorLevel, floor);
                    para.Set(elevBottom);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElev);
                if (para != null)
                {
                    para.Set("");
                }
                trans.Commit();
            }
            catch
            {
                if (trans.HasStarted()) trans.RollBack();
            }

        }

        /// <summary>
        /// Builds one elevation label such as "中：H=2.900", in metres with three decimals. The
        /// reference height depends on PublicPageData.checkLevel: 0 measures from the cut element's
        /// named level when one is found, 1 uses the raw Z, and any other value measures from the
        /// level named in strSelLevel. It returns null when the profile is not rectangular, and an
        /// empty string for an item type other than top, middle or bottom.
        /// </summary>
        public override string GetDimLabelItemFloor(EDimItemType eDimItemTyppe, string strFloorLevel, Autodesk.Revit.DB.Floor floor)
        {
            OpeningProfileRect profileRect = m_profile as OpeningProfileRect;
            if (profileRect == null)
            {
                return null;
            }
            // The floor's "结构厚度" value is read as its display string and then divided by 609.6.
            // The same figure is used twice: subtracted from Z for the default height, and again
            // further down as dOffset.
            double floorThickness = double.Parse(floor.GetParameter("结构厚度").AsValueString()) / 609.6;
            string dimLabelItem = string.Empty;
            // Default reference for mode 0, kept when the cut element has no matching level
            // parameter or no level name matches.
            double dElev = AssistFunc.feetToMM(profileRect.m_position.Z - floorThickness) / 1000;
            Element cutElem = profileRect.m_cutElement;
            FilteredElementCollector collector = new FilteredElementCollector(cutElem.Document);
            IList<Element> lstLevels = collector.WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType().ToElements();
            if (OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 0)
            {
                // Checks that a parameter named "标高" exists before reading it; the first level
                // whose name equals its display string replaces the default elevation.
                IList<Parameter> lstParas = cutElem.GetOrderedParameters();
                bool hasLevel = false;
                foreach (Parameter para in lstParas)
                {
                    if (para.Definition.Name == "标高")
                    {
                        hasLevel = true;
                        break;
                    }
                }
                if (hasLevel)
                {
                    Parameter paraLevel = cutElem.GetParameter("标高");
                    if (paraLevel != null)
                    {
                        string strlevel = paraLevel.AsValueString();
                        foreach (Element e in lstLevels)
                        {
                            Level level = e as Level;
                            if (strlevel == level.Name)
                            {
                                dElev = AssistFunc.feetToMM(profileRect.m_position.Z - level.Elevation) / 1000;
                                break;
                            }
                        }
                    }
                }
            }
            else if (OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 1)
            {
                dElev = AssistFunc.feetToMM(profileRect.m_position.Z) / 1000;
            }
            else
            {
                double selLevelZ = 0;
                string strSelLevel = OpeningProfile.OpeningProfileBase.PublicPageData.strSelLevel;
                // If no level matches strSelLevel the reference stays at zero, which makes this
                // the same as absolute Z; if several levels share the name, the last one wins.
                foreach (Element e in lstLevels)
                {
                    Level level = e as Level;
                    if (strSelLevel == level.Name)
                    {
                        selLevelZ = level.Elevation;
                    }
                }
                dElev = AssistFunc.feetToMM(profileRect.m_position.Z - selLevelZ) / 1000;
            }

            // The middle value is lowered by dOffset, so the top comes back to the unshifted
            // height and the bottom lies two offsets down; for a start of 3.000 with an offset of
            // 0.100 this gives 3.000, 2.900 and 2.800.
            double dOffset = AssistFunc.feetToMM(floorThickness / 1000);
            dElev -= dOffset;
            double positionZTop = dElev + dOffset;
            double positionZBottom = dElev - dOffset;
            // 与所在层位置差值
            if (strFloorLevel != "绝对标高")
            {
                TransformElev2Relative(ref dElev, ref positionZTop, ref positionZBottom, strFloorLevel);
            }
            switch (eDimItemTyppe)
            {
                case EDimItemType.eTop:
                    dimLabelItem = "上：H=" + positionZTop.ToString("F3");
                    break;
                case EDimItemType.eMid:
                    dimLabelItem = "中：H=" + dElev.ToString("F3");
                    break;
                case EDimItemType.eBottom:
                    dimLabelItem = "下：H=" + positionZBottom.ToString("F3");
                    break;
            }
            return dimLabelItem;
        }
        /// <summary>
        /// Delegates to the base export and turns a base failure or any exception into a false
        /// result.
        /// </summary>
        public override bool Export2XmlNode(XmlElement xmlNode)
        {
            try
            {
                if (!base.Export2XmlNode(xmlNode))
                {
                    return false;
                }
            }
            catch
            {
                xmlNode = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delegates to the base import with the same handling, so a malformed node reports false
        /// instead of throwing.
        /// </summary>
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
        /// Maps the profile's XOY outline, optionally with the extension, into model space and
        /// appends the points to the caller's list without clearing it.
        /// </summary>
        public override void GetProfileOutLine3D(ref List<XYZ> lstOutLineView3DPt, ref Autodesk.Revit.DB.Transform transform, bool isAddExtend, XYZ location = null)
        {
            List<XYZ> xyos = new List<XYZ>();
            m_profile.GetProfileOutLineOnXOY(ref xyos, isAddExtend);
            // A missing transform is replaced with an identity one, which the caller receives back
            // through the ref.
            if (transform == null)
            {
                transform = Autodesk.Revit.DB.Transform.CreateRotation(XYZ.BasisZ, 0);
                transform.BasisY = XYZ.BasisY;
                transform.BasisZ = XYZ.BasisZ;
                transform.BasisX = XYZ.BasisX;
            }
            // The origin is always reset to the opening position, even on a transform the caller
            // supplies, so the outline is centred on the opening while the caller's rotation is
            // kept.
            transform.Origin = m_profile.m_position;
            foreach (XYZ p in xyos)
            {
                lstOutLineView3DPt.Add(transform.OfPoint(p));
            }
        }
    }
}
