// The start: builds the objects that Unity's main scene holds (names, components, relations and
// inspector-wired handlers the scripts look up), registers the prefabs and activates the scene.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ProgrammingBlock;

namespace ProgrammingBlockHost
{
	public static class SceneBuilder
	{
		public const float BarHeight = 80f;
		/// <summary>The scene's root objects, in hierarchy order.</summary>
		public static readonly string[] RootNames = { "PBEventSystem", "PBMainCamera", "Cube", "Stage", "panelDummyForCopy", "CanvMain" };

		public static void Build()
		{
			// Build starts from an empty engine, so a second call does not stack a second scene
			// onto the first.
			EngineLoop.Reset();
			HostConsole.Reset();
			// Between BeginScene and LoadScene no Awake or OnEnable runs, so components can be
			// added below in any order and see the finished hierarchy when they wake.
			EngineLoop.BeginScene();
			// PanelPalet.Start must run before CanvMain.Start (CanvMain.cs:101-103); CanvMain.Awake
			// (settings, strings) must run before every other Awake that uses them.
			EngineLoop.SetExecutionOrder(typeof(PanelPalet), -200);
			EngineLoop.SetExecutionOrder(typeof(CanvMain), -100);

			new GameObject("PBEventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
			new GameObject("PBMainCamera", typeof(Camera), typeof(AudioListener));
			new GameObject("Cube");
			GameObject stage = new GameObject("Stage");
			new GameObject("Main Camera", typeof(Camera)).transform.SetParent(stage.transform, false);
			new GameObject("Mat", typeof(toio.Simulator.Mat)).transform.SetParent(stage.transform, false);

			GameObject dummy = new GameObject("panelDummyForCopy", typeof(RectTransform));
			// At -10000,-10000 this template lies far outside any view.
			dummy.GetComponent<RectTransform>().position = new Vector3(-10000f, -10000f, 0f);
			UiBuild.node("Content", UiBuild.node("Viewport", dummy.transform, 0, 0, 1000, 1000).transform, 0, 0, 1000, 1000);
			dummy.AddComponent<PanelBase>();

			BuildCanvMain();
			Prefabs.RegisterAll();
			// Activates every root at once, calling Awake and OnEnable in execution order; Start
			// waits for the first Frame.
			EngineLoop.LoadScene();
		}

		static void BuildCanvMain()
		{
			GameObject root = new GameObject("CanvMain", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler),
				typeof(GraphicRaycaster), typeof(AudioSource));
			CanvMain main = root.AddComponent<CanvMain>();
			Transform c = root.transform;

			// Anchors span the top edge and b = -BarHeight gives offsetMin.y -80, so this is an 80
			// px strip along the top at full width.
			GameObject bar = Tint(Rel("pnlCanvMainTitle", c, 0, 0, 1, 0, 0, 0, 0, -BarHeight, typeof(Image)), 0.25f, 0.45f, 0.75f);
			Trig(bar, main, (EventTriggerType.PointerClick, "eventPnlCanvMainTitle_Click"));
			Txt("txtCanvMainTitle", bar.transform, 0, 0, 1, 1, "", 36, 100, 0, 200, 0).alignment = TextAnchor.MiddleLeft;
			// Anchored at the top-left point with offsets (0,-80) to (80,0): an 80×80 square under
			// the bar's left end.
			Btn("btnMenuOpen", c, 0, 0, 0, 0, "img:btnMenu", main, "eventBtnMenuOpen_Click", 0, 0, -BarHeight, -BarHeight);
			// Offsets (-170,-80) to (-90,0): 80 px wide, leaving a 10 px gap before btnShowHelp.
			Btn("btnTrashCan", c, 1, 0, 1, 0, "img:btnTrashCan", main, "eventBtnTrashCan_Click", -2 * BarHeight - 10, 0, BarHeight + 10, -BarHeight);
			// Offsets (-80,-80) to (0,0): the 80×80 top-right corner.
			Btn("btnShowHelp", c, 1, 0, 1, 0, "img:btnShowHelp", main, "eventBtnShowHelp_Click", -BarHeight, 0, 0, -BarHeight);

			BuildPanelMain(c);
			BuildPalette(c);
			BuildMenus(c);
			BuildPopups(c);
		}

