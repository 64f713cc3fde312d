using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Autodesk.Revit.DB;
using SeltaZo.Assist;
using SeltaZo.DataEnum;

namespace SeltaZo.OpeningProfile
{
    /// <summary>
    /// Shape of an opening: where it is, which way it faces, its size and what passes through it.
    /// Lengths are in feet.
    /// </summary>
    public abstract class OpeningProfileBase
    {
        /// <summary>
        /// Elevation reference chosen on the settings page.
        /// </summary>
        public static class PublicPageData
        {
            //0 穿管构件的标高参数, 1 绝对标高, 其他 按名称选取的标高
            public static int checkLevel = 0;
            public static string strSelLevel = string.Empty;
        }

        public XYZ m_position;
        //洞口法向(墙的法向)
        public XYZ m_directionProfile;
        //洞口尺寸: 矩形为"宽X高", 圆形为直径
        public string m_dPoleSize;
        //穿过洞口的构件(如管道)
        public Element m_cutElement;

        /// <summary>
        /// Opening size text, in feet or in whole millimetres.
        /// </summary>
        public abstract string GetOpeningSize(bool bIsFeet, EHostObject eHostObject);

        /// <summary>
        /// Cut size text, in feet or in whole millimetres.
        /// </summary>
        public abstract string GetCutSize(bool bIsFeet);

        /// <summary>
        /// Adds the outline, centred on the origin of the XOY plane, to the list.
        /// </summary>
        public abstract void GetProfileOutLineOnXOY(ref List<XYZ> lstOutLine, bool isAddExtend);

        public virtual void Export2XmlNode(XmlElement xmlNode)
        {
            xmlNode.SetAttribute("Position", XYZ2String(m_position));
            xmlNode.SetAttribute("Direction", XYZ2String(m_directionProfile));
            xmlNode.SetAttribute("PoleSize", m_dPoleSize);
            xmlNode.SetAttribute("CutElement", m_cutElement.UniqueId);
        }

        /// <summary>
        /// Reads back what Export2XmlNode wrote; the cut element is found in the document by its
        /// UniqueId. A missing attribute throws.
        /// </summary>
        public virtual void ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            m_position = String2XYZ(xmlNode.Attributes["Position"].Value);
            m_directionProfile = String2XYZ(xmlNode.Attributes["Direction"].Value);
            m_dPoleSize = xmlNode.Attributes["PoleSize"].Value;
            m_cutElement = doc.GetElement(xmlNode.Attributes["CutElement"].Value);
        }

        protected static string Size2String(double dFeet, bool bIsFeet)
        {
            return bIsFeet ? Double2String(dFeet) : AssistFunc.feetToMM(dFeet).ToString("F0");
        }

        protected static string Double2String(double dValue)
        {
            return dValue.ToString("R", CultureInfo.InvariantCulture);
        }

        protected static double String2Double(string strValue)
        {
            return double.Parse(strValue, CultureInfo.InvariantCulture);
        }

        private static string XYZ2String(XYZ pt)
        {
            return Double2String(pt.X) + "," + Double2String(pt.Y) + "," + Double2String(pt.Z);
        }

        private static XYZ String2XYZ(string strValue)
        {
            string[] arrValue = strValue.Split(',');
            return new XYZ(String2Double(arrValue[0]), String2Double(arrValue[1]), String2Double(arrValue[2]));
        }
    }
}
