/*
 * The numeric values are explicit and have gaps, as in LengthUnit_e, so stored numbers depend on
 * these exact values and not on declaration order.
 */
namespace PropertyCardV2
{
    public enum LengthUnit_e
    {
        MM = 0,
        CM = 1,
        M = 2,
        IC = 3,
        MR = 8,
    }

    public enum WeightUnit_e
    {
        MG = 1,
        G = 2,
        KG = 3,
        GBP = 4,
    }

    /// <summary>
    /// 属性类型，即 PROPINFO.TID
    /// </summary>
    public enum TypeID_Value
    {
        文本 = 1,
        材料 = 2,
        图号 = 3,
        日期 = 4,
        质量 = 5,
        密度 = 6,
        体积 = 7,
        表面积 = 8,
        包络尺寸 = 9,
        零件号 = 10,
    }
}
