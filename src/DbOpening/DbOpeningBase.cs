using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using SeltaZo.Assist;
using SeltaZo.DataEnum;
using SeltaZo.OpeningEX;
using SeltaZo.OpeningProfile;
using SeltaZo.Public;

namespace SeltaZo.DbOpening
{
    /// <summary>
    /// Base of every opening: its host, its profile and the shared parameters it writes. The
    /// members are virtual so that each kind of opening overrides only what it does.
    /// </summary>
    public abstract class DbOpeningBase
    {
        //共享参数名
        public static string m_strSharedParaOpeningMajor = "开洞所属专业";
        public static string m_strSharedParaOpeningSize = "开洞尺寸";
        public static string m_strSharedParaOpeningElevTop = "洞口顶标高";
        public static string m_strSharedParaOpeningElevCenter = "洞口中标高";
        public static string m_strSharedParaOpeningElevBottom = "洞口底标高";
        public static string m_strSharedParaOpeningElev = "标高";

        public OpeningProfileBase m_profile;
        //开洞主体的UniqueId
        public string m_strHostUniqueId;
        //主体厚度(英尺)
        public double m_dHostWidth;
        //开洞所属专业
        public string m_strSpecialty;
        public EHostObject m_eHostObject;
        //所在楼层平面
        public string m_strFloorPlan;

        public virtual string GetCutSize(bool bIsFeet)
        {
            return m_profile.GetCutSize(bIsFeet);
        }

        public virtual string GetOpeningSize(bool bIsFeet, EHostObject eHostObject)
        {
            return m_profile.GetOpeningSize(bIsFeet, eHostObject);
        }

        public virtual bool CreateOpeningFamilyInstance(ViewScene ViewScene, out Element elem3D, out Element elem2D, string strFloorLevel)
        {
            elem3D = null;
            elem2D = null;
            return false;
        }

        public virtual bool CreateOpeningPreviewInstance(out Element elemPreview, PreViewScene preViewScene)
        {
            elemPreview = null;
            return false;
        }

        /// <summary>
        /// Writes the values that every opening shares; the kinds write theirs after it, inside
        /// their own transaction.
        /// </summary>
        public virtual void AddSharedParameters(Element elem, string strFloorLevel)
        {
        }

        public virtual void AddSharedParametersCircle(Element elem, DbOpeningBase openingBase)
        {
        }

        public virtual string GetDimLabelItem(EDimItemType eDimItemTyppe, string strFloorLevel)
        {
            return string.Empty;
        }

        public virtual string GetDimLabelItemFloor(EDimItemType eDimItemTyppe, string strFloorLevel, Floor floor)
        {
            return string.Empty;
        }

        public virtual void GetProfileOutLine3D(ref List<XYZ> lstOutLineView3DPt, ref Transform transform, bool isAddExtend, XYZ location = null)
        {
        }

        /// <summary>
        /// Writes the opening's fields and its profile as attributes of the node.
        /// </summary>
        public virtual bool Export2XmlNode(XmlElement xmlNode)
        {
            xmlNode.SetAttribute("HostUniqueId", m_strHostUniqueId);
            xmlNode.SetAttribute("HostWidth", m_dHostWidth.ToString("R", CultureInfo.InvariantCulture));
            xmlNode.SetAttribute("Specialty", m_strSpecialty);
            xmlNode.SetAttribute("HostObject", m_eHostObject.ToString());
            xmlNode.SetAttribute("FloorPlan", m_strFloorPlan);
            EOpeningProfile eProfile = m_profile is OpeningProfileCircle ? EOpeningProfile.eCircle : EOpeningProfile.eRect;
            xmlNode.SetAttribute("Profile", eProfile.ToString());
            m_profile.Export2XmlNode(xmlNode);
            return true;
        }

        /// <summary>
        /// Reads back what Export2XmlNode wrote; false when the node holds no opening, and a
        /// missing or unreadable value throws.
        /// </summary>
        public virtual bool ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            XmlAttributeCollection attributes = xmlNode.Attributes;
            if (attributes?["HostUniqueId"] == null || attributes["Profile"] == null)
            {
                return false;
            }
            m_strHostUniqueId = attributes["HostUniqueId"].Value;
            m_dHostWidth = double.Parse(attributes["HostWidth"].Value, CultureInfo.InvariantCulture);
            m_strSpecialty = attributes["Specialty"].Value;
            m_eHostObject = Enum.Parse<EHostObject>(attributes["HostObject"].Value);
            m_strFloorPlan = attributes["FloorPlan"].Value;
            if (Enum.Parse<EOpeningProfile>(attributes["Profile"].Value) == EOpeningProfile.eCircle)
            {
                m_profile = new OpeningProfileCircle();
            }
            else
            {
                m_profile = new OpeningProfileRect();
            }
            m_profile.ImportByXmlNode(xmlNode, doc);
            return true;
        }

        /// <summary>
        /// Makes the three elevations (metres) relative to the level of that name in the cut
        /// element's document; leaves them as they are when there is no such level.
        /// </summary>
        public void TransformElev2Relative(ref double dMid, ref double dTop, ref double dBottom, string strFloorLevel)
        {
            Level level = new FilteredElementCollector(m_profile.m_cutElement.Document).OfClass(typeof(Level))
                .Cast<Level>().FirstOrDefault(lv => lv.Name == strFloorLevel);
            if (level == null)
            {
                return;
            }
            double dLevel = AssistFunc.feetToMM(level.Elevation) / 1000;
            dMid -= dLevel;
            dTop -= dLevel;
            dBottom -= dLevel;
        }

        /// <summary>
        /// Fills in what the base knows: the host thickness that the opening passes through.
        /// </summary>
        public void GetOpeningXDataBase(ref OpeningXData openingXData)
        {
            openingXData.m_dPenetrationThickness = m_dHostWidth;
        }
    }
}
