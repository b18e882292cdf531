/*
 * Records drawing shapes (lines, and filled or outlined rectangles and ellipses) with their
 * geometry and color, and keeps a running vertex total so the shapes can be split across several
 * CanvDraw parts. Each CLShape is built from the list's current total plus its own vertex count;
 * addShape then appends it and raises the total by the same amount, so a shape's vtNum_Cumulative
 * equals the list total just after it was added. A shape's part number and the number of parts
 * needed both come from dividing these cumulative counts by Settings.CCanvDrawPart_VTNum.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ProgrammingBlock
{
    /// <summary>
    /// 図形を描くのに使う座標を格納
    /// </summary>
    public class CLShape
    {
        public ENDrawShapeType type { get; private set; }
        public STPointD p1 { get; private set; }
        public STPointD p2 { get; private set; }
        public Color color { get; private set; }
        public double shapeWidth { get; private set; }
        public double shapeHeight { get; private set; }
        public double shapeAngle { get; private set; }
        public double lineWidth { get; private set; }
        /// <summary>
        /// Vertices of every shape up to and including this one; e.g. a line added to an empty list
        /// gets 4, and a rectangle added next gets 4 + 16 = 20.
        /// </summary>
        public int vtNum_Cumulative { get; private set; }

        public CLShape() { }
        //---------------------------------------------------
        public CLShape(CLListShape listShape, ENDrawShapeType type, STPointD p1, STPointD p2, Color color, double lineWidth)
        {
            this.type = type;
            this.p1 = p1;
            this.p2 = p2;
            this.color = color;
            this.lineWidth = lineWidth;
            // Reads the list total before addShape raises it, so a shape must be added to the list
            // that built it before any other shape is built from that list.
            this.vtNum_Cumulative = listShape.vtNum_Cumulative + getVertexNum(type);
        }
        /// <summary>
        /// Centered form for rectangles and ellipses: p1 holds the center, p2 keeps its default,
        /// and lineWidth defaults to 1.
        /// </summary>
        public CLShape(CLListShape listShape, ENDrawShapeType type, STPointD center, Color color, double shapeWidth, double shapeHeight, double shapeAngle, double lineWidth=1)
        {
            this.type = type;
            this.p1 = center;
            this.color = color;
            this.shapeWidth = shapeWidth;
            this.shapeHeight = shapeHeight;
            this.shapeAngle = shapeAngle;
            this.lineWidth = lineWidth;
            this.vtNum_Cumulative = listShape.vtNum_Cumulative + getVertexNum(type);
        }

        //---------------------------------------------------
        //1つの図形に必要な（正四）Quadの数からVertexの数に変換
        public static int getVertexNum(ENDrawShapeType type)
        {
            // Fixed vertex cost per shape type; the cumulative totals and part splitting are built
            // on these numbers.
            switch (type)
            {
                case ENDrawShapeType.line: return /*2 **/4;
                case ENDrawShapeType.rectangle: return /*4 **/16;
                case ENDrawShapeType.rectangleFill: return /*1 **/4;
                case ENDrawShapeType.ellipse: return /*16 **/120;
                case ENDrawShapeType.ellipseFill: return /*7 **/31;
                // Any other type adds no vertices and so never pushes a shape into a later part.
                default: return 0;
            }
        }
        //Canv全体で4000以上のvertexでCanv表示失敗。原因未解明
        //表示修正のためvertex数を調整

        /// <summary>
        /// データのある（CanvDrawのpartに割り当てる）場所
        /// </summary>
        /// <returns></returns>
        public int getCanvDrawPartNo()
        {
            // Uses the shape's own cumulative count, i.e. the position of its last vertex, to
            // choose the part.
            return CLListShape.getCanvDrawPartNo(vtNum_Cumulative);
        }
    }

    /// <summary>
    /// 図形を描くのに使う座標格納リスト
    /// </summary>
    public class CLListShape : System.Collections.Generic.List<CLShape>
    {
        /// <summary>
        /// Sum of getVertexNum over the shapes added through addShape.
        /// </summary>
        public int vtNum_Cumulative { get; private set; }

        //---------------------------------------------------
        public void clear()
        {
            // Resets the total together with the list; the inherited Clear alone would leave the
            // old total.
            vtNum_Cumulative = 0;
            Clear();
        }

        /// <summary>
        /// 新規四角追加
        /// </summary>
        /// <param name="shapeWidth">短辺</param>
        /// <param name="shapeHeight">長辺</param>
        /// <param name="shapeAngle">角度</param>
        public void addRectangle(
            bool flgFill, STPointD center, Color color, double shapeWidth, double shapeHeight, double shapeAngle, 
            double lineWidth)
        {
            // flgFill changes the vertex cost: 4 for rectangleFill against 16 for rectangle.
            ENDrawShapeType type;
            if (flgFill)
            {
                type = ENDrawShapeType.rectangleFill;
            }
            else
            {
                type = ENDrawShapeType.rectangle;
            }
            //追加
            CLShape shape = new CLShape(this, type, center, color, shapeWidth, shapeHeight, shapeAngle, lineWidth);
            addShape(shape);
        }

        /// <summary>
        /// 新規楕円追加
        /// </summary>
        /// <param name="shapeWidth">短辺</param>
        /// <param name="shapeHeight">長辺</param>
        /// <param name="shapeAngle">角度</param>
        public void addEllipse(
            bool flgFill, STPointD center, Color color, double shapeWidth, double shapeHeight, double shapeAngle,
            double lineWidth)
        {
            // Filled ellipses cost 31 vertices against 120 for outlines.
            ENDrawShapeType type;
            if (flgFill)
            {
                type = ENDrawShapeType.ellipseFill;
            }
            else
            {
                type = ENDrawShapeType.ellipse;
            }
            //追加
            CLShape shape = new CLShape(this, type, center, color, shapeWidth, shapeHeight, shapeAngle, lineWidth);
            addShape(shape);
        }

        public void addLine(STPointD from, STPointD to, Color color, double lineWidth)
        {
            CLShape shape = new CLShape(this, ENDrawShapeType.line, from, to, color, lineWidth);
            addShape(shape);
        }

        private void addShape(CLShape shape)
        {
            Add(shape);
            // Adds the same count the constructor used, so the list total and the shape's
            // cumulative count stay equal.
            vtNum_Cumulative += CLShape.getVertexNum(shape.type);
        }

        /// <summary>
        /// Canv描画で必要な（CanvDrawの）partの数を確認（4000個に１つ必要）
        /// </summary>
        /// <returns></returns>
        public int getCanvDrawPartNum()
        {
            // An empty list needs no parts; without this check, (0 - 1) / N is 0 in integer
            // division and one part would be reported.
            if (vtNum_Cumulative == 0)
            {
                return 0;
            }

            return getCanvDrawPartNo(vtNum_Cumulative) + 1;
        }

        /// <summary>
        /// データのある（CanvDrawのpartに割り当てる）場所
        /// </summary>
        /// <returns></returns>
        public static int getCanvDrawPartNo(int vtNum_Cumulative)
        {
            // Part index of the vertex at 1-based position vtNum_Cumulative: with part size N,
            // counts 1 to N give 0 and N+1 to 2N give 1; subtracting 1 keeps a count of exactly N
            // in part 0.
            return (vtNum_Cumulative - 1) / Settings.CCanvDrawPart_VTNum;
        }
    }
}
