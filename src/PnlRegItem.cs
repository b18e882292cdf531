/*
 * Shows one register's panel: its title, its current value in a numeric input, and an optional
 * comment field. Awake finds the child widgets, creates the value input in code, and records the
 * panel's full size. The owner must call initItem before any display or event method, because
 * those rely on regNo and the parent panel. Whether the comment row shows, and so the panel's
 * height, follows the program header's shared flag.
 */
using ObdeMex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ProgrammingBlock
{
	/****************************************************************************************/
	/* 50レジスタエリアに表示される個々のパネル */
	/****************************************************************************************/
	public class PnlRegItem : MonoBehaviour
	{
		/* メインキャンバス */
		private CanvMain main;
		/* レジスタ番号 1〜50 */
		private int regNo;

		/* 上部 */
		private Text		txtTitle;

		/* 中部 */
		private InpNumQuavedex	inpReg;

		/* 下部 */
		private InputField	inpComment;
		/* オリジナルサイズ */
		private Vector2		sizeOrig;

		/* 親のパネル */
		private PnlRegAreaMain	pnlRegAreaMain;

		void Awake()
		{
			main = CanvMain.getCanvMain();

			/* 上部 */
			txtTitle = this.gameObject.getCompDecendant<Text>("txtTitle");

			/* 下部 */
			inpComment = this.gameObject.getCompDecendant<InputField>("inpComment");

			// The value input is placed from the comment field's rect, so it shares the comment's
			// x position and width.
			var rtfComment = inpComment.GetComponent<RectTransform>();

			/* 中部 */
			var newPos = new Vector2(rtfComment.rect.x, -20.0f);
			var newSize = new Vector2(rtfComment.rect.width, 25.0f);
			// The input is built in code rather than found in the hierarchy, so it exists only
			// after this Awake has run.
			inpReg = InpNumQuavedex.createInpNumQuavedex(this.transform, "inpReg", null, newPos, newSize, true);

			// The full size is read once here, before any height change, so getSizeOwn can always
			// scale from the unshrunk height.
			sizeOrig = this.GetComponent<RectTransform>().rect.size;
		}

		/* 初期化 */
		public void initItem(PnlRegAreaMain pnlRegAreaMain, int regNo)
		{
			this.pnlRegAreaMain = pnlRegAreaMain;
			this.regNo = regNo;

			// The title shows the register number as text made by BlkBase, not the raw integer.
			txtTitle.text = BlkBase.convRegIntToStr(regNo);
		}


		void Start()
		{
		}

		void Update()
		{
		}

		/* コメント行表示・非表示状態に合わせて、内部の表示状態とサイズを合わせる */
		public void setCommentActive()
		{
			// The comment field is shown or hidden first and the height is then fitted to it, so
			// both follow the same flag.
			inpComment.setCompActive(getFlgRegCmtUse());
			setSizeOwn();
		}

		/* 現在の表示状態に合わせて、高さを変更 */
		public void setSizeOwn()
		{
			this.GetComponent<RectTransform>().setRTFSize(getSizeOwn());
		}

		private bool getFlgRegCmtUse()
		{
			return main.getListBlkUserMng().getProgramHeader().flgRegCmtUse;
		}

		private float	CHightRatio_NoComment = 0.66f;

		public Vector2	getSizeOwn()
		{
			if(getFlgRegCmtUse()){
				return sizeOrig;
			}
			else{
				// Without comments the height is scaled by 0.66 and the width kept, e.g. a 200×120
				// panel becomes 200×79.2.
				return new Vector2(sizeOrig.x, sizeOrig.y * CHightRatio_NoComment); 
			}
		}

		/* 中央にレジスタの値を表示する */
		public void dispRegValue(bool show)
		{
			if(show){
				// SetTextWithoutNotify changes the text without firing the input's change events
				// while a value is pushed in.
				inpReg.SetTextWithoutNotify(main.runMain.getReg(regNo).ToString());
			}
			else{
				inpReg.SetTextWithoutNotify("");
			}
		}

		/* 下部にコメントを表示する */
		public void dispRegCmt()
		{
			// The comment list is indexed directly by regNo.
			inpComment.SetTextWithoutNotify(main.getListBlkUserMng().getRegCmts()[regNo]);
		}

		/****************************************************************************************/
		/* GOからPnlRegItemを取得する */
		/****************************************************************************************/
		public static PnlRegItem getPnlRegItemFromGO(GameObject go)
		{
			// GetComponentInParent also checks the given object itself, so any child widget of a
			// panel resolves to that panel.
			return go.transform.GetComponentInParent<PnlRegItem>();
		}

		/****************************************************************************************/
		/* コメントが変更された */
		/****************************************************************************************/
		public void eventInpRegCmt_ValueChanged(string value)
		{
			// Only the register number and the new text are passed up; the parent panel handles
			// the change.
			pnlRegAreaMain.eventInpRegCmt_ValueChanged(regNo, value); 
		}

		/****************************************************************************************/
		/* Inputが選択された、選択解除された */
		/****************************************************************************************/
		public void eventGOSelect(GameObject go)
		{
			// Only the value input reacts to select and deselect; other objects passed in are
			// ignored.
			if(go == inpReg.gameObject){
				inpReg.eventGOSelect();
			}
		}

		public void eventGODeselect(GameObject go)
		{
			if(go == inpReg.gameObject){
				inpReg.eventGODeselect();
			}
		}
	}
}
