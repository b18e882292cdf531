/*
 * Lays out the run panel's command, drawing, write, register and toio areas by screen orientation,
 * user level and the toio setting. Awake finds the five children and builds six item sets. Start
 * lays them out through changeUserLevel, and Update repeats the layout whenever the panel's rect
 * size changes. Every layout pass ends by switching the drawing area's control off.
 * changeUserLevel also forwards the level change to the command area.
 */
using ObdeMex;
using UnityEngine;
using UnityEngine.UI;

namespace ProgrammingBlock
{
    /// <summary>
    /// 実行パネル制御
    /// </summary>
    public class PanelRun : MonoBehaviour
    {
        private const float CPnlWriteAreaMain_WidthRatio
            = 0.6f;  // pnlWriteAreaMain width 割合

        // メインキャンバス
        private CanvMain main;

        // 構成オブジェクト
        private RunMain runMain;
        private PnlDrawAreaMain pnlDrawAreaMain;
        private PnlWriteAreaMain pnlWriteAreaMain;
        public PnlRegAreaMain pnlRegAreaMain;
        public PnlToioAreaMain pnlToioAreaMain;

        /// <summary>
        /// Single-row grid, used for all landscape layouts.
        /// </summary>
        private STGridRowLayDef[] lay_l = new STGridRowLayDef[] {
            new STGridRowLayDef(ENGridLayPattern.ratio, 1.0f),
            };

        /// <summary>
        /// Two rows of 0.6 and 0.4, used for portrait. The portrait item sets give the register and
        /// toio areas the value 1 in the second argument and the other areas 0.
        /// </summary>
        private STGridRowLayDef[] lay_p = new STGridRowLayDef[] {
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.6f),
            new STGridRowLayDef(ENGridLayPattern.ratio, 0.4f),
            };

        private STGridRowLayItem[] lay_nl_Items;
        private STGridRowLayItem[] lay_np_Items;
        private STGridRowLayItem[] lay_al_Items;
        private STGridRowLayItem[] lay_ap_Items;
        private STGridRowLayItem[] lay_tl_Items;
        private STGridRowLayItem[] lay_tp_Items;

        // Update呼び出し時に使用する前回のサイズ. 変更検知して初期処理する.
        private Vector2 lastRTFSize;