		static void BuildPanelMain(Transform c)
		{
			// The 400 px left inset leaves room for panelPaletBase; the top inset leaves room for
			// the title bar.
			GameObject pm = Rel("panelMain", c, 0, 0, 1, 1, 400, BarHeight, 0, 0, typeof(PanelMain));
			Transform run = UiBuild.node("panelRun", pm.transform, 0, 0, 1500, 400, typeof(PanelRun)).transform;

			GameObject cmdGo = UiBuild.node("pnlCommandArea", run, 0, 0, 225, 400, typeof(Image), typeof(AudioSource));
			RunMain rm = cmdGo.AddComponent<RunMain>();
			Transform cmd = cmdGo.transform;
			Btn("btnRun", cmd, 0, 0, 1, 0.3f, "img:btnRun", rm, "eventBtnRun_Click");
			Btn("btnRunStop", cmd, 0, 0.3f, 1, 0.5f, "img:btnRunStop", rm, "eventBtnRunStop_Click");
			Transform row = Rel("pnlRowRunPause", cmd, 0, 0.5f, 1, 0.68f, typeof(Image)).transform;
			Btn("btnRunPause", row, 0, 0, 0.34f, 1, "img:btnRunPause", rm, "eventBtnRunPause_Click");
			Btn("btnRunStepin", row, 0.34f, 0, 0.67f, 1, "img:btnRunStepin", rm, "eventBtnRunStepin_Click");
			Btn("btnRunStepover", row, 0.67f, 0, 1, 1, "img:btnRunStepover", rm, "eventBtnRunStepover_Click");
			Tgl("tglRunSpeedFastest", cmd, 0, 0.68f, 1, 0.8f, Res("tglRunSpeedFastest")).onValueChanged.AddPersistentListener(rm, "eventTglRunSpeedFastest_ValueChanged");
			// With raycastTarget off this backdrop never takes pointer events from sldRunSpeed.
			Rel("pnlRunSpeedDummy", cmd, 0, 0.8f, 1, 1, typeof(Image)).GetComponent<Image>().raycastTarget = false;
			Slider sld = Rel("sldRunSpeed", cmd, 0.05f, 0.82f, 0.95f, 0.98f, typeof(Image)).AddComponent<Slider>();
			sld.targetGraphic = sld.GetComponent<Image>();
			// The speed is always a whole number from 1 to 10.
			sld.minValue = 1; sld.maxValue = 10; sld.wholeNumbers = true;
			sld.onValueChanged.AddPersistentListener(rm, "sldRunSpeed_ValueChanged");

			GameObject drawGo = Pivot(UiBuild.node("pnlDrawAreaMain", run, 225, 0, 400, 400, typeof(Image), typeof(RectMask2D)));
			PnlDrawAreaMain dm = drawGo.AddComponent<PnlDrawAreaMain>();
			Transform draw = drawGo.transform;
			Pivot(Rel("canvDraw", draw, 0, 0, 1, 1));
			// Excluded from raycasts so drags and clicks fall through to pnlDrawArea.
			Pivot(Rel("canvDrawMesh", draw, 0, 0, 1, 1, typeof(CanvDrawMeshGraphic))).GetComponent<Graphic>().raycastTarget = false;
			// Alpha 0 hides this Image but keeps it a raycast target, so it still catches the drag
			// and click events wired below.
			GameObject area = Pivot(Tint(Rel("pnlDrawArea", draw, 0, 0, 1, 1, typeof(Image)), 1, 1, 1, 0));
			Trig(area, dm, (EventTriggerType.BeginDrag, "eventPnlDrawArea_BeginDrag"), (EventTriggerType.Drag, "eventPnlDrawArea_Drag"),
				(EventTriggerType.EndDrag, "eventPnlDrawArea_EndDrag"), (EventTriggerType.PointerClick, "eventPnlDrawArea_PointerClick"));
			// The centre-point anchor with insets of -15 gives offsets (-15,-15) to (15,15), a
			// 30×30 marker centred in the draw area.
			GameObject ttl = Pivot(Rel("imgTTL", draw, 0.5f, 0.5f, 0.5f, 0.5f, -15, -15, -15, -15, typeof(Image)));
			ttl.GetComponent<Image>().sprite = Sprite("imgTTL");
			ttl.GetComponent<Image>().raycastTarget = false;
			GameObject ctl = Pivot(UiBuild.node("pnlDrawAreaControl", draw, 20, 0, 360, 120, typeof(Image)), 0.5f, 1f);
			string[] ctlClick = { "MeshUp", "MeshDown", "Expand", "Reduce", "ScaleReset", "Mesh", "ScrollCenter", "Close" };
			// A 6-column by 2-row grid: column i % 6, row i / 6. The 8 click buttons fill row 0
			// and the first two cells of row 1.
			for (int i = 0; i < ctlClick.Length; i++)
				Btn("btnDrawCtrl" + ctlClick[i], ctl.transform, (i % 6) / 6f, (i / 6) / 2f, (i % 6 + 1) / 6f, (i / 6 + 1) / 2f,
					"img:btnDrawCtrl" + ctlClick[i], dm, "eventBtnDrawCtrl" + ctlClick[i] + "_Click");
			string[] ctlScroll = { "Up", "Right", "Down", "Left" };
			for (int i = 0; i < ctlScroll.Length; i++)
			{
				// Scroll buttons continue the same grid at k = 8..11, which fills row 1; a 13th
				// button would land below the panel.
				int k = i + ctlClick.Length;
				// No click target: these buttons act while held, through PointerDown and
				// PointerUp.
				Button b = Btn("btnDrawCtrlScroll" + ctlScroll[i], ctl.transform, (k % 6) / 6f, (k / 6) / 2f, (k % 6 + 1) / 6f, (k / 6 + 1) / 2f,
					"img:btnDrawCtrlScroll" + ctlScroll[i]);
				Trig(b.gameObject, dm, (EventTriggerType.PointerDown, "eventBtnDrawCtrlScroll" + ctlScroll[i] + "_PointerDown"),
					(EventTriggerType.PointerUp, "eventBtnDrawCtrlScroll" + ctlScroll[i] + "_PointerUp"));
			}

			Transform write = UiBuild.node("pnlWriteAreaMain", run, 625, 0, 0, 400, typeof(Image), typeof(PnlWriteAreaMain)).transform;
			ScrollRect scr = Scroll(Rel("scrWriteArea", write, 0, 0, 1, 1), 400);
			Txt("txtWriteArea", scr.content, 0, 0, 1, 1, "", 20).alignment = TextAnchor.UpperLeft;

			Transform reg = UiBuild.node("pnlRegAreaMain", run, 625, 0, 875, 400, typeof(Image), typeof(PnlRegAreaMain)).transform;
			Rel("pnlRegArea", reg, 0, 0, 1, 0.88f, typeof(Image));
			Transform info = Rel("pnlTTLInfo", reg, 0, 0.88f, 1, 1, typeof(Image)).transform;
			string[] infoNames = { "X", "Y", "Angle" };
			// Each of the three thirds holds a label 0.12 wide and its value after it; for i = 1
			// the label spans 0.333–0.453 and the value 0.453–0.667.
			for (int i = 0; i < 3; i++)
			{
				Txt("lblTTLInfo" + infoNames[i], info, i / 3f, 0, i / 3f + 0.12f, 1, i < 2 ? infoNames[i] : Res("lblTTLInfoAngle"), 22);
				Txt("txtTTLInfo" + infoNames[i], info, i / 3f + 0.12f, 0, (i + 1) / 3f, 1, "", 22);
			}
			Btn("btnSimulatorReset", reg, 0, 0.88f, 1, 1, Res("btnSimulatorReset"), reg.GetComponent<PnlRegAreaMain>(), "eventBtnSimulatorReset_Click");

			Transform toio = UiBuild.node("pnlToioAreaMain", run, 1500, 0, 0, 400, typeof(Image), typeof(PnlToioAreaMain)).transform;
			Rel("imgToioConnStatus", toio, 0.05f, 0.1f, 0.3f, 0.4f, typeof(Image));
			Txt("lblToioConnStatus", toio, 0.3f, 0, 1, 0.5f, "", 20);
			Btn("btnToioConn", toio, 0, 0.5f, 1, 1, Res("btnToioConn"), toio.GetComponent<PnlToioAreaMain>(), "eventBtnToioConn_Clicked");

			GameObject ptGo = UiBuild.node("panelProgTitle", pm.transform, 0, 400, 1500, 0, typeof(Image));
			PanelProgTitle pt = ptGo.AddComponent<PanelProgTitle>();
			Transform undo = UiBuild.node("pnlBlkUserUndo", ptGo.transform, 0, 0, 150, 100).transform;
			Btn("btnUndo", undo, 0, 0, 0.5f, 1, "img:btnUndo", pt, "btnUndo_Click");
			Btn("btnRedo", undo, 0.5f, 0, 1, 1, "img:btnRedo", pt, "btnRedo_Click");
			Transform prog = UiBuild.node("pnlBlkUserProg", ptGo.transform, 150, 0, 525, 100).transform;
			Inp("inpProgramMemo", prog, 0, 0, 1, 1, Res("inpProgramMemo"), pt, "inpProgramMemo_ValueChanged");
			Transform blk = UiBuild.node("pnlBlkUserBlk", ptGo.transform, 675, 0, 825, 100).transform;
			Inp("inpBlkUserTitle", blk, 0, 0, 0.25f, 1, Res("inpBlkUserTitle"), pt, "inpBlkUserTitle_ValueChanged");
			Btn("btnChangeBlkUserTitle", blk, 0.25f, 0, 0.35f, 1, Res("btnChangeBlkUserTitle"), pt, "btnChangeBlkUserTitle_Click");
			Inp("inpBlkUserMemo", blk, 0.35f, 0, 0.6f, 1, Res("inpBlkUserMemo"), pt, "inpBlkUserMemo_ValueChanged");
			Tgl("tglBlkUserFastest", blk, 0.6f, 0, 0.72f, 1, Res("tglBlkUserFastest")).onValueChanged.AddPersistentListener(pt, "tglBlkUserFastest_ValueChanged");
			Btn("btnNewBlkUser", blk, 0.72f, 0, 0.81f, 1, Res("btnNewBlkUser"), pt, "btnNewBlkUser_Click");
			Btn("btnDelBlkUser", blk, 0.81f, 0, 0.9f, 1, Res("btnDelBlkUser"), pt, "btnDelBlkUser_Click");
			Btn("btnCloseBlkUser", blk, 0.9f, 0, 1, 1, Res("btnCloseBlkUser"), pt, "btnCloseBlkUser_Click");

			UiBuild.node("panelProgram", pm.transform, 0, 400, 1500, 600, typeof(PanelProgram));
		}

