/*
 * Keeps a pannable, zoomable drawing area in step with world coordinates: scrollSizeWorld is the
 * world point drawn at the area's origin, and drawScale, which is 2 to the power drawScalePower
 * times a width-based base, turns world lengths into draw lengths. Each change to scroll, zoom or
 * mesh layering goes through drawAll, which redraws the mesh, every shape part and the TTL. Update
 * polls every frame for size changes, for a held scroll arrow and for a two-finger pinch. UI event
 * handlers drive dragging, zoom buttons, mesh toggles, and the click or double-click that toggles
 * the floating control panel or resets the view.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ObdeMex;
using System;
using static ObdeMex.CommonUnity;
using static ObdeMex.CommonSub;
using static ProgrammingBlock.CommonBlk;
using System.Drawing;

namespace ProgrammingBlock
{
    public class PnlDrawAreaMain : MonoBehaviour
    {
        private CanvMain main;
        private GameObject goCanvDrawMesh;
        private GameObject goCanvDraw;
        private Image imgTTL;
        private Image pnlDrawArea;
        private Button btnDrawCtrlMeshUp;
        private Button btnDrawCtrlMeshDown;
        private Button btnDrawCtrlExpand;
        private Button btnDrawCtrlReduce;

        /// <summary>
        /// Awake moves this panel under the root transform, so it is placed against the whole
        /// canvas rather than inside the draw area.
        /// </summary>
        public Image pnlDrawAreaControl;

        /// <summary>
        /// Starts as the zero vector, so the first Update with a non-zero rect counts as a resize
        /// and sets drawScale through eventResize.
        /// </summary>
        private Vector2 lastRTFSize;

        private enum ENScrollDirection
        {
            right,
            left,
            up,
            down,
            none
        }
        /// <summary>
        /// Set by the arrow buttons' pointer-down handlers and put back to none by their pointer-up
        /// handlers; none stops continuous scrolling.
        /// </summary>
        ENScrollDirection scrollMouseDownDir = ENScrollDirection.none;
        /// <summary>
        /// Zero marks a hold that has not scrolled yet; checkScrollDrawArea resets it whenever no
        /// arrow is held.
        /// </summary>
        float timeLastScroll;
        /// <summary>
        /// With a 0.1 second minimum and a cap of 10, a late frame can scroll at most ten units in
        /// one step.
        /// </summary>
        float CTimeScrollIntervalMin = 0.1f;
        float CTimeScrollIntervalMagMax = 10f;

        STPointD scrollSizeWorld = new STPointD(0, 0);

        /// <summary>
        /// Kept within CDrawScalePowerMin to CDrawScalePowerMax by setDrawScalePower.
        /// </summary>
        int drawScalePower;
        const int CDrawScalePowerMax = 20;
        const int CDrawScalePowerMin = -20;
        /// <summary>
        /// Stays 0 until setDrawScalePower first runs; every conversion between world and draw
        /// space multiplies or divides by it.
        /// </summary>
        double drawScale;
        float distStartPinch;
        /// <summary>
        /// True from the second touch's Began phase until either touch ends or is canceled; while
        /// true, drag scrolling is ignored.
        /// </summary>
        bool flgPinching;
        int scalePowerStart;

        /// <summary>
        /// Drag scrolling is measured from these start values instead of from the last frame, so
        /// small per-frame errors do not build up.
        /// </summary>
        Vector2 drawAreaDragStartPos;
        STPointD drawAreaDragStartScrollSizeWorld;

        /// <summary>
        /// Compared in eventPnlDrawArea_PointerClickOnce so that the click that ends a drag does
        /// not toggle the control panel.
        /// </summary>
        float timePnlDrawAreaEndDrag;
        float timePointerClickLast;

        private void Awake()
        {
            main = CanvMain.getCanvMain();
            pnlDrawArea = getCompDecendant<Image>(gameObject, "pnlDrawArea");
            goCanvDrawMesh = getGODecendant(gameObject, "canvDrawMesh");
            goCanvDraw = getGODecendant(gameObject, "canvDraw");
            imgTTL = getCompDecendant<Image>(gameObject, "imgTTL");
            btnDrawCtrlMeshUp = getCompDecendant<Button>(gameObject, "btnDrawCtrlMeshUp");
            btnDrawCtrlMeshDown = getCompDecendant<Button>(gameObject, "btnDrawCtrlMeshDown");
            btnDrawCtrlExpand = getCompDecendant<Button>(gameObject, "btnDrawCtrlExpand");
            btnDrawCtrlReduce = getCompDecendant<Button>(gameObject, "btnDrawCtrlReduce");

            pnlDrawAreaControl = getCompDecendant<Image>(gameObject, "pnlDrawAreaControl");
            // worldPositionStays is true, so the panel keeps its screen position when it leaves
            // the draw area's hierarchy.
            pnlDrawAreaControl.transform.SetParent(getRootRTF(), true);
            setCompActive(pnlDrawAreaControl, false);
        }

        private void Start()
        {
            initDrawArea();
        }

        private void Update()
        {
            // Resize runs first so that scrolling and pinching in the same frame already use a
            // drawScale based on the new width.
            checkResize();

            checkScrollDrawArea();  //ドローエリアのスクロールをチェック

            checkPinch();
        }

        //リサイズチェック
        void checkResize()
        {
            Vector2 rtfSize = this.GetComponent<RectTransform>().rect.size;
            // Only a real size change triggers eventResize, which redraws everything.
            if (lastRTFSize == rtfSize) return;
            lastRTFSize = rtfSize;

            eventResize();
        }

        //ドローエリアを移動する
        void checkScrollDrawArea()
        {
            if (scrollMouseDownDir == ENScrollDirection.none)
            {
                // Clearing the timer here makes the next press scroll at once instead of waiting
                // for the interval.
                timeLastScroll = 0;
                return;
            }

            //▲ボタン押下継続時のスクロールインターバルをコントロール
            float timeCur = Time.realtimeSinceStartup;
            // First frame of a hold: scroll one unit straight away and start the timer.
            if (timeLastScroll == 0)
            {
                scrollDrawArea(scrollMouseDownDir, 1);
                timeLastScroll = timeCur;
                return;
            }

            float interval = timeCur - timeLastScroll;
            if (interval >= CTimeScrollIntervalMin)
            {
                // Magnification grows with the time since the last step: an interval of 0.25 s
                // gives 2.5 units, and a 3 s stall is capped at 10 units.
                float mag = Mathf.Min(interval / CTimeScrollIntervalMin, CTimeScrollIntervalMagMax);
                scrollDrawArea(scrollMouseDownDir, mag);
                timeLastScroll = timeCur;
            }
        }

        //---------------------------------

        public bool flgDrawMesh { get; private set; }
        /// <summary>
        /// True keeps the mesh layer in front of the shape layer; see showFlgMeshUp.
        /// </summary>
        bool flgMeshUp = true;

        //start で使用する
        private void initDrawArea()
        {
            showFlgMeshUp();
            // Shows the TTL at the world origin with angle 0 before any run has placed it.
            drawTTL(new STPointD(), 0);
        }

        //ドローエリア表示をデフォルトに戻す
        private void resetDrawArea()
        {
            // Puts the view back at the world origin and power 0; each of the two calls redraws
            // everything.
            setScrollSizeWorld(0, 0);
            setDrawScalePower(0);
        }

        //ドローエリアのスクロールを設定する
        public void setScrollSizeWorld(double x, double y)
        {
            scrollSizeWorld.X = x;
            scrollSizeWorld.Y = y;
            // Every scroll change redraws the mesh, the shapes and the TTL at once.
            drawAll();
        }

        //ドローエリアのスクロール値を取得する
        public STPointD getScrollSizeWorld()
        {
            return scrollSizeWorld;
        }

        //ドローエリアのスクロールを変更する
        public void setScrollSizeWorldDiff(double x, double y)
        {
            setScrollSizeWorld(scrollSizeWorld.X + x, scrollSizeWorld.Y + y);
        }

        //ドローエリアに表示するスクロールの間隔を取得する
        public double getScrollUnitWorld()
        {
            // A tenth of one mesh square: with a 300-unit mesh, one arrow step moves 30 world
            // units.
            return getMeshSizeVirtual() / 10;
        }

        //ボタンクリックで flgMeshUp を反転表示
        public void setFlgMeshUp()
        {
            setFlgMeshUp(!flgMeshUp);
        }
        public void setFlgMeshUp(bool flg)
        {
            // Setting the same value is a no-op, so no relayering or redraw happens.
            if (flgMeshUp == flg) return;
            flgMeshUp = flg;

            showFlgMeshUp();
        }
        public void showFlgMeshUp()
        {
            if (flgMeshUp)
            {
                // Unity UI draws later siblings on top, so index 1 is the front layer; here the
                // mesh covers the shapes.
                goCanvDraw.transform.SetSiblingIndex(0);
                goCanvDrawMesh.transform.SetSiblingIndex(1);
            }
            else
            {
                goCanvDraw.transform.SetSiblingIndex(1);
                goCanvDrawMesh.transform.SetSiblingIndex(0);
            }

            if (flgDrawMesh)
            {
                // The button for the current layering is disabled and shows its disabled sprite,
                // leaving only the opposite choice clickable.
                if (flgMeshUp)
                {
                    setCompEnable(btnDrawCtrlMeshUp, false);
                    btnDrawCtrlMeshUp.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshUpDisable");
                    setCompEnable(btnDrawCtrlMeshDown, true);
                    btnDrawCtrlMeshDown.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshDown");
                }
                else
                {
                    setCompEnable(btnDrawCtrlMeshUp, true);
                    btnDrawCtrlMeshUp.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshUp");
                    setCompEnable(btnDrawCtrlMeshDown, false);
                    btnDrawCtrlMeshDown.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshDownDisable");
                }
            }
            else
            {
                // With the mesh hidden, layering cannot be chosen, so both buttons are disabled.
                setCompEnable(btnDrawCtrlMeshUp, false);
                btnDrawCtrlMeshUp.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshUpDisable");
                setCompEnable(btnDrawCtrlMeshDown, false);
                btnDrawCtrlMeshDown.GetComponent<Image>().sprite = getResourceImage("btnDrawMeshDownDisable");
            }
            drawAll();
        }
        private void scrollDrawArea(ENScrollDirection dir, float magnification)
        {
            // The step scales with the mesh size, so it stays the same on screen at any zoom.
            double unit = getScrollUnitWorld() * magnification;

            switch (dir)
            {
                case ENScrollDirection.left: setScrollSizeWorldDiff(-unit, 0); return;
                case ENScrollDirection.right: setScrollSizeWorldDiff(unit, 0); return;
                // Up raises world Y and down lowers it; none falls through the switch and does
                // nothing.
                case ENScrollDirection.up: setScrollSizeWorldDiff(0, unit); return;
                case ENScrollDirection.down: setScrollSizeWorldDiff(0, -unit); return;
            }
        }

        private bool checkDrawnNothing()
        {
            // The area counts as empty only when the mesh is hidden and no shapes exist; pinch and
            // drag are ignored in that state.
            if (flgDrawMesh) return false;
            if (main.runMain.getListShapes().Count > 0) return false;
            return true;
        }

        public void clearDisp()
        {
            showPnlDrawAreaControl(ENOnOffToggle.off);
        }

        public void drawTTL(STPointD ttlPos, double dblAngle)
        {
            setCompActive(imgTTL, true);
            Vector2 drawPos = convDrawPos(ttlPos);

            // Scaled by the base factor only, not by the zoom power, so the TTL icon keeps the
            // same size on screen when zooming.
            imgTTL.transform.localScale = new Vector2(getDrawScaleBase(), getDrawScaleBase());
            imgTTL.transform.localPosition = drawPos;
            // Negated because a positive Z rotation in Unity turns counterclockwise.
            imgTTL.transform.rotation = Quaternion.Euler(0f, 0f, (float)-dblAngle);

            main.pnlRegAreaMain.dispTTLInfo(true);
        }
        //TTLの表示を消す
        public void hideTTL()
        {
            setCompActive(imgTTL, false);
            main.pnlRegAreaMain.dispTTLInfo(false);
        }
        public void drawAll()
        {
            // The mesh and shapes are drawn before runMain redraws the TTL on top of the new view.
            redrawMesh();
            redrawShapeAll();
            main.runMain.dispTTL();
        }
        public void redrawMesh()
        {
            goCanvDrawMesh.GetComponent<CanvDrawMeshGraphic>().redraw();
        }

        public Vector2 convDrawPos(STPointD posWorld)
        {
            // World minus scroll, times drawScale: world (10,5), scroll (2,1) and drawScale 4 give
            // draw position (32,16).
            STPointD posScroled = new STPointD(posWorld.X - scrollSizeWorld.X, posWorld.Y - scrollSizeWorld.Y);
            Vector2 posDraw = new Vector2();
            posDraw.x = (float)(posScroled.X * drawScale);
            posDraw.y = (float)(posScroled.Y * drawScale);
            return posDraw;
        }
        //point(cd)	→ rectangle(cd)
        private Rectangle convDrawPosRect(STPointD p1, STPointD P2)
        {
            Vector2 drawP1 = convDrawPos(p1);
            Vector2 drawP2 = convDrawPos(P2);
            // Width is positive when p1 lies right of p2, and height when p2 lies above p1;
            // fractions are cut off by the int casts.
            int width = (int)(drawP1.x - drawP2.x);
            int height = (int)(drawP2.y - drawP1.y);
            return new Rectangle((int)drawP2.x, (int)drawP1.y, width, height);
        }

        public STPointD  convDrawPosReverse(Vector2 posView)
        {
            STPointD posDraw;
            // Inverse of convDrawPos: draw (32,16) at drawScale 4 gives (8,4), plus scroll (2,1)
            // gives world (10,5).
            posDraw.X = posView.x / drawScale;
            posDraw.Y = posView.y / drawScale;
            return new STPointD(posDraw.X + scrollSizeWorld.X, posDraw.Y + scrollSizeWorld.Y);
        }

        // rectangle → 対角の長さ
        private double getDiagFromRect(Rectangle rect)
        {
            // Euclidean length of the rectangle's diagonal, computed from its int width and
            // height.
            return Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height);
        }

        public float convDrawLen(double len)
        {
            return (float)(len * drawScale);
        }

        private double convDrawLenReverse(float len)
        {
            return len / drawScale;
        }

        private STPointD convDrawVectorReverse(Vector2 vec)
        {
            STPointD p;
            p.X = vec.x / drawScale;
            // Unlike convDrawPosReverse, the Y component is negated here.
            p.Y = -vec.y / drawScale;
            return p;
        }

        // メッシュ1マスのワールドでのサイズを求める
        public double getMeshSizeVirtual()
        {
            // メッシュ表示領域を6マスと仮定したときの、1マスの大きさ
            float drawMeshHeight = goCanvDrawMesh.GetComponent<RectTransform>().rect.height / 6;

            // Turns one sixth of the mesh canvas height from draw length into world length at the
            // current zoom.
            double actualWorldMeshHeight = convDrawLenReverse(drawMeshHeight);

            // Candidate sizes for one mesh square, in descending order; the result is one of these
            // times a power of ten.
            int[] standardSize = { 100, 50, 30, 25, 20, 10 };
            // numDigits is the number of integer digits; scaling by 10^(2-numDigits) brings the value
            // into [10, 100) for the table lookup.
            int numDigits = (int)Math.Floor(Math.Log10(actualWorldMeshHeight)) + 1;
            // Example: 374 has numDigits 3, scaled to 37.4, falls between 50 and 30, is not above 40
            // so becomes 30, then scaled back to 300.
            actualWorldMeshHeight *= Math.Pow(10, 2 - numDigits);

            // After scaling, the value lies in [10, 100), so some adjacent pair in the table
            // always brackets it.
            for (int index = 0; index < standardSize.Length - 1; index++)
            {
                if (standardSize[index] >= actualWorldMeshHeight && actualWorldMeshHeight >= standardSize[index + 1])
                {
                    // The midpoint uses integer division, so the 30/25 split is at 27 rather than
                    // 27.5: a scaled value of 27.2 becomes 30, while 26.9 becomes 25.
                    if (actualWorldMeshHeight > (standardSize[index] + standardSize[index + 1]) / 2)
                    {
                        actualWorldMeshHeight = standardSize[index]; break;
                    }
                    else
                    {
                        actualWorldMeshHeight = standardSize[index + 1]; break;
                    }
                }
                else if (index == standardSize.Length - 1)
                {
                    subMessage("Somthing Wrong ?  " + MethodBase.GetCurrentMethod().ReflectedType.Name + " " + MethodBase.GetCurrentMethod().Name);
                }
            }
            // Undoes the earlier scaling, restoring the original order of magnitude.
            actualWorldMeshHeight /= Math.Pow(10, 2 - numDigits);
            return actualWorldMeshHeight;
        }

        //drawScalePowerを操作して、実際の表示倍率を変更する
        private int getDrawScalePower()
        {
            return drawScalePower;
        }
        private void setDrawScalePower(int power)
        {
            // Each power step doubles or halves the zoom.
            float BASE_MAGNIFICITAION = 2;  //2の乗数で拡大・縮小していく

            // Out-of-range powers, as from repeated button clicks or a wide pinch, are clamped
            // instead of rejected.
            if (power > CDrawScalePowerMax) power = CDrawScalePowerMax;
            if (CDrawScalePowerMin > power) power = CDrawScalePowerMin;
            drawScalePower = power;
            // Example: power 3 on a 600-wide draw canvas gives 8 * 2 = 16 draw units per world
            // unit.
            drawScale = Math.Pow(BASE_MAGNIFICITAION, drawScalePower) * getDrawScaleBase();
            drawAll();

            // At either limit the matching zoom button is disabled, and it is enabled again as
            // soon as the power moves away.
            if (drawScalePower == CDrawScalePowerMax)
            {
                setCompEnable(btnDrawCtrlExpand, false);
            }
            else
            {
                setCompEnable(btnDrawCtrlExpand, true);
            }
            if (drawScalePower == CDrawScalePowerMin)
            {
                setCompEnable(btnDrawCtrlReduce, false);
            }
            else
            {
                setCompEnable(btnDrawCtrlReduce, true);
            }
        }
        //ドローエリアに領域情報を描くときの、倍率の基準値
        private float getDrawScaleBase()
        {
            // At power 0, the canvas width divided by this base is always 300, so the draw area
            // spans 300 world units across.
            return goCanvDraw.GetComponent<RectTransform>().rect.width / 300;
        }

        //---------------

        public void redrawShapeLast()
        {
            // Syncs the part count first, so the last part already exists before it is redrawn.
            manageCanvDrawPart();
            int numPart = main.runMain.getListShapes().getCanvDrawPartNum();
            if (numPart > 0)
            {
                // Redraws only the newest part, leaving earlier parts as they are.
                listPart[numPart - 1].redraw();
            }
        }
        public void redrawShapeAll()
        {
            manageCanvDrawPart();
            foreach (CanvDrawPartGraphic part in listPart)
            {
                part.redraw();
            }
        }
        /// <summary>
        /// One CanvDrawPartGraphic per part reported by the shape list; manageCanvDrawPart keeps
        /// the count equal.
        /// </summary>
        List<CanvDrawPartGraphic> listPart = new List<CanvDrawPartGraphic>();
        private void manageCanvDrawPart()
        {
            int numRequired = main.runMain.getListShapes().getCanvDrawPartNum();

            if (listPart.Count < numRequired)
            {
                // Missing parts are created under the draw canvas and named by their index.
                while (listPart.Count < numRequired)
                {
                    CanvDrawPartGraphic part = createPrefab("CanvDrawPart", goCanvDraw.transform, "CanvDrawPart" + listPart.Count.ToString()).GetComponent<CanvDrawPartGraphic>();
                    listPart.Add(part);
                    // partNo equals the part's index in listPart.
                    part.partNo = listPart.Count - 1;
                }
            }
            if (numRequired < listPart.Count)
            {
                // Extra parts are destroyed from the end, so the remaining partNo values still
                // match their indices.
                while (numRequired < listPart.Count)
                {
                    Destroy(listPart[listPart.Count - 1].gameObject);
                    listPart.RemoveAt(listPart.Count - 1);
                }
            }
        }

        //ドローエリアの領域変更コントロールを表示
        public void showPnlDrawAreaControl(ENOnOffToggle oft)
        {
            // convOnOffToggle turns on, off or toggle into the new visibility, using the current
            // one for toggle.
            bool showing = convOnOffToggle(oft, getCompActive(pnlDrawAreaControl));
            setCompActive(pnlDrawAreaControl, showing);
            if (showing)
            {
                Vector2 pos = convWorldPosToMCPosFLB(pnlDrawArea.transform.position);
                // The control is placed on the side of the draw area given by comparing its y with
                // half the main canvas height, offset by half the area's height.
                if (pos.y < main.rtfMain.rect.height / 2)
                {
                    pos.y += pnlDrawArea.GetComponent<RectTransform>().rect.height / 2;
                    pos.y += pnlDrawAreaControl.GetComponent<RectTransform>().rect.height;
                    pos = convMCPosFLBToOwnPos(pnlDrawAreaControl.transform.parent, pos);
                }
                else
                {
                    pos.y -= pnlDrawArea.GetComponent<RectTransform>().rect.height / 2;
                    pos = convMCPosFLBToOwnPos(pnlDrawAreaControl.transform.parent, pos);
                }
                pnlDrawAreaControl.transform.localPosition = pos;
                // Clamps the control into the main canvas and brings it to the front so other
                // panels do not cover it.
                setRtfInRtf(main.rtfMain, pnlDrawAreaControl.GetComponent<RectTransform>());
                setCompToFront(pnlDrawAreaControl);
            }
        }

        private void checkPinch()
        {
            if (checkDrawnNothing()) return;
            // Any touch count other than two ends a pinch, so lifting a finger or adding a third
            // stops zooming.
            if (Input.touchCount != 2)
            {
                flgPinching = false;
                return;
            }
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            Vector2 posMC1 = convWorldPosToMCPosFLB(touch1.position);
            Vector2 posMC2 = convWorldPosToMCPosFLB(touch2.position);

            // When the second finger lands, the starting distance and zoom power are recorded, and
            // later moves are measured against them.
            if (touch2.phase == TouchPhase.Began)
            {
                flgPinching = true;
                distStartPinch = Vector2.Distance(posMC1, posMC2);
                scalePowerStart = getDrawScalePower();
            }
            else if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
            {
                if (flgPinching)
                {
                    float distDiff = Vector2.Distance(posMC1, posMC2) - distStartPinch;
                    float unit = pnlDrawArea.GetComponent<RectTransform>().rect.width / 5;
                    // One power step per fifth of the panel width; with width 500, growing the gap
                    // by 250 adds 2 (four times larger), and shrinking it by 150 gives -1.5, cast
                    // toward zero to -1.
                    int index = (int)(distDiff / unit);
                    int power = scalePowerStart + index;
                    // Only calls setDrawScalePower when the power changes, so a full redraw does
                    // not run on every moved frame.
                    if (power != getDrawScalePower())
                    {
                        setDrawScalePower(power);
                    }
                }
            }

            if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled || touch2.phase == TouchPhase.Ended || touch2.phase == TouchPhase.Canceled)
            {
                flgPinching = false;
            }
        }

        private void eventResize()
        {
            // Reapplies the current power so drawScale follows the new base width, then redraws.
            setDrawScalePower(drawScalePower);
            setAllTextFontHeight(this.gameObject);
        }
        public void eventBtnDrawCtrlExpand_Click()
        {
            // Limits are enforced inside setDrawScalePower, so these clicks need no range check.
            setDrawScalePower(getDrawScalePower() + 1);
        }
        public void eventBtnDrawCtrlReduce_Click()
        {
            setDrawScalePower(getDrawScalePower() - 1);
        }
        public void eventBtnDrawCtrlScaleReset_Click()
        {
            setDrawScalePower(0);
        }
        public void eventBtnDrawCtrlMeshUp_Click()
        {
            setFlgMeshUp(true);
        }
        public void eventBtnDrawCtrlMeshDown_Click()
        {
            setFlgMeshUp(false);
        }
        public void eventBtnDrawCtrlMesh_Click()
        {
            // Showing or hiding the mesh also updates the layering buttons and redraws through
            // showFlgMeshUp.
            flgDrawMesh = !flgDrawMesh;
            showFlgMeshUp();
        }
        public void eventBtnDrawCtrlScrollCenter_Click()
        {
            setScrollSizeWorld(0, 0);
        }
        public void eventBtnDrawCtrlClose_Click()
        {
            showPnlDrawAreaControl(ENOnOffToggle.off);
        }
        public void eventBtnDrawCtrlScrollUp_PointerDown(BaseEventData data)
        {
            // Continuous scrolling happens in Update through checkScrollDrawArea until the
            // matching pointer-up handler runs.
            scrollMouseDownDir = ENScrollDirection.up;
        }
        public void eventBtnDrawCtrlScrollUp_PointerUp(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.none;
        }
        public void eventBtnDrawCtrlScrollRight_PointerDown(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.right;
        }
        public void eventBtnDrawCtrlScrollRight_PointerUp(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.none;
        }
        public void eventBtnDrawCtrlScrollDown_PointerDown(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.down;
        }
        public void eventBtnDrawCtrlScrollDown_PointerUp(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.none;
        }
        public void eventBtnDrawCtrlScrollLeft_PointerDown(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.left;
        }
        public void eventBtnDrawCtrlScrollLeft_PointerUp(BaseEventData data)
        {
            scrollMouseDownDir = ENScrollDirection.none;
        }

        public void eventPnlDrawArea_BeginDrag(BaseEventData data)
        {
            // Recorded even when nothing is drawn; the drag handler checks that itself.
            drawAreaDragStartPos = getPnlDrawAreaPos((PointerEventData)data);
            drawAreaDragStartScrollSizeWorld = getScrollSizeWorld();
        }
        public void eventPnlDrawArea_Drag(BaseEventData data)
        {
            if (checkDrawnNothing()) return;
            // A two-finger gesture belongs to the pinch, so drag scrolling is skipped while one is
            // active.
            if (flgPinching) return;

            Vector2 drawAreaDragPos = getPnlDrawAreaPos((PointerEventData)data);
            // Start minus current: dragging 40 draw units right at drawScale 4 gives -10 world
            // units, so the scroll falls by 10 and the content follows the finger.
            Vector2 diffDraw = drawAreaDragStartPos - drawAreaDragPos;

            STPointD diffWorld;
            diffWorld.X = convDrawLenReverse(diffDraw.x);
            diffWorld.Y = convDrawLenReverse(diffDraw.y);

            STPointD newScrollSizeWorld = (drawAreaDragStartScrollSizeWorld + diffWorld);

            setScrollSizeWorld(newScrollSizeWorld.X, newScrollSizeWorld.Y);
        }
        public void eventPnlDrawArea_EndDrag(BaseEventData data)
        {
            // Gives eventPnlDrawArea_PointerClickOnce the time it needs to ignore the click that
            // ends a drag.
            timePnlDrawAreaEndDrag = Time.realtimeSinceStartup;
        }
        bool flgPointerClickOnce = false;
        public void eventPnlDrawArea_PointerClick(BaseEventData data)
        {
            PointerEventData pdata = (PointerEventData)data;

            float timeClick = Time.realtimeSinceStartup;

            // A second click within the double-click interval counts as a double-click and cancels
            // the pending single-click action.
            if (timeClick - timePointerClickLast < Settings.CInterval_DoubleClick)
            {
                flgPointerClickOnce = false;
                eventPnlDrawArea_PointerDoubleClick(pdata);
            }
            else
            {
                flgPointerClickOnce = true;
                // The single-click action is delayed by the double-click interval, giving a second
                // click time to cancel it.
                Invoke(nameof(eventPnlDrawArea_PointerClickOnce), Settings.CInterval_DoubleClick);
            }

            // Updated on every click, so a third quick click also counts as a double-click with
            // the second.
            timePointerClickLast = timeClick;
        }

        private void eventPnlDrawArea_PointerDoubleClick(PointerEventData pdata)
        {
            // A double-click recenters the view and resets the zoom to power 0.
            resetDrawArea();
        }

        private void eventPnlDrawArea_PointerClickOnce()
        {
            if (flgPointerClickOnce == false) return;
            // Skips the toggle when a drag ended less than twice CInterval_DragAndClick ago.
            if (Time.realtimeSinceStartup - timePnlDrawAreaEndDrag < Settings.CInterval_DragAndClick * 2) return;
            showPnlDrawAreaControl(ENOnOffToggle.toggle);
        }

        private Vector2 getPnlDrawAreaPos(PointerEventData pData)
        {
            Vector2 pos = convWorldPosToMCPosFLB(pData.position);
            // Converts the pointer position into coordinates local to pnlDrawArea, the space that
            // drag offsets are measured in.
            return convMCPosFLBToOwnPos(pnlDrawArea.transform, pos);
        }
    }
}
