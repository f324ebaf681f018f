/*
 * Carries one template match: its centre, its score and its angle relative to the template.
 */
namespace GarnoTia.IElement
{
    /// <summary>
    /// 模板搜索的一个结果：匹配中心、匹配度及相对角度（度）
    /// </summary>
    public class SeatchValue
    {
        public float AbsoluteX { get; set; }
        public float AbsoluteY { get; set; }
        public float MatchValue { get; set; }
        public float RelativeA { get; set; }
    }
}
