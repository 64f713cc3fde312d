using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace SeltaZo.OpeningEX
{
    /// <summary>
    /// Opening data kept on the placed instance in extensible storage, one field per member.
    /// </summary>
    public class OpeningXData
    {
        /// <summary>
        /// Id of the schema that holds the data.
        /// </summary>
        public static readonly Guid m_guidSchema = new Guid("6f1c2a4e-3b7d-4e8a-9c51-2d0f8b6a7e13");

        public double m_dHeight;
        public double m_dWidth;
        //洞口形状编号: 0 圆形, 1 矩形
        public int m_eOpeningProfile;
        public double m_dMinZ;
        public double m_dMaxZ;
        //穿透主体厚度
        public double m_dPenetrationThickness;
        public double m_dAngle;

        /// <summary>
        /// Stores the data on the element; needs an open transaction.
        /// </summary>
        public void WriteOpeningXData(Element elem)
        {
            (string, double)[] doubleFields =
            {
                (nameof(m_dHeight), m_dHeight), (nameof(m_dWidth), m_dWidth), (nameof(m_dMinZ), m_dMinZ),
                (nameof(m_dMaxZ), m_dMaxZ), (nameof(m_dPenetrationThickness), m_dPenetrationThickness), (nameof(m_dAngle), m_dAngle)
            };
            Schema schema = Schema.Lookup(m_guidSchema);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(m_guidSchema);
                builder.SetSchemaName(nameof(OpeningXData));
                builder.AddSimpleField(nameof(m_eOpeningProfile), typeof(int));
                foreach ((string strName, _) in doubleFields)
                {
                    builder.AddSimpleField(strName, typeof(double));
                }
                schema = builder.Finish();
            }

            Entity entity = new Entity(schema);
            entity.Set(nameof(m_eOpeningProfile), m_eOpeningProfile);
            foreach ((string strName, double dValue) in doubleFields)
            {
                entity.Set(strName, dValue);
            }
            elem.SetEntity(entity);
        }
    }
}
