/*
 * Turns left-button presses and mouse moves on a zoomed image view into edits of inspection
 * shapes, working throughout in image units (screen coordinates divided by magnification).
 * MouseDown does one of three things. In auto mode it freezes the shape the search found. In
 * creation mode it collects clicks in linePt until the tool of nowUsedType has enough points to
 * build its shape. Otherwise it hit-tests the current shape and records the grabbed handle in
 * mouseCursor and the sub-part in arceNo. MouseMove then re-runs the auto search while hovering,
 * updates the cursor over a selected shape while the button is up, or drags the shape by the step
 * since the previous event. Each edit stores the shape in mouseChangedSender and raises
 * bMouseChanged. lastMousePts carries the previous point between calls, so MouseDown must seed it
 * before a drag begins.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GarnoTia.IElement;

namespace GarnoTia.AutoDelect
{
    public partial class AutoDelect : IAutoDelect
    { 
        /// <summary>
        /// Starts an interaction at the pressed point. The press point becomes the first entry of
        /// lastMousePts. The flags and fields set here (bMouseDown, bSelectd, bAutoDelectMove,
        /// mouseCursor, arceNo, bCreatElement) decide which branch MouseMove takes and what a drag
        /// changes.
        /// </summary>
        public void MouseDown(object sender, MouseEventArgs e)
        {
            // Works in image units, as MouseMove does.
            PointF mousePoint = new PointF(e.X / magnification, e.Y / magnification);
            // Only the left button does anything. Other buttons return before any flag or point
            // list is touched, so they cannot start a drag or add a creation click.
            if (e.Button != MouseButtons.Left) return;
            // With bMouseDown true, MouseMove can no longer take its hover-cursor branch, which
            // requires the button to be up. Moves go to the drag branch unless the auto
            // hover-search condition holds.
            bMouseDown = true;
            //拖动的起始点
            lastMousePts.Clear();
            // Seeds the previous-point slot with the press point. The first drag step in MouseMove
            // is then measured from where the button went down rather than from an older position.
            lastMousePts.Add(mousePoint);
            // Hit tolerance of 5 screen pixels, expressed in image units. At magnification 2 it is
            // 2.5 image units; at magnification 0.5 it is 10. A click therefore has the same
            // on-screen reach at every zoom level.
            float disValue = 5.0f / magnification;
            if (bAutoDelect)
            {
                #region 自动工具：按下时冻结找到的形状
                // If the auto search has found nothing, no shape is frozen. bSelectd and
                // bAutoDelectMove keep their values, so the hover search in MouseMove continues
                // when both are false.
                if (autoDelectType == ArceType.None) return;
                // Setting both flags makes MouseMove skip the hover-search branch, whose condition
                // needs both false. The found shape is no longer replaced by the next search and
                // can be dragged instead.
                bAutoDelectMove = true;
                bSelectd = true;
                // Only Line, Circle and Arc are handled. Any other value leaves mouseCursor and
                // arceNo as they were before this press.
                switch (autoDelectType)
                {
                    // A found line is kept in meMultiPoint, the same object the manual MultiPoint
                    // tools edit. A drag on it uses the four-corner edits in MouseMove's
                    // ArceType.Line case.
                    case ArceType.Line: mouseCursor = SelectDelectArce(meMultiPoint, mousePoint, disValue, out arceNo); break;
                    case ArceType.Circle: mouseCursor = SelectDelectArce(meCirclePoint, mousePoint, disValue, out arceNo); break;
                    case ArceType.Arc: mouseCursor = SelectDelectArce(meArcPoint, mousePoint, disValue, out arceNo); break;
                }
                #endregion
            }
            else if (bCreatElement)
            {
                #region 创建区域：记录点击，最后一次点击后生成元素
                // Each press in creation mode appends its point. linePt keeps growing across
                // presses and is cleared below only when a case has enough points to call its
                // builder.
                linePt.Add(mousePoint);
                // The project's AutoSearchWidth is passed to the builders below as their band
                // parameter. RectSearch is the one tool built without it.
                float h = meDelectProject.AutoSearchWidth;
                // Snapshot of every click so far. The cases below read clicks by index: pts[0] is
                // the first click, pts[pts.Length-1] the current one.
                PointF[] pts = linePt.ToArray();
                // Stays false when a builder refuses or a case breaks early. In that case creation
                // mode is not ended below.
                bool bCreated = false;
                switch (nowUsedType)
                {
                    case DelectType.OnePoint:
                        // A single-point tool needs two clicks. The first click returns here with
                        // linePt intact, and the second builds the segment from both clicks
                        // without any check, so creation always succeeds.
                        if (pts.Length < 2) return;
                        meSinglePoint = new SinglePoint { Pt1 = pts[0], Pt2 = pts[1] };
                        bCreated = true;
                        break;
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                        // The line-based tools need two clicks. The first returns early and keeps
                        // its point in linePt for the next press.
                        if (pts.Length < 2) return;
                        MultiPoint multiPoint;
                        // The assignment inside the condition stores the builder's result in
                        // bCreated. meMultiPoint is replaced only on success, so a refused build
                        // leaves the previous shape in place.
                        if (bCreated = CreatDelectArea(pts, h, out multiPoint)) meMultiPoint = multiPoint;
                        break;
                    case DelectType.SpaceDelect:
                        // Needs three clicks. Only the first two are passed as the point pair. The
                        // third click arrives as mousePoint, which is the same value as pts[2].
                        if (pts.Length < 3) return;
                        SpaceDelect spaceDelect;
                        if (bCreated = CreatDelectArce(new PointF[] { pts[0], pts[1] }, mousePoint, h, out spaceDelect)) meSpaceDelect = spaceDelect;
                        break;
                    case DelectType.Circle:
                    case DelectType.Arc:
                        {
                            // Circle and Arc both need three clicks. The shared block first fits
                            // one circle through them and then builds whichever shape nowUsedType
                            // asks for.
                            if (pts.Length < 3) return;
                            PointF midPoint;
                            float r;
                            // When no circle can be fitted through the clicks, the break leaves
                            // bCreated false. linePt is still cleared below, so the user must
                            // click all three points again.
                            if (!MorePointToSpoint(pts, out midPoint, out r)) break;
                            if (nowUsedType == DelectType.Circle)
                            {
                                CirclePoint circlePoint;
                                // The fitted centre and radius define the circle. The third click
                                // is passed separately as the current point.
                                if (bCreated = CreatDelectArea(midPoint, r, mousePoint, h, out circlePoint)) meCirclePoint = circlePoint;
                            }
                            else
                            {
                                //起点、中点、终点求起始角与扫过角
                                float startAngle, sweepAngle;
                                // The arc's start and sweep come from the three clicks and the
                                // fitted centre. The first and last clicks bound the arc and the
                                // middle click picks the side it runs through.
                                MorePointToArc(pts, midPoint, r, out startAngle, out sweepAngle);
                                ArcPoint arcPoint;
                                if (bCreated = CreatDelectArea(midPoint, r, startAngle, sweepAngle, mousePoint, h, out arcPoint)) meArcPoint = arcPoint;
                            }
                        }
                        break;
                    case DelectType.LongHole:
                        // The long-hole tool collects five clicks before its builder runs. Presses
                        // one to four each return here.
                        if (pts.Length < 5) return;
                        LongHolePoint longHolePoint;
                        if (bCreated = CreatDelectArce(pts, h, out longHolePoint)) meLongHolePoint = longHolePoint;
                        break;
                    case DelectType.RectSearch:
                        if (pts.Length < 2) return;
                        RectSearch rectSearch;
                        // The rectangular search area is built from the first clicks alone, with
                        // no width parameter.
                        if (bCreated = CreatDelectArea(pts, out rectSearch)) meRectSearch = rectSearch;
                        break;
                    case DelectType.CircleSearch:
                        {
                            if (pts.Length < 2) return;
                            // The radius is the distance between the first two clicks. For (10,10)
                            // and (13,14) it is sqrt(9+16) = 5.
                            float r = (float)Math.Sqrt((pts[1].X - pts[0].X) * (pts[1].X - pts[0].X) + (pts[1].Y - pts[0].Y) * (pts[1].Y - pts[0].Y));
                            CircleSearch circleSearch;
                            // The first click is the centre. The width comes from the project
                            // setting rather than from a click.
                            if (bCreated = CreatDelectArce(pts[0], r, meDelectProject.AutoSearchWidth, out circleSearch)) meCircleSearch = circleSearch;
                        }
                        break;
                    // Unlisted tool types return without clearing linePt or leaving creation mode.
                    // Their clicks keep accumulating.
                    default:
                        return;
                }
                // A builder that refuses leaves creation open for new clicks.
                linePt.Clear();
                // Only a successful build leaves creation mode. The next press then takes the
                // selection branch, and MouseMove stops skipping its per-type edits.
                if (bCreated) bCreatElement = false;
                #endregion
            }
            else
            {
                #region 选择区域，并记录拖动的手柄
                // Reset before hit-testing, so a miss leaves mouseCursor at 0. The drag branch of
                // MouseMove treats 0 as no handle and only tracks the mouse.
                mouseCursor = 0;
                arceNo = 0;
                // Each case first checks that the shape exists and was hit, and only then asks
                // which handle is under the click. Auto types have no case, so bSelectd keeps its
                // earlier value for them.
                switch (nowUsedType)
                {
                    case DelectType.OnePoint:
                        // The null check short-circuits, so SelectDelectArea never receives a
                        // missing shape. The handle lookup runs only when the hit test succeeded.
                        bSelectd = meSinglePoint != null && SelectDelectArea(meSinglePoint, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meSinglePoint, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                        // All four line-based tool types share one meMultiPoint, so they hit-test
                        // the same object.
                        bSelectd = meMultiPoint != null && SelectDelectArea(meMultiPoint, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meMultiPoint, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.Circle:
                        // A circle selection may set arceNo. The resize code in MouseMove reads it
                        // to choose Rect1 (arceNo 1) or Rect2.
                        bSelectd = meCirclePoint != null && SelectDelectArea(meCirclePoint, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meCirclePoint, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.Arc:
                        // For arcs, arceNo later tells the drag code which feature was grabbed. 1
                        // or 2 reshape the opening, 3 sets the start angle, 5 or 6 resize a ring.
                        bSelectd = meArcPoint != null && SelectDelectArea(meArcPoint, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meArcPoint, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.LongHole:
                        // Unlike the other cases, the long-hole hit test also receives the
                        // selection state from before this press as an extra argument.
                        bSelectd = meLongHolePoint != null && SelectDelectArea(meLongHolePoint, disValue, mousePoint, bSelectd);
                        if (bSelectd) mouseCursor = SelectDelectArce(meLongHolePoint, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.SpaceDelect:
                        bSelectd = meSpaceDelect != null && SelectDelectArea(meSpaceDelect, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meSpaceDelect, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.RectSearch:
                        // For rectangular search areas, arceNo picks one of eight corner cases in
                        // the drag code: 1 to 4 for RectSearchArce, 5 to 8 for RectSearchArce2.
                        bSelectd = meRectSearch != null && SelectDelectArea(meRectSearch, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meRectSearch, mousePoint, disValue, out arceNo);
                        break;
                    case DelectType.CircleSearch:
                        // For circular search areas, the drag code uses arceNo 1 to resize Radius1
                        // and any other value to resize Radius2.
                        bSelectd = meCircleSearch != null && SelectDelectArea(meCircleSearch, disValue, mousePoint);
                        if (bSelectd) mouseCursor = SelectDelectArce(meCircleSearch, mousePoint, disValue, out arceNo);
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// Routes each move to one of three branches: hover search in auto mode, cursor feedback
        /// with the button up, or dragging the grabbed handle. Branch order matters, because the
        /// hover search wins whenever its flags allow it, even with the button down.
        /// </summary>
        public void MouseMove(object sender, MouseEventArgs e)
        {
            // Divided by magnification below, matching the image units MouseDown stores. Drag
            // offsets then compare like with like.
            PointF mousePoint = new PointF(e.X, e.Y);
            mousePoint.X /= magnification;
            mousePoint.Y /= magnification;
            // Runs only in auto mode while nothing is frozen. MouseDown sets both bSelectd and
            // bAutoDelectMove on a found shape, and that switches this branch off.
            if (bAutoDelect && !bSelectd && !bAutoDelectMove) //多选
            {
                #region 多选
                // Truncating to whole image pixels limits searching to once per pixel. Moving from
                // (10.2,5.7) to (10.9,5.1) maps both to (10,5), so the second move returns without
                // a search.
                if (temPoint == new Point((int)mousePoint.X, (int)mousePoint.Y))
                    return;

                // Remembers the pixel just searched for the comparison above on the next move.
                temPoint = new Point((int)mousePoint.X, (int)mousePoint.Y);
                // Cleared before every search, so the value left afterwards reflects only this
                // pixel's search.
                delectOverType = ArceType.None;
                // Searches the source bitmap around the hovered pixel, using the project's
                // AutoSearchWidth as the search width.
                CreatDelectArce(temPoint, meDelectProject.AutoSearchWidth, sourceBitmapBL);
                #endregion
            }
            else if (!bMouseDown && bSelectd)          //鼠标未摁下,检测是否在选择的区域
            {
                #region
                // Handle state is recomputed on every hover. A move off the shape leaves 0, which
                // GetCursorType receives as the handle code.
                mouseCursor = 0;
                arceNo = 0;
                // Each case asks which handle is under the pointer and passes the result to the
                // cursor callback. The handle found here is not used for dragging, because
                // MouseDown recomputes it on press.
                switch (nowUsedType)
                {
                    case DelectType.OnePoint:
                        // While a shape is being created its stored geometry is not the one being
                        // drawn, so no handle feedback is given.
                        if (bCreatElement) break;
                        mouseCursor = SelectDelectArce(meSinglePoint, mousePoint, 5.0f / magnification, out arceNo);
                        // The callback is raised only when something has subscribed. GetCursorType
                        // turns the numeric handle code into the cursor to show.
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                        if (bCreatElement) break;
                        mouseCursor = SelectDelectArce(meMultiPoint, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.Circle:
                        if (bCreatElement) break;
                        mouseCursor = SelectDelectArce(meCirclePoint, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.Arc:
                        if (bCreatElement) break;
                        mouseCursor = SelectDelectArce(meArcPoint, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    // In auto modes the shape under edit depends on what the search found
                    // (autoDelectType), not on the tool type. Line results are held in
                    // meMultiPoint.
                    case DelectType.AutoDelect:
                    case DelectType.HorsionAuto:
                    case DelectType.VerticalAuto:
                    case DelectType.RightSkewAuto:
                    case DelectType.CircleAuto:
                    case DelectType.ArcAuto:
                    case DelectType.AutoDelect2:
                        // A None result matches no case, so the cursor is left unchanged.
                        switch (autoDelectType)
                        {
                            case ArceType.Line:
                                mouseCursor = SelectDelectArce(meMultiPoint, mousePoint, 5.0f / magnification, out arceNo);
                                if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                                break;
                            case ArceType.Circle:
                                mouseCursor = SelectDelectArce(meCirclePoint, mousePoint, 5.0f / magnification, out arceNo);
                                if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                                break;
                            case ArceType.Arc:
                                mouseCursor = SelectDelectArce(meArcPoint, mousePoint, 5.0f / magnification, out arceNo);
                                if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                                break;
                        }
                        break;
                    // These four tool types give feedback without checking bCreatElement first.
                    case DelectType.RectSearch:
                        mouseCursor = SelectDelectArce(meRectSearch, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.CircleSearch:
                        mouseCursor = SelectDelectArce(meCircleSearch, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.LongHole:
                        mouseCursor = SelectDelectArce(meLongHolePoint, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                    case DelectType.SpaceDelect:
                        mouseCursor = SelectDelectArce(meSpaceDelect, mousePoint, 5.0f / magnification, out arceNo);
                        if (SetCursor != null) SetCursor(null, GetCursorType(mouseCursor));
                        break;
                }
                #endregion
            }
            else                                    //鼠标摁下,执行区域移动
            {
                // Without a grabbed handle or a selection there is nothing to drag. The point is
                // still recorded, so a later drag step starts from here rather than from a stale
                // position.
                if (mouseCursor == 0 || !bSelectd)
                {
                    lastMousePts.Clear();
                    lastMousePts.Add(mousePoint);
                    return;
                }
                // Each case applies one event's worth of change to the grabbed shape. The switch
                // then falls through to the update of lastMousePts at the end.
                switch (nowUsedType)
                {
                    case DelectType.OnePoint:                            //点工具执行
                        #region
                        // In creation mode the edit is skipped. The break still reaches the
                        // lastMousePts update after the switch.
                        if (bCreatElement)
                        {
                            break;
                        }
                        switch (mouseCursor)
                        {
                            // For the single-point tool both handle codes 1 and 2 translate the
                            // whole segment.
                            case 1: //move
                            case 2:
                                {
                                    // lastMousePts[0] holds the mouse position from the previous event.
                                    // Lines 958-959 replace it after every edit, so this offset is
                                    // the step since the last event, not the total since the
                                    // button went down.
                                    float offsetX = mousePoint.X - lastMousePts[0].X;
                                    float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                    // Pt1 and Pt2 are read into locals, shifted and written back,
                                    // because the properties hand out struct values.
                                    PointF temp = meSinglePoint.Pt1;
                                    PointF temp2 = meSinglePoint.Pt2;
                                    temp.X += offsetX; temp.Y += offsetY;
                                    temp2.X += offsetX; temp2.Y += offsetY;
                                    meSinglePoint.Pt1 = temp;
                                    meSinglePoint.Pt2 = temp2;
                                }
                                break;
                            // Handle codes 3 to 6 stretch the segment symmetrically about its
                            // current midpoint.
                            case 3: //resize
                            case 4:
                            case 5:
                            case 6:
                                {
                                    float indexL = (float)Math.Sqrt((lastMousePts[0].X - mousePoint.X) * (lastMousePts[0].X - mousePoint.X)
                                                + (lastMousePts[0].Y - mousePoint.Y) * (lastMousePts[0].Y - mousePoint.Y));
                                    // Midpoint of the segment before this edit. It stays fixed
                                    // during the resize.
                                    PointF midPoint = new PointF((meSinglePoint.Pt1.X + meSinglePoint.Pt2.X) / 2,
                                        (meSinglePoint.Pt1.Y + meSinglePoint.Pt2.Y) / 2);
                                    // Vector from the fixed midpoint to the mouse. The dragged end
                                    // goes to the mouse and the other end to the midpoint minus
                                    // this vector.
                                    PointF offset = new PointF((mousePoint.X - midPoint.X), (mousePoint.Y - midPoint.Y));
                                    if (arceNo == 2) //左侧
                                    {
                                        // Example: Pt1 (0,0) and Pt2 (10,0) give midpoint (5,0).
                                        // The mouse at (12,1) gives offset (7,1), so Pt2 becomes
                                        // (12,1) and Pt1 becomes (-2,-1).
                                        meSinglePoint.Pt2 = new PointF(mousePoint.X, mousePoint.Y);
                                        meSinglePoint.Pt1 = new PointF(midPoint.X - offset.X, midPoint.Y - offset.Y);
                                    }
                                    else	 //右侧
                                    {
                                        // Any arceNo other than 2 makes Pt1 follow the mouse and
                                        // mirrors Pt2 instead.
                                        meSinglePoint.Pt1 = new PointF(mousePoint.X, mousePoint.Y);
                                        meSinglePoint.Pt2 = new PointF(midPoint.X - offset.X, midPoint.Y - offset.Y);
                                    }
                                }
                                break;
                        }

                        // Records which shape changed and raises the flag so the change can be
                        // picked up. The same pair of assignments closes every edit case below.
                        mouseChangedSender = meSinglePoint;
                        bMouseChanged = true;
                        #endregion
                        break;
                    case DelectType.MultiPoint:
                    case DelectType.Horzion:
                    case DelectType.Vertical:
                    case DelectType.RightSkew:
                        #region
                        if (bCreatElement)
                        {
                            break;
                        }
                        switch (mouseCursor)
                        {
                            // Rotates the four corners about the box centre by the angle the mouse
                            // swept around that centre since the previous event. Rotation
                            // therefore accumulates step by step.
                            case 1: //rotate
                                {
                                    #region Msg
                                    // The corners are rewritten inside the array that Pts4
                                    // returns.
                                    PointF[] pt4 = meMultiPoint.Pts4;
                                    // Centre of the diagonal from corner 0 to corner 2. Corners
                                    // (0,0), (10,0), (10,4), (0,4) give (5,2).
                                    PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                    // Math.Atan2 returns radians. Both angles are measured from
                                    // the same centre, so their difference is the swept angle
                                    // handed to VectorRotate.
                                    float angle1 = (float)Math.Atan2(lastMousePts[0].Y - rotateCenter.Y, lastMousePts[0].X - rotateCenter.X);
                                    float angle2 = (float)Math.Atan2(mousePoint.Y - rotateCenter.Y, mousePoint.X - rotateCenter.X);
                                    for (byte i = 0; i < 4; i++)
                                    {
                                        pt4[i] = VectorRotate(rotateCenter, pt4[i], angle1 - angle2);
                                    }
                                    #endregion
                                }
                                break;
                            // Translates all four corners by the step since the previous event.
                            case 2: //move
                                {
                                    #region Msg
                                    float offsetX = mousePoint.X - lastMousePts[0].X;
                                    float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                    PointF[] pt4 = meMultiPoint.Pts4;
                                    for (byte i = 0; i < 4; i++)
                                    {
                                        pt4[i].X += offsetX; pt4[i].Y += offsetY;
                                    }
                                    #endregion
                                }
                                break;

                            case 3: //resize
                            case 4:
                            case 5:
                            case 6:
                                {
                                    #region Msg
                                    PointF[] pt4 = meMultiPoint.Pts4;
                                    PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                    // arceNo 5 or 7 stretches along the axis through the midpoints
                                    // of sides 0-3 and 1-2. Any other code stretches along the
                                    // axis through the midpoints of sides 0-1 and 3-2.
                                    if (arceNo == 5 || arceNo == 7) //左右
                                    {
                                        // Midpoint of side 0-3. Together with the midpoint of side
                                        // 1-2 below it defines the axis that stays fixed while the
                                        // box grows or shrinks across it.
                                        PointF _midPt2 = new PointF((pt4[0].X + pt4[3].X) / 2, (pt4[0].Y + pt4[3].Y) / 2);
                                        PointF _midPt4 = new PointF((pt4[1].X + pt4[2].X) / 2, (pt4[1].Y + pt4[2].Y) / 2);
                                        PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt2, _midPt4);
                                        // _offset runs from the point ProjectPointOnLine returns to the mouse.
                                        // One side moves to the mouse and the opposite side gets
                                        // the negated offset, so the shape resizes symmetrically
                                        // about that axis.
                                        PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                        if (arceNo == 5)//left move
                                        {
                                            // Example: corners (0,0), (10,0), (10,4), (0,4) give
                                            // axis midpoints (0,2) and (10,2). The mouse at (4,5)
                                            // projects to (4,2), so the offset is (0,3). Corners 0
                                            // and 1 become (0,5) and (10,5), corners 3 and 2
                                            // become (0,-1) and (10,-1), and the height grows from
                                            // 4 to 6.
                                            pt4[0] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                            pt4[1] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);

                                            pt4[3] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                            pt4[2] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);
                                        }
                                        else  //right move
                                        {
                                            // arceNo 7 swaps the roles: corners 2 and 3 take the
                                            // positive offset, and corners 0 and 1 are mirrored to
                                            // the other side.
                                            pt4[0] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                            pt4[1] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);

                                            pt4[2] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);
                                            pt4[3] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                        }
                                    }
                                    else //上下
                                    {
                                        // The axis for the second direction runs through the
                                        // midpoints of sides 0-1 and 3-2.
                                        PointF _midPt1 = new PointF((pt4[0].X + pt4[1].X) / 2, (pt4[0].Y + pt4[1].Y) / 2);
                                        PointF _midPt3 = new PointF((pt4[3].X + pt4[2].X) / 2, (pt4[3].Y + pt4[2].Y) / 2);
                                        PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt1, _midPt3);
                                        PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                        // arceNo 6 puts corners 1 and 2 on the mouse side of the
                                        // axis. Any other code puts corners 0 and 3 there.
                                        if (arceNo == 6) //up
                                        {
                                            pt4[1] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                            pt4[2] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                            pt4[0] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                            pt4[3] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                        }
                                        else //down
                                        {
                                            pt4[0] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                            pt4[3] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                            pt4[1] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                            pt4[2] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                        }
                                    }
                                    #endregion
                                }
                                break;
                        }
                        mouseChangedSender = meMultiPoint;
                        bMouseChanged = true;
                        #endregion
                        break;
                    case DelectType.Circle:
                        #region 
                        if (bCreatElement)
                        {
                            break;
                        }
                        switch (mouseCursor)
                        {
                            // The circle tool is moved only with handle 2. Both rings shift by the
                            // same step, so they stay concentric.
                            case 2: //move center
                                {
                                    #region Msg
                                    float offsetX = mousePoint.X - lastMousePts[0].X;
                                    float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                    RectangleF temp = meCirclePoint.Rect1;
                                    RectangleF temp2 = meCirclePoint.Rect2;
                                    //center
                                    temp.X += offsetX; temp.Y += offsetY;
                                    temp2.X += offsetX; temp2.Y += offsetY;
                                    meCirclePoint.Rect1 = temp;
                                    meCirclePoint.Rect2 = temp2;
                                    #endregion
                                }
                                break;
                            case 3: //resize
                            case 4:
                            case 5:
                            case 6:
                                {
                                    #region Msg
                                    // The centre is taken from Rect1. After a move both rings
                                    // share the same centre, so either ring would give it.
                                    PointF midPt = new PointF(meCirclePoint.Rect1.X + meCirclePoint.Rect1.Width / 2,
                                        meCirclePoint.Rect1.Y + meCirclePoint.Rect1.Height / 2);
                                    // The new radius is the mouse's distance from the centre.
                                    // Centre (50,50) and mouse (53,54) give 5, so the ring becomes
                                    // the rectangle (45,45,10,10).
                                    float distanceMouse = (float)Math.Sqrt((midPt.X - mousePoint.X) * (midPt.X - mousePoint.X) +
                                        (midPt.Y - mousePoint.Y) * (midPt.Y - mousePoint.Y));
                                    RectangleF temp = new RectangleF(midPt.X - distanceMouse, midPt.Y - distanceMouse, 2 * distanceMouse, 2 * distanceMouse);


                                    // arceNo 1 resizes the Rect1 ring and any other code resizes
                                    // Rect2. Only the grabbed ring changes.
                                    if (arceNo == 1)
                                        meCirclePoint.Rect1 = temp;
                                    else
                                        meCirclePoint.Rect2 = temp;

                                    #endregion
                                }
                                break;
                        }
                        mouseChangedSender = meCirclePoint;
                        bMouseChanged = true;
                        #endregion
                        break;
                    case DelectType.Arc:
                        #region
                        if (bCreatElement)
                        {
                            break;
                        }
                        switch (mouseCursor)
                        {
                            // Handle 1 on an arc covers three edits, chosen by arceNo: 1 or 2
                            // refit the arc's curvature through the mouse, 3 sets the start angle,
                            // and others turn the start angle relative to where the arc was
                            // grabbed.
                            case 1:   //rotate
                                {
                                    #region Msg
                                    // Centre of the Rect1 ring. Both rings of the arc are kept
                                    // concentric, so either would do.
                                    PointF midPt = new PointF(meArcPoint.Rect1.X + meArcPoint.Rect1.Width / 2,
                                     meArcPoint.Rect1.Y + meArcPoint.Rect1.Height / 2);

                                    if (arceNo == 1 || arceNo == 2) // the opening
                                    {
                                        // Radius of the smaller ring, used to place a reference
                                        // point on the inner edge of the arc.
                                        float radius = meArcPoint.Rect1.Width < meArcPoint.Rect2.Width ?
                                            meArcPoint.Rect1.Width / 2 : meArcPoint.Rect2.Width / 2;
                                        // Starts on the positive x side of the centre and is
                                        // rotated below to the arc's middle angle, StartAngle +
                                        // SweepAngle/2, converted to radians.
                                        PointF pt2 = new PointF(midPt.X + radius, midPt.Y);
                                        pt2 = VectorRotate(midPt, pt2, (float)(-(meArcPoint.StartAngle + meArcPoint.SweepAngle / 2) / 180 * Math.PI));
                                        // Projects the mouse onto the line from the centre through
                                        // the arc's middle point. _temp2 is then the perpendicular
                                        // step from that line to the mouse.
                                        PointF _temp = ProjectPointOnLine(mousePoint, pt2, midPt);
                                        PointF _temp2 = new PointF(mousePoint.X - _temp.X, mousePoint.Y - _temp.Y);
                                        //先求出鼠标点到线的距离能半径
                                        //再获取该线与边界的两个交点
                                        PointF[] pt3 = { new PointF(_temp.X - _temp2.X, _temp.Y - _temp2.Y), pt2, mousePoint };
                                        PointF centerPt;
                                        float radi;
                                        // When no circle fits through the three points the arc is
                                        // left as it was.
                                        if (MorePointToSpoint(pt3, out centerPt, out radi))
                                        {
                                            PointF v1 = new PointF(_temp.X - _temp2.X - centerPt.X, _temp.Y - _temp2.Y - centerPt.Y);
                                            PointF v2 = new PointF(pt2.X - centerPt.X, pt2.Y - centerPt.Y);
                                            PointF v3 = new PointF(mousePoint.X - centerPt.X, mousePoint.Y - centerPt.Y);
                                            // Angles of the three points about the new centre, in
                                            // degrees. The normalisation below maps (-180,0] to
                                            // (180,360], so 0 becomes 360 while positive values
                                            // are unchanged.
                                            float angle1 = (float)(Math.Atan2(v1.Y, v1.X) * 180 / Math.PI);
                                            float angle2 = (float)(Math.Atan2(v2.Y, v2.X) * 180 / Math.PI);
                                            float angle3 = (float)(Math.Atan2(v3.Y, v3.X) * 180 / Math.PI);
                                            angle1 = angle1 > 0 ? angle1 : angle1 + 360;
                                            angle2 = angle2 > 0 ? angle2 : angle2 + 360;
                                            angle3 = angle3 > 0 ? angle3 : angle3 + 360;

                                            float rad1 = 0; float rad2 = 0;
                                            // If the middle point's angle lies between the two
                                            // ends, the arc runs from the smaller end angle to the
                                            // larger. Ends at 30 and 90 with the middle at 60 give
                                            // start 30 and sweep 60.
                                            if (angle2 > angle1 && angle2 < angle3 || angle2 < angle1 && angle2 > angle3)
                                            {
                                                rad1 = Math.Min(angle1, angle3);
                                                rad2 = Math.Abs(angle1 - angle3);
                                            }
                                            else
                                            {
                                                // Otherwise the arc wraps through 0/360. Ends at 30
                                                // and 90 with the middle at 180 give start 90 and
                                                // sweep 360+30-90 = 300, running from 90 through 180
                                                // round to 30.
                                                if (angle1 < angle3)
                                                {
                                                    rad1 = angle3;
                                                    rad2 = 360 + angle1 - angle3;
                                                }
                                                else
                                                {
                                                    rad1 = angle1;
                                                    rad2 = 360 + angle3 - angle1;
                                                }
                                            }
                                            // Ring thickness, half the width difference. Widths 40
                                            // and 60 give 10, so the outer ring is rebuilt 10
                                            // units beyond the new inner radius.
                                            float radiis = Math.Abs(meArcPoint.Rect1.Width - meArcPoint.Rect2.Width) / 2;
                                            // Keeps the smaller of Rect1 and Rect2 as the inner
                                            // ring, so the tighter and wider rings keep their
                                            // roles after the refit.
                                            if (meArcPoint.Rect1.Width < meArcPoint.Rect2.Width)
                                            {
                                                meArcPoint.Rect1 = new RectangleF(centerPt.X - radi, centerPt.Y - radi, 2 * radi, 2 * radi);
                                                meArcPoint.Rect2 = new RectangleF(centerPt.X - radi - radiis, centerPt.Y - radi - radiis, 2 * (radi + radiis), 2 * (radi + radiis));
                                                meArcPoint.StartAngle = rad1;
                                                meArcPoint.SweepAngle = rad2;
                                            }
                                            else
                                            {
                                                meArcPoint.Rect2 = new RectangleF(centerPt.X - radi, centerPt.Y - radi, 2 * radi, 2 * radi);
                                                meArcPoint.Rect1 = new RectangleF(centerPt.X - radi - radiis, centerPt.Y - radi - radiis, 2 * (radi + radiis), 2 * (radi + radiis));
                                                meArcPoint.StartAngle = rad1;
                                                meArcPoint.SweepAngle = rad2;
                                            }
                                        }
                                    }
                                    else if (arceNo == 3)
                                    {
                                        // arceNo 3 sets the start angle to the mouse's angle about
                                        // the centre in degrees, mapped into [0,360). SweepAngle
                                        // is untouched, so the arc turns rather than lengthens.
                                        float angle = (float)(Math.Atan2(mousePoint.Y - midPt.Y, mousePoint.X - midPt.X) * 180 / Math.PI);
                                        angle = angle < 0 ? 360 + angle : angle;
                                        angle = angle > 360 ? angle % 360 : angle;
                                        meArcPoint.StartAngle = angle;
                                    }
                                    else
                                    {
                                        // Angle of the previous mouse position about the centre,
                                        // mapped into [0,360).
                                        float angle = (float)(Math.Atan2(lastMousePts[0].Y - midPt.Y, lastMousePts[0].X - midPt.X) * 180 / Math.PI);
                                        angle = angle < 0 ? angle + 360 : angle;
                                        angle = angle > 360 ? angle % 360 : angle;
                                        // Angular gap from the previous mouse position to
                                        // StartAngle, kept in [0,360]. With StartAngle 30, a
                                        // previous position at 50 gives 340 and a previous
                                        // position at 10 gives 20.
                                        float angle2 = angle > meArcPoint.StartAngle ?
                                            360 - (angle - meArcPoint.StartAngle) : meArcPoint.StartAngle - angle;
                                        // The current mouse is turned about the centre by that
                                        // gap, converted to radians. The angle of the turned point
                                        // becomes the new StartAngle.
                                        PointF mouseChanged = VectorRotate(midPt, mousePoint, (float)-(angle2 * Math.PI / 180));
                                        angle = (float)(Math.Atan2(mouseChanged.Y - midPt.Y, mouseChanged.X - midPt.X) * 180 / Math.PI);
                                        angle = angle < 0 ? 360 + angle : angle;
                                        angle = angle > 360 ? angle % 360 : angle;
                                        meArcPoint.StartAngle = angle;
                                    }
                                    #endregion
                                }
                                break;
                            // Both arc rings shift by the step since the previous event. Angles
                            // are unchanged.
                            case 2: //move
                                {
                                    #region Msg
                                    float offsetX = mousePoint.X - lastMousePts[0].X;
                                    float offsetY = mousePoint.Y - lastMousePts[0].Y;

                                    RectangleF temp = meArcPoint.Rect1;
                                    RectangleF temp2 = meArcPoint.Rect2;

                                    temp.X += offsetX; temp.Y += offsetY;
                                    temp2.X += offsetX; temp2.Y += offsetY;
                                    meArcPoint.Rect1 = temp;
                                    meArcPoint.Rect2 = temp2;

                                    #endregion
                                }
                                break;
                            case 3: //resize
                            case 4:
                            case 5:
                            case 6:
                                {
                                    #region Msg
                                    // Resizing a ring keeps the centre taken from Rect1 and sets
                                    // that ring's radius to the mouse's distance from it.
                                    PointF midPt = new PointF(meArcPoint.Rect1.X + meArcPoint.Rect1.Width / 2,
                                        meArcPoint.Rect1.Y + meArcPoint.Rect1.Height / 2);
                                    float distanceMouse = (float)Math.Sqrt((midPt.X - mousePoint.X) * (midPt.X - mousePoint.X) +
                                        (midPt.Y - mousePoint.Y) * (midPt.Y - mousePoint.Y));
                                    RectangleF temp = new RectangleF(midPt.X - distanceMouse, midPt.Y - distanceMouse, 2 * distanceMouse, 2 * distanceMouse);

                                    // arceNo 5 resizes Rect1 and arceNo 6 resizes Rect2. Any other
                                    // code builds the rectangle but changes neither ring.
                                    if (arceNo == 5)
                                    {
                                        meArcPoint.Rect1 = temp;
                                    }
                                    if (arceNo == 6)
                                    {
                                        meArcPoint.Rect2 = temp;
                                    }
                                    #endregion
                                }
                                break;
                        }
                        mouseChangedSender = meArcPoint;
                        bMouseChanged = true;
                        #endregion
                        break;
                    case DelectType.AutoDelect2:
                    case DelectType.CircleAuto:
                    case DelectType.ArcAuto:
                    case DelectType.AutoDelect:
                    case DelectType.HorsionAuto:
                    case DelectType.VerticalAuto:
                    case DelectType.RightSkewAuto:
                        #region
                        // Keeps the hover search off for the rest of the drag, in case the frozen
                        // flag was not already set.
                        bAutoDelectMove = true;
                        // The shape edited depends on what the search found. Each branch repeats
                        // the edits of the matching manual tool on the same stored object.
                        switch (autoDelectType)
                        {
                            // Same arc edits as the manual Arc tool above, applied to the
                            // meArcPoint the search produced.
                            case ArceType.Arc:
                                switch (mouseCursor)
                                {
                                    case 1:   //rotate
                                        {
                                            #region Msg
                                            PointF midPt = new PointF(meArcPoint.Rect1.X + meArcPoint.Rect1.Width / 2,
                                             meArcPoint.Rect1.Y + meArcPoint.Rect1.Height / 2);

                                            // Refits the curvature through the mouse and its
                                            // mirror across the arc's bisector, as in the manual
                                            // Arc case.
                                            if (arceNo == 1 || arceNo == 2) // the opening
                                            {
                                                float radius = meArcPoint.Rect1.Width < meArcPoint.Rect2.Width ?
                                                    meArcPoint.Rect1.Width / 2 : meArcPoint.Rect2.Width / 2;
                                                PointF pt2 = new PointF(midPt.X + radius, midPt.Y);
                                                pt2 = VectorRotate(midPt, pt2, (float)(-(meArcPoint.StartAngle + meArcPoint.SweepAngle / 2) / 180 * Math.PI));
                                                PointF _temp = ProjectPointOnLine(mousePoint, pt2, midPt);
                                                PointF _temp2 = new PointF(mousePoint.X - _temp.X, mousePoint.Y - _temp.Y);
                                                //先求出鼠标点到线的距离能半径
                                                //再获取该线与边界的两个交点
                                                PointF[] pt3 = { new PointF(_temp.X - _temp2.X, _temp.Y - _temp2.Y), pt2, mousePoint };
                                                PointF centerPt;
                                                float radi;
                                                // If no circle fits, the found arc keeps its
                                                // previous geometry.
                                                if (MorePointToSpoint(pt3, out centerPt, out radi))
                                                {
                                                    PointF v1 = new PointF(_temp.X - _temp2.X - centerPt.X, _temp.Y - _temp2.Y - centerPt.Y);
                                                    PointF v2 = new PointF(pt2.X - centerPt.X, pt2.Y - centerPt.Y);
                                                    PointF v3 = new PointF(mousePoint.X - centerPt.X, mousePoint.Y - centerPt.Y);
                                                    float angle1 = (float)(Math.Atan2(v1.Y, v1.X) * 180 / Math.PI);
                                                    float angle2 = (float)(Math.Atan2(v2.Y, v2.X) * 180 / Math.PI);
                                                    float angle3 = (float)(Math.Atan2(v3.Y, v3.X) * 180 / Math.PI);
                                                    angle1 = angle1 > 0 ? angle1 : angle1 + 360;
                                                    angle2 = angle2 > 0 ? angle2 : angle2 + 360;
                                                    angle3 = angle3 > 0 ? angle3 : angle3 + 360;

                                                    float rad1 = 0; float rad2 = 0;
                                                    // Decides whether the arc runs directly between the
                                                    // end angles or wraps through 0/360, depending on
                                                    // where the middle point's angle falls.
                                                    if (angle2 > angle1 && angle2 < angle3 || angle2 < angle1 && angle2 > angle3)
                                                    {
                                                        rad1 = Math.Min(angle1, angle3);
                                                        rad2 = Math.Abs(angle1 - angle3);
                                                    }
                                                    else
                                                    {
                                                        if (angle1 < angle3)
                                                        {
                                                            rad1 = angle3;
                                                            rad2 = 360 + angle1 - angle3;
                                                        }
                                                        else
                                                        {
                                                            rad1 = angle1;
                                                            rad2 = 360 + angle3 - angle1;
                                                        }
                                                    }
                                                    // Rebuilds both rings around the new centre while
                                                    // keeping their thickness and which of them is
                                                    // inner.
                                                    float radiis = Math.Abs(meArcPoint.Rect1.Width - meArcPoint.Rect2.Width) / 2;
                                                    if (meArcPoint.Rect1.Width < meArcPoint.Rect2.Width)
                                                    {
                                                        meArcPoint.Rect1 = new RectangleF(centerPt.X - radi, centerPt.Y - radi, 2 * radi, 2 * radi);
                                                        meArcPoint.Rect2 = new RectangleF(centerPt.X - radi - radiis, centerPt.Y - radi - radiis, 2 * (radi + radiis), 2 * (radi + radiis));
                                                        meArcPoint.StartAngle = rad1;
                                                        meArcPoint.SweepAngle = rad2;
                                                    }
                                                    else
                                                    {
                                                        meArcPoint.Rect2 = new RectangleF(centerPt.X - radi, centerPt.Y - radi, 2 * radi, 2 * radi);
                                                        meArcPoint.Rect1 = new RectangleF(centerPt.X - radi - radiis, centerPt.Y - radi - radiis, 2 * (radi + radiis), 2 * (radi + radiis));
                                                        meArcPoint.StartAngle = rad1;
                                                        meArcPoint.SweepAngle = rad2;
                                                    }
                                                }
                                            }
                                            else if (arceNo == 3)
                                            {
                                                // Sets only the start angle, so the found arc turns
                                                // while keeping its sweep.
                                                float angle = (float)(Math.Atan2(mousePoint.Y - midPt.Y, mousePoint.X - midPt.X) * 180 / Math.PI);
                                                angle = angle < 0 ? 360 + angle : angle;
                                                angle = angle > 360 ? angle % 360 : angle;
                                                meArcPoint.StartAngle = angle;
                                            }
                                            else
                                            {
                                                // Turns the start angle relative to the previous
                                                // mouse position, as the manual Arc case does.
                                                float angle = (float)(Math.Atan2(lastMousePts[0].Y - midPt.Y, lastMousePts[0].X - midPt.X) * 180 / Math.PI);
                                                angle = angle < 0 ? angle + 360 : angle;
                                                angle = angle > 360 ? angle % 360 : angle;
                                                float angle2 = angle > meArcPoint.StartAngle ?
                                                    360 - (angle - meArcPoint.StartAngle) : meArcPoint.StartAngle - angle;
                                                PointF mouseChanged = VectorRotate(midPt, mousePoint, (float)-(angle2 * Math.PI / 180));
                                                angle = (float)(Math.Atan2(mouseChanged.Y - midPt.Y, mouseChanged.X - midPt.X) * 180 / Math.PI);
                                                angle = angle < 0 ? 360 + angle : angle;
                                                angle = angle > 360 ? angle % 360 : angle;
                                                meArcPoint.StartAngle = angle;
                                            }
                                            #endregion
                                        }
                                        break;
                                    case 2: //move
                                        {
                                            #region Msg
                                            // Translates both rings of the found arc by the step
                                            // since the previous event.
                                            float offsetX = mousePoint.X - lastMousePts[0].X;
                                            float offsetY = mousePoint.Y - lastMousePts[0].Y;

                                            RectangleF temp = meArcPoint.Rect1;
                                            RectangleF temp2 = meArcPoint.Rect2;

                                            temp.X += offsetX; temp.Y += offsetY;
                                            temp2.X += offsetX; temp2.Y += offsetY;
                                            meArcPoint.Rect1 = temp;
                                            meArcPoint.Rect2 = temp2;

                                            #endregion
                                        }
                                        break;
                                    case 3: //resize
                                    case 4:
                                    case 5:
                                    case 6:
                                        {
                                            #region Msg
                                            // Resizes one ring of the found arc around the Rect1
                                            // centre. arceNo 5 picks Rect1 and arceNo 6 picks
                                            // Rect2.
                                            PointF midPt = new PointF(meArcPoint.Rect1.X + meArcPoint.Rect1.Width / 2,
                                                meArcPoint.Rect1.Y + meArcPoint.Rect1.Height / 2);
                                            float distanceMouse = (float)Math.Sqrt((midPt.X - mousePoint.X) * (midPt.X - mousePoint.X) +
                                                (midPt.Y - mousePoint.Y) * (midPt.Y - mousePoint.Y));
                                            RectangleF temp = new RectangleF(midPt.X - distanceMouse, midPt.Y - distanceMouse, 2 * distanceMouse, 2 * distanceMouse);

                                            if (arceNo == 5)
                                            {
                                                meArcPoint.Rect1 = temp;
                                            }
                                            if (arceNo == 6)
                                            {
                                                meArcPoint.Rect2 = temp;
                                            }
                                            #endregion
                                        }
                                        break;
                                }
                                mouseChangedSender = meArcPoint;
                                bMouseChanged = true;
                                break;
                            // A found circle supports moving with handle 2 and ring resizing with
                            // handles 3 to 6.
                            case ArceType.Circle:
                                switch (mouseCursor)
                                {
                                    case 2: //move center
                                        {
                                            #region Msg
                                            // Both rings shift together so the found circle stays
                                            // concentric.
                                            float offsetX = mousePoint.X - lastMousePts[0].X;
                                            float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                            RectangleF temp = meCirclePoint.Rect1;
                                            RectangleF temp2 = meCirclePoint.Rect2;
                                            //center
                                            temp.X += offsetX; temp.Y += offsetY;
                                            temp2.X += offsetX; temp2.Y += offsetY;
                                            meCirclePoint.Rect1 = temp;
                                            meCirclePoint.Rect2 = temp2;
                                            #endregion
                                        }
                                        break;
                                    case 3: //resize
                                    case 4:
                                    case 5:
                                    case 6:
                                        {
                                            #region Msg
                                            // The radius becomes the mouse's distance from the
                                            // centre. arceNo 1 selects Rect1 and any other value
                                            // Rect2.
                                            PointF midPt = new PointF(meCirclePoint.Rect1.X + meCirclePoint.Rect1.Width / 2,
                                                meCirclePoint.Rect1.Y + meCirclePoint.Rect1.Height / 2);
                                            float distanceMouse = (float)Math.Sqrt((midPt.X - mousePoint.X) * (midPt.X - mousePoint.X) +
                                                (midPt.Y - mousePoint.Y) * (midPt.Y - mousePoint.Y));
                                            RectangleF temp = new RectangleF(midPt.X - distanceMouse, midPt.Y - distanceMouse, 2 * distanceMouse, 2 * distanceMouse);

                                            if (arceNo == 1) meCirclePoint.Rect1 = temp;
                                            else meCirclePoint.Rect2 = temp;
                                            #endregion
                                        }
                                        break;
                                }
                                mouseChangedSender = meCirclePoint;
                                bMouseChanged = true;
                                break;
                            // A found line is edited as a four-corner box stored in meMultiPoint,
                            // with the same rotate, move and resize rules as the manual line
                            // tools.
                            case ArceType.Line:
                                switch (mouseCursor)
                                {
                                    case 1: //rotate
                                        {
                                            #region Msg
                                            // Rotates the box about the midpoint of the diagonal
                                            // from corner 0 to corner 2 by the angle swept since
                                            // the last event.
                                            PointF[] pt4 = meMultiPoint.Pts4;
                                            PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                            float angle1 = (float)Math.Atan2(lastMousePts[0].Y - rotateCenter.Y, lastMousePts[0].X - rotateCenter.X);
                                            float angle2 = (float)Math.Atan2(mousePoint.Y - rotateCenter.Y, mousePoint.X - rotateCenter.X);
                                            for (byte i = 0; i < 4; i++)
                                            {
                                                pt4[i] = VectorRotate(rotateCenter, pt4[i], angle1 - angle2);
                                            }
                                            #endregion
                                        }
                                        break;
                                    case 2: //move
                                        {
                                            #region Msg
                                            // Shifts every corner by the step since the previous
                                            // event.
                                            float offsetX = mousePoint.X - lastMousePts[0].X;
                                            float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                            PointF[] pt4 = meMultiPoint.Pts4;
                                            for (byte i = 0; i < 4; i++)
                                            {
                                                pt4[i].X += offsetX; pt4[i].Y += offsetY;
                                            }
                                            #endregion
                                        }
                                        break;

                                    case 3: //resize
                                    case 4:
                                    case 5:
                                    case 6:
                                        {
                                            #region Msg
                                            // Resizes across one axis, keeping that axis fixed and
                                            // mirroring the mouse's perpendicular offset to the
                                            // opposite side.
                                            PointF[] pt4 = meMultiPoint.Pts4;
                                            PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                            // arceNo 5 or 7 stretch across the axis through the
                                            // midpoints of sides 0-3 and 1-2.
                                            if (arceNo == 5 || arceNo == 7) //左右
                                            {
                                                PointF _midPt2 = new PointF((pt4[0].X + pt4[3].X) / 2, (pt4[0].Y + pt4[3].Y) / 2);
                                                PointF _midPt4 = new PointF((pt4[1].X + pt4[2].X) / 2, (pt4[1].Y + pt4[2].Y) / 2);
                                                PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt2, _midPt4);
                                                PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                                if (arceNo == 5)//left move
                                                {
                                                    pt4[0] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                                    pt4[1] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);

                                                    pt4[3] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                                    pt4[2] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);
                                                }
                                                else  //right move
                                                {
                                                    pt4[0] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                                    pt4[1] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);

                                                    pt4[2] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);
                                                    pt4[3] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                                }
                                            }
                                            else //上下
                                            {
                                                // Other codes stretch across the axis through the
                                                // midpoints of sides 0-1 and 3-2. arceNo 6 moves
                                                // corners 1 and 2 toward the mouse.
                                                PointF _midPt1 = new PointF((pt4[0].X + pt4[1].X) / 2, (pt4[0].Y + pt4[1].Y) / 2);
                                                PointF _midPt3 = new PointF((pt4[3].X + pt4[2].X) / 2, (pt4[3].Y + pt4[2].Y) / 2);
                                                PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt1, _midPt3);
                                                PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                                if (arceNo == 6) //up
                                                {
                                                    pt4[1] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                                    pt4[2] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                                    pt4[0] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                                    pt4[3] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                                }
                                                else //down
                                                {
                                                    pt4[0] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                                    pt4[3] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                                    pt4[1] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                                    pt4[2] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                                }
                                            }
                                            #endregion
                                        }
                                        break;
                                }
                                mouseChangedSender = meMultiPoint;
                                bMouseChanged = true;
                                break;
                        }
                        #endregion
                        break;
                    case DelectType.RectSearch:
                        {
                            #region Msg
                            // The rectangular search area uses arceNo (1 to 8) rather than
                            // mouseCursor to pick the corner. mouseCursor only has to be non-zero
                            // to get here.
                            if (bCreatElement) break;
                            // Step since the previous event, applied to the dragged corner. The
                            // opposite corner stays put because position and size change by
                            // opposite amounts.
                            float offsetX = mousePoint.X - lastMousePts[0].X;
                            float offsetY = mousePoint.Y - lastMousePts[0].Y;
                            RectangleF _nowRect = meRectSearch.RectSearchArce;//内
                            RectangleF _nowRect2 = meRectSearch.RectSearchArce2;//外
                            switch (arceNo)
                            {
                                // Top-left corner. Example: (100,100,80,60) with step (5,-3)
                                // becomes (105,97,75,63), and the bottom-right stays at (180,160).
                                case 1: _nowRect.X += offsetX; _nowRect.Y += offsetY; _nowRect.Width -= offsetX; _nowRect.Height -= offsetY; break;
                                // Top-right corner: Y moves with the step, width grows by the x
                                // step, height shrinks by the y step.
                                case 2: _nowRect.Y += offsetY; _nowRect.Width += offsetX; _nowRect.Height -= offsetY; break;
                                // Bottom-right corner: only width and height change.
                                case 3: _nowRect.Width += offsetX; _nowRect.Height += offsetY; break;
                                // Bottom-left corner: X moves, width shrinks by the x step, height
                                // grows by the y step.
                                case 4: _nowRect.X += offsetX; _nowRect.Width -= offsetX; _nowRect.Height += offsetY; break;

                                // Codes 5 to 8 apply the same four corner rules to the second
                                // rectangle.
                                case 5: _nowRect2.X += offsetX; _nowRect2.Y += offsetY; _nowRect2.Width -= offsetX; _nowRect2.Height -= offsetY; break;
                                case 6: _nowRect2.Y += offsetY; _nowRect2.Width += offsetX; _nowRect2.Height -= offsetY; break;
                                case 7: _nowRect2.Width += offsetX; _nowRect2.Height += offsetY; break;
                                case 8: _nowRect2.X += offsetX; _nowRect2.Width -= offsetX; _nowRect2.Height += offsetY; break;
                            }
                            // Neither rectangle may be smaller than 50 units on a side. Only the
                            // size is clamped, so a top-left drag past the limit still shifts X.
                            // Width 52 with x step 5 gives X+5 and width 50, moving the right edge
                            // by 3.
                            if (_nowRect.Width < 50) _nowRect.Width = 50;
                            if (_nowRect.Height < 50) _nowRect.Height = 50;
                            if (_nowRect2.Width < 50) _nowRect2.Width = 50;
                            if (_nowRect2.Height < 50) _nowRect2.Height = 50;

                            // Written back through the properties, because RectangleF is a struct
                            // and the local copies were the ones edited.
                            meRectSearch.RectSearchArce = _nowRect;
                            meRectSearch.RectSearchArce2 = _nowRect2;

                            mouseChangedSender = meRectSearch;
                            bMouseChanged = true;
                            #endregion
                        }
                        break;
                    case DelectType.CircleSearch:
                        {
                            #region Msg
                            // The circular search area is skipped while being created. Handle 2
                            // moves its centre, and handles 3 to 6 set a radius.
                            if (bCreatElement) break;
                            float offsetX = mousePoint.X - lastMousePts[0].X;
                            float offsetY = mousePoint.Y - lastMousePts[0].Y;
                            PointF _center = meCircleSearch.Center;
                            float _radius1 = meCircleSearch.Radius1;
                            float _radius2 = meCircleSearch.Radius2;
                            switch (mouseCursor)
                            {
                                // The centre moves by the step since the previous event and is
                                // written back at once.
                                case 2: _center.X += offsetX; _center.Y += offsetY; meCircleSearch.Center = _center; break;
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                    // Distance from the centre to the mouse, used directly as the
                                    // new radius. Centre (0,0) and mouse (6,8) give 10.
                                    float _mouseDistance = (float)Math.Sqrt((_center.X - mousePoint.X) * (_center.X - mousePoint.X) + (_center.Y - mousePoint.Y) * (_center.Y - mousePoint.Y));
                                    // arceNo 1 sets Radius1 and any other code sets Radius2. The
                                    // other radius is not touched.
                                    if (arceNo == 1) meCircleSearch.Radius1 = _mouseDistance;
                                    else meCircleSearch.Radius2 = _mouseDistance;
                                    break;
                            }
                            mouseChangedSender = meCircleSearch;
                            bMouseChanged = true;
                            #endregion
                        }
                        break;
                    case DelectType.LongHole:
                        {
                            #region msg
                            // Long-hole edits are skipped during creation. Otherwise handle 2
                            // moves it, handle 1 drags an end, and handles 3 to 6 set Axial2 or
                            // Axial3 from the mouse distance.
                            if (bCreatElement) break;
                            float offsetX = mousePoint.X - lastMousePts[0].X;
                            float offsetY = mousePoint.Y - lastMousePts[0].Y;
                            PointF _middle = meLongHolePoint.MidPoint;
                            float _length1 = meLongHolePoint.Axial1;
                            float _length2 = meLongHolePoint.Axial2;
                            float _length3 = meLongHolePoint.Axial3;
                            // Distance from the current midpoint to the mouse, used by the Axial2
                            // and Axial3 resize codes. The end-drag cases recompute it from the
                            // fixed end.
                            float _mouseDistance = (float)Math.Sqrt((mousePoint.X - _middle.X) * (mousePoint.X - _middle.X) + (mousePoint.Y - _middle.Y) * (mousePoint.Y - _middle.Y));
                            switch (mouseCursor)
                            {
                                case 2:
                                    // The midpoint moves by the step since the previous event.
                                    // Lengths and angle stay as they are.
                                    _middle.X += offsetX;
                                    _middle.Y += offsetY;
                                    meLongHolePoint.MidPoint = _middle;
                                    break;
                                case 1:
                                    switch (arceNo)
                                    {
                                        // arceNo 2 keeps the left end fixed and moves the other
                                        // end to the mouse. Length, midpoint and angle are then
                                        // all derived from those two ends.
                                        case 2:
                                            {
                                                // The left end lies half of Axial1 from the
                                                // midpoint. It is first placed on the horizontal and
                                                // then turned by -Angle, converted to radians, to
                                                // match the stored orientation.
                                                PointF _left = new PointF(_middle.X - _length1 / 2, _middle.Y);
                                                _left = VectorRotate(_middle, _left, (float)(-meLongHolePoint.Angle * Math.PI / 180));
                                                _mouseDistance = (float)Math.Sqrt((mousePoint.X - _left.X) * (mousePoint.X - _left.X) + (mousePoint.Y - _left.Y) * (mousePoint.Y - _left.Y));
                                                // Example: midpoint (50,50), Axial1 20 and Angle 0
                                                // put the left end at (40,50). The mouse at (70,50)
                                                // gives Axial1 30, midpoint (55,50) and angle 0.
                                                meLongHolePoint.Axial1 = _mouseDistance;
                                                meLongHolePoint.MidPoint = new PointF((_left.X + mousePoint.X) / 2, (_left.Y + mousePoint.Y) / 2);
                                                meLongHolePoint.Angle = (float)(Math.Atan2((mousePoint.Y - _left.Y), (mousePoint.X - _left.X)) * 180 / Math.PI);
                                                break;
                                            }

                                        // arceNo 3 keeps the right end fixed and moves the other
                                        // end to the mouse.
                                        case 3:
                                            {
                                                PointF _right = new PointF(_middle.X + _length1 / 2, _middle.Y);
                                                _right = VectorRotate(_middle, _right, (float)(-meLongHolePoint.Angle * Math.PI / 180));
                                                _mouseDistance = (float)Math.Sqrt((_right.X - mousePoint.X) * (_right.X - mousePoint.X) + (_right.Y - mousePoint.Y) * (_right.Y - mousePoint.Y));
                                                meLongHolePoint.Axial1 = _mouseDistance;
                                                meLongHolePoint.MidPoint = new PointF((_right.X + mousePoint.X) / 2, (_right.Y + mousePoint.Y) / 2);
                                                // The angle is measured from the mouse toward the
                                                // fixed right end, so the direction stays left to
                                                // right as in the arceNo 2 case.
                                                meLongHolePoint.Angle = (float)(Math.Atan2((_right.Y - mousePoint.Y), (_right.X - mousePoint.X)) * 180 / Math.PI);
                                                break;
                                            }
                                    }
                                    break;
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                    switch (arceNo)
                                    {
                                        // arceNo 4 sets Axial2 to twice the mouse's distance from
                                        // the midpoint. A distance of 7 gives 14.
                                        case 4:
                                            meLongHolePoint.Axial2 = (_mouseDistance) * 2;
                                            break;
                                        // arceNo 5 sets Axial3 the same way, twice the distance
                                        // from the midpoint. Other codes change nothing.
                                        case 5:
                                            meLongHolePoint.Axial3 = _mouseDistance * 2;
                                            break;
                                    }
                                    break;
                            }
                            mouseChangedSender = meLongHolePoint;
                            bMouseChanged = true;
                            #endregion
                        }
                        break;
                    case DelectType.SpaceDelect:
                        #region 间距检测工具
                        {
                            // The spacing tool shares the four-corner editing rules of the line
                            // tools and applies them to meSpaceDelect.Pts4.
                            if (bCreatElement) break;
                            switch (mouseCursor)
                            {
                                case 1: //rotate
                                    {
                                        #region Msg
                                        // Rotates the corners about the centre of the diagonal
                                        // from corner 0 to corner 2 by the angle the mouse swept
                                        // since the previous event.
                                        PointF[] pt4 = meSpaceDelect.Pts4;
                                        PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                        float angle1 = (float)Math.Atan2(lastMousePts[0].Y - rotateCenter.Y, lastMousePts[0].X - rotateCenter.X);
                                        float angle2 = (float)Math.Atan2(mousePoint.Y - rotateCenter.Y, mousePoint.X - rotateCenter.X);
                                        for (byte i = 0; i < 4; i++)
                                        {
                                            pt4[i] = VectorRotate(rotateCenter, pt4[i], angle1 - angle2);
                                        }
                                        #endregion
                                    }
                                    break;
                                case 2: //move
                                    {
                                        #region Msg
                                        // Shifts all four corners by the step since the previous
                                        // event.
                                        float offsetX = mousePoint.X - lastMousePts[0].X;
                                        float offsetY = mousePoint.Y - lastMousePts[0].Y;
                                        PointF[] pt4 = meSpaceDelect.Pts4;
                                        for (byte i = 0; i < 4; i++)
                                        {
                                            pt4[i].X += offsetX; pt4[i].Y += offsetY;
                                        }
                                        #endregion
                                    }
                                    break;

                                case 3: //resize
                                case 4:
                                case 5:
                                case 6:
                                    {
                                        #region Msg
                                        // Resizes symmetrically across one axis. The mouse's
                                        // perpendicular offset from the axis goes to one pair of
                                        // corners and its negation to the other pair.
                                        PointF[] pt4 = meSpaceDelect.Pts4;
                                        PointF rotateCenter = new PointF((pt4[0].X + pt4[2].X) / 2, (pt4[0].Y + pt4[2].Y) / 2);
                                        // arceNo 5 or 7 use the axis through the midpoints of
                                        // sides 0-3 and 1-2. arceNo 5 moves corners 0 and 1 toward
                                        // the mouse, and 7 moves corners 2 and 3.
                                        if (arceNo == 5 || arceNo == 7) //左右
                                        {
                                            PointF _midPt2 = new PointF((pt4[0].X + pt4[3].X) / 2, (pt4[0].Y + pt4[3].Y) / 2);
                                            PointF _midPt4 = new PointF((pt4[1].X + pt4[2].X) / 2, (pt4[1].Y + pt4[2].Y) / 2);
                                            PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt2, _midPt4);
                                            PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                            if (arceNo == 5)//left move
                                            {
                                                pt4[0] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                                pt4[1] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);

                                                pt4[3] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                                pt4[2] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);
                                            }
                                            else  //right move
                                            {
                                                pt4[0] = new PointF(_midPt2.X - _offset.X, _midPt2.Y - _offset.Y);
                                                pt4[1] = new PointF(_midPt4.X - _offset.X, _midPt4.Y - _offset.Y);

                                                pt4[2] = new PointF(_midPt4.X + _offset.X, _midPt4.Y + _offset.Y);
                                                pt4[3] = new PointF(_midPt2.X + _offset.X, _midPt2.Y + _offset.Y);
                                            }
                                        }
                                        else //上下
                                        {
                                            // Other codes use the axis through the midpoints of
                                            // sides 0-1 and 3-2. arceNo 6 moves corners 1 and 2
                                            // toward the mouse, and other codes move 0 and 3.
                                            PointF _midPt1 = new PointF((pt4[0].X + pt4[1].X) / 2, (pt4[0].Y + pt4[1].Y) / 2);
                                            PointF _midPt3 = new PointF((pt4[3].X + pt4[2].X) / 2, (pt4[3].Y + pt4[2].Y) / 2);
                                            PointF _midPt = ProjectPointOnLine(new PointF(mousePoint.X, mousePoint.Y), _midPt1, _midPt3);
                                            PointF _offset = new PointF((mousePoint.X - _midPt.X), (mousePoint.Y - _midPt.Y));
                                            if (arceNo == 6) //up
                                            {
                                                pt4[1] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                                pt4[2] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                                pt4[0] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                                pt4[3] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                            }
                                            else //down
                                            {
                                                pt4[0] = new PointF(_midPt1.X + _offset.X, _midPt1.Y + _offset.Y);
                                                pt4[3] = new PointF(_midPt3.X + _offset.X, _midPt3.Y + _offset.Y);

                                                pt4[1] = new PointF(_midPt1.X - _offset.X, _midPt1.Y - _offset.Y);
                                                pt4[2] = new PointF(_midPt3.X - _offset.X, _midPt3.Y - _offset.Y);
                                            }
                                        }
                                        #endregion
                                    }
                                    break;
                            }
                            mouseChangedSender = meSpaceDelect;
                            bMouseChanged = true;
                        }
                        #endregion
                        break;
                }
                // The current point becomes the previous one. Each move, translate and rotate in
                // the next event therefore applies only the step since this event; without this
                // the offsets would build up and the shape would run ahead of the mouse.
                lastMousePts.Clear();
                lastMousePts.Add(mousePoint);
            }
        }
    }
}
