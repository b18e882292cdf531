// The start: the prefab assets that the scripts instantiate (CommonUnity.createPrefab), built as object trees
// with the names, components and children the scripts look up, with their inspector-wired handlers, and
// registered with the stand-in Resources under the prefab name.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using ProgrammingBlock;
using static ProgrammingBlockHost.UiBuild;

namespace ProgrammingBlockHost
{
	/// <summary>
	/// Each builder returns a detached root object whose name becomes its prefab key. Children get
	/// the exact names and layout that the scripts search for, and handlers are hooked by method
	/// name with nameof.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>Builds and registers the 16 prefabs; call between EngineLoop.BeginScene and LoadScene.</summary>
		public static void RegisterAll()
		{
			// RegisterAll builds the entries in this order. Because each prefab is registered
			// under its root's name, every builder must give its root a distinct name.
			Func<GameObject>[] all = { blkBase, inpNumQuavedex, panelBlks, paletLabel, txtAxisValue, canvDrawPart, pnlRegItem,
				dlgMessage, dlgInput, dlgFileList, dlgOption, dlgToio, dlgToioConnect, dlgVideo, dlgWebGLClipboard, dlgAbout };
			foreach (Func<GameObject> f in all)
			{
				GameObject go = f();
				Resources.RegisterPrefab(go.name, go);
			}
		}

		// ---- small prefabs ----

		static GameObject blkBase()
		{
			// Child positions below are fixed numbers laid out within the block's original size
			// from Settings.
			Vector2 s = Settings.CBlkSizeOriginal;
			GameObject go = node("BlkBase", null, 0, 0, s.x, s.y, typeof(CanvasGroup));
			Transform t = go.transform;
			fill("imgBlkBaseBack", t, typeof(Image));
			img("imgIcon", t, 10, 10, 70, 70);
			lbl("lblTitle", t, "", 10, 85, 180, 50, 26, TextAnchor.MiddleCenter);
			lbl("lblSelect1", t, "", 90, 12, 100, 30, 20);
			// If and While show cmbTgt1, cmbSelect1 and the first source together, one row each.
			drp("cmbTgt1", t, 90, 16, 100, 42, false, true);
			drp("cmbTgt2", t, 90, 60, 100, 42, false, true);
			drp("cmbSelect1", t, 90, 58, 100, 42, true, true);
			// Two source rows at y 100 and 144, 44 apart. Each holds a label, a unit label and a
			// register dropdown.
			for (int i = 1; i <= 2; i++)
			{
				float y = i == 1 ? 100 : 144;
				lbl("lblFrom" + i, t, "", 5, y, 35, 42, 24);
				lbl("lblFrom" + i + "Unit", t, "", 172, y, 28, 42, 20);
				drp("cmbFromReg" + i, t, 80, y, 100, 42, false, true);
			}
			// img returns the Image, so the marker colours can be set inline.
			img("imgBreakPoint", t, 176, 4, 20, 20).color = Color.red;
			img("imgCommentExist", t, 176, 176, 20, 20).color = Color.yellow;
			Image rs = img("pnlRunStatus", t, 0, 0, 120, 28);
			lbl("txtRunStatus", rs.transform, "", 0, 0, 0, 0, 18, TextAnchor.MiddleCenter);
			btn("btnSelVarReg", t, 2, 100, 36, 36);
			// A whole-block overlay with alpha 0, so it adds nothing visible.
			fill("pnlControlDisable", t, typeof(Image)).GetComponent<Image>().color = new Color(1, 1, 1, 0);
			return go;
		}

		static GameObject inpNumQuavedex()
		{
			GameObject go = node("InpNumQuavedex", null, 0, 0, 140, 42, typeof(Image));
			InpNumQuavedex q = go.AddComponent<InpNumQuavedex>();
			q.targetGraphic = go.GetComponent<Image>();
			GameObject b = fill("pnlNumQuavedexBase", go.transform, typeof(Image), typeof(RectMask2D));
			// Keeps a 4 px margin left and right and 2 px top and bottom around the text area.
			inset(R(b), 4, 4, 2, 2);
			Image bi = b.GetComponent<Image>();
			bi.color = new Color(1, 1, 1, 0);
			// With its raycast off, the pointer reaches the root Image, which is the control's
			// target graphic.
			bi.raycastTarget = false;
			// Siblings created later draw on top, so the selection bar sits under the text and the
			// caret over it.
			bar("imgSelection", b.transform, 0, new Color(0.6f, 0.8f, 1f, 1f));
			q.txtMain = lbl("txtMain", b.transform, "", 0, 0, 0, 0, 24, TextAnchor.MiddleRight);
			bar("imgCaret", b.transform, 3, Color.black);
			return go;
		}

