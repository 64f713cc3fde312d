/*
 * Rectangular profile whose pole size text is width and height joined by a capital X. The cut size
 * comes from two fields and the outline is the four corners. The extend distance and angle travel
 * in XML alongside the base attributes.
 */
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using SeltaZo.DataEnum;

namespace SeltaZo.OpeningProfile
{
    /// <summary>
    /// Rectangular opening; m_dPoleSize is "widthXheight".
    /// </summary>
    public class OpeningProfileRect : OpeningProfileBase
    {
        //穿管构件的宽、高
        public double m_cutWidth;
        public double m_cutHeight;
        //洞口每边外扩距离
        public double m_dExtendDist;
        //楼板洞口的平面转角(弧度)
        public double m_angle;

        public override string GetOpeningSize(bool bIsFeet, EHostObject eHostObject)
        {
            string[] arrSize = m_dPoleSize.Split('X');
            // The text is split only on a capital X, so text without one leaves a single part and
            // arrSize[1] throws. For example, "2X6" in millimetres gives 609.6 and 1828.8, printed
            // as "610X1829".
            return Size2String(double.Parse(arrSize[0]), bIsFeet) + "X" + Size2String(double.Parse(arrSize[1]), bIsFeet);
        }

        public override string GetCutSize(bool bIsFeet)
        {
            // A cut of 1 by 0.5 feet prints as "305X152" in millimetres.
            return Size2String(m_cutWidth, bIsFeet) + "X" + Size2String(m_cutHeight, bIsFeet);
        }

        /// <summary>
        /// The four corners, width along X and height along Y, grown by the extend distance on
        /// every side when asked.
        /// </summary>
        public override void GetProfileOutLineOnXOY(ref List<XYZ> lstOutLine, bool isAddExtend)
        {
            string[] arrSize = m_dPoleSize.Split('X');
            // With "3X2" and an extend of 0.1, the half sizes are 1.6 and 1.1; without the extend
            // they are 1.5 and 1.
            double dExtend = isAddExtend ? m_dExtendDist : 0;
            double dHalfWidth = double.Parse(arrSize[0]) / 2 + dExtend;
            double dHalfHeight = double.Parse(arrSize[1]) / 2 + dExtend;
            // The corners go counterclockwise from the lower left, so joining each to the next,
            // and the last to the first, traces the edge without crossing.
            lstOutLine.Add(new XYZ(-dHalfWidth, -dHalfHeight, 0));
            lstOutLine.Add(new XYZ(dHalfWidth, -dHalfHeight, 0));
            lstOutLine.Add(new XYZ(dHalfWidth, dHalfHeight, 0));
            lstOutLine.Add(new XYZ(-dHalfWidth, dHalfHeight, 0));
        }

        public override void Export2XmlNode(XmlElement xmlNode)
        {
            base.Export2XmlNode(xmlNode);
            xmlNode.SetAttribute("CutWidth", Double2String(m_cutWidth));
            xmlNode.SetAttribute("CutHeight", Double2String(m_cutHeight));
            xmlNode.SetAttribute("ExtendDist", Double2String(m_dExtendDist));
            xmlNode.SetAttribute("Angle", Double2String(m_angle));
        }

        public override void ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            base.ImportByXmlNode(xmlNode, doc);
            m_cutWidth = String2Double(xmlNode.Attributes["CutWidth"].Value);
            m_cutHeight = String2Double(xmlNode.Attributes["CutHeight"].Value);
            m_dExtendDist = String2Double(xmlNode.Attributes["ExtendDist"].Value);
            m_angle = String2Double(xmlNode.Attributes["Angle"].Value);
        }
    }
}