		static void BuildPalette(Transform c)
		{
			// Anchored to the left edge over the full height; offsets (0,0) to (400,-80) give a
			// 400 px column below the bar, matching panelMain's left inset.
			Transform pb = Tint(Rel("panelPaletBase", c, 0, 0, 0, 1, 0, BarHeight, -400, 0, typeof(Image)), 0.85f, 0.85f, 0.85f).transform;
			Transform cont = Rel("panelPaletBaseCont", pb, 0, 0, 1, 1, typeof(Image)).transform;
			Txt("Text", Rel("panelPaletBaseTitle", cont, 0, 0, 1, 0, 0, 0, 0, -50, typeof(Image)).transform, 0, 0, 1, 1, Res("panelPaletBaseTitle"), 28);
			// Starts 50 px down, under the 50 px high panelPaletBaseTitle.
			GameObject palGo = Rel("panelPalet", cont, 0, 0, 1, 1, 0, 50, 0, 0);
			Scroll(palGo, 2000).horizontal = false;
			PanelPalet pal = palGo.AddComponent<PanelPalet>();
			Trig(palGo, pal, (EventTriggerType.PointerClick, "eventPanelPalet_Click"));
			// Offsets (-40,0) to (0,0): a 40 px strip just inside the palette's right edge.
			GameObject bar = Rel("panelPaletBaseOpenBar", pb, 1, 0, 1, 1, -40, 0, 0, 0, typeof(Image));
			Trig(bar, pal, (EventTriggerType.PointerClick, "eventPanelPaletBaseOpenBar_Click"));
			Btn("btnPanelPaletBaseOpen", bar.transform, 0, 0.45f, 1, 0.55f, "img:btnPullLeft", pal, "eventBtnPanelPaletBaseOpen_Click");
		}

