/*
 * Lists the kinds of casing pipe with fixed integer codes 0 to 8: steel, then the waterproof and
 * airtight variants, and a none value last.
 */
using System.Linq.Expressions;

namespace SeltaZo.DataEnum
{
    public enum ECasingPipeType
    {
        //钢管
        eSteel = 0,
        //柔性防水A
        eWaterProofFlexibleA = 1,
        //柔性防水B
        eWaterProofFlexibleB = 2,
        //刚性防水A
        eWaterProofInflexibleA = 3,
        //刚性防水B
        eWaterProofInflexibleB = 4,
        //刚性防水C
        eWaterProofInflexibleC = 5,
        //柔性气密
        eAirtightFlexible = 6,
        //刚性气密
        eAirtightInflexible = 7,
        //无
        eNone = 8,
    }
}