		static GameObject panelBlks()
		{
			ScrollRect s = scroll("PanelBlks", null, 0, 0, 100, 100, 100, typeof(PanelBlks));
			stretch(R(s), 0, 0, 1, 1);
			s.GetComponent<Image>().color = new Color(0.97f, 0.97f, 0.97f, 1f);
			// Passing true includes inactive children, so no Image anywhere in the scroll view
			// catches the pointer.
			foreach (Image i in s.GetComponentsInChildren<Image>(true)) i.raycastTarget = false;
			foreach (Type ty in new[] { typeof(PanelBlksMesh), typeof(PanelBlksTarget) })
			{
				// The child name is the type name with a lowercase first letter, e.g.
				// PanelBlksMesh becomes "panelBlksMesh".
				string n = char.ToLowerInvariant(ty.Name[0]) + ty.Name.Substring(1);
				((Graphic)fill(n, s.content, ty).GetComponent(ty)).raycastTarget = false;
			}
			return s.gameObject;
		}

		static GameObject paletLabel()
		{
			GameObject go = node("PaletLabel", null, 10, 0, 0, 50);
			RectTransform rt = R(go);
			rt.anchorMax = new Vector2(1, 1);
			// With anchorMax.x at 1, the width follows the parent: it is the anchor span minus 20.
			rt.sizeDelta = new Vector2(-20, 50);
			Text t = go.AddComponent<Text>();
			t.fontSize = 18;
			t.alignment = TextAnchor.LowerLeft;
			t.raycastTarget = false;
			return go;
		}

		static GameObject txtAxisValue()
		{
			GameObject go = node("TxtAxisValue", null, 0, 0, 80, 20);
			Text t = go.AddComponent<Text>();
			t.fontSize = 12;
			t.raycastTarget = false;
			return go;
		}

		static GameObject canvDrawPart()
		{
			GameObject go = fill("CanvDrawPart", null, typeof(CanvDrawPartGraphic));
			R(go).pivot = new Vector2(0.5f, 0.5f);
			go.GetComponent<CanvDrawPartGraphic>().raycastTarget = false;
			return go;
		}

		static GameObject pnlRegItem()
		{
			GameObject go = node("pnlRegItem", null, 0, 0, 120, 75, typeof(Image), typeof(PnlRegItem));
			go.GetComponent<Image>().color = new Color(0.9f, 0.93f, 1f, 1f);
			lbl("txtTitle", go.transform, "R0", 0, 0, 120, 20, 16, TextAnchor.MiddleCenter);
			InputField c = inp("inpComment", go.transform, 0, 48, 120, 25, 16, "");
			// Wires the comment field's value changes to the PnlRegItem handler on the same
			// prefab, as an inspector hook would.
			c.onValueChanged.AddPersistentListener(go.GetComponent<PnlRegItem>(), nameof(PnlRegItem.eventInpRegCmt_ValueChanged));
			return go;
		}

		// ---- dialogs ----

		static GameObject dlgMessage()
		{
			// The panel spans 10–90% of the screen width and 30–70% of its height.
			GameObject go = dlgRel("DlgMessage", typeof(DlgMessage), 0.1f, 0.3f, 0.9f, 0.7f, out Transform p);
			// The size given to lbl is replaced as soon as stretch anchors the label to fractions
			// of the panel.
			stretch(R(lbl("txtTitle", p, "", 0, 0, 10, 10, 28)), 0.03f, 0.84f, 0.97f, 0.98f);
			scrText("scrMessage", "txtMessage", p, 0.03f, 0.25f, 0.97f, 0.83f);
			stretch(R(lbl("txtDetailTitle", p, "RES:Prefab_txtDetailTitle", 0, 0, 10, 10, 22)), 0.03f, 0.47f, 0.97f, 0.55f);
			scrText("scrDetail", "txtDetail", p, 0.03f, 0.22f, 0.97f, 0.46f);
			// Each button is centred 11% up the panel, and x is its centre's horizontal offset
			// from the middle. Five positions, from −300 to 300, share the row.
			foreach ((string n, float x) in new[] { ("btnYES", -300f), ("btnNO", 0f), ("btnOK", -150f), ("btnCancel", 150f), ("btnCopy", 300f) })
				pin(R(btn(n, p, 0, 0, 200, 50, "RES:Prefab_" + n)), 0.5f, 0.11f, x);
			return go;
		}

		static GameObject dlgInput()
		{
			// A fixed 900 × 380 panel centred on screen.
			GameObject go = dlgFixed("DlgInput", typeof(DlgInput), 900, 380, out Transform p);
			lbl("txtTitle", p, "", 20, 10, 860, 50, 28);
			lbl("txtMsg", p, "", 20, 70, 860, 80);
			inp("inpText", p, 20, 160, 860, 60);
			// For 900 × 380, okCancel puts btnOK at x 460 and btnCancel at x 680, both at y 300.
			okCancel(p, 900, 380);
			return go;
		}

