/*
 * Declares the image operations behind template and ring search: cutting a block, building and
 * searching edge templates across pyramid levels, sampling a ring's grey values and scoring a
 * correlation. CutImageBit returns its result, and every other method hands its result back
 * through an out parameter.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GarnoTia.IElement
{
    /// <summary>
    /// 轮廓搜索算法接口，AutoDelect 通过 outlineSearch0/1/2 调用
    /// </summary>
    public interface IOutLineSearch
    {
        byte[,] CutImageBit(byte[,] sourceBit, int ix, int iy, int iw, int ih);

        void PyramidCompress(byte[,] sourceDatas, out byte[,] scalingValue);

        void InitializationLevelEdge(byte[,] sourceData, int levelValue, int limitLevel, bool bUseAngle, float stratAngle, float endAngle, float rotationValue, byte filterValue
            , bool bUseBinaryData, bool bBReverseData, Rectangle[] rects, out LevelEdge[] levelEdges);

        void TemplateSearchLeveEdge(byte[,] inPutSourceData, int levelValue, int limitLevel, int maxCount, float similarityValue, int spacingValue
            , bool bUseBinaryData, bool bBReverseData, byte filterValue, LevelEdge[] levelEdges, bool bUseAngle, bool bAreaFilter, out SeatchValue[] lSeatchValue);

        void DelectCircleSreach(PointF midPoint, float radius1, float radius2, byte widthValue, byte[,] sourceBitmap, out List<byte> newLineByte);

        void Get_NNPROD_Value(byte[] sourceDatas, int stratI, byte[] compareAimsDatas, out double correlationValue);
    }
}
