/*
 * Draws the background grid of the drawing area and its axis value labels as a UI graphic. redraw
 * works out which grid values fall inside the visible area, stores them in listAxisValueX and
 * listAxisValueY, and creates one label per value. When the canvas rebuilds the graphic,
 * OnPopulateMesh calls drawMesh, which draws one line per stored value. Both steps stop early when
 * pnlDrawAreaMain.flgDrawMesh is off. Positions are converted between virtual values and local
 * pixels by pnlDrawAreaMain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock {
	/// <summary>
	/// キャンバス描画格子グラフィック クラス
	/// </summary>
	public class CanvDrawMeshGraphic : MaskableGraphic {
		/// <summary>
		/// 所属メイン画面への参照
		/// </summary>
		private CanvMain main;

		/// <summary>軸値テキスト</summary>
		private List<Text> listTxtAxisValue;

		/// <summary>描画サイズ</summary>
		private Vector2 canvDrawMeshSize;

		/// <summary>x座標値</summary>
		private List<double> listAxisValueX;

		/// <summary>y座標値</summary>
		private List<double> listAxisValueY;

		/// <summary>
		/// Awakeイベント
		/// </summary>
		protected override void Awake() {
			base.Awake();
			main = CanvMain.getCanvMain();
			listTxtAxisValue = new List<Text>();
			listAxisValueX = new List<double>();
			listAxisValueY = new List<double>();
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
			// Labels from the previous layout are removed first, so repeated redraws do not pile
			// up duplicates.
			clearAllText();

			// Marking the graphic dirty asks the canvas to rebuild the mesh. If the mesh flag is
			// off, that rebuild only clears the mesh.
			SetAllDirty();

			if (!main.pnlDrawAreaMain.flgDrawMesh) {
				return;
			}

			listAxisValueX.Clear();
			listAxisValueY.Clear();
			canvDrawMeshSize = GetComponent<RectTransform>().rect.size;
			double meshSizeVirtual = main.pnlDrawAreaMain.getMeshSizeVirtual();
			main.pnlDrawAreaMain.convDrawLen(meshSizeVirtual);

			// The visible rectangle is widened by 10 pixels on each side, so grid values just past
			// an edge still get lines and labels.
			Vector2 canvLeftButtom = new Vector2(-canvDrawMeshSize.x / 2.0f - 10.0f, -canvDrawMeshSize.y / 2.0f - 10.0f);
			Vector2 canvRightTop = new Vector2(canvDrawMeshSize.x / 2.0f + 10.0f, canvDrawMeshSize.y / 2.0f + 10.0f);
			STPointD buttonLeft = main.pnlDrawAreaMain.convDrawPosReverse(canvLeftButtom);
			STPointD topRight = main.pnlDrawAreaMain.convDrawPosReverse(canvRightTop);

			// Starting one step below the rounded left index keeps the first line left of the
			// visible edge. For example, with a step of 10 and a left edge of -37,
			// Convert.ToInt32(-3.7) gives -4, so the values run -50, -40 and so on up to the last
			// value below topRight.X.
			for (int pointX = System.Convert.ToInt32(buttonLeft.X / meshSizeVirtual) - 1; pointX * meshSizeVirtual < topRight.X; pointX++) {
				double axisValue = pointX * meshSizeVirtual;
				createTxtAxisValue(ENAxisValueXY.x, axisValue);
				listAxisValueX.Add(axisValue);
			}

			// The vertical range uses the same stepping, from the bottom edge to the top.
			for (int pointY = System.Convert.ToInt32(buttonLeft.Y / meshSizeVirtual) - 1; pointY * meshSizeVirtual < topRight.Y; pointY++) {
				double axisValue = pointY * meshSizeVirtual;
				createTxtAxisValue(ENAxisValueXY.y, axisValue);
				listAxisValueY.Add(axisValue);
			}

		}

		/// <summary>
		/// テキスト全消去
		/// </summary>
		private void clearAllText() {
			// Every Text under this object is destroyed, not only the ones in listTxtAxisValue.
			foreach (Text txtAxisValue in gameObject.GetComponentsInChildren<Text>()) {
				Destroy(txtAxisValue.gameObject);
			}
			listTxtAxisValue.Clear();
		}

		/// <summary>
		/// メッシュ生成イベント
		/// </summary>
		/// <param name="vh">vh</param>
		protected override void OnPopulateMesh(VertexHelper vh) {
			drawMesh(vh);
		}

		/// <summary>
		/// 軸値テキスト生成
		/// </summary>
		/// <param name="axisValueXY">軸</param>
		/// <param name="value">軸値</param>
		/// <returns>生成したテキスト</returns>
		private Text createTxtAxisValue(ENAxisValueXY axisValueXY, double value) {
			Text txtAxisValue = CommonUnity.createPrefab("TxtAxisValue", transform, null).GetComponent<Text>();
			txtAxisValue.text = value.ToString();
			RectTransform rtTxtAxisValue = txtAxisValue.GetComponent<RectTransform>();
			listTxtAxisValue.Add(txtAxisValue);

			// X labels sit along the top edge, just left of their vertical line, with the pivot at
			// the label's top-right corner. Y labels sit along the right edge, just above their
			// horizontal line, with the pivot at the bottom-right corner.
			if (axisValueXY == ENAxisValueXY.x) {
				Vector2 decidePos = main.pnlDrawAreaMain.convDrawPos(new STPointD(value, 0.0));
				decidePos.x = decidePos.x - 1.0f;
				decidePos.y = canvDrawMeshSize.y / 2.0f - 1.0f;
				rtTxtAxisValue.pivot = new Vector2(1.0f, 1.0f);
				rtTxtAxisValue.localPosition = decidePos;
				txtAxisValue.alignment = TextAnchor.MiddleRight;
			} else {
				Vector2 decidePos = main.pnlDrawAreaMain.convDrawPos(new STPointD(0.0, value));
				decidePos.x = canvDrawMeshSize.x / 2.0f - 1.0f;
				decidePos.y = decidePos.y + 1.0f;
				rtTxtAxisValue.pivot = new Vector2(1.0f, 0.0f);
				rtTxtAxisValue.localPosition = decidePos;
				txtAxisValue.alignment = TextAnchor.MiddleRight;
			}

			// The label height is 4% of the grid's height, for example 10 pixels for an area 250
			// pixels tall.
			CommonUnity.setRTFHeight(rtTxtAxisValue, canvDrawMeshSize.y * 0.04f);

			return txtAxisValue;
		}

		/// <summary>
		/// メッシュ描画
		/// </summary>
		/// <param name="vh">vh</param>
		public void drawMesh(VertexHelper vh) {
			// Because the mesh is cleared first, returning early below leaves an empty mesh rather
			// than the previous grid.
			vh.Clear();

			if (main == null || main.pnlDrawAreaMain == null) {
				return;
			}
			if (!main.pnlDrawAreaMain.flgDrawMesh) {
				return;
			}

			// The axis at zero is black and the other grid lines are light grey.
			Color32 colorAxis = new Color32(0, 0, 0, 255);
			Color32 colorGrid = new Color32(211, 211, 211, 255);

			// Each X value becomes a vertical line spanning the full height at that value's
			// converted x position. The Y loop builds horizontal lines the same way.
			foreach (double axisValueX in listAxisValueX) {
				STPointD bottomPos = new STPointD(axisValueX, 0.0);
				Vector2 decidedPos = main.pnlDrawAreaMain.convDrawPos(bottomPos);
				Vector2 startPos = new Vector2(decidedPos.x, -canvDrawMeshSize.y / 2.0f);
				Vector2 endPos = new Vector2(decidedPos.x, canvDrawMeshSize.y / 2.0f);

				CommonUnity.drawCommonLine(vh, startPos, endPos, axisValueX == 0.0 ? 1.0f : 1.0f, axisValueX == 0.0 ? colorAxis : colorGrid);
			}

			foreach (double axisValueY in listAxisValueY) {
				STPointD bottomPos = new STPointD(0.0, axisValueY);
				Vector2 decidedPos = main.pnlDrawAreaMain.convDrawPos(bottomPos);
				Vector2 startPos = new Vector2(-canvDrawMeshSize.x / 2.0f, decidedPos.y);
				Vector2 endPos = new Vector2(canvDrawMeshSize.x / 2.0f, decidedPos.y);

				CommonUnity.drawCommonLine(vh, startPos, endPos, axisValueY == 0.0 ? 1.0f : 1.0f, axisValueY == 0.0 ? colorAxis : colorGrid);
				
			}
		}

		private enum ENAxisValueXY {
			x,
			y
		}

	}
}
