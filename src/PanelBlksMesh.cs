/*
 * Draws a UI image's mesh as a grid of lines plus two overlays: an animated set of concentric
 * squares around a start point, and a gray drag rectangle. The public methods only change fields
 * and mark the graphic dirty. OnPopulateMesh then rebuilds the whole mesh from those fields on the
 * next redraw. The squares are driven by a coroutine that raises a counter every 0.02 s, and they
 * stop being drawn once the counter reaches its maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;
using System.Drawing;
using System.Linq;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Color = UnityEngine.Color;
using toio;
using TMPro;

namespace ProgrammingBlock
{
	// メッシュ表示用
	public class PanelBlksMesh : UnityEngine.UI.Image
	{
		CanvMain main;

		/// <summary>
		/// Starting the counter at the maximum means no squares are drawn until drawRectStart
		/// resets it to 0.
		/// </summary>
		const int CNumDrawRectStartMax = 10;
		int numDrawRectStart = CNumDrawRectStartMax;
		Vector2 posDrawRectStart;
		float radiusDrawRectStart;
		bool flgDrawDragRect;
		Vector2 posDrawDragRect1;
		Vector2 posDrawDragRect2;

		protected override void Awake()
		{
			base.Awake();

			main = CanvMain.getCanvMain();
		}

		protected override void Start()
		{
			base.Start();
		}

		// 再描画
		public void updateDraw()
		{
			SetAllDirty();
		}

		// 開始矩形の表示
		public void drawRectStart(Vector2 pos, float radius)
		{
			posDrawRectStart = pos;
			numDrawRectStart = 0;
			radiusDrawRectStart = radius;
			// Resetting the counter to 0 restarts the animation, and the coroutine then redraws
			// once per step.
			StartCoroutine(drawRectStartCoroutine());
		}

		IEnumerator drawRectStartCoroutine()
		{
			// The counter runs 1..10, adding one more square per step. The final redraw happens
			// with the counter at 10, so OnPopulateMesh skips the squares and they disappear.
			while (numDrawRectStart < CNumDrawRectStartMax) {
				numDrawRectStart++;
				updateDraw();
				yield return new WaitForSeconds(0.02f);
			}
		}

		// ドラッグの矩形表示
		public void drawDraggingRectangle(Vector2 pos1, Vector2 pos2)
		{
			flgDrawDragRect = true;
			posDrawDragRect1 = pos1;
			posDrawDragRect2 = pos2;

			updateDraw();
		}

		public void clearDraggingRectangle()
		{
			flgDrawDragRect = false;

			updateDraw();
		}

		protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
		{
			// The mesh is rebuilt from scratch on every redraw, so anything not redrawn below
			// vanishes.
			vh.Clear();

			drawMesh(vh);

			// The order sets stacking: grid first, then squares, then the drag rectangle on top.
			if (numDrawRectStart < CNumDrawRectStartMax) {
				drawRectStartDraw(vh);
			}

			if (flgDrawDragRect) {
				drawRect(vh, posDrawDragRect1, posDrawDragRect2, 2, Color.gray);
			}
		}

		void drawMesh(VertexHelper vh)
		{
			Vector2 pos1;
			Vector2 pos2;

			Rect rta = GetComponent<RectTransform>().rect;
			// Vertical lines sit at x = xMin + j·meshSize.x + 2 for j = 0..meshNumCur.X. That
			// gives X+1 lines bounding X columns, and horizontal lines mirror this downward from
			// yMax.
			float yoseru = 2;

			// 行

			for (int j = 0; j <= Settings.meshNumCur.X; j++) {
				pos1 = new Vector2(rta.xMin + j * Settings.meshSize.x + yoseru, rta.yMax);
				pos2 = new Vector2(rta.xMin + j * Settings.meshSize.x + yoseru, rta.yMin);
				drawMeshLine(vh, pos1, pos2, true);
			}

			// 列
			for (int i = 0; i <= Settings.meshNumCur.Y; i++) {
				pos1 = new Vector2(rta.xMin, rta.yMax - i * Settings.meshSize.y - yoseru);
				pos2 = new Vector2(rta.xMax, rta.yMax - i * Settings.meshSize.y - yoseru);
				drawMeshLine(vh, pos1, pos2, true);
			}

			// 行

			for (int j = 0; j <= Settings.meshNumCur.X; j++) {
				// The second pass draws the dark lines after the light ones, so each grid line
				// becomes a light stripe beside a dark stripe.
				pos1 = new Vector2(rta.xMin + j * Settings.meshSize.x + yoseru, rta.yMax);
				pos2 = new Vector2(rta.xMin + j * Settings.meshSize.x + yoseru, rta.yMin);
				drawMeshLine(vh, pos1, pos2, false);
			}

			// 列
			for (int i = 0; i <= Settings.meshNumCur.Y; i++) {
				pos1 = new Vector2(rta.xMin, rta.yMax - i * Settings.meshSize.y - yoseru);
				pos2 = new Vector2(rta.xMax, rta.yMax - i * Settings.meshSize.y - yoseru);
				drawMeshLine(vh, pos1, pos2, false);
			}
		}

		void drawMeshLine(VertexHelper vh, Vector2 pos1, Vector2 pos2, bool flgLightColor)
		{
			float width = 2;
			float wide = 1;
			float drawLevel;
			Color color;
			// Light lines use an offset of +1 and dark lines −1. A vertical line at x gets light
			// at x−1 and dark at x+1; a horizontal line at y gets light at y+1 and dark at y−1.
			if (flgLightColor) {
				drawLevel = +wide;
				color = new Color32(240, 255, 240, 255);
			} else {
				drawLevel = -wide;
				color = new Color32(140, 180, 140, 255);
			}

			Vector2 newPos1;
			Vector2 newPos2;
			STLine line;
			// Orientation is decided by equal x; the lines from drawMesh are always exactly
			// vertical or exactly horizontal.
			if (pos1.x == pos2.x) {
				newPos1 = new Vector2(pos1.x - drawLevel, pos1.y);
				newPos2 = new Vector2(pos2.x - drawLevel, pos2.y);
				line = new STLine(newPos1, newPos2, width, color);
			} else {
				newPos1 = new Vector2(pos1.x, pos1.y + drawLevel);
				newPos2 = new Vector2(pos2.x, pos2.y + drawLevel);
				line = new STLine(newPos1, newPos2, width, color);
			}
			CommonUnity.drawVHLine(vh, line);
		}

		void drawRectStartDraw(VertexHelper vh)
		{
			Vector2 pos1;
			Vector2 pos2;
			for (int i = 0; i < numDrawRectStart; i++) {
				// Square i has half-size i·7 + radius. For example, radius 20 with the counter at
				// 3 draws half-sizes 20, 27 and 34.
				float ad = i * 7 + radiusDrawRectStart;
				pos1 = new Vector2(posDrawRectStart.x + ad, posDrawRectStart.y + ad);
				pos2 = new Vector2(posDrawRectStart.x - ad, posDrawRectStart.y - ad);
				drawRect(vh, pos1, pos2, 1, Color.gray);
			}
		}

		void drawRect(VertexHelper vh, Vector2 pos1, Vector2 pos2, float width, Color color)
		{
			Vector2[] points = new Vector2[4];
			// Corners are normalized with min/max, so pos1 and pos2 may be any two opposite
			// corners. For example, (10,5) and (2,8) give (2,5), (2,8), (10,8), (10,5).
			points[0] = new Vector2(Mathf.Min(pos1.x, pos2.x), Mathf.Min(pos1.y, pos2.y));
			points[1] = new Vector2(Mathf.Min(pos1.x, pos2.x), Mathf.Max(pos1.y, pos2.y));
			points[2] = new Vector2(Mathf.Max(pos1.x, pos2.x), Mathf.Max(pos1.y, pos2.y));
			points[3] = new Vector2(Mathf.Max(pos1.x, pos2.x), Mathf.Min(pos1.y, pos2.y));
			STLine[] lines = new STLine[4];
			lines[0] = new STLine(points[0], points[1], width, color);
			lines[1] = new STLine(points[1], points[2], width, color);
			lines[2] = new STLine(points[2], points[3], width, color);
			lines[3] = new STLine(points[3], points[0], width, color);
			for (int i = 0; i < 4; i++) {
				CommonUnity.drawVHLine(vh, lines[i]);
			}
		}
	}
}
