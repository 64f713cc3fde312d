/*
 * Places a round opening family in a floor host, draws its preview, and fills its shared
 * parameters with size and elevation labels. CreateOpeningFamilyInstance resolves the symbol
 * through FamilySymbolOperator, then places and sizes the instance and writes opening extended
 * data in one transaction. The two shared-parameter methods run on an already placed instance,
 * each inside its own transaction. They take their three elevation labels from
 * GetDimLabelItemFloor, which derives them from the profile Z, the slab thickness and a level
 * chosen by the page-wide checkLevel setting. The placement, preview and elevation code cast
 * m_profile to the circle profile and rely on it being one.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml;
using Point = Autodesk.Revit.DB.XYZ;
using Polyline = System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>;
using SeltaZo.Public;
using HYOpeningCreate.Public;
using SeltaZo.Assist;
using WelviVio.Revit;
using Autodesk.Revit.DB.Structure;
namespace SeltaZo.DbOpening
{
    public class DbCircleFloorOpening : DbFamilyOpening
    {
        public override bool CreateOpeningFamilyInstance(ViewScene ViewScene, out Autodesk.Revit.DB.Element elem3D, out Autodesk.Revit.DB.Element elem2D, string strFloorLevel)
        {
            // elem2D is never assigned anything else, so callers only ever receive a 3D element
            // from this class.
            elem2D = null;
            elem3D = null;
            View viewPlan = ViewScene.m_viewOpening2D;
            if (viewPlan == null)
            {
                elem3D = null;
                return false;
            }
            Document doc = viewPlan.Document;
            OpeningEX.OpeningXData openingXData = new OpeningEX.OpeningXData();
            GetOpeningXDataBase(ref openingXData); 
            Transaction trans = new Transaction(doc, "创建圆形洞口");
            try
            {
                
                FamilySymbolOperator familySymbolOperator = new FamilySymbolOperator(doc, this);
                // This exit happens before the transaction starts, so there is nothing to roll
                // back.
                if (!familySymbolOperator.DoCalculate())
                {
                    return false;
                }
                FamilySymbol symbol = familySymbolOperator.GetFamilySymble();

                OpeningProfile.OpeningProfileCircle profileCircle = m_profile as OpeningProfile.OpeningProfileCircle;
                trans.Start();
                // If the stored unique id does not resolve to a Floor, host is null and the next
                // line throws; the catch below then rolls back and returns false.
                Floor host = doc.GetElement(m_strHostUniqueId) as Floor;
                Level level = doc.GetElement(host.LevelId) as Level;
                UnifiedModified.ActivateFamilySymbol(symbol);
                // The instance is hosted on the floor at the circle's centre point, with the
                // floor's own level as its reference level.
                FamilyInstance newFamilyInstance = doc.Create.NewFamilyInstance(profileCircle.m_position, symbol, host,
                    level, StructuralType.NonStructural);
                double dPoleSize = 0;

                // m_dPoleSize is a string, and its parsed value goes straight into the diameter
                // parameter. A value that does not parse throws, and the whole transaction is
                // rolled back.
                dPoleSize = double.Parse(profileCircle.m_dPoleSize);
                newFamilyInstance.GetParameter("直径").Set(dPoleSize);

                // A circle has equal width and height, both set to the diameter. It is placed at
                // one point, so the minimum and maximum Z are both that point's Z.
                openingXData.m_dHeight = openingXData.m_dWidth = dPoleSize;
                openingXData.m_eOpeningProfile = (int)EOpeningProfile.eCircle;
                openingXData.m_dMinZ = openingXData.m_dMaxZ = profileCircle.m_position.Z;
                // The extended data is written inside the same transaction as the placement, so a
                // failure here also undoes the new instance.
                openingXData.WriteOpeningXData(newFamilyInstance);
                trans.Commit();
                elem3D = newFamilyInstance;
            }
            catch (Exception)
            {
                elem3D = null;
                if (trans.HasStarted()) trans.RollBack();
                return false;
            }
            return true;
        }

        public override bool LoadOpeningFamily(Document doc, ref FamilySymbol familySymbol)
        {
            // The family name has to be set before the base call, because the base loader works
            // from the name held on this object.
            SetFamilyName("HY_楼板圆形洞口");
            return base.LoadOpeningFamily(doc, ref familySymbol);
            
        }

        public override bool IsNeedCreateFamily()
        {
            // Always returns false, because this opening uses an existing named family that
            // LoadOpeningFamily loads.
            return false;
        }

        public override bool CreateOpeningPreviewInstance(out Autodesk.Revit.DB.Element elemPreview, PreViewScene preViewScene)
        {
            OpeningProfile.OpeningProfileCircle circle = m_profile as OpeningProfile.OpeningProfileCircle;
            Point position = circle.m_position;
            Point normal = XYZ.BasisZ;
            // Radius is half of m_dCutDiameter.
            double dRadius = circle.m_dCutDiameter / 2;
            var trans = new Transaction(preViewScene.m_doc, "创建预览洞口圆");
            try
            {
                // The first circle lies on a +Z plane lifted m_offset above the opening position.
                Point location1 = position + normal * preViewScene.m_offset;
                Autodesk.Revit.DB.Plane geomPlane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(normal, location1);
                if (geomPlane == null)
                {
                    elemPreview= null;
                    return false;
                }
                List<ElementId> lstCurveIds = new List<ElementId>();
                // Curve ids from both circles go into the same list, so the group made below holds
                // both rings.
                if (!CommonInterface.CreateModelCurve(dRadius, preViewScene.m_doc, geomPlane, ref lstCurveIds, preViewScene.m_modelLineElemId))
                {
                    elemPreview= null;
                    return false;
                }
                
                // The second circle lies on a -Z plane that is host width plus offset below the
                // position. With offset 0.1 and host width 0.5, the two rings sit at Z+0.1 and
                // Z-0.6.
                Point location2 = position + normal.Negate() * (m_dHostWidth + preViewScene.m_offset);
                geomPlane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(normal.Negate(), location2);
                if (geomPlane == null)
                {
                    elemPreview = null;
                    return false;
                }
                if (!CommonInterface.CreateModelCurve(dRadius, preViewScene.m_doc, geomPlane, ref lstCurveIds, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }

                trans.Start();
                // Only the grouping step runs inside this method's transaction. On any failure
                // elemPreview stays null and the method returns false.
                elemPreview = preViewScene.m_doc.Create.NewGroup(lstCurveIds);
                trans.Commit();
                return true;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                elemPreview= null;
            }
            return false;
        }
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Export2XmlNode(XmlElement xmlNode)
        {
            try
            {
                // Circle floor openings add no XML of their own; this only turns a base failure or
                // exception into false.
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
        public override bool ImportByXmlNode(XmlNode xmlNode, Autodesk.Revit.DB.Document doc)
        {
            try
            {
                // As with export, import delegates fully to the base class, and any exception
                // becomes a false result.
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

        public override void AddSharedParameters(Autodesk.Revit.DB.Element elem, string strFloorLevel)
        {
            Transaction trans = new Transaction(elem.Document, "写共享参数");
            try
            {
                // The host floor is read from the instance, so elem must be a hosted
                // FamilyInstance. The host is passed to each elevation label call.
                Floor pHost = (elem as FamilyInstance).Host as Floor;
                trans.Start();
                // The base parameters are written inside this transaction, so a later failure
                // rolls them back as well.
                base.AddSharedParameters(elem, strFloorLevel);
                Parameter para = elem.GetParameter(m_strSharedParaOpeningMajor);
                if (para != null)
                {
                    para.Set(m_strSpecialty);
                }


                para = elem.GetParameter(m_strSharedParaOpeningSize);
                if (para != null)
                {
                    // The size text is "D" followed by the base class's formatted opening size.
                    string strOpeningSize = "D" + GetOpeningSize(false, m_eHostObject);
                    para.Set(strOpeningSize); //D1000
                }
                para = elem.GetParameter(m_strSharedParaOpeningElevTop);
                if (para != null)
                {
                    // Each elevation label is computed separately from the same profile and host,
                    // with strFloorLevel controlling the relative conversion.
                    string strElevTop = GetDimLabelItemFloor(DataEnum.EDimItemType.eTop, strFloorLevel, pHost);
                    para.Set(strElevTop);
                }

                //洞口高程值-中
                para = elem.GetParameter(m_strSharedParaOpeningElevCenter);
                if (para != null)
                {
                    string strElevCenter = GetDimLabelItemFloor(DataEnum.EDimItemType.eMid, strFloorLevel, pHost);
                    para.Set(strElevCenter);
                }

                //洞口高程值-底
                para = elem.GetParameter(m_strSharedParaOpeningElevBottom);
                if (para != null)
                {
                    string strElevBottom = GetDimLabelItemFloor(DataEnum.EDimItemType.eBottom, strFloorLevel, pHost);
                    para.Set(strElevBottom);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElev);
                if (para != null)
                {
                    // The single elevation parameter is cleared, since this opening is described
                    // by the top, centre and bottom values instead.
                    para.Set("");
                }
                // Any exception, including a non-FamilyInstance elem, ends in the catch with no
                // error reported to the caller.
                trans.Commit();
            }
            catch
            {
                if (trans.HasStarted()) trans.RollBack();
            }
        }
        public override string GetDimLabelItemFloor(DataEnum.EDimItemType eDimItemTyppe, string strFloorLevel, Autodesk.Revit.DB.Floor floor)
        {
            
            OpeningProfile.OpeningProfileCircle outLine = m_profile as OpeningProfile.OpeningProfileCircle;
            // Returns null when the profile is not a circle or no floor was given; callers then
            // pass that null on to Parameter.Set.
            if (outLine == null || floor == null)
            {
                return null;
            }

            #region 板厚
            // Reads the slab thickness from its displayed value string and divides it by 12 * 50.8
            // = 609.6. A thickness shown as "200" gives about 0.328, which is 100 mm expressed in
            // feet.
            double floorThickness = ((double.Parse(floor.GetParameter("厚度").AsValueString())) / (12.0 * 50.8));
            #endregion
           
            //标高
            string strElev = string.Empty;
            // This is the default elevation in metres, the opening Z minus slab thickness. It
            // remains the result when checkLevel is 0 and no matching bottom-level parameter or
            // level is found.
            double dElev = AssistFunc.feetToMM(outLine.m_position.Z - floorThickness) / 1000.0;
            
            Element cutElem = outLine.m_cutElement;

            // m_cutElement must be set, because its document is used to collect every level
            // instance.
            FilteredElementCollector floorLevelCollector = new FilteredElementCollector(cutElem.Document).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType();

            // checkLevel 0 measures from the cut element's bottom-level parameter, 1 uses the
            // absolute Z, and any other value uses the level named in strSelLevel.
            if (OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 0)
            {
                IList<Parameter> lstParas = cutElem.GetOrderedParameters();
                bool hasBtmLevel = false;
                foreach (Autodesk.Revit.DB.Parameter para in lstParas)
                {
                    if (para.Definition.Name == "HY_主体底部标高")
                    {
                        hasBtmLevel = true;
                    }
                }
                if (hasBtmLevel)
                { 
                    Parameter pBtmLevel = cutElem.GetParameter("HY_主体底部标高");
                    if (pBtmLevel != null)
                    { 
                        string strBtmLevel = pBtmLevel.AsValueString();
                        foreach (Element floorLevel in floorLevelCollector) 
                        {
                            Level floorLevelFloor = floorLevel as Level;
                            // Levels are matched by comparing their name with the parameter's
                            // value string, and the first match wins.
                            if (strBtmLevel == floorLevelFloor.Name)
                            {
                                dElev= AssistFunc.feetToMM(outLine.m_position.Z - floorLevelFloor.Elevation) / 1000.0;
                                break;
                            }
                            
                        }
                    
                    }
                    
                } 
            }
            else if (OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 1)
            {
                dElev=AssistFunc.feetToMM(outLine.m_position.Z) / 1000.0;
            }
            else //HY_洞口_洞口底部标高 选择当前标高
            {
                double blockElev = 0;
                string strLevelName = OpeningProfile.OpeningProfileBase.PublicPageData.strSelLevel;
                foreach (Element floorLevel in floorLevelCollector)
                {
                    Level floorLevelFloor = floorLevel as Level;
                    // There is no break here, so the last level with the chosen name wins. If no
                    // level matches, blockElev stays 0 and the elevation becomes absolute.
                    if (strLevelName == floorLevelFloor.Name)
                    {
                        blockElev = floorLevelFloor.Elevation;
                    }
                }
                dElev = AssistFunc.feetToMM(outLine.m_position.Z - blockElev) / 1000.0;
            }
            
            // floorThickness is already in feet, so dividing by 1000 before the foot-to-millimetre
            // conversion gives metres. For a slab shown as "200", dOffset is 0.1, in metres as
            // dElev is.
            double dOffset = AssistFunc.feetToMM(floorThickness / 1000);
            // dElev becomes the mid value, one thickness below the value derived above. Top adds
            // the thickness back and bottom subtracts it again. For example, with a 3.000 m base
            // and a 200 slab, mid is 2.900, top is 3.000 and bottom is 2.800.
            dElev = dElev - dOffset;
            //洞口高程值-上
            double dElevTop = dElev + dOffset;
            //洞口高程值-下
            double dElevBottom = dElev - dOffset;
            //楼层转相对
            if (strFloorLevel != "结构基础")
            {
                // All three values are converted together, so they keep their spacing when made
                // relative to strFloorLevel.
                TransformElev2Relative(ref dElev, ref dElevTop, ref dElevBottom, strFloorLevel);
            }
            //生成字符串返回
            switch (eDimItemTyppe)
            {
                case DataEnum.EDimItemType.eTop:
                    strElev = "Elev " + (dElevTop).ToString("0.000");
                    break;
                case DataEnum.EDimItemType.eMid:
                    strElev = "Elev " + (dElev).ToString("0.000");
                    break;
                case DataEnum.EDimItemType.eBottom:
                    strElev = "Elev " + (dElevBottom).ToString("0.000");
                    break;
            }
            return strElev;
        }
        public override void AddSharedParametersCircle(Element elem, DbOpeningBase openingBase)
        {
            Transaction trans = new Transaction(elem.Document, "写共享参数");
            try
            {
                // The flow matches AddSharedParameters, but the size and floor-plan name come from
                // openingBase.
                Floor pHost = (elem as FamilyInstance).Host as Floor;
                trans.Start();
                base.AddSharedParametersCircle(elem, openingBase);
                Parameter para = elem.GetParameter(m_strSharedParaOpeningMajor);
                if (para != null)
                {
                    para.Set(m_strSpecialty); //机电
                }


                para = elem.GetParameter(m_strSharedParaOpeningSize);
                if (para != null)
                {
                    // The pole size string is parsed, converted from feet to millimetres and
                    // printed with default formatting after "D". A parse failure rolls back the
                    // whole transaction.
                    string strOpeningSize = "D" +
                            AssistFunc.feetToMM(double.Parse(openingBase.m_profile.m_dPoleSize)).ToString();
                    para.Set(strOpeningSize); //D1000
                }
                //洞口高程值-顶
                para = elem.GetParameter(m_strSharedParaOpeningElevTop);
                if (para != null)
                {
                    
                    // The label still comes from this object's own m_profile; only the floor-plan
                    // name is taken from openingBase.
                    string strElevTop = GetDimLabelItemFloor(DataEnum.EDimItemType.eTop,
                         openingBase.m_strFloorPlan, pHost);
                    para.Set(strElevTop);
                }

                //洞口高程值-中
                para = elem.GetParameter(m_strSharedParaOpeningElevCenter);
                if (para != null)
                {
                   
                    string strElevCenter = GetDimLabelItemFloor(DataEnum.EDimItemType.eMid,
                        openingBase.m_strFloorPlan,pHost);
                    para.Set(strElevCenter);
                }

                //洞口高程值-底
                para = elem.GetParameter(m_strSharedParaOpeningElevBottom);
                if (para != null)
                {
                    string strElevBottom = GetDimLabelItemFloor(DataEnum.EDimItemType.eBottom,
                         openingBase.m_strFloorPlan, pHost);
                    para.Set(strElevBottom);
                }
                para = elem.GetParameter(m_strSharedParaOpeningElev);
                if (para != null)
                {
                    para.Set("");
                }
                // Any exception, including a failed cast of elem, rolls everything back and is not
                // reported to the caller.
                trans.Commit();
            }
            catch
            {
                if (trans.HasStarted()) trans.RollBack();
            }
        }

        public override void GetProfileOutLine3D(ref Polyline lstOutLineView3DPt,
            ref Autodesk.Revit.DB.Transform transform, bool isAddExtend, Point location = null)
        {
            Polyline lstProfile = new Polyline();
            // The circle outline is built flat on the XY plane around the origin, optionally
            // widened when isAddExtend is set, and only then placed in the model.
            m_profile.GetProfileOutLineOnXOY(ref lstProfile, isAddExtend);
            if (null == transform)
            {
                // A null transform is replaced by an identity built from the standard axes.
                // Because the transform is passed by ref, the caller gets that identity back.
                transform = Autodesk.Revit.DB.Transform.CreateRotation(XYZ.BasisZ, 0);
                transform.BasisY =
                    XYZ.BasisY; //Y向量假设为不变(无同时沿Y、Z向套的可能)，X向量绕Z向量做一次旋转，顺序：先X、再Y、最后Z
                transform.BasisZ = XYZ.BasisZ;
                transform.BasisX = XYZ.BasisX;
            }
            // The origin is always overwritten with the profile position, including on a transform
            // supplied by the caller, so the outline is centred on the opening.
            transform.Origin = m_profile.m_position;
            foreach (var item in lstProfile)
            {
                // Points are appended without clearing the list first, so anything the caller
                // already placed in it is kept in front of them.
                lstOutLineView3DPt.Add(transform.OfPoint(item));
            }
        }
    }
}
