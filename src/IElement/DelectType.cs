/*
 * Lists the measuring tools followed by the kinds of measurement result, numbered upward from None
 * = 0. The order carries meaning: the example offers as tools exactly the values between None and
 * DelectTypeSP, so a new tool belongs before DelectTypeSP.
 */
namespace GarnoTia.IElement
{
    /// <summary>
    /// 测量工具类型及测量结果类型
    /// </summary>
    public enum DelectType
    {
        /// <summary>未选择工具（nowUsedType 的初始值）</summary>
        None = 0,

        //手动工具
        OnePoint,
        MultiPoint,
        Horzion,
        Vertical,
        RightSkew,
        Circle,
        Arc,
        LongHole,
        SpaceDelect,
        RectSearch,
        CircleSearch,

        //自动工具
        AutoDelect,
        HorsionAuto,
        VerticalAuto,
        RightSkewAuto,
        CircleAuto,
        ArcAuto,
        AutoDelect2,

        //测量结果类型
        DelectTypeSP,
        DelectTypeLongHole,
        DelectTypeSS,
        DelectTypeHP,
        DelectTypeLHP,
        DelectTypeLP,
        DelectTypeLLP,
    }
}