		static GameObject dlgWebGLClipboard()
		{
			GameObject go = dlgFixed("DlgWebGLClipboard", typeof(DlgWebGLClipboard), 900, 500, out Transform p);
			lbl("txtTitle", p, "", 20, 10, 860, 50, 28);
			lbl("txtMsg", p, "", 20, 70, 860, 60);
			inp("inpText", p, 20, 140, 860, 230);
			okCancel(p, 900, 500);
			return go;
		}

		static GameObject dlgFileList()
		{
			GameObject go = dlgFixed("DlgFileList", typeof(DlgFileList), 1000, 700, out Transform p);
			// The dialog component is the target of every persistent listener in this prefab.
			Component d = go.GetComponent<DlgFileList>();
			lbl("txtTitle", p, "", 20, 10, 880, 50, 28);
			Button help = btn("btnShowHelp", p, 930, 10, 50, 50, "?");
			help.onClick.AddPersistentListener(d, nameof(DlgFileList.eventBtnShowHelp_PointerClick));
			lbl("txtMsg", p, "", 20, 70, 300, 45);
			inp("inpFileName", p, 330, 70, 450, 45);
			ScrollRect s = scr("scrFileList", p, 20, 130, 760, 470, 0);
			// The template row lives inside the scroll content, where FitContent stacks the
			// content's active children.
			GameObject item = node("pnlFileItemTemplate", s.content, 0, 0, 740, 50, typeof(Image));
			lbl("txtFileName", item.transform, "", 0, 0, 0, 0);
			// Child 0 is txtFileName, the item's only child, given a 10 px margin left and right.
			inset(R(item.transform.GetChild(0)), 10, 10, 0, 0);
			// Three side buttons at x 800, stacked at y 130, 210 and 290, 80 apart, each wired to
			// its own handler.
			foreach ((string n, string c, float y, string m) in new[] {
				("btnFileRename", "RES:Prefab_btnFileRename", 130f, nameof(DlgFileList.eventBtnFileRename_Click)),
				("btnFileDelete", "RES:Prefab_btnFileDelete", 210f, nameof(DlgFileList.eventBtnFileDelete_Click)),
				("btnClipboard", "Clipboard", 290f, nameof(DlgFileList.eventBtnClipboard_Click)) })
				btn(n, p, 800, y, 180, 60, c).onClick.AddPersistentListener(d, m);
			okCancel(p, 1000, 700);
			return go;
		}

		static GameObject dlgOption()
		{
			GameObject go = dlgFixed("DlgOption", typeof(DlgOption), 1000, 720, out Transform p);
			Component d = go.GetComponent<DlgOption>();
			lbl("txtTitle", p, "RES:MenuMain_BtnMnuOption", 20, 5, 880, 50, 28);
			btn("btnShowHelp", p, 940, 5, 50, 45, "?").onClick.AddPersistentListener(d, nameof(DlgOption.eventBtnShowHelp_PointerClick));
			string[] sizes = { "XS", "S", "M", "L", "XL" };
			// Rows start at y 60. The local function row places a label at x 20 and a group at x
			// 330, then moves y down 55. MeshNum lands at 60 and Lang at 500.
			float y = 60;
			Transform row(string name)
			{
				lbl("lbl" + name, p, "RES:Prefab_lbl" + name, 20, y, 300, 40);
				Transform r = node("grp" + name, p, 330, y, 650, 40).transform;
				y += 55;
				return r;
			}
			Transform g = row("MeshNum");
			drp("drpMeshNumX", g, 0, 0, 140, 40, false, true);
			lbl("lblMeshNumBy", g, "x", 150, 0, 30, 40, 24, TextAnchor.MiddleCenter);
			drp("drpMeshNumY", g, 190, 0, 140, 40, false, true);
			foreach (string k in new[] { "MeshSize", "PaletBlkSize" })
			{
				g = row(k);
				ToggleGroup tg = g.gameObject.AddComponent<ToggleGroup>();
				// Five mutually exclusive toggles per row, such as tglMeshSizeXS, at x 0, 125,
				// 250, 375 and 500, each 115 wide.
				for (int i = 0; i < sizes.Length; i++) tgl("tgl" + k + sizes[i], g, i * 125, 0, 115, 40, sizes[i], tg);
			}
			g = row("UserLevel");
			ToggleGroup lv = g.gameObject.AddComponent<ToggleGroup>();
			tgl("tglUserLevelNovice", g, 0, 0, 240, 40, "RES:Prefab_tglUserLevelNovice", lv).onValueChanged
				.AddPersistentListener(d, nameof(DlgOption.eventTglUserLevelNovice_ValueChanged));
			tgl("tglUserLevelAdvanced", g, 250, 0, 240, 40, "RES:Prefab_tglUserLevelAdvanced", lv);
			// The toio row's label is inside pnlUseToioBlocks, so both hide where toio is not offered.
			Transform toio = node("pnlUseToioBlocks", p, 20, y, 960, 40, typeof(Image)).transform;
			y += 55;
			toio.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			lbl("lblUseToioBlocks", toio, "RES:Prefab_lblUseToioBlocks", 0, 0, 300, 40);
			tgl("tglUseToioBlocks", toio, 310, 0, 490, 40, "RES:Prefab_tglUseToioBlocks").onValueChanged
				.AddPersistentListener(d, nameof(DlgOption.eventTglUseToioBlocks_ValueChange));
			g = row("NumReg");
			ToggleGroup rg = g.gameObject.AddComponent<ToggleGroup>();
			tgl("tglNumRegDef", g, 0, 0, 240, 40, "10", rg);
			tgl("tglNumRegMax", g, 250, 0, 240, 40, "20", rg);
			g = row("RegCmtUseDefault");
			tgl("tglRegCmtUseDefault", g, 0, 0, 490, 40, "RES:Prefab_tglRegCmtUseDefault");
			g = row("PaletHide");
			tgl("tglPaletHide", g, 0, 0, 490, 40, "RES:Prefab_tglPaletHide");
			g = row("Lang");
			ToggleGroup lg = g.gameObject.AddComponent<ToggleGroup>();
			tgl("tglLangSystem", g, 0, 0, 200, 40, "RES:Prefab_tglLangSystem", lg);
			tgl("tglLangOverride", g, 210, 0, 200, 40, "RES:Prefab_tglLangOverride", lg).onValueChanged
				.AddPersistentListener(d, nameof(DlgOption.eventTglLangOverride_ValueChange));
			Dropdown lang = drp("drpLangOverride", g, 420, 0, 220, 40);
			// Adding options does not refresh the caption, so the caption is set to match option
			// 0.
			foreach (string o in new[] { "English", "日本語" }) lang.options.Add(new Dropdown.OptionData(o));
			lang.captionText.text = "English";
			btn("btnShowDefault", p, 20, 640, 220, 60, "RES:Prefab_btnShowDefault");
			okCancel(p, 1000, 720);
			return go;
		}

