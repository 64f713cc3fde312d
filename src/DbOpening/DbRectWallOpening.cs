/*
 * Creates, previews, labels and serializes a rectangular opening reserved inside a solid wall.
 * CreateOpeningFamilyInstance resolves a family type, places a wall-hosted instance at the profile
 * position, sizes it and writes extended data. AddSharedParameters then fills the opening's shared
 * parameters, using GetDimLabelItem for the elevation texts. CreateOpeningPreviewInstance draws a
 * rectangle of model lines beyond each wall face and groups them. Width and height come from
 * splitting m_dPoleSize on 'X' (index 0 is width, index 1 is height), and all methods read the
 * inherited m_profile as an OpeningProfileRect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;
using Autodesk.Revit.DB;
using WelviVio.Revit;
using SeltaZo.OpeningEX;

namespace SeltaZo.DbOpening
{
    /// <summary>
    /// 实体矩形墙(主体内预留孔洞)
    /// </summary>
    public class DbRectWallOpening : DbFamilyOpening
    {
        /// <summary>
        /// Returns false if there is no 2D view, if no family type can be resolved, or if any step
        /// throws. elem2D is never assigned here and stays null. elem3D is set only after the
        /// commit succeeds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CreateOpeningFamilyInstance(ViewScene ViewScene, out Element elem3D, out Element elem2D, string strFloorLevel)
        {
            elem2D = null;
            elem3D = null;

            View view2D = ViewScene.m_viewOpening2D;
            if (view2D == null)
            {
                elem3D = null;
                return false;
            }

            Document doc = view2D.Document;

            // The base class fills the attachment data before any transaction starts, so it is
            // kept even when placement fails.
            OpeningXData openingXData = new OpeningXData();
            //获取开孔附着的Element
            GetOpeningXDataBase(ref openingXData);

            Transaction trans = new Transaction(doc, "创建墙内预留洞口");
            try
            {
                //获取族类型
                HYOpeningCreate.Public.FamilySymbolOperator oper = new HYOpeningCreate.Public.FamilySymbolOperator(doc,this);
                // This exit happens before trans.Start, so there is nothing to roll back.
                if (!(oper.DoCalculate()))
                {
                    return false;
                }
                FamilySymbol symbol = oper.GetFamilySymble();

                trans.Start();

                OpeningProfileRect profile = m_profile as OpeningProfileRect;
                //插入预留孔洞族实例
                Wall wallHost = doc.GetElement(m_strHostUniqueId) as Wall;
                // If the host id does not resolve to a Wall, wallHost is null and the exception
                // that follows is caught, so the method returns false.
                Level level = doc.GetElement(wallHost.LevelId) as Level;

                symbol.ActivateFamilySymbol();
                FamilyInstance ins = doc.Create.NewFamilyInstance(profile.m_position, symbol, wallHost,
                    level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                //参数设置
                double lenHeight = 0;
                double lenWidth = 0;
                // m_dPoleSize is expected to look like "0.8X0.5", which gives width 0.8 and height
                // 0.5. A value without 'X' or a non-numeric part throws and is caught. The parsed
                // numbers are passed to Set unconverted.
                lenHeight = double.Parse(profile.m_dPoleSize.Split(new char[] { 'X' })[1]);
                lenWidth = double.Parse(profile.m_dPoleSize.Split(new char[] { 'X' })[0]);
                ins.GetParameter("高度").Set(lenHeight);
                ins.GetParameter("宽度").Set(lenWidth);

                //写入扩展数据
                openingXData.m_eOpeningProfile = (int)EOpeningProfile.eRect;
                openingXData.m_dHeight = lenHeight;
                openingXData.m_dWidth = lenWidth;
                // The profile position is treated as the opening's center. For example, Z = 10 and
                // height 2 give a max of 11 and a min of 9.
                openingXData.m_dMaxZ = profile.m_position.Z + lenHeight / 2;
                openingXData.m_dMinZ = profile.m_position.Z - lenHeight / 2;
                openingXData.WriteOpeningXData(ins);

                trans.Commit();
                elem3D = ins;
            }
            catch (Exception)
            {
                elem3D = null;
                if (trans.HasStarted()) trans.RollBack();
                return false;
            }

            return true;
        }


        /// <summary>
        /// Draws one rectangle just outside each wall face and groups the lines into the preview
        /// element. dir is the profile direction through the wall, and dirOpening = Z × dir is the
        /// horizontal axis across it. Each face point pt1 sits (m_dHostWidth/2 + offset) from the
        /// position and half the opening height below it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CreateOpeningPreviewInstance(out Element elemPreview, PreViewScene preViewScene)
        {
            OpeningProfileRect _profile = m_profile as OpeningProfileRect;
            XYZ ptWall = _profile.m_position;
            XYZ dir = _profile.m_directionProfile;

            Transaction trans = new Transaction(preViewScene.m_doc, "transaction");

            try
            {
                XYZ dirOpening = XYZ.BasisZ.CrossProduct(dir);
                XYZ pt1, pt2, pt3, pt4, pt5;
                // When an extension distance is set, the rectangle is the cut size grown by that
                // distance on every side. For example, cut 1 × 0.6 with extend 0.1 gives a
                // rectangle 1.2 wide and 0.8 high. Otherwise the rectangle size comes from
                // m_dPoleSize.
                if (_profile.m_dExtendDist != 0)
                {
                    pt1 = ptWall + dir * (m_dHostWidth / 2 + preViewScene.m_offset) +
                        XYZ.BasisZ.Negate() * (_profile.m_cutHeight / 2 + _profile.m_dExtendDist);
                    // pt2 and pt3 are the bottom corners on either side of pt1, and pt4 and pt5
                    // are the matching top corners above them.
                    pt2 = pt1 + (_profile.m_dExtendDist + _profile.m_cutWidth / 2) * dirOpening;
                    pt3 = pt1 + (_profile.m_dExtendDist + _profile.m_cutWidth / 2) * dirOpening.Negate();
                    pt4 = pt3 + (_profile.m_dExtendDist * 2 + _profile.m_cutHeight) * XYZ.BasisZ;
                    pt5 = pt2 + (_profile.m_dExtendDist * 2 + _profile.m_cutHeight) * XYZ.BasisZ;
                }
                else
                {
                    pt1 = ptWall + dir * (m_dHostWidth / 2 + preViewScene.m_offset) +
                        XYZ.BasisZ.Negate() * (double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) / 2);
                    pt2 = pt1 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[0]) / 2 * dirOpening;
                    pt3 = pt1 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[0]) / 2 * dirOpening.Negate();
                    pt4 = pt3 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) * XYZ.BasisZ;
                    pt5 = pt2 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) * XYZ.BasisZ;
                }

              
                //线点添加
                List<ElementId> elems = new List<ElementId>();
                List<XYZ> ptLine = new List<XYZ>();
                // Corners are passed in the order pt2, pt3, pt4, pt5 (bottom right, bottom left,
                // top left, top right), which traces the rectangle's outline.
                ptLine.Add(pt2); ptLine.Add(pt3); ptLine.Add(pt4); ptLine.Add(pt5);

                SketchPlane sp = null;
                //创建草图平面
                if (!CommonInterface.CreateSketchPlane(preViewScene.m_doc, _profile.m_directionProfile, pt2, ref sp) || sp == null)
                {
                    elemPreview = null;
                    return false;
                }
                if (!CommonInterface.CreateModelLine(ptLine, preViewScene.m_doc, sp, ref elems, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }


                //第二个平面
                if (_profile.m_dExtendDist != 0)
                {
                    // Mirrors the first rectangle to the opposite wall face by using the negated
                    // direction.
                    pt1 = ptWall + dir.Negate() * (m_dHostWidth / 2 + preViewScene.m_offset) +
                        XYZ.BasisZ.Negate() * (_profile.m_cutHeight / 2 + _profile.m_dExtendDist);

                    pt2 = pt1 + (_profile.m_dExtendDist + _profile.m_cutWidth / 2) * dirOpening;
                    pt3 = pt1 + (_profile.m_dExtendDist + _profile.m_cutWidth / 2) * dirOpening.Negate();
                    pt4 = pt3 + (_profile.m_dExtendDist * 2 + _profile.m_cutHeight) * XYZ.BasisZ;
                    pt5 = pt2 + (_profile.m_dExtendDist * 2 + _profile.m_cutHeight) * XYZ.BasisZ;
                }
                else
                {
                    pt1 = ptWall + dir.Negate() * (m_dHostWidth / 2 + preViewScene.m_offset) +
                        XYZ.BasisZ.Negate() * (double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) / 2);
                    pt2 = pt1 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[0]) / 2 * dirOpening;
                    pt3 = pt1 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[0]) / 2 * dirOpening.Negate();
                    pt4 = pt3 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) * XYZ.BasisZ;
                    pt5 = pt2 + double.Parse(_profile.m_dPoleSize.Split(new char[] { 'X' })[1]) * XYZ.BasisZ;
                }


                // elems is not cleared, so it accumulates the line ids from both CreateModelLine
                // calls and the group holds both rectangles.
                ptLine.Clear();
                ptLine.Add(pt2); ptLine.Add(pt3); ptLine.Add(pt4); ptLine.Add(pt5);
                sp = null;
                if (!CommonInterface.CreateSketchPlane(preViewScene.m_doc, _profile.m_directionProfile, pt2, ref sp))
                {
                    elemPreview = null;
                    return false;
                }

                if (!CommonInterface.CreateModelLine(ptLine, preViewScene.m_doc, sp, ref elems, preViewScene.m_modelLineElemId))
                {
                    elemPreview = null;
                    return false;
                }

                // Only the group creation runs inside this transaction. The sketch planes and
                // lines are created earlier through CommonInterface.
                trans.Start();

                //创建组
                elemPreview = preViewScene.m_doc.Create.NewGroup(elems);

                trans.Commit();

                return true;
            }
            catch (System.Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                elemPreview = null;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool LoadOpeningFamily(Document doc, ref FamilySymbol familySymbol)
        {
            // The family name must be set before the base load, which resolves the symbol by that
            // name.
            SetFamilyName("矩形实体墙体预留孔洞");
            return base.LoadOpeningFamily(doc, ref familySymbol);
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCreateFamily()
        {
            // This opening kind always reports that no family needs to be created.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            // Equality and hashing both defer to the base, which keeps the pair consistent.
            return base.Equals(obj);
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddSharedParameters(Element elem, string strFloorLevel)
        {
            // The base parameters and every value set below share one transaction. Any exception
            // rolls back all of them, the base's values included, and is swallowed.
            Transaction trans = new Transaction(elem.Document, "添加共享参数");
            try
            {
                trans.Start();
                base.AddSharedParameters(elem, strFloorLevel);

                Parameter para = null;
                //开洞所属专业
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningMajor);
                if (para != null)
                {
                    para.Set(this.m_strSpecialty);
                }

                //开洞尺寸
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningSize);
                if (para != null)
                {
                    // The size text is built with the first argument false for this host kind.
                    string strOpeningSize = GetOpeningSize(false, m_eHostObject);
                    para.Set(strOpeningSize);
                }

                //洞口顶标高
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevTop);
                if (para != null)
                {
                    string strLabelOpeningTop = GetDimLabelItem(SeltaZo.DataEnum.EDimItemType.eTop, strFloorLevel);
                    para.Set(strLabelOpeningTop);
                }

                //洞口中标高
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevCenter);
                if (para != null)
                {
                    string strLabelOpeningMid = GetDimLabelItem(SeltaZo.DataEnum.EDimItemType.eMid, strFloorLevel);
                    para.Set(strLabelOpeningMid);
                }

                //洞口底标高
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElevBottom);
                if (para != null)
                {
                    string strLabelOpeningBottom = GetDimLabelItem(SeltaZo.DataEnum.EDimItemType.eBottom, strFloorLevel);
                    para.Set(strLabelOpeningBottom);
                }

                //标高
                para = elem.GetParameter(DbOpeningBase.m_strSharedParaOpeningElev);
                if (para != null)
                {
                    // The plain elevation parameter is cleared, because this opening is described
                    // by the top, center and bottom labels above.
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
        /// Returns the base export's result and turns exceptions into false. Setting xmlNode to
        /// null changes only this method's parameter, not the caller's node.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Export2XmlNode(XmlElement xmlNode)
        {
            try
            {
                if (!(base.Export2XmlNode(xmlNode)))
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

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            try
            {
                // Returns the base import's result and turns exceptions into false.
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
        /// Returns null if the profile is not rectangular. Otherwise it computes the center
        /// elevation as feetToMM(height)/1000, relative to a level chosen by the page's checkLevel
        /// mode. It then derives the top and bottom from half the parsed height, and formats the
        /// requested item with no decimals.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDimLabelItem(DataEnum.EDimItemType eDimItemTyppe, string strFloorLevel)
        {
            OpeningProfileRect profileRect = m_profile as OpeningProfileRect;
            if (profileRect == null)
            {
                return null;
            }
            double dHalfHeight = double.Parse(profileRect.m_dPoleSize.Split(new char[] { 'X' })[1]) / 2;
            string str = string.Empty;
            double LabelOpeningMid = SeltaZo.Assist.AssistFunc.feetToMM(profileRect.m_position.Z) / 1000;

            Element cutElem = profileRect.m_cutElement;
           
            // The levels collected here are searched by name in the automatic and selected-level
            // modes.
            FilteredElementCollector levelCollector = new FilteredElementCollector(cutElem.Document)
                    .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels))
                    .WhereElementIsNotElementType();

            //自动计算
            if (SeltaZo.OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 0)
            {
                // The ordered parameters are scanned for the level parameter name before it is
                // read, so cut elements without it keep the absolute elevation.
                var list = cutElem.GetOrderedParameters();
                bool isLevel = false;
                foreach (var para in list)
                {
                    if (para.Definition.Name == SeltaZo.DataEnum.ConstString.strParaLevel)
                        isLevel = true;
                }

                if (isLevel)
                {
                    Parameter paraLevel = cutElem.GetParameter(SeltaZo.DataEnum.ConstString.strParaLevel);
                    if (paraLevel != null)
                    {
                        string strLevelName = paraLevel.AsValueString();


                        // The first level whose name equals the parameter's display string is
                        // used. For example, Z = 13 with a level elevation of 3 gives
                        // feetToMM(10)/1000. If no name matches, the absolute value from above is
                        // kept.
                        foreach (Element itor in levelCollector)
                        {

                            Level levelEle = itor as Level;
                            if (strLevelName == levelEle.Name)
                            {
                                LabelOpeningMid = SeltaZo.Assist.AssistFunc.feetToMM(profileRect.m_position.Z - levelEle.Elevation) / 1000;
                                break;
                            }

                        }

                    }
                }
            }
            else if (SeltaZo.OpeningProfile.OpeningProfileBase.PublicPageData.checkLevel == 1)//平面图
            {
                LabelOpeningMid = SeltaZo.Assist.AssistFunc.feetToMM(profileRect.m_position.Z) / 1000;
            }
            else//选取标高
            {
                double dLevelHeight = 0;
                string strLevelName = SeltaZo.OpeningProfile.OpeningProfileBase.PublicPageData.strSelLevel;

                // There is no break, so the last level with the selected name wins. If no level
                // matches, dLevelHeight stays 0 and the result equals the absolute elevation.
                foreach (Element itor in levelCollector)
                {

                    Level levelEle = itor as Level;
                    if (strLevelName == levelEle.Name)
                    {
                        dLevelHeight = levelEle.Elevation;
                    }

                }

                LabelOpeningMid = SeltaZo.Assist.AssistFunc.feetToMM(profileRect.m_position.Z - dLevelHeight) / 1000;
            }

            // Top and bottom are offset from the center by the same amount, so the center stays
            // exactly midway between them.
            double LabelOpeningTop = LabelOpeningMid + SeltaZo.Assist.AssistFunc.feetToMM(dHalfHeight / 1000);
            double LabelOpeningBottom = LabelOpeningMid - SeltaZo.Assist.AssistFunc.feetToMM(dHalfHeight / 1000);


            //相对标高
            if (strFloorLevel != "建筑专业标高")
                TransformElev2Relative(ref LabelOpeningMid, ref LabelOpeningTop, ref LabelOpeningBottom, strFloorLevel);

            //根据标注项类型生成标注文字
            switch (eDimItemTyppe)
            {
                case SeltaZo.DataEnum.EDimItemType.eTop:
                    str = "洞口顶标高：" + LabelOpeningTop.ToString("F0");
                    break;
                case SeltaZo.DataEnum.EDimItemType.eMid:
                    str = "洞口中心标高：" + LabelOpeningMid.ToString("F0");
                    break;
                case SeltaZo.DataEnum.EDimItemType.eBottom:
                    str = "洞口底标高：" + LabelOpeningBottom.ToString("F0");
                    break;
            }

            return str;
        }

        /// <summary>
        /// Maps the profile's XOY outline into 3D and appends the points to the caller's list
        /// without clearing it. A null transform is replaced by a frame whose Y axis is world up,
        /// whose Z axis is the profile direction, and whose X axis is Y × Z, with its origin at the
        /// profile position. That frame is returned through the ref parameter for reuse.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetProfileOutLine3D(ref List<XYZ> lstOutLineView3DPt, ref Transform transform, bool isExtend, XYZ location = null)
        {
            List<XYZ> lstOutLineOnXOY = new List<XYZ>();

            m_profile.GetProfileOutLineOnXOY(ref lstOutLineOnXOY, isExtend);
            if (transform == null)
            {

                // The zero-angle rotation only provides a Transform object; every basis vector and
                // the origin are overwritten below.
                transform = Transform.CreateRotation(XYZ.BasisZ, 0);
                transform.BasisY = XYZ.BasisZ;
                transform.BasisZ = m_profile.m_directionProfile.Normalize();
                // BasisX is computed last because it depends on the Y and Z axes set just before
                // it.
                transform.BasisX = (transform.BasisY.CrossProduct(transform.BasisZ)).Normalize();
                transform.Origin = m_profile.m_position;
            }
            else
            {
                // A supplied transform is mutated when a location is given: its origin moves to
                // that location, which also affects the caller's instance.
                if (location != null)
                    transform.Origin = location;
            }

            foreach (XYZ pp in lstOutLineOnXOY)
            {
                lstOutLineView3DPt.Add(transform.OfPoint(pp));
            }

        }
    }
}