		static void BuildMenus(Transform c)
		{
			string[] mainItems = { "btnMnuNew", "btnMnuOpen", "btnMnuSave", "btnMnuSaveAs", "btnMnuClose", "btnMnuBlkCopy",
				"btnMnuBlkPaste", "btnMnuBlkDelete", "btnMnuOption", "btnMnuToioOption", "btnMnuExit", "btnMnuDebug" };
			GameObject mm = UiBuild.node("menuMain", c, 0, BarHeight, 400, 70 * mainItems.Length);
			ScrollRect scr = Scroll(mm, 70 * mainItems.Length);
			scr.horizontal = false;
			mm.AddComponent<MenuMain>();
			for (int i = 0; i < mainItems.Length; i++)
				Btn(mainItems[i], scr.content, 0, 0, 1, 0, i == 8 ? "RES:MenuMain_BtnMnuOption" : Res(mainItems[i]), null, null, 0, 70 * i, 0, -70 * (i + 1));

			string[] helpItems = { "btnMnuHelpMode", "btnMnuHelpVideo", "btnMnuHelpUrl", "btnMnuHelpAbout", "btnMnuHelpLoadUrl" };
			// Offsets (-400,-430) to (0,-80): 400 px wide and 5 × 70 = 350 px tall, right under
			// the bar at the right edge.
			GameObject mh = Pivot(Rel("menuHelp", c, 1, 0, 1, 0, -400, BarHeight, 0, -BarHeight - 70 * helpItems.Length, typeof(Image)), 1, 1);
			mh.AddComponent<MenuHelp>();
			for (int i = 0; i < helpItems.Length; i++)
				Btn(helpItems[i], mh.transform, 0, 0, 1, 0, Res(helpItems[i]), null, null, 0, 70 * i, 0, -70 * (i + 1));
		}