		static GameObject dlgToio()
		{
			// The panel covers 10–90% of the screen on both axes.
			GameObject go = dlgRel("DlgToio", typeof(DlgToio), 0.1f, 0.1f, 0.9f, 0.9f, out Transform p);
			stretch(R(lbl("txtTitle", p, "toio", 0, 0, 10, 10, 28)), 0.03f, 0.9f, 0.97f, 0.98f);
			Dropdown m = drp("drpPlayMattSelect", p, 0, 0, 500, 50, false, true);
			// With x null, the pivot is kept and the dropdown's anchored point sits 3% across and
			// 82% up the panel.
			pin(R(m), 0.03f, 0.82f, null);
			m.onValueChanged.AddPersistentListener(go.GetComponent<DlgToio>(), nameof(DlgToio.eventDrpPlayMattSelect_ValueChanged));
			pin(R(tgl("tglToioMattSafe", p, 0, 0, 500, 50, "RES:Prefab_tglToioMattSafe")), 0.03f, 0.68f, null);
			// The mat display covers the right half of the panel, from 50% to 97% across and 20%
			// to 88% up, with a centred pivot.
			GameObject disp = rel("pnlPlayMattDisp", p, 0.5f, 0.2f, 0.97f, 0.88f, typeof(Image));
			R(disp).pivot = new Vector2(0.5f, 0.5f);
			disp.GetComponent<Image>().color = new Color(0.95f, 0.95f, 0.95f, 1f);
			GameObject mat = node("pnlPlayMattImage", disp.transform, 0, 0, 200, 200, typeof(Image));
			// The 200 × 200 mat image is centred in the display area.
			pin(R(mat), 0.5f, 0.5f, 0);
			fill("imgPlayMattImage", mat.transform, typeof(Image)).GetComponent<Image>().raycastTarget = false;
			Image axis = fill("imgPlayMattAxis", disp.transform, typeof(Image)).GetComponent<Image>();
			axis.color = new Color(0, 0, 0, 0.2f);
			axis.raycastTarget = false;
			pin(R(btn("btnOK", p, 0, 0, 200, 50, "RES:Prefab_btnOK")), 0.5f, 0.09f, -150);
			pin(R(btn("btnCancel", p, 0, 0, 200, 50, "RES:Prefab_btnCancel")), 0.5f, 0.09f, 150);
			return go;
		}

