using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace SeltaZo.Public
{
    /// <summary>
    /// Drawing helpers for previews; each call runs in its own transaction, so none may be open
    /// on the document when it is called.
    /// </summary>
    public static class CommonInterface
    {
        public static bool CreateSketchPlane(Document doc, XYZ normal, XYZ origin, ref SketchPlane sketchPlane)
        {
            Transaction trans = new Transaction(doc, "创建草图平面");
            try
            {
                trans.Start();
                sketchPlane = SketchPlane.Create(doc, RevitVersionFuncs.CreatePlanByNormalAndOrigin(normal, origin));
                trans.Commit();
                return true;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                return false;
            }
        }

        /// <summary>
        /// Draws the points as a closed loop of model lines on the sketch plane and adds their ids.
        /// </summary>
        public static bool CreateModelLine(List<XYZ> points, Document doc, SketchPlane sketchPlane, ref List<ElementId> elemIds, ElementId lineStyleId)
        {
            List<Curve> curves = new List<Curve>();
            for (int ii = 0; ii < points.Count; ii++)
            {
                curves.Add(Line.CreateBound(points[ii], points[(ii + 1) % points.Count]));
            }
            return CreateModelCurves(curves, doc, sketchPlane, ref elemIds, lineStyleId);
        }

        /// <summary>
        /// Draws a full circle of the radius around the plane's origin and adds its id.
        /// </summary>
        public static bool CreateModelCurve(double radius, Document doc, Plane plane, ref List<ElementId> elemIds, ElementId lineStyleId)
        {
            SketchPlane sketchPlane = null;
            if (!CreateSketchPlane(doc, plane.Normal, plane.Origin, ref sketchPlane))
            {
                return false;
            }
            List<Curve> curves = new List<Curve> { Arc.Create(plane, radius, 0, 2 * Math.PI) };
            return CreateModelCurves(curves, doc, sketchPlane, ref elemIds, lineStyleId);
        }

        private static bool CreateModelCurves(List<Curve> curves, Document doc, SketchPlane sketchPlane, ref List<ElementId> elemIds, ElementId lineStyleId)
        {
            Transaction trans = new Transaction(doc, "创建模型线");
            try
            {
                trans.Start();
                Element lineStyle = lineStyleId == null ? null : doc.GetElement(lineStyleId);
                foreach (Curve curve in curves)
                {
                    ModelCurve modelCurve = doc.Create.NewModelCurve(curve, sketchPlane);
                    if (lineStyle != null)
                    {
                        modelCurve.LineStyle = lineStyle;
                    }
                    elemIds.Add(modelCurve.Id);
                }
                trans.Commit();
                return true;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                return false;
            }
        }
    }
}
