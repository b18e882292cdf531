/*
 * Builds and places the block palette, a side panel that is either shown with a title or, when
 * Settings.flgPaletHide is set, slides open and closed behind a narrow open bar. eventResize runs
 * on a size change and on a user-level change. It sets offsets for the palette parts and the main
 * panel, opens or closes the base, then calls showBlks. showBlks rebuilds the content: category
 * labels with blocks in rows of getColNum columns, then user program blocks under their own label.
 * The content height is set to the total drawn depth, and flgPanelPaletBaseOpen holds the open
 * state that setPanelPaletBasePosSize applies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock
{
	// パレットパネル
	public class PanelPalet : PanelBase
	{
		/// <summary>
		/// clearBlks also uses this prefab name to find the labels to destroy.
		/// </summary>
		const string CPaletLabelPFName = "PaletLabel";

		Image panelPaletBase;
		Button btnPanelPaletBaseOpen;
		Image panelPaletBaseOpenBar;
		Image panelPaletBaseCont;
		Image panelPaletBaseTitle;

		/// <summary>
		/// Both values are measured once in Awake from the layout sizes at that moment.
		/// </summary>
		float widthPanelPaletBaseOpenBar;
		float heightPanelPaletBaseTitle;

		bool flgPanelPaletBaseOpen;

		const float CPanelPaletScrollWidth = 20f;
		const float CPalet_Margin_Y_Edge = 10;
		const float CPalet_Margin_Y_Group = 15;
		const float CPalet_Margin_Y = 8;
		const float CPalet_Margin_X_Edge = 10;
		const float CPalet_Margin_X = 8;

		ListBlocksPalet listBlocksPalet;

		/// <summary>
		/// This is never changed in this class, so the width always comes from the content size.
		/// </summary>
		bool flgPanelPaletLeftSide = true;

		Vector2 lastRTFSize;
		/// <summary>
		/// This marks where the standard blocks end. showBlks writes it and showBlkUser starts the
		/// user section there.
		/// </summary>
		Vector2 vecBlkUser;

		protected override void Awake()
		{
			base.Awake();

			// The base is searched for under the main canvas's object, not under this panel.
			panelPaletBase = CommonUnity.getCompDecendant<Image>(main.gameObject, "panelPaletBase");
			panelPaletBaseOpenBar = CommonUnity.getCompDecendant<Image>(panelPaletBase.gameObject, "panelPaletBaseOpenBar");
			panelPaletBaseCont = CommonUnity.getCompDecendant<Image>(panelPaletBase.gameObject, "panelPaletBaseCont");
			panelPaletBaseTitle = CommonUnity.getCompDecendant<Image>(panelPaletBase.gameObject, "panelPaletBaseTitle");
			btnPanelPaletBaseOpen = CommonUnity.getCompDecendant<Button>(panelPaletBase.gameObject, "btnPanelPaletBaseOpen");

			// パレットリストの生成
			listBlocksPalet = new ListBlocksPalet(main, this);

			widthPanelPaletBaseOpenBar = panelPaletBaseOpenBar.GetComponent<RectTransform>().rect.width;
			heightPanelPaletBaseTitle = panelPaletBaseTitle.GetComponent<RectTransform>().rect.height;
		}

		protected override void Start()
		{
			base.Start();

			// パレットを作成する
			changeUserLevel();
		}

		void Update()
		{
			checkResize();
			ObdeMex.CommonUnity.scrollByMouseWheel(GetComponent<ScrollRect>());
		}

		void checkResize()
		{
			Vector2 size = GetComponent<RectTransform>().rect.size;

			if (lastRTFSize != size) {
				lastRTFSize = size;

				eventResize();
			}
		}

		public void eventResize()
		{
			if (Settings.flgPaletHide) {
				CommonUnity.setCompActive(panelPaletBaseOpenBar, true);
				CommonUnity.setCompActive(panelPaletBaseTitle, false);
				// In hidden mode the open bar replaces the title, and the main panel's offset is
				// set only to the closed width. The palette base is then moved to the front when
				// opened.
				CommonUnity.setRTFOffsets(panelPaletBaseCont.GetComponent<RectTransform>(), null, null, -widthPanelPaletBaseOpenBar, null);
				CommonUnity.setRTFOffsets(GetComponent<RectTransform>(), null, 0f, null, null);

				float widthClose = getPanelPaletBaseWidthClose();
				CommonUnity.setRTFOffsets(main.panelMain.GetComponent<RectTransform>(), widthClose, null, null, null);
				openPanelPaletBase(ENOnOffToggle.off);
			} else {
				CommonUnity.setCompActive(panelPaletBaseOpenBar, false);
				CommonUnity.setCompActive(panelPaletBaseTitle, true);
				CommonUnity.setRTFOffsets(panelPaletBaseCont.GetComponent<RectTransform>(), null, null, 0f, null);
				CommonUnity.setRTFOffsets(GetComponent<RectTransform>(), null, -heightPanelPaletBaseTitle, null, null);

				float widthOpen = getPanelPaletBaseWidthOpen();
				CommonUnity.setRTFOffsets(main.panelMain.GetComponent<RectTransform>(), widthOpen, null, null, null);
				openPanelPaletBase(ENOnOffToggle.on);
			}

			// Every resize ends by destroying and recreating all palette labels and blocks.
			showBlks();
		}

		public void changeUserLevel()
		{
			eventResize();
		}

		float getPanelPaletBaseWidthClose()
		{
			return widthPanelPaletBaseOpenBar;
		}

		float getPanelPaletBaseWidthOpen()
		{
			float getContentWidth()
			{
				// Content width is (block width + 8)·columns + 20. For example, block 80 with 3
				// columns gives 88·3 + 20 = 284.
				return (BlkBase.getBlkSizeScaled(true).x + CPalet_Margin_X) * getColNum() + CPanelPaletScrollWidth;
			}

			float width;

			if (flgPanelPaletLeftSide) {
				if (Settings.flgPaletHide) {
					// Hidden mode adds the open bar width on top of an extra scroll width; for the
					// example, 284 + 20 = 304 when not hidden.
					width = getContentWidth() + CPanelPaletScrollWidth + getPanelPaletBaseWidthClose();
				} else {
					width = getContentWidth() + CPanelPaletScrollWidth;
				}
			} else {
				width = main.rtfMain.rect.width;
			}

			return width;
		}

		int getColNum()
		{
			float getContentWidthMax()
			{
				float width;

				// The maximum content width is 50% of the canvas capped at 600 when hidden, and
				// 30% capped at 400 otherwise.
				float mainCanvWidth = main.getMainCanvSize().x;
				if (Settings.flgPaletHide) {
					width = Mathf.Min(mainCanvWidth * 0.5f, 600f);
				} else {
					width = Mathf.Min(mainCanvWidth * 0.3f, 400f);
				}

				return width;
			}

			float blkWidthScaled = BlkBase.getBlkSizeScaled(true).x;
			// For example, a 1000-wide canvas, not hidden, with block width 80 gives min(300, 400)
			// = 300 and floor(280 / 88) = 3 columns; anything below 1 is raised to 1.
			int colNum = Mathf.FloorToInt((getContentWidthMax() - CPanelPaletScrollWidth) / (blkWidthScaled + CPalet_Margin_X));
			if (colNum <= 0) {
				colNum = 1;
			}

			return colNum;
		}

		public ListBlocksPalet getListBlocksPalet()
		{
			return listBlocksPalet;
		}

		public float getScrollHeight()
		{
			RectTransform rtfViewport = goViewport.GetComponent<RectTransform>();
			// The result is negative when the content fits inside the viewport.
			return goContent.GetComponent<RectTransform>().rect.height - rtfViewport.rect.height;
		}

		public void closePalet()
		{
			openPanelPaletBase(ENOnOffToggle.off);
		}

		void openPanelPaletBase(ENOnOffToggle oft)
		{
			// In hidden mode on, off and toggle act on the stored state. Otherwise the base is
			// forced open, and an off request returns without repositioning.
			if (Settings.flgPaletHide) {
				flgPanelPaletBaseOpen = CommonSub.convOnOffToggle(oft, flgPanelPaletBaseOpen);
			} else {
				flgPanelPaletBaseOpen = true;
				if (oft == ENOnOffToggle.off) {
					return;
				}
			}

			setPanelPaletBasePosSize();
		}

		public void setPanelPaletBasePosSize()
		{
			float mainCanvPosX = main.rtfMain.rect.width / 2;
			CommonUnity.setRTFWidth(panelPaletBase.GetComponent<RectTransform>(), getPanelPaletBaseWidthOpen());

			float widthPaletOpen;
			if (Settings.flgPaletHide) {
				widthPaletOpen = panelPaletBaseOpenBar.GetComponent<RectTransform>().rect.width;
			} else {
				widthPaletOpen = 0f;
			}

			RectTransform RTFPanelPaletBaseCont = panelPaletBaseCont.GetComponent<RectTransform>();

			if (flgPanelPaletBaseOpen) {
				btnPanelPaletBaseOpen.GetComponent<Image>().sprite = CommonSub.getResourceImage("btnPullLeft");

				CommonUnity.setRTFOffsets(RTFPanelPaletBaseCont, 0, null, -widthPaletOpen, null);

				// The open base sits at x = −half the main canvas width.
				CommonUnity.setTFLocalPosX(panelPaletBase.transform, -mainCanvPosX);

				if (Settings.flgPaletHide) {
					// Only the hidden-mode palette is brought in front so it overlays the main
					// panel; the closed base is always sent back.
					CommonUnity.setCompToFront(panelPaletBase);
				}
			} else {
				btnPanelPaletBaseOpen.GetComponent<Image>().sprite = CommonSub.getResourceImage("btnPullRight");

				CommonUnity.setRTFOffsets(RTFPanelPaletBaseCont, -200, null, -200 - widthPaletOpen, null);

				// The closed base moves left by the open width less the bar width. For example,
				// open width 304 and bar 30 put it 274 left of its open position.
				float posPane = widthPaletOpen - getPanelPaletBaseWidthOpen();

				CommonUnity.setTFLocalPosX(panelPaletBase.transform, posPane - mainCanvPosX);

				CommonUnity.setCompToBack(panelPaletBase);
			}
		}

		// Label 作成
		float createPaletLabel(float drawY, string title)
		{
			// パレット
			GameObject goLabel = CommonUnity.createPrefab(CPaletLabelPFName, goContent.transform, null);
			// Only y is set; x stays as the prefab placed it.
			Vector2 labelPos = goLabel.transform.localPosition;
			labelPos.y = drawY;
			goLabel.transform.localPosition = labelPos;
			goLabel.GetComponentInChildren<Text>().text = title;

			// The label height is scaled by the same factor as the blocks and returned so the
			// caller can move down past it.
			float height = goLabel.GetComponent<RectTransform>().rect.height * BlkBase.getBlkSizeScaledFactor(true).y;
			CommonUnity.setRTFHeight(goLabel.GetComponent<RectTransform>(), height);

			return height;
		}

		public void showBlks()
		{
			// The base is repositioned first, then old labels and blocks are removed before the
			// layout is redrawn.
			setPanelPaletBasePosSize();

			clearBlks(false);

			// 描画開始位置
			Vector2 drawPos = new Vector2(0, 0);
			drawPos.y -= CPalet_Margin_Y_Edge;

			float labelHeight;

			// 上記で作成した位置情報をもとに、ブロックを作成・配置

			int colNum = getColNum();
			Vector2 blkSize = BlkBase.getBlkSizeScaled(true);
			List<string> list = BlkTypeUtil.getAllName(true, true, !Settings.flgUseToioBlocks);
			ENBlockCategory prevCateg = ENBlockCategory.none;
			int col = 0;
			for (int i = 0; i < list.Count; i++) {
				string blkName = list[i];
				ENBlockCategory currCateg = BlkTypeUtil.getCategory(blkName);
				// A label starts whenever the category differs from the previous name's, so list
				// order decides grouping. A category appearing in two separate runs gets two
				// labels.
				if (prevCateg != currCateg || i == 0) {
					if (i != 0) {
						// Every group after the first moves down one block row plus the group
						// margin before its label.
						drawPos.y -= blkSize.y + CPalet_Margin_Y_Group;
					}
					labelHeight = createPaletLabel(drawPos.y, BlockCategoryUtil.getIDInfo(currCateg));
					drawPos.y -= labelHeight + CPalet_Margin_Y;
					drawPos.x = CPalet_Margin_X_Edge;
					col = 0;
				} else {
					drawPos.x += blkSize.x + CPalet_Margin_Y;
					col++;
				}

				// The row wraps when col reaches colNum; with 3 columns, the fourth block of a
				// category starts a new row.
				if (col >= colNum) {
					drawPos.y -= blkSize.y + CPalet_Margin_Y;
					drawPos.x = CPalet_Margin_X_Edge;
					col = 0;
				}

				listBlocksPalet.newBlock(blkName, null).showAtLocation(drawPos);

				prevCateg = currCateg;
			}
			// The extra drop after the last block makes the content height include the last row.
			drawPos.y -= blkSize.y + CPalet_Margin_Y;

			CommonUnity.setRTFHeight(goContent.GetComponent<RectTransform>(), -drawPos.y);

			vecBlkUser = drawPos;

			// ブロックユーザの表示
			showBlkUser();
		}

		public void showBlkUser()
		{
			clearBlks(true);

			// With exactly one manager the user section is skipped and the content height falls
			// back to the end of the standard blocks.
			if (main.getListBlkUserMng().Count == 1) {
				CommonUnity.setRTFHeight(goContent.GetComponent<RectTransform>(), -vecBlkUser.y);
				return;
			}
			float labelHeight;

			// 描画開始位置
			Vector2 drawPos = vecBlkUser;

			// 上記で作成した位置情報をもとに、ブロックを作成・配置

			int colNum = getColNum();
			Vector2 blkSize = BlkBase.getBlkSizeScaled(true);
			labelHeight = createPaletLabel(drawPos.y, BlockCategoryUtil.getIDInfo(ENBlockCategory.user));
			drawPos.y -= labelHeight + CPalet_Margin_Y;
			drawPos.x = CPalet_Margin_X_Edge;
			int col = 0;
			for (int i = 0; i < main.getListBlkUserMng().Count; i++) {
				BlkUserMng blkUserMng = main.getListBlkUserMng()[i];
				// Only program-type managers get a block, so col counts placed blocks rather than
				// list entries.
				if (blkUserMng.getMngType() == ENBlkUserMngType.program) {
					listBlocksPalet.newBlock("BlkUser", blkUserMng).showAtLocation(drawPos);

					col++;
					if (col >= colNum) {
						drawPos.x = CPalet_Margin_X_Edge;
						drawPos.y -= blkSize.y + CPalet_Margin_Y;
						col = 0;
					} else {
						drawPos.x += blkSize.x + CPalet_Margin_Y;
					}
				}
			}
			drawPos.y -= BlkBase.getBlkSizeScaled(true).y + CPalet_Margin_Y;

			CommonUnity.setRTFHeight(goContent.GetComponent<RectTransform>(), -drawPos.y);
		}

		// ブロック削除
		public void clearBlks(bool flgBlkUserOnly)
		{
			// パレット
			List<GameObject> list = CommonUnity.getListGOChild(goContent, CPaletLabelPFName);

			foreach (GameObject goLabel in list) {
				// With flgBlkUserOnly, only labels whose text contains the user category text are
				// destroyed; otherwise every label is destroyed.
				if (!flgBlkUserOnly || goLabel.GetComponentInChildren<Text>().text.Contains(BlockCategoryUtil.getIDInfo(ENBlockCategory.user))) {
					GameObject.Destroy(goLabel);
				}
			}

			listBlocksPalet.delAllBlks(flgBlkUserOnly);
		}


		// パレット表示クリア
		public void clearDispPalet(bool flgClose)
		{
			clearBlkSelected();

			if (flgClose) {
				openPanelPaletBase(ENOnOffToggle.off);
			}
		}

		public void setBlkSelected(BlkBase blk)
		{
			setBlkSelectedBase(blk, false);
			dispBlkSelected();
			main.clearDisp(true, true, false, false, false);
		}

		void clearBlkSelected()
		{
			clearBlkSelectedBase();
			dispBlkSelected();
		}

		void dispBlkSelected()
		{
			// Every palette block re-applies its selection status after the selection changes.
			foreach (BlkBase blk in listBlocksPalet) {
				blk.setBlkStatus(ENBlkStatusSetting.selStatus);
			}
		}

		#region event

		// 空白をクリックされた
		public void eventPanelPalet_Click(BaseEventData data)
		{
			// The click is ignored when checkEventClickDistance rejects the pointer event.
			if (!CommonBlk.checkEventClickDistance((PointerEventData)data)) {
				return;
			}

			main.clearDisp(false, true, false, false, false);
		}

		// スライドボタンをクリックされた
		public void eventPanelPaletBaseOpenBar_Click(BaseEventData data)
		{
			if (!CommonBlk.checkEventClickDistance((PointerEventData)data)) {
				return;
			}

			eventBtnPanelPaletBaseOpen_Click();
		}

		// スライドボタンをクリックされた
		public void eventBtnPanelPaletBaseOpen_Click()
		{
			openPanelPaletBase(ENOnOffToggle.toggle);
		}

		// フリック
		public void eventFlick(ENFlickDirection dir, Vector2 startMCPos)
		{
			switch (dir) {
			case ENFlickDirection.left:
				// A left flick closes the palette only if it is open and the flick started within
				// the open width. A right flick opens it only if it is closed and the flick
				// started within the bar width.
				if (flgPanelPaletBaseOpen && startMCPos.x < getPanelPaletBaseWidthOpen()) { // 開かれており、左よりをドラッグで開始
					openPanelPaletBase(ENOnOffToggle.off);
				}
				break;
			case ENFlickDirection.right:
				if (!flgPanelPaletBaseOpen && startMCPos.x < getPanelPaletBaseWidthClose()) { // 開かれていない、左端をドラッグで開始
					openPanelPaletBase(ENOnOffToggle.on);
				}
				break;
			}
		}

		#endregion event
	}
}
