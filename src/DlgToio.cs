/*
 * Lets the user pick which toio play mat to use and whether the safe-connection toggle is on, and
 * previews the chosen mat with its axes and half-size labels. Start fills the dropdown from the
 * main mat list and selects the stored mat. Update watches the preview panel's size and redraws
 * the preview whenever it changes; the dropdown's change event also redraws it. OK copies the
 * choices back into Settings, saves them, refreshes the main mat display and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using ObdeMex;

namespace ProgrammingBlock {
    public class DlgToio : DlgCommon {
        Dropdown drpPlayMattSelect;
        Toggle tglToioMattSafe;
        Image pnlPlayMattDisp;
        Image pnlPlayMattImage;
        Image imgPlayMattImage;
        Image imgPlayMattAxis;
        Text txtAxisX;
        Text txtAxisY;
        Text txtAxisValueTop;
        Text txtAxisValueBottom;
        Text txtAxisValueLeft;
        Text txtAxisValueRight;
        /// <summary>
        /// Panel size seen on the last redraw; it starts as an empty Rect, so the first Update with
        /// a non-empty panel triggers a draw.
        /// </summary>
        Rect lastRectPlayMattDisp;

        public new static GameObject dlgShow() {
            return DlgCommon.createDlg("DlgToio");
        }
        protected override void Awake() {
            base.Awake();

            drpPlayMattSelect = CommonUnity.getCompDecendant<Dropdown>(gameObject, "drpPlayMattSelect");
            tglToioMattSafe = CommonUnity.getCompDecendant<Toggle>(gameObject, "tglToioMattSafe");
            pnlPlayMattDisp = CommonUnity.getCompDecendant<Image>(gameObject, "pnlPlayMattDisp");
            pnlPlayMattImage = CommonUnity.getCompDecendant<Image>(gameObject, "pnlPlayMattImage");
            imgPlayMattImage = CommonUnity.getCompDecendant<Image>(gameObject, "imgPlayMattImage");
            imgPlayMattAxis = CommonUnity.getCompDecendant<Image>(gameObject, "imgPlayMattAxis");
            // Axis labels are created at runtime as children of the display panel, so they move
            // and clip with it.
            txtAxisX = createTxtAxisValue("txtAxisX");
            txtAxisY = createTxtAxisValue("txtAxisY");
            txtAxisValueTop = createTxtAxisValue("txtAxisValueTop");
            txtAxisValueBottom = createTxtAxisValue("txtAxisValueBottom");
            txtAxisValueLeft = createTxtAxisValue("txtAxisValueLeft");
            txtAxisValueRight = createTxtAxisValue("txtAxisValueRight");
        }
        protected override void Start() {
            base.Start();

            showSettings();
        }
        protected override void Update() {
            base.Update();

            checkResize();
        }
        void checkResize() {
            // Rect comparison is by value, so the preview is redrawn only on frames where the
            // panel's size or position actually changes.
            if (lastRectPlayMattDisp != pnlPlayMattDisp.GetComponent<RectTransform>().rect) {
                lastRectPlayMattDisp = pnlPlayMattDisp.GetComponent<RectTransform>().rect;
                eventResize();
            }
        }
        void eventResize() {
            showToioMatt();
        }
        protected override void btnOK_Click() {
            // Settings must be updated before writeSettings so that the saved file holds the new
            // choice.
            setSettings();
            main.regMain.writeSettings();

            closeDlg();
        }
        Text createTxtAxisValue(string name) {
            // Instantiates the label prefab under the display panel with the given object name and
            // a fixed height of 15.
            GameObject go = CommonUnity.createPrefab("TxtAxisValue", pnlPlayMattDisp.transform,name);
            CommonUnity.setRTFHeight(go.GetComponent<RectTransform>(), 15);
            return go.GetComponent<Text>();
        }

        /// <summary>
        /// 設定内容を画面に表示
        /// </summary>
        void showSettings() {
            drpPlayMattSelect.ClearOptions();
            ToioMattList mattList = main.toioMain.toioMattList;

            foreach (ToioMatt item in mattList) {
                Dropdown.OptionData od = new Dropdown.OptionData(item.mattName);
                drpPlayMattSelect.options.Add(od);
            }
            // The dropdown index and the mat list index are the same, because options were added
            // in list order; setSettings and showToioMatt rely on this.
            drpPlayMattSelect.value = mattList.getIxByID(Settings.curToioMattID);
            // The first mat leaves the value unchanged, so the caption is refreshed here.
            drpPlayMattSelect.RefreshShownValue();

            // toioの必要接続数に関するトグルボタン
            tglToioMattSafe.isOn = Settings.flgToioMattSafe;
        }
        /// <summary>
        /// 設定内容を画面から取得
        /// </summary>
        void setSettings() {
            int ix = drpPlayMattSelect.value;
            // Converts the selected index back to a mat ID, so Settings stores an ID rather than a
            // list position.
            Settings.curToioMattID = main.toioMain.toioMattList[ix].mattID;
            Settings.flgToioMattSafe = tglToioMattSafe.isOn;

            //プレイマット表示更新
            main.toioMain.setToioDisp();
        }
        /// <summary>
        /// 表示myトイオミマットが「使わない」以外のとき、プレイマットを表示する。
        /// </summary>
        void showToioMatt() {
            int ix= drpPlayMattSelect.value;
            ToioMatt matt= main.toioMain.toioMattList[ix];

            // The "not set" mat hides the mat image, axis image and every label, and the method
            // returns before any sizing.
            bool flgShow = matt.mattID != ToioMatt.CToioMattID_NotSet;
            CommonUnity.setCompActive(pnlPlayMattImage, flgShow);
            CommonUnity.setCompActive(imgPlayMattAxis, flgShow);
            CommonUnity.setCompActive(txtAxisX, flgShow);
            CommonUnity.setCompActive(txtAxisX, flgShow);
            CommonUnity.setCompActive(txtAxisY, flgShow);
            CommonUnity.setCompActive(txtAxisValueTop, flgShow);
            CommonUnity.setCompActive(txtAxisValueBottom, flgShow);
            CommonUnity.setCompActive(txtAxisValueLeft, flgShow);
            CommonUnity.setCompActive(txtAxisValueRight, flgShow);

            if (!flgShow)
                return;

            //プレイマットdispのサイズに合わせてimgPlayMattImageのサイズを変更
            Vector2 newSize;

            newSize = getPlayMattImageSize(matt);
            CommonUnity.setRTFSize(pnlPlayMattImage.GetComponent<RectTransform>(), newSize);

            // プレイマットのスプライトを表示
            imgPlayMattImage.sprite = CommonSub.getResourceImage(matt.sprite_id);

            // XYのテキスト位置設定
            Vector2 dispHalfSize = pnlPlayMattDisp.GetComponent<RectTransform>().rect.size / 2;
            // X sits at the right edge just below the horizontal axis, and Y at the top just right
            // of the vertical axis, each offset by one unit from the panel's half size.
            setTextPosPivot(txtAxisX, ENRTFPivot.rt, new Vector2(dispHalfSize.x - 1, -1f), "X");
            setTextPosPivot(txtAxisY, ENRTFPivot.lt, new Vector2(1f, dispHalfSize.y - 1), "Y");

            //プレイマットのサイズを表示
            Vector2 matHalfSize = newSize / 2;
            // Integer division, so an odd size rounds down, e.g. width 411 gives labels -205 and
            // 205.
            int w2 = matt.width / 2;
            int h2 = matt.height / 2;
            // Each size label is placed one unit outside the scaled mat's edge, using a pivot on
            // the side away from the mat so the text does not overlap it.
            setTextPosPivot(txtAxisValueTop, ENRTFPivot.lb, new Vector2(1f, matHalfSize.y + 1f), h2.ToString());
            setTextPosPivot(txtAxisValueBottom, ENRTFPivot.lt, new Vector2(1f, -matHalfSize.y - 1f), "-" + h2.ToString());
            setTextPosPivot(txtAxisValueLeft, ENRTFPivot.rt, new Vector2(-matHalfSize.x - 1f, -1f), "-" + w2.ToString());
            setTextPosPivot(txtAxisValueRight, ENRTFPivot.lt, new Vector2(matHalfSize.x + 1f, -1f), w2.ToString());
        }
        void setTextPosPivot(Text txt, ENRTFPivot pivot, Vector2 pos, string str) {
            CommonUnity.setRTFLocalPosByPivot(txt.GetComponent<RectTransform>(), pivot, pos);
            // Alignment is matched to the pivot corner so text grows away from the anchor point;
            // pivots not listed leave the alignment unchanged.
            switch (pivot) {
                case ENRTFPivot.rt: txt.alignment = TextAnchor.UpperRight; break;
                case ENRTFPivot.lt: txt.alignment=TextAnchor.UpperLeft; break;
                case ENRTFPivot.rb: txt.alignment=TextAnchor.LowerRight;break;
                case ENRTFPivot.lb: txt.alignment=TextAnchor.LowerLeft;break;
                case ENRTFPivot.center: txt.alignment=TextAnchor.MiddleCenter;break;
            }
            txt.text = str;
        }
        /// <summary>
        /// プレイマット画像のサイズを返す
        /// </summary>
        Vector2 getPlayMattImageSize(ToioMatt matt) {
            //プレイマット表示枠のサイズ
            Vector2 pnlDispSize = pnlPlayMattDisp.GetComponent<RectTransform>().rect.size;

            //表示枠に対する画像の拡大率
            float rw = pnlDispSize.x / matt.width;
            // Takes the smaller of the two ratios so the whole mat fits, then uses 60% of it to
            // leave room for labels; e.g. panel 400x300, mat 200x100 gives rw 2, rh 3, r 1.2, size
            // 240x120.
            float rh = pnlDispSize.y / matt.height;
            float r;
            if (rw < rh)
                r = rw * 0.6f;
            else
                r = rh * 0.6f;
            return new Vector2(matt.width * r, matt.height * r);
        }
        /// <summary>
        /// プレイマット選択を変更
        /// </summary>
        public void eventDrpPlayMattSelect_ValueChanged(int value) {
            // The new index is read again from the dropdown inside showToioMatt, so the value
            // argument is not needed.
            showToioMatt();
        }
    }
}