		static void BuildPopups(Transform c)
		{
			// Spans 5%–95% of the width; offsets -80 to 80 around the vertical centre make it 160
			// px tall.
			GameObject tip = Pivot(Rel("pnlToolTip", c, 0.05f, 0.5f, 0.95f, 0.5f, 0, -80, 0, -80, typeof(Image)));
			PnlToolTip tt = tip.AddComponent<PnlToolTip>();
			Trig(tip, tt, (EventTriggerType.PointerClick, "pnlToolTip_PointerClick"));
			Txt("txtToolTip", tip.transform, 0, 0, 1, 1, "", 28, 10, 10, 10, 10);

			GameObject kb = UiBuild.node("inpNumQuavedexKeyboard", c, 0, 0, 360, 360, typeof(Image));
			InpNumQuavedexKeyboard kbc = kb.AddComponent<InpNumQuavedexKeyboard>();
			string[] keys = { "7", "8", "9", "BS", "4", "5", "6", "Left", "1", "2", "3", "Right", "0", ".", "-", "Close" };
			// A 4×4 grid (column i % 4, row i / 4) that the 16 keys exactly fill. "." and "-"
			// become Period and Minus in the object names, while the raw key string is passed to
			// eventBtn_Click.
			for (int i = 0; i < keys.Length; i++)
				Btn("btnKey" + (keys[i] == "." ? "Period" : keys[i] == "-" ? "Minus" : keys[i]), kb.transform, (i % 4) / 4f, (i / 4) / 4f, (i % 4 + 1) / 4f, (i / 4 + 1) / 4f, keys[i])
					.onClick.AddPersistentListener(kbc, "eventBtn_Click", keys[i]);

			GameObject ak = UiBuild.node("pnlArrowKeyboard", c, 0, 0, 300, 300, typeof(Image));
			ak.AddComponent<PnlArrowKeyboard>();
			string[] arrows = { "Up", "Left", "Center", "Right", "Down" };
			// Cells of a 3×3 grid that form a cross: Up (1,0), Left (0,1), Center (1,1), Right
			// (2,1), Down (1,2).
			float[] ax = { 1, 0, 1, 2, 1 }, ay = { 0, 1, 1, 1, 2 };
			for (int i = 0; i < arrows.Length; i++)
				Btn("btnArrow" + arrows[i], ak.transform, ax[i] / 3, ay[i] / 3, (ax[i] + 1) / 3, (ay[i] + 1) / 3, "img:btnArrow" + arrows[i]);

			// Offsets (-250,-50) to (250,50): a 500×100 box centred on the canvas.
			GameObject all = Pivot(Rel("pnlNumQuavedexShowAll", c, 0.5f, 0.5f, 0.5f, 0.5f, -250, -50, -250, -50, typeof(Image)));
			all.AddComponent<PnlNumQuavedexShowAll>();
			Txt("txtNumQuavedexShowAll", all.transform, 0, 0, 1, 1, "", 36);

			// Alpha 0 hides the panel while it still catches PointerDown and Drag.
			GameObject help = Tint(UiBuild.node("pnlShowHelp", c, -1000, 0, 100, 100, typeof(Image)), 1, 1, 1, 0);
			PnlShowHelp sh = help.AddComponent<PnlShowHelp>();
			Trig(help, sh, (EventTriggerType.PointerDown, "eventPnlShowHelp_PointerDown"), (EventTriggerType.Drag, "eventPnlShowHelp_Drag"));
		}

