/*
 * Fills a pink quad over each mesh cell listed in the parent PanelBlks's listTargetMesh. All quads
 * are regenerated whenever updateDraw marks the graphic dirty.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;
using System.Drawing;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Color = UnityEngine.Color;
using toio;
using TMPro;

namespace ProgrammingBlock
{
	// ターゲットの表示用
	public class PanelBlksTarget : UnityEngine.UI.Image
	{
		CanvMain main;
		PanelBlks panelBlks;

		protected override void Awake()
		{
			base.Awake();

			main = CanvMain.getCanvMain();
			// This is looked up once in Awake, so the parent PanelBlks must already be present
			// then; OnPopulateMesh reads its list on every redraw.
			panelBlks = gameObject.GetComponentInParent<PanelBlks>();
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

		protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
		{
			drawListTarget(vh);
		}

		void drawListTarget(VertexHelper vh)
		{
			vh.Clear();

			foreach (Point meshPos in panelBlks.listTargetMesh) {
				drawTarget(vh, meshPos);
			}
		}

		void drawTarget(VertexHelper vh, Point meshPos)
		{
			// Cell (X,Y) maps to a top-left corner at (X·size.x + line width, −(Y·size.y + line
			// width)), with y negative as rows go down. The quad spans the cell size minus the
			// line width, leaving the grid line uncovered.
			Vector2 point1 = new Vector2(meshPos.X * Settings.meshSize.x + Settings.CMeshLineWidth, -(meshPos.Y * Settings.meshSize.y + Settings.CMeshLineWidth));
			Vector2 point2 = new Vector2(point1.x, point1.y - (Settings.meshSize.y - Settings.CMeshLineWidth));
			Vector2 point3 = new Vector2(point1.x + (Settings.meshSize.x - Settings.CMeshLineWidth), point1.y);
			Vector2 point4 = new Vector2(point3.x, point2.y);

			// The order point1, point2, point4, point3 walks the corners around the perimeter:
			// top-left, bottom-left, bottom-right, top-right.
			Vector2[] points = { point1, point2, point4, point3 };
			Color color = CommonBlk.convColorStringToUnityColor("Pink");
			CommonUnity.drawVHQuad(vh, points, color);
		}
	}
}