        private void Awake()
        {
            // Children are found by object name below this panel, so these names must match the
            // scene hierarchy.
            main = CanvMain.getCanvMain();

            // 配置
            runMain = CommonUnity.getCompDecendant<RunMain>(gameObject, "pnlCommandArea");
            pnlDrawAreaMain = CommonUnity.getCompDecendant<PnlDrawAreaMain>(gameObject, "pnlDrawAreaMain");
            pnlWriteAreaMain = CommonUnity.getCompDecendant<PnlWriteAreaMain>(gameObject, "pnlWriteAreaMain");
            pnlRegAreaMain = CommonUnity.getCompDecendant<PnlRegAreaMain>(gameObject, "pnlRegAreaMain");
            pnlToioAreaMain = CommonUnity.getCompDecendant<PnlToioAreaMain>(gameObject, "pnlToioAreaMain");

            // Novice landscape: button area 0.15, drawing area heightRatio 1, write area 0,
            // register area ratioExpand 0.5, toio area 0.
            lay_nl_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.15f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 0, ENGridLayItemPattern.ratioExpand, 0.5f),
                new STGridRowLayItem(pnlToioAreaMain, 0, ENGridLayItemPattern.ratio, 0f),
                };
            // lay_np_Items and lay_ap_Items hold identical values, so in portrait the user level
            // changes nothing unless flgUseToioBlocks is set.
            lay_np_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.3f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 1, ENGridLayItemPattern.ratio, 1f),
                new STGridRowLayItem(pnlToioAreaMain, 1, ENGridLayItemPattern.ratio, 0f),
                };
            // Differs from novice landscape only in the button ratio, 0.2 instead of 0.15.
            lay_al_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.2f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 0, ENGridLayItemPattern.ratioExpand, 0.5f),
                new STGridRowLayItem(pnlToioAreaMain, 0, ENGridLayItemPattern.ratio, 0f),
                };
            lay_ap_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.3f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 1, ENGridLayItemPattern.ratio, 1f),
                new STGridRowLayItem(pnlToioAreaMain, 1, ENGridLayItemPattern.ratio, 0f),
                };
            // Toio landscape: the toio area gets 0.08 and the register area 0.4 instead of 0.5.
            // The toio area is 0 in every non-toio set.
            lay_tl_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.2f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 0, ENGridLayItemPattern.ratioExpand, 0.4f),
                new STGridRowLayItem(pnlToioAreaMain, 0, ENGridLayItemPattern.ratio, 0.08f),
                };
            // Toio portrait: the register area (0.8) and the toio area (0.2) both use 1 in the
            // second argument, summing to 1.0.
            lay_tp_Items = new STGridRowLayItem[]{
                new STGridRowLayItem(runMain, 0, ENGridLayItemPattern.ratio, 0.3f), // ボタンエリア
                new STGridRowLayItem(pnlDrawAreaMain, 0, ENGridLayItemPattern.heightRatio, 1f), //ドローエリア
                new STGridRowLayItem(pnlWriteAreaMain, 0, ENGridLayItemPattern.heightRatio, 0f),
                new STGridRowLayItem(pnlRegAreaMain, 1, ENGridLayItemPattern.ratio, 0.8f),
                new STGridRowLayItem(pnlToioAreaMain, 1, ENGridLayItemPattern.ratio, 0.2f),
                };
        }

        private void Start()
        {
            changeUserLevel();
        }

        void Update()
        {
            checkResize();
        }

        private void checkResize()
        {
            // Polled each frame. lastRTFSize starts at (0,0), so the first frame with a real size
            // lays out again after Start.
            Vector2 curRTFSize = GetComponent<RectTransform>().rect.size;
            if (lastRTFSize != curRTFSize)
            {
                lastRTFSize = curRTFSize;
                eventResize();
            }
        }

        public void eventResize()
        {
            // Novice layouts ignore flgUseToioBlocks. Only non-novice levels choose between the
            // toio and plain sets.
            if (CommonSub.getScreenOrientation() == ENScreenOrientation.landscape)
            {
                // 横画面
                if (Settings.userLevel == Settings.CUserLevel_Novice)
                {
                    GridLayUtil.layoutItems(this, lay_l, lay_nl_Items);
                }
                else
                {
                    if (Settings.flgUseToioBlocks)
                    {
                        GridLayUtil.layoutItems(this, lay_l, lay_tl_Items);
                    }
                    else
                    {
                        GridLayUtil.layoutItems(this, lay_l, lay_al_Items);
                    }
                }
            }
            else
            {
                // 縦画面
                if (Settings.userLevel == Settings.CUserLevel_Novice)
                {
                    GridLayUtil.layoutItems(this, lay_p, lay_np_Items);
                }
                else
                {
                    if (Settings.flgUseToioBlocks)
                    {
                        GridLayUtil.layoutItems(this, lay_p, lay_tp_Items);
                    }
                    else
                    {
                        GridLayUtil.layoutItems(this, lay_p, lay_ap_Items);
                    }
                }
            }
            // Runs after whichever layout was chosen, so every resize or level change leaves the
            // drawing area's control switched off.
            pnlDrawAreaMain.showPnlDrawAreaControl(ENOnOffToggle.off);
        }

        /// <summary>
        /// ユーザー level 変更
        /// </summary>
        public void changeUserLevel()
        {
            // eventResize reads Settings.userLevel, so Settings must already hold the new level.
            // The command area is then notified as well.
            this.eventResize();
            runMain.changeUserLevel();
        }

        /// <summary>
        /// 描画エリアクリア
        /// </summary>
        public void clearDisp()
        {
            // Delegates to the drawing area. The layout is not touched.
            pnlDrawAreaMain.clearDisp();
        }
    } // end of class PanelRun
} // end of namespace ProgrammingBlock