		/// <summary>
		/// Gives a resource key, not display text; the option menu item uses a MenuMain_ key
		/// instead.
		/// </summary>
		static string Res(string name) => "RES:Scene_" + name;

		static Sprite Sprite(string name) => Resources.Load<Sprite>("Images/" + name);

		/// <summary>An object whose anchors are fractions of the parent (x right, y down from the top), inset by l,t,r,b pixels.</summary>
		static GameObject Rel(string name, Transform parent, float x0, float y0, float x1, float y1, params Type[] comps)
			=> Rel(name, parent, x0, y0, x1, y1, 0, 0, 0, 0, comps);

		/// <summary>
		/// y is measured down from the top, so anchorMin.y = 1 - y1. For example, y0 = 0.3 and y1 =
		/// 0.5 give Unity anchors 0.5..0.7. Positive l,t,r,b shrink the rect inward, and negative
		/// values push it outside the anchors.
		/// </summary>
		static GameObject Rel(string name, Transform parent, float x0, float y0, float x1, float y1, float l, float t, float r, float b, params Type[] comps)
		{
			GameObject go = UiBuild.node(name, parent, 0, 0, 0, 0, comps);
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.anchorMin = new Vector2(x0, 1 - y1);
			rt.anchorMax = new Vector2(x1, 1 - y0);
			rt.offsetMin = new Vector2(l, b);
			rt.offsetMax = new Vector2(-r, -t);
			return go;
		}

		/// <summary>Sets the pivot (default: centre) keeping the rect where it is.</summary>
		static GameObject Pivot(GameObject go, float x = 0.5f, float y = 0.5f)
		{
			RectTransform rt = go.GetComponent<RectTransform>();
			Vector2 min = rt.offsetMin, max = rt.offsetMax;
			// Setting the pivot keeps anchoredPosition, which would shift the rect; restoring the
			// offsets puts its edges back.
			rt.pivot = new Vector2(x, y);
			rt.offsetMin = min; rt.offsetMax = max;
			return go;
		}

		static GameObject Tint(GameObject go, float r, float g, float b, float a = 1f)
		{
			go.GetComponent<Graphic>().color = new Color(r, g, b, a);
			return go;
		}

		static Text Txt(string name, Transform parent, float x0, float y0, float x1, float y1, string s, int size, float l = 0, float t = 0, float r = 0, float b = 0)
		{
			Text txt = Rel(name, parent, x0, y0, x1, y1, l, t, r, b).AddComponent<Text>();
			txt.text = s;
			txt.fontSize = size;
			txt.alignment = TextAnchor.MiddleCenter;
			txt.raycastTarget = false;
			return txt;
		}

