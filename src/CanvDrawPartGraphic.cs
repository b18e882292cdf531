/*
 * Renders, as a UI mesh, the shapes from runMain whose part number equals this graphic's partNo.
 * redraw only flags the vertices dirty. When the canvas rebuilds the graphic, OnPopulateMesh walks
 * getListShapes in order and dispatches each matching shape by its type. Each shape's virtual
 * coordinates and widths are converted to local pixels through pnlDrawAreaMain before vertices are
 * added. Lines and outlines are built from CommonUnity.drawCommonLine segments, filled rectangles
 * from one quad, and filled ellipses from a triangle fan.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock {
	/// <summary>
	/// キャンバス描画部品グラフィック クラス
	/// </summary>
	public class CanvDrawPartGraphic : MaskableGraphic {
		/// <summary>
		/// 所属メイン画面への参照
		/// </summary>
		private CanvMain main;

		/// <summary>
		/// 部品No
		/// </summary>
		public int partNo { get; set; } = -1;

		/// <summary>
		/// Awakeイベント
		/// </summary>
		protected override void Awake() { 
			base.Awake();
			main = CanvMain.getCanvMain();
		}

		/// <summary>
		/// 開始イベント
		/// </summary>
		protected override void Start() {
			base.Start();
		}

		/// <summary>
		/// 更新イベント
		/// </summary>
		void Update() {
		}

		/// <summary>
		/// 再描画
		/// </summary>
		public void redraw() {
			// Only the vertex data is rebuilt; the material and layout of the graphic are not
			// marked for rebuild.
			SetVerticesDirty();
		}

		/// <summary>
		/// メッシュ生成イベント
		/// </summary>
		/// <param name="vh">vh</param>
		protected override void OnPopulateMesh(VertexHelper vh) {
			// The vertex buffer is cleared first, so a part that has not been assigned a number
			// draws nothing.
			vh.Clear();

			if (partNo == -1) {
				return;
			}

			if (main == null || main.runMain == null || main.pnlDrawAreaMain == null) {
				return;
			}

			//当パーツNoの図形を開始から終端へ描画する
			foreach (CLShape shape in main.runMain.getListShapes()) {
				if (shape.getCanvDrawPartNo() == partNo) {
					drawShape(vh, shape);
				}
			}

		}

		/// <summary>
		/// 図形の描画
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="shape">図形</param>
		private void drawShape(VertexHelper vh, CLShape shape) {
			// Shape types other than the five listed are skipped without drawing anything.
			switch (shape.type) {
			case ENDrawShapeType.line:
				drawShapeLine(vh, shape);
				break;
			case ENDrawShapeType.rectangle:
			case ENDrawShapeType.rectangleFill:
				drawShapeRect(vh, shape);
				break;
			case ENDrawShapeType.ellipse:
			case ENDrawShapeType.ellipseFill:
				drawShapeEllipse(vh, shape);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// 線分の描画
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="shape">図形</param>
		private void drawShapeLine(VertexHelper vh, CLShape shape) {
			//元の幅がメモリ単位で設定されているので、画面ピクセルに変換してから描画
			Vector2 startPos = main.pnlDrawAreaMain.convDrawPos(shape.p1);
			Vector2 endPos = main.pnlDrawAreaMain.convDrawPos(shape.p2);
			float lineWidth = Mathf.Max(main.pnlDrawAreaMain.convDrawLen(shape.lineWidth), 1);		//線は最低でも1ピクセルは幅を持つ
			CommonUnity.drawCommonLine(vh, startPos, endPos, lineWidth, shape.color);
		}

		/// <summary>
		/// 矩形の描画
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="shape">図形</param>
		private void drawShapeRect(VertexHelper vh, CLShape shape) {
			//回転させたうえでの座標を求める
			STPointD p = shape.p1;
			// For a centre of (0,0), width 4, height 2 and angle 0, the corners are (-2,1), (2,1),
			// (2,-1) and (-2,-1), going round from the top-left. Each corner offset (x, y) becomes
			// (x·cos + y·sin, y·cos − x·sin), so at 90° the first corner (-2,1) moves to (1,2).
			double hw = shape.shapeWidth / 2.0;
			double hh = shape.shapeHeight / 2.0;
			double radian = shape.shapeAngle * System.Math.PI / 180.0;
			double sinTh = System.Math.Sin(radian);
			double cosTh = System.Math.Cos(radian);
			double hwsinTh = hw * sinTh;
			double hhsinTh = hh * sinTh;
			double hwcosTh = hw * cosTh;
			double hhcosTh = hh * cosTh;
			STPointD[] svPoint = new STPointD[4];
			svPoint[0] = new STPointD(p.X - hwcosTh + hhsinTh, p.Y + hwsinTh + hhcosTh);
			svPoint[1] = new STPointD(p.X + hwcosTh + hhsinTh, p.Y - hwsinTh + hhcosTh);
			svPoint[2] = new STPointD(p.X + hwcosTh - hhsinTh, p.Y - hwsinTh - hhcosTh);
			svPoint[3] = new STPointD(p.X - hwcosTh - hhsinTh, p.Y + hwsinTh - hhcosTh);

			//画面上の座標を求める
			Vector2[] v = new Vector2[4];
			// The conversion happens after the rotation, so the rotation is done in virtual units.
			for (int i = 0; i < 4; i++) {
				v[i] = main.pnlDrawAreaMain.convDrawPos(svPoint[i]);
			}

			// The outline gets the width in virtual units, and drawShapeRectLines converts it to
			// pixels.
			if (shape.type == ENDrawShapeType.rectangle) {
				drawShapeRectLines(vh, v, shape.lineWidth, shape.color);
			} else {
				drawShapeRectFill(vh, v, shape.color);
			}
		}

		/// <summary>
		/// 矩形描画(枠線)
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="v">テーブル</param>
		/// <param name="lineWidth">線幅</param>
		/// <param name="color">色</param>
		public void drawShapeRectLines(VertexHelper vh, Vector2[] v, double lineWidth, Color color) {
			float width = Mathf.Max(main.pnlDrawAreaMain.convDrawLen(lineWidth), 1);		//線は最低でも1ピクセルは幅を持つ
			CommonUnity.drawCommonLine(vh, v[0], v[1], width, color);
			CommonUnity.drawCommonLine(vh, v[1], v[2], width, color);
			CommonUnity.drawCommonLine(vh, v[2], v[3], width, color);
			CommonUnity.drawCommonLine(vh, v[3], v[0], width, color);
		}

		/// <summary>
		/// 矩形描画(内側あり)
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="v">テーブル</param>
		/// <param name="color">色</param>
		public static void drawShapeRectFill(VertexHelper vh, Vector2[] v, Color color) {
			// The four corners must be in perimeter order, as drawShapeRect produces them, so that
			// the quad's two triangles cover the rectangle instead of crossing each other.
			UIVertex[] vertex = { UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert };
			vertex[0].color = color;
			vertex[1].color = color;
			vertex[2].color = color;
			vertex[3].color = color;
			vertex[0].position = v[0];
			vertex[1].position = v[1];
			vertex[2].position = v[2];
			vertex[3].position = v[3];
			vh.AddUIVertexQuad(vertex);
		}

		/// <summary>
		/// 楕円の描画
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="shape">図形</param>
		private void drawShapeEllipse(VertexHelper vh, CLShape shape) {
			//回転させたうえでの座標を求める
			STPointD p = shape.p1;
			double hw = shape.shapeWidth / 2.0;
			double hh = shape.shapeHeight / 2.0;
			double th = shape.shapeAngle * System.Math.PI / 180.0;

			// This is the angle between neighbouring samples: one full turn divided into
			// CCanvDrawPart_EllipseNum equal steps.
			const double diff = 2.0 * System.Math.PI / Settings.CCanvDrawPart_EllipseNum;	//弧度の間隔

			//円周を30分割した地点の位置を求める
			STPointD[] svPoint = new STPointD[Settings.CCanvDrawPart_EllipseNum];
			for (int i = 0; i < Settings.CCanvDrawPart_EllipseNum; i++) {
				// Sample i is (hw·sin, hh·cos) of its angle, so sample 0 is the top of the
				// unrotated ellipse at (0, hh), and the samples proceed toward +x.
				double radian = diff * i;
				double dx = hw * System.Math.Sin(radian);
				double dy = hh * System.Math.Cos(radian);
				svPoint[i] = new STPointD(dx, dy);
			}

			//回転行列を演算する
			double sinth = System.Math.Sin(th);
			double costh = System.Math.Cos(th);

			//回転させたうえでの座標を求める
			Vector2[] v = new Vector2[Settings.CCanvDrawPart_EllipseNum];
			for (int i = 0; i < Settings.CCanvDrawPart_EllipseNum; i++) {
				double dxs = svPoint[i].X * sinth;
				double dys = svPoint[i].Y * sinth;
				double dxc = svPoint[i].X * costh;
				double dyc = svPoint[i].Y * costh;
				// This applies the same rotation used for rectangles, followed by the conversion
				// to local pixels.
				STPointD point = new STPointD(p.X + dxc + dys, p.Y - dxs + dyc);
				v[i] = main.pnlDrawAreaMain.convDrawPos(point);
			}

			if (shape.type == ENDrawShapeType.ellipse) {
				drawShapeEllipseLines(vh, v, shape.lineWidth, shape.color);
			} else {
				Vector2 center = main.pnlDrawAreaMain.convDrawPos(p); 
				drawShapeEllipseFill(vh, v, center, shape.color);
			}
		}

		/// <summary>
		/// 楕円描画(枠線)
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="v">テーブル</param>
		/// <param name="lineWidth">線幅</param>
		/// <param name="color">色</param>
		public void drawShapeEllipseLines(VertexHelper vh, Vector2[] v, double lineWidth, Color color) {
			float width = Mathf.Max(main.pnlDrawAreaMain.convDrawLen(lineWidth), 1);		//線は最低でも1ピクセルは幅を持つ
			// The last sample connects back to the first to close the outline.
			for (int i = 0; i < Settings.CCanvDrawPart_EllipseNum; i++) {
				if (i == Settings.CCanvDrawPart_EllipseNum - 1) {
					CommonUnity.drawCommonLine(vh, v[i], v[0], width, color);
				} else {
					CommonUnity.drawCommonLine(vh, v[i], v[i + 1], width, color);
				}
			}
		}

		/// <summary>
		/// 楕円描画(内側あり)
		/// </summary>
		/// <param name="vh">vh</param>
		/// <param name="v">テーブル</param>
		/// <param name="center">中心位置</param>
		/// <param name="color">色</param>
		public void drawShapeEllipseFill(VertexHelper vh, Vector2[] v, Vector2 center, Color color) {
			UIVertex verCenter = UIVertex.simpleVert;
			verCenter.color = color;
			verCenter.position = center;
			// The centre vertex's index is recorded before it is added, so every triangle can
			// refer to it. Each segment adds two new vertices instead of sharing them, so the fill
			// adds 1 + 2 × CCanvDrawPart_EllipseNum vertices.
			int pNo = vh.currentVertCount;
			vh.AddVert(verCenter);
			for (int i = 0; i < Settings.CCanvDrawPart_EllipseNum; i++) {
				UIVertex[] vertex = { UIVertex.simpleVert, UIVertex.simpleVert };
				vertex[0].color = color;
				vertex[1].color = color;
				if (i == Settings.CCanvDrawPart_EllipseNum - 1) {
					vertex[0].position = v[i];
					vertex[1].position = v[0];
				} else {
					vertex[0].position = v[i];
					vertex[1].position = v[i + 1];
				}

				int p1 = vh.currentVertCount;
				vh.AddVert(vertex[0]);
				vh.AddVert(vertex[1]);
				// Each triangle joins the centre, sample i and the next sample, forming a fan
				// around the centre.
				vh.AddTriangle(pNo, p1, p1 + 1);
			}
		}
	}
}