		static GameObject dlgToioConnect()
		{
			// Not modal, so the root gets no dimming backdrop Image.
			GameObject go = dlgRel("DlgToioConnect", typeof(DlgToioConnect), 0.3f, 0.35f, 0.7f, 0.65f, out Transform p, false);
			stretch(R(lbl("txtMsg", p, "", 0, 0, 10, 10, 24, TextAnchor.MiddleCenter)), 0.05f, 0.4f, 0.95f, 0.95f);
			Button ok = btn("btnOK", p, 0, 0, 200, 50, "RES:Prefab_btnOK");
			pin(R(ok), 0.5f, 0.17f, 0);
			// btnOK starts hidden. It shares btnCancel's centred spot, so only one of them at a
			// time avoids overlapping.
			ok.gameObject.SetActive(false);
			pin(R(btn("btnCancel", p, 0, 0, 200, 50, "RES:Prefab_btnCancel")), 0.5f, 0.17f, 0);
			return go;
		}

		static GameObject dlgVideo()
		{
			GameObject go = dlgFixed("DlgVideo", typeof(DlgVideo), 1000, 720, out Transform p);
			Component d = go.GetComponent<DlgVideo>();
			lbl("txtTitle", p, "", 20, 10, 960, 50, 28);
			// The VideoPlayer sits on the same object as a black Image that marks its area and
			// takes no pointer hits.
			GameObject v = node("vdoPlayer", p, 20, 70, 960, 470, typeof(Image), typeof(VideoPlayer));
			v.GetComponent<Image>().color = Color.black;
			v.GetComponent<Image>().raycastTarget = false;
			GameObject prog = node("pnlProgress", p, 20, 555, 960, 24, typeof(Image));
			prog.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 1f);
			// The progress strip reports pointer-down through an EventTrigger entry.
			trig(prog, EventTriggerType.PointerDown, d, nameof(DlgVideo.eventPnlProgress_PointerDown));
			// The progress bar starts with zero width inside the strip.
			Image bar = img("imgProgressBar", prog.transform, 0, 0, 0, 24, false);
			bar.color = new Color(0.2f, 0.5f, 1f, 1f);
			string[,] bs = { { "btnRewind", "|<", nameof(DlgVideo.eventBtnRewind_Click) }, { "btnBackward", "<<", nameof(DlgVideo.eventBtnBackward_Click) },
				{ "btnPlay", ">", nameof(DlgVideo.eventBtnPlay_Click) }, { "btnPause", "||", nameof(DlgVideo.eventBtnPause_Click) },
				{ "btnForward", ">>", nameof(DlgVideo.eventBtnForward_Click) }, { "btnMute", "RES:Prefab_btnMute", nameof(DlgVideo.eventBtnMute) } };
			// Six buttons at x 20, 140, 260, 380, 500 and 620, each 110 wide with 10 px gaps.
			for (int i = 0; i < bs.GetLength(0); i++)
				btn(bs[i, 0], p, 20 + i * 120, 600, 110, 60, bs[i, 1]).onClick.AddPersistentListener(d, bs[i, 2]);
			btn("btnExit", p, 780, 600, 200, 60, "RES:Prefab_btnExit").onClick.AddPersistentListener(d, nameof(DlgVideo.eventBtnExit_Click));
			// okCancel returns only btnCancel, so btnOK is found by name to hide it too.
			okCancel(p, 1000, 720).gameObject.SetActive(false);
			p.Find("btnOK").gameObject.SetActive(false);
			return go;
		}

		static GameObject dlgAbout()
		{
			GameObject go = dlgFixed("DlgAbout", typeof(DlgAbout), 1000, 720, out Transform p);
			Component d = go.GetComponent<DlgAbout>();
			lbl("txtTitle", p, "RES:Str_ProgramTitleLocal", 20, 10, 960, 50, 28);
			lbl("txtProgramVersion", p, "Version", 20, 70, 960, 40);
			lbl("txtProgramURL", p, "RES:Str_ProgramBaseURL", 20, 115, 620, 44);
			btn("btnURLCopy", p, 660, 115, 150, 44, "RES:Prefab_btnCopy").onClick.AddPersistentListener(d, nameof(DlgAbout.eventBtnURLCopy_Click));
			btn("btnURLOpen", p, 830, 115, 150, 44, "RES:Prefab_btnURLOpen").onClick.AddPersistentListener(d, nameof(DlgAbout.eventBtnURLOpen_Click));
			string[,] bs = { { "btnShowContract", "RES:Prefab_btnShowContract", nameof(DlgAbout.eventBtnShowContract_Click) },
				{ "btnShowNotoFont", "Noto font", nameof(DlgAbout.eventBtnShowNotoFont_Click) },
				{ "btnShowWebGLInput", "WebGLInput", nameof(DlgAbout.eventBtnShowWebGLInput_Click) },
				{ "btnShowToioSDK", "toio SDK", nameof(DlgAbout.eventBtnShowToioSDK_Click) } };
			// Four buttons at x 20, 260, 500 and 740, each 225 wide.
			for (int i = 0; i < bs.GetLength(0); i++)
				btn(bs[i, 0], p, 20 + i * 240, 170, 225, 50, bs[i, 1]).onClick.AddPersistentListener(d, bs[i, 2]);
			ScrollRect s = scr("scrShowCreditInfo", p, 20, 235, 960, 390, 0);
			// The credit text hangs from the top of the scroll content, and FitContent sets its
			// height to the text's preferred height.
			topText(lbl("txtShowCreditInfo", s.content, "", 0, 0, 0, 0, 18, TextAnchor.UpperLeft));
			okCancel(p, 1000, 720).gameObject.SetActive(false);
			return go;
		}

		// ---- dialog frames ----

		/// <summary>A full-screen dialog root (a dimmed backdrop that blocks the screen when modal) with the dialog class.</summary>
		static GameObject dlgRoot(string name, Type cls, bool modal)
		{
			// A modal root gets an Image tinted 40% black across the whole screen.
			GameObject go = modal ? fill(name, null, typeof(Image)) : fill(name, null);
			if (modal) go.GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
			go.AddComponent(cls);
			return go;
		}

		/// <summary>A dialog whose pnlDialog has a fixed size, centred.</summary>
		static GameObject dlgFixed(string name, Type cls, float w, float h, out Transform pnl)
		{
			GameObject go = dlgRoot(name, cls, true);
			GameObject p = node("pnlDialog", go.transform, 0, 0, w, h, typeof(Image));
			// An offset of 0 centres the pivot, so the panel sits at the exact middle of the
			// screen.
			pin(R(p), 0.5f, 0.5f, 0);
			pnl = p.transform;
			return go;
		}

		/// <summary>A dialog whose pnlDialog spans the given anchors (the portrait layout DlgCommon keeps).</summary>
		static GameObject dlgRel(string name, Type cls, float x0, float y0, float x1, float y1, out Transform pnl, bool modal = true)
		{
			GameObject go = dlgRoot(name, cls, modal);
			GameObject p = rel("pnlDialog", go.transform, x0, y0, x1, y1, typeof(Image));
			// A centred pivot keeps the panel symmetric about its anchor span.
			R(p).pivot = new Vector2(0.5f, 0.5f);
			pnl = p.transform;
			return go;
		}

		/// <summary>btnOK and btnCancel at the bottom right of a fixed-size pnlDialog; returns btnCancel.</summary>
		static Button okCancel(Transform p, float w, float h)
		{
			// Places both buttons 20 px from the right and bottom edges with a 20 px gap between
			// them. For 1000 × 720 they sit at x 560 and 780, y 640.
			btn("btnOK", p, w - 440, h - 80, 200, 60, "RES:Prefab_btnOK");
			return btn("btnCancel", p, w - 220, h - 80, 200, 60, "RES:Prefab_btnCancel");
		}

		// ---- widgets ----

		static RectTransform R(Component c) => c.GetComponent<RectTransform>();
		static RectTransform R(GameObject g) => g.GetComponent<RectTransform>();

		/// <summary>
		/// Zero offsets make the rect cover exactly the anchor fractions of its parent, whatever
		/// size it was built with.
		/// </summary>
		static void stretch(RectTransform rt, float x0, float y0, float x1, float y1)
		{
			rt.anchorMin = new Vector2(x0, y0);
			rt.anchorMax = new Vector2(x1, y1);
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
		}

		static GameObject rel(string name, Transform p, float x0, float y0, float x1, float y1, params Type[] comps)
		{
			GameObject go = fill(name, p, comps);
			stretch(R(go), x0, y0, x1, y1);
			return go;
		}

		/// <summary>Anchors rt at the relative point (ax, ay) of its parent, keeping its size; x is the centre's offset (null: keep the top-left pivot).</summary>
		static void pin(RectTransform rt, float ax, float ay, float? x)
		{
			// A null x keeps the pivot and puts the rect's pivot on the anchor point. pin(rt,
			// 0.5f, 0.11f, -150) centres the rect 150 px left of the middle, 11% up.
			rt.anchorMin = rt.anchorMax = new Vector2(ax, ay);
			if (x.HasValue) rt.pivot = new Vector2(0.5f, 0.5f);
			rt.anchoredPosition = new Vector2(x ?? 0, 0);
		}

		static void inset(RectTransform rt, float l, float r, float t, float b)
		{
			// Margins from the parent's edges: left and bottom go positive in offsetMin, right and
			// top go negative in offsetMax.
			rt.offsetMin = new Vector2(l, b);
			rt.offsetMax = new Vector2(-r, -t);
		}

		static Image img(string name, Transform p, float x, float y, float w, float h, bool ray = true)
		{
			Image i = node(name, p, x, y, w, h, typeof(Image)).GetComponent<Image>();
			i.raycastTarget = ray;
			return i;
		}

		/// <summary>A full-height bar of the given width at the left of its parent (caret, selection).</summary>
		static void bar(string name, Transform p, float w, Color c)
		{
			// Anchored along the left edge over the full height, so the bar is always as tall as
			// its parent and w wide. The selection bar starts at width 0 and the caret at 3.
			Image i = img(name, p, 0, 0, w, 0, false);
			i.color = c;
			RectTransform rt = R(i);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = new Vector2(0, 1);
			rt.sizeDelta = new Vector2(w, 0);
		}

		static Text lbl(string name, Transform p, string s, float x, float y, float w, float h, int size = 24, TextAnchor a = TextAnchor.MiddleLeft)
		{
			Text t = text(name, p, s, x, y, w, h, size);
			t.alignment = a;
			t.raycastTarget = false;
			return t;
		}

		static Button btn(string name, Transform p, float x, float y, float w, float h, string caption = null)
		{
			Button b = button(name, p, x, y, w, h, caption);
			// Centres the caption and keeps it from taking pointer hits away from the button.
			foreach (Text t in b.GetComponentsInChildren<Text>(true))
			{
				t.alignment = TextAnchor.MiddleCenter;
				t.raycastTarget = false;
			}
			return b;
		}

		static Toggle tgl(string name, Transform p, float x, float y, float w, float h, string caption, ToggleGroup g = null)
		{
			Toggle t = toggle(name, p, x, y, w, h, caption);
			// The checkmark never catches the pointer, so clicks reach the toggle's own target
			// graphic.
			t.graphic.raycastTarget = false;
			t.graphic.color = new Color(0.2f, 0.4f, 0.9f, 1f);
			foreach (Text l in t.GetComponentsInChildren<Text>(true))
			{
				l.alignment = TextAnchor.MiddleLeft;
				l.raycastTarget = false;
			}
			if (g != null) t.group = g;
			return t;
		}

		static InputField inp(string name, Transform p, float x, float y, float w, float h, int size = 24, string placeholder = "Enter text...")
		{
			GameObject go = node(name, p, x, y, w, h, typeof(Image));
			InputField f = go.AddComponent<InputField>();
			f.targetGraphic = go.GetComponent<Image>();
			// The grey placeholder and the text share the same 8 px horizontal and 2 px vertical
			// inset, so they line up.
			Text ph = lbl("Placeholder", go.transform, placeholder, 0, 0, 0, 0, size);
			ph.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			inset(R(ph), 8, 8, 2, 2);
			f.placeholder = ph;
			f.textComponent = lbl("Text", go.transform, "", 0, 0, 0, 0, size);
			inset(R(f.textComponent), 8, 8, 2, 2);
			return f;
		}

		/// <summary>A ScrollRect whose Content spans the viewport's width and grows with its children (layout group + size fitter).</summary>
		static ScrollRect scr(string name, Transform p, float x, float y, float w, float h, float spacing)
		{
			// The content starts as tall as the view. FitContent then sets its real height, and
			// horizontal scrolling is off.
			ScrollRect s = scroll(name, p, x, y, w, h, h);
			s.horizontal = false;
			RectTransform c = s.content;
			c.anchorMax = new Vector2(1, 1);
			c.sizeDelta = new Vector2(0, h);
			// FitContent takes over the content's height from here on.
			c.gameObject.AddComponent<FitContent>().spacing = spacing;
			return s;
		}

		/// <summary>A scroll view at relative anchors holding one wrapping Text.</summary>
		static void scrText(string name, string textName, Transform p, float x0, float y0, float x1, float y1)
		{
			// The 100 × 100 size is replaced by the relative anchors that stretch applies next.
			ScrollRect s = scr(name, p, 0, 0, 100, 100, 0);
			stretch(R(s), x0, y0, x1, y1);
			topText(lbl(textName, s.content, "", 0, 0, 0, 0, 22, TextAnchor.UpperLeft));
		}

		static void topText(Text t)
		{
			RectTransform rt = R(t);
			// Anchored to the top edge over the full width: 10 px narrower than the content, 5 px
			// in from the left, and 30 px tall until FitContent applies the preferred height.
			rt.anchorMin = new Vector2(0, 1);
			rt.anchorMax = new Vector2(1, 1);
			rt.sizeDelta = new Vector2(-10, 30);
			rt.anchoredPosition = new Vector2(5, 0);
		}

		/// <summary>A Dropdown as Unity's default one: Label, Arrow and an inactive Template (ScrollRect, Viewport/Content/Item).</summary>
		static Dropdown drp(string name, Transform p, float x, float y, float w, float h, bool images = false, bool scrollToValue = false)
		{
			GameObject go = node(name, p, x, y, w, h, typeof(Image));
			Dropdown d = go.AddComponent<Dropdown>();
			d.targetGraphic = go.GetComponent<Image>();
			// Font size is 55% of the height, so a 42 px dropdown uses 23.
			int size = (int)(h * 0.55f);
			d.captionText = lbl("Label", go.transform, "", 0, 0, 0, 0, size);
			// 25 px on the right leave room for the arrow.
			inset(R(d.captionText), 10, 25, 2, 2);
			if (images) d.captionImage = img("Image", go.transform, 5, 5, h - 10, h - 10, false);
			Image arrow = img("Arrow", go.transform, 0, 0, 16, 16, false);
			arrow.color = Color.gray;
			RectTransform art = R(arrow);
			// The arrow sits at the right edge, vertically centred, 5 px in.
			art.anchorMin = art.anchorMax = new Vector2(1, 0.5f);
			art.pivot = new Vector2(1, 0.5f);
			art.anchoredPosition = new Vector2(-5, 0);

			// Items are 80% of the dropdown height. For h = 42, ih is 33.6 and the list is
			// max(150, 168) = 168 tall.
			float ih = h * 0.8f;
			ScrollRect tpl = scroll("Template", go.transform, 0, h, w, Math.Max(150, ih * 5), ih);
			tpl.horizontal = false;
			// Anchored to the bottom edge with the pivot at the top, so the list hangs down below
			// the dropdown and overlaps it by 2 px.
			stretch(R(tpl), 0, 0, 1, 0);
			RectTransform trt = R(tpl);
			trt.pivot = new Vector2(0.5f, 1);
			trt.sizeDelta = new Vector2(0, Math.Max(150, ih * 5));
			trt.anchoredPosition = new Vector2(0, 2);
			RectTransform c = tpl.content;
			c.anchorMax = new Vector2(1, 1);
			c.sizeDelta = new Vector2(0, ih);
			GameObject item = node("Item", c, 0, 0, 0, ih);
			RectTransform irt = R(item);
			irt.anchorMax = new Vector2(1, 1);
			Toggle it = item.AddComponent<Toggle>();
			it.targetGraphic = fill("Item Background", item.transform, typeof(Image)).GetComponent<Image>();
			// The 16 px checkmark is centred vertically in the item: (ih − 16) / 2 from the top.
			it.graphic = img("Item Checkmark", item.transform, 4, (ih - 16) / 2, 16, 16, false);
			it.isOn = true;
			float tx = 25;
			if (images)
			{
				d.itemImage = img("Item Image", item.transform, 25, 3, ih - 6, ih - 6, false);
				// With item images, the label moves right by one item height to clear the image.
				tx += ih;
			}
			d.itemText = lbl("Item Label", item.transform, "", 0, 0, 0, 0, size);
			inset(R(d.itemText), tx, 5, 1, 1);
			if (scrollToValue) tpl.gameObject.AddComponent<DropdownScrollTemplate>();
			// The template stays inactive until the dropdown opens and builds its list from it.
			tpl.gameObject.SetActive(false);
			d.template = trt;
			return d;
		}

		static void trig(GameObject go, EventTriggerType id, Component target, string method)
		{
			// Reuses an existing EventTrigger, so several entries on one object share a single
			// component.
			EventTrigger et = go.GetComponent<EventTrigger>();
			if (et == null) et = go.AddComponent<EventTrigger>();
			EventTrigger.Entry e = new EventTrigger.Entry { eventID = id };
			e.callback.AddPersistentListener(target, method);
			et.triggers.Add(e);
		}
	}

	/// <summary>What a VerticalLayoutGroup with a ContentSizeFitter does on a scroll view's Content: stacks the active
	/// children from the top (a Text child takes its preferred height) and makes the Content as tall as they are.</summary>
	public class FitContent : MonoBehaviour
	{
		public float spacing;

		/// <summary>
		/// For active children 30 and 50 tall with spacing 10, the children go to y 0 and −40. The
		/// content becomes 100 tall, because spacing is added after every child, the last one
		/// included.
		/// </summary>
		void LateUpdate()
		{
			float y = 0;
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform c = transform.GetChild(i);
				// Inactive children are skipped and take no space.
				if (!c.gameObject.activeSelf) continue;
				RectTransform rt = c.GetComponent<RectTransform>();
				Text t = c.GetComponent<Text>();
				// A Text child is resized to its preferred height only when the size differs, and
				// the same applies to each position write below.
				if (t != null && rt.rect.height != t.preferredHeight) rt.sizeDelta = new Vector2(rt.sizeDelta.x, t.preferredHeight);
				// Negative y places each child further down from the top of the content.
				if (rt.anchoredPosition.y != -y) rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -y);
				y += rt.rect.height + spacing;
			}
			RectTransform own = GetComponent<RectTransform>();
			if (own.sizeDelta.y != y) own.sizeDelta = new Vector2(own.sizeDelta.x, y);
		}
	}
}
