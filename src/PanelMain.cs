/*
 * Lays out three child panels (run, program title, program) in three grid rows. The layout is
 * redone whenever its RectTransform size changes or the user level changes. One of four row-ratio
 * tables is chosen by two tests: novice or other level, and landscape or portrait.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
	public class PanelMain : MonoBehaviour
	{
		CanvMain main;

		// 変数宣言

		public PanelProgTitle panelProgTitle;
		PanelProgram panelProgram;
		PanelRun panelRun;

		/// <summary>
		/// Each table's ratios sum to 1. The middle row holds the title panel in lay_Items, and the
		/// novice tables give it 0.
		/// </summary>
		STGridRowLayDef[] lay_nl = new STGridRowLayDef[] {
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.4f),
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.0f),       // 隙間
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.6f)
		};

		STGridRowLayDef[] lay_al = new STGridRowLayDef[] {
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.4f),
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.15f),      // 隙間
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.45f)
		};

		STGridRowLayDef[] lay_np = new STGridRowLayDef[] {
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.5f),
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.0f),       // 隙間
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.5f)
		};

		STGridRowLayDef[] lay_ap = new STGridRowLayDef[] {
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.4f),
			new STGridRowLayDef(ENGridLayPattern.ratio, 0.2f),       // 隙間
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.4f)
		};

		STGridRowLayItem[] lay_Items;

		Vector2 lastRTFSize;

		// 関数定義

		void Awake()
		{
			main = CanvMain.getCanvMain();

			panelProgTitle = CommonUnity.getCompDecendant<PanelProgTitle>(gameObject, "panelProgTitle");
			panelProgram = CommonUnity.getCompDecendant<PanelProgram>(gameObject, "panelProgram");
			panelRun = CommonUnity.getCompDecendant<PanelRun>(gameObject, "panelRun");

			// The second argument is the row index in the chosen table: run in row 0, title in row
			// 1, program in row 2.
			lay_Items = new STGridRowLayItem[] {
				new STGridRowLayItem(panelRun, 0, ENGridLayItemPattern.ratio, 1f),
				new STGridRowLayItem(panelProgTitle, 1, ENGridLayItemPattern.ratio, 1f),
				new STGridRowLayItem(panelProgram, 2, ENGridLayItemPattern.ratio, 1f)
			};
		}

		void Start()
		{
		}

		void Update()
		{
			checkResize();
		}

		void checkResize()
		{
			Vector2 size = GetComponent<RectTransform>().rect.size;

			// Update polls the size every frame, but the layout is redone only on a change.
			// lastRTFSize starts at zero, so the first non-zero size triggers a layout.
			if (lastRTFSize != size) {
				lastRTFSize = size;

				eventResize();
			}
		}

		public void eventResize()
		{
			if (Settings.userLevel == Settings.CUserLevel_Novice) { // 低学年
				if (CommonSub.getScreenOrientation() == ENScreenOrientation.landscape) {
					GridLayUtil.layoutItems(this, lay_nl, lay_Items); // パネルのレイアウト
				} else {
					GridLayUtil.layoutItems(this, lay_np, lay_Items); // パネルのレイアウト
				}
			} else { // 通常
				if (CommonSub.getScreenOrientation() == ENScreenOrientation.landscape) {
					GridLayUtil.layoutItems(this, lay_al, lay_Items); // パネルのレイアウト
				} else {
					GridLayUtil.layoutItems(this, lay_ap, lay_Items); // パネルのレイアウト
				}
			}
		}

		public void changeUserLevel()
		{
			// The layout is redone first, then each child panel updates for the new level.
			eventResize();
			panelProgTitle.changeUserLevel();
			panelRun.changeUserLevel();
		}
	}
}