		/// <summary>A button; label "img:NAME" gives its Image that sprite, any other label becomes a caption Text child.</summary>
		static Button Btn(string name, Transform parent, float x0, float y0, float x1, float y1, string label,
			Component target = null, string method = null, float l = 0, float t = 0, float r = 0, float b = 0)
		{
			GameObject go = Rel(name, parent, x0, y0, x1, y1, l, t, r, b, typeof(Image));
			Button btn = go.AddComponent<Button>();
			btn.targetGraphic = go.GetComponent<Image>();
			// Substring(4) drops the "img:" prefix.
			if (label.StartsWith("img:")) go.GetComponent<Image>().sprite = Sprite(label.Substring(4));
			else Txt("Text", go.transform, 0, 0, 1, 1, label, 24).color = new Color(0.1f, 0.1f, 0.1f, 1f);
			// method is used only with a non-null target; without one no onClick listener is
			// added.
			if (target != null) btn.onClick.AddPersistentListener(target, method);
			return btn;
		}

		static Toggle Tgl(string name, Transform parent, float x0, float y0, float x1, float y1, string label)
		{
			GameObject go = Rel(name, parent, x0, y0, x1, y1);
			Toggle tgl = go.AddComponent<Toggle>();
			GameObject bg = Rel("Background", go.transform, 0, 0.1f, 0.25f, 0.9f, typeof(Image));
			tgl.targetGraphic = bg.GetComponent<Image>();
			tgl.graphic = Rel("Checkmark", bg.transform, 0.15f, 0.15f, 0.85f, 0.85f, typeof(Image)).GetComponent<Image>();
			Text lbl = Txt("Label", go.transform, 0.28f, 0, 1, 1, label, 22);
			lbl.alignment = TextAnchor.MiddleLeft;
			// Txt turns raycasts off, so this turns them back on; a click on the caption then
			// reaches the Toggle on the parent.
			lbl.raycastTarget = true;
			return tgl;
		}

		static InputField Inp(string name, Transform parent, float x0, float y0, float x1, float y1, string placeholder, Component target, string method)
		{
			GameObject go = Rel(name, parent, x0, y0, x1, y1, 4, 4, 4, 4, typeof(Image));
			InputField inp = go.AddComponent<InputField>();
			inp.targetGraphic = go.GetComponent<Image>();
			Text ph = Txt("Placeholder", go.transform, 0, 0, 1, 1, placeholder, 22, 8, 0, 8, 0);
			ph.alignment = TextAnchor.MiddleLeft;
			ph.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			Text tx = Txt("Text", go.transform, 0, 0, 1, 1, "", 22, 8, 0, 8, 0);
			tx.alignment = TextAnchor.MiddleLeft;
			tx.color = new Color(0.1f, 0.1f, 0.1f, 1f);
			inp.placeholder = ph;
			inp.textComponent = tx;
			inp.onValueChanged.AddPersistentListener(target, method);
			return inp;
		}

		/// <summary>Makes go a vertical ScrollRect with a masked Viewport and a top-anchored Content of height contentH.</summary>
		static ScrollRect Scroll(GameObject go, float contentH)
		{
			// An Image gives the ScrollRect something to hit on empty areas. An existing Graphic
			// is kept, since a GameObject holds only one.
			if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
			ScrollRect scr = go.AddComponent<ScrollRect>();
			GameObject vp = Rel("Viewport", go.transform, 0, 0, 1, 1, typeof(Image), typeof(RectMask2D));
			// Anchored to the Viewport's top edge with offsetMin.y = -contentH, so Content is
			// contentH tall and grows downward.
			GameObject ct = Rel("Content", vp.transform, 0, 0, 1, 0, 0, 0, 0, -contentH);
			scr.viewport = vp.GetComponent<RectTransform>();
			scr.content = ct.GetComponent<RectTransform>();
			return scr;
		}

		static void Trig(GameObject go, Component target, params (EventTriggerType type, string method)[] entries)
		{
			// An existing EventTrigger is reused, so repeated calls add entries instead of
			// replacing them.
			EventTrigger et = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
			foreach (var e in entries)
			{
				EventTrigger.Entry entry = new EventTrigger.Entry { eventID = e.type };
				entry.callback.AddPersistentListener(target, e.method);
				et.triggers.Add(entry);
			}
		}
	}
}
