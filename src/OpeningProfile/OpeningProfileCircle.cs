/*
 * Round profile: the diameter comes from the pole size text and the cut diameter from its own
 * field. The outline is a 36-point polygon on the circle, and the XML form adds the cut diameter
 * after the base attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using SeltaZo.DataEnum;

namespace SeltaZo.OpeningProfile
{
    /// <summary>
    /// Round opening; m_dPoleSize is its diameter.
    /// </summary>
    public class OpeningProfileCircle : OpeningProfileBase
    {
        //圆周轮廓点数
        private const int m_nOutLinePoints = 36;

        //穿管构件的直径
        public double m_dCutDiameter;

        public override string GetOpeningSize(bool bIsFeet, EHostObject eHostObject)
        {
            // A pole size of "0.5" feet gives 152.4 mm, which prints as "152"; in feet it stays
            // "0.5".
            return Size2String(double.Parse(m_dPoleSize), bIsFeet);
        }

        public override string GetCutSize(bool bIsFeet)
        {
            return Size2String(m_dCutDiameter, bIsFeet);
        }

        /// <summary>
        /// Points on the circle of the opening's diameter; a circle has no extend distance.
        /// </summary>
        public override void GetProfileOutLineOnXOY(ref List<XYZ> lstOutLine, bool isAddExtend)
        {
            double dRadius = double.Parse(m_dPoleSize) / 2;
            for (int ii = 0; ii < m_nOutLinePoints; ii++)
            {
                // The points step by 10 degrees counterclockwise from (r, 0, 0), and isAddExtend
                // is not read.
                double dAngle = 2 * Math.PI * ii / m_nOutLinePoints;
                lstOutLine.Add(new XYZ(dRadius * Math.Cos(dAngle), dRadius * Math.Sin(dAngle), 0));
            }
        }

        public override void Export2XmlNode(XmlElement xmlNode)
        {
            base.Export2XmlNode(xmlNode);
            xmlNode.SetAttribute("CutDiameter", Double2String(m_dCutDiameter));
        }

        public override void ImportByXmlNode(XmlNode xmlNode, Document doc)
        {
            base.ImportByXmlNode(xmlNode, doc);
            // The CutDiameter attribute must be present, or the read throws.
            m_dCutDiameter = String2Double(xmlNode.Attributes["CutDiameter"].Value);
        }
    }
}
