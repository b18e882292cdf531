/*
 * Runs the grid-based block editing area. It sizes a scrollable content grid of mesh cells,
 * converts between content positions and cell coordinates, and keeps block selection, target-cell
 * highlighting and run-status display in step with the blocks held by listBlocksMain. Each frame,
 * Update reads the first touch or a touch built from mouse button 0 and drives a state machine
 * that turns a press into a scroll, a long-press rectangle selection, a single click, or a double
 * click that places the palette's selected block. A block drag calls startBlkDragging, then
 * showBlkDragging while moving and moveBlkDragging on release, and each move is clamped to the
 * grid, checked for free cells, and either committed as one undo entry or rolled back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ObdeMex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgrammingBlock
{
    /// <summary>
    /// Cell coordinates are System.Drawing.Point values with X growing to the right and Y growing
    /// downward, while content positions use Unity's y-up space, so anything below the top edge of
    /// the content has a negative y.
    /// </summary>
    public class PanelBlks:PanelBase
    {
        /// <summary>
        /// Holds the blocks placed on this panel; the selection, lookup, deletion, status and
        /// redraw loops here all iterate it, and Awake creates it so it exists before Start.
        /// </summary>
        public ListBlocksMain listBlocksMain;
        /// <summary>
        /// Assigned by createPanelBlks only after the prefab has been created, so it is null until
        /// that call returns.
        /// </summary>
        BlkUserMng blkUserMng;
        /// <summary>
        /// Grid size in columns (X) and rows (Y), copied from Settings.meshNumCur by setMeshNum; it
        /// stays (0,0) until Start runs, so isMeshInside rejects every cell before then.
        /// </summary>
        System.Drawing.Point meshNum = new System.Drawing.Point(0, 0);

        PanelBlksMesh panelBlksMesh;
        /// <summary>
        /// Cells currently shown as drop targets; each setter replaces the whole list and then asks
        /// panelBlksTarget to redraw.
        /// </summary>
        public List<System.Drawing.Point> listTargetMesh { get; private set; } = new List<System.Drawing.Point>();

        PanelBlksTarget panelBlksTarget;
        /// <summary>
        /// Next ID to hand out; it starts at 1 and only getIDPanelBlks advances it.
        /// </summary>
        long cntForNextIDPanelBlks = 1;

        /// <summary>
        /// Instantiates the "PanelBlks" prefab under the program panel's transform, takes its
        /// PanelBlks component and injects the user manager before returning it.
        /// </summary>
        public static PanelBlks createPanelBlks(BlkUserMng mng, CanvMain main)
        {
            GameObject goPanelBlks_src = main.panelProgram.gameObject;
            GameObject goNew = CommonUnity.createPrefab("PanelBlks", goPanelBlks_src.transform, null);
            PanelBlks panelBlksNew = goNew.GetComponent<PanelBlks>();
            panelBlksNew.blkUserMng = mng;

            return panelBlksNew;
        }

        /// <summary>
        /// Finds the mesh and target drawing children by name, then builds the block list with
        /// main, so base.Awake must run first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            panelBlksMesh = CommonUnity.getCompDecendant<PanelBlksMesh>(gameObject, "panelBlksMesh");
            panelBlksTarget = CommonUnity.getCompDecendant<PanelBlksTarget>(gameObject, "panelBlksTarget");

            listBlocksMain = new ListBlocksMain(main, this);
        }

        /// <summary>
        /// Sizes the grid without redrawing blocks, because at this point there is nothing to
        /// reposition, then brings this panel to the front.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            setMeshNumSize(false);
            setEvents();

            CommonUnity.setCompToFront(this);
        }

        /// <summary>
        /// Touch handling runs before wheel scrolling, so a touch-started scroll and the wheel can
        /// both change the ScrollRect in the same frame.
        /// </summary>
        void Update()
        {
            checkTouchOperation();
            CommonUnity.scrollByMouseWheel(GetComponent<ScrollRect>());
        }

        /// <summary>
        /// Gives the top-left of a block in content space, inset by one grid line width. Example:
        /// meshSize (100,80), line width 2, cell (3,2) gives (3*100+2, -(2*80)-2) = (302,-162).
        /// </summary>
        public Vector2 getBlkPosByMeshPos(Point meshPos)
        {
            return new Vector2(meshPos.X * Settings.meshSize.x + Settings.CMeshLineWidth,
                meshPos.Y * (-Settings.meshSize.y) + (-Settings.CMeshLineWidth));
        }

        /// <summary>
        /// For a ScrollRect, vertical 1 is the top and horizontal 0 is the left, so this shows the
        /// grid's top-left corner.
        /// </summary>
        public void resetScrollPanel()
        {
            ScrollRect sc = GetComponent<ScrollRect>();
            sc.verticalNormalizedPosition = 1.0f;
            sc.horizontalNormalizedPosition = 0.0f;
        }

        void setEvents()
        {
        }

        /// <summary>
        /// Blocks parented under another panel, such as the palette, are ignored, because this
        /// ScrollRect cannot bring them into view.
        /// </summary>
        public void scrollToBlk(BlkBase blk)
        {
            if (blk.GetComponentInParent<PanelBlks>() != this)
            {
                return;
            }

            CommonUnity.scrollToComp(GetComponent<ScrollRect>(), blk);
        }

        #region 一括クリア
        /// <summary>
        /// Removes the blocks first, then resets selection, run status, large-edit mode and the
        /// target highlight.
        /// </summary>
        public void clearAll()
        {
            listBlocksMain.clearAll();
            clearDispAll();
        }
        #endregion

        public BlkUserMng getBlkUserMng()
        {
            return blkUserMng;
        }

        /// <summary>
        /// With redrawBlks, every block resizes to the current cell size so blocks stay aligned
        /// after the grid changes.
        /// </summary>
        public void setMeshNumSize(bool redrawBlks)
        {
            setMeshNum();
            if(redrawBlks)
            {
                foreach(BlkBase blk in listBlocksMain)
                {
                    blk.setMeshSize(true, true);
                }
                setAfterBlkPosChange();
            }
        }

        /// <summary>
        /// The content is the cell count times the cell size plus one line width, so the closing
        /// grid line stays inside. Example: 10x8 cells of 100x80 with line width 2 gives 1002x642.
        /// </summary>
        void setMeshNum()
        {
            meshNum = Settings.meshNumCur;

            Vector2 contentSize = new Vector2(meshNum.X * Settings.meshSize.x + Settings.CMeshLineWidth, meshNum.Y * Settings.meshSize.y + Settings.CMeshLineWidth);
            CommonUnity.setRTFSize(goContent.GetComponent<RectTransform>(), contentSize);
            panelBlksMesh.updateDraw();
        }

        public System.Drawing.Point getMeshNum()
        {
            return meshNum;
        }

        /// <summary>
        /// Flips y to the downward row axis, then shifts negative values back by one cell so
        /// integer truncation gives a negative cell instead of cell 0. Example with width 100:
        /// x=-30 becomes -130, and -130/100 truncates to -1. With check set, any cell off the grid
        /// comes back as (-1,-1).
        /// </summary>
        public System.Drawing.Point getMeshByPos(Vector2 pos, bool check)
        {
            System.Drawing.Point mesh = new System.Drawing.Point(0, 0);

            pos.y = -pos.y;

            // 左、下の境界線で調整
            if (pos.x < 0.0F)
            {
                pos.x -= Settings.meshSize.x;
            }
            if (pos.y < 0.0F)
            {
                pos.y -= Settings.meshSize.y;
            }

            mesh.X = (int)(pos.x / Settings.meshSize.x);
            mesh.Y = (int)(pos.y / Settings.meshSize.y);

            if (check && !isMeshInside(mesh))
            {
                mesh.X = -1;
                mesh.Y = -1;
            }

            return mesh;
        }

        /// <summary>
        /// Valid cells are 0..meshNum.X-1 and 0..meshNum.Y-1, so (-1,-1) from getMeshByPos is
        /// always rejected.
        /// </summary>
        bool isMeshInside(System.Drawing.Point mesh)
        {
            // メッシュ番号のチェック
            if (mesh.X < 0 || mesh.Y < 0)
            {
                return false;
            }
            if (mesh.X >= meshNum.X || mesh.Y >= meshNum.Y)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces any earlier highlight with this single cell.
        /// </summary>
        internal void setTargetMesh(System.Drawing.Point mesh)
        {
            listTargetMesh.Clear();
            listTargetMesh.Add(mesh);

            drawTargetMesh();
        }

        internal void setTargetMesh(List<System.Drawing.Point> meshList)
        {
            listTargetMesh.Clear();
            listTargetMesh.AddRange(meshList);

            drawTargetMesh();
        }

        public void clearTargetMesh()
        {
            listTargetMesh.Clear();
            drawTargetMesh();
        }

        void drawTargetMesh()
        {
            panelBlksTarget.updateDraw();
        }

        #region 一括表示クリア
        /// <summary>
        /// Each flag, when true, skips its step; the target highlight is cleared in every case.
        /// Passing no arguments resets everything.
        /// </summary>
        public void clearDispAll(bool noBlksSelect = false, bool noRunningClear = false, bool noLargeEdit = false)
        {
            // ターゲットメッシュを非表示
            clearTargetMesh();

            // 全ブロックの実行状態をクリア
            if (!noRunningClear)
            {
                foreach (BlkBase blk in listBlocksMain)
                {
                    blk.setBlkStatus(ENBlkStatusSetting.notRunning);
                    blk.showRunStatusString(ENOnOffToggle.off, "");
                }
            }

            // ブロック選択状態の解除
            if (!noBlksSelect)
            {
                clearBlkSelected();
            }

            // 大フィールドモードの解除
            if (!noLargeEdit)
            {
                foreach (BlkBase blk in listBlocksMain)
                {
                    blk.setLargeEditMode(ENOnOffToggle.off);
                }
            }
        }
        #endregion

        #region ブロック選択・クリア
        /// <summary>
        /// Reads the block's large-edit state before selecting it, because the selection and the
        /// later clearDisp may change it, and passes that earlier state to main.clearDisp as its
        /// last argument. A null blk skips the check.
        /// </summary>
        public void setBlkSelected(BlkBase blk, bool flgAdd)
        {
            bool flgBlkPrevLgMode = false;
            if (blk != null)
            {
                if (blk.getLargeEditMode())
                {
                    flgBlkPrevLgMode = true;
                }
            }

            setBlkSelectedBase(blk, flgAdd);
            dispBlkSelected();

            main.clearDisp(false, false, true, false, flgBlkPrevLgMode);
        }
        #endregion

        /// <summary>
        /// Replaces the current selection with the given blocks (flgAdd false) instead of adding to
        /// it.
        /// </summary>
        public void setBlkSelected(List<BlkBase> blks)
        {
            setBlkSelectedBase(blks, false);
            dispBlkSelected();

            main.clearDisp(false, false, true, false, false);
        }

        public void setBlkSelectedAll()
        {
            setBlkSelected(listBlocksMain);
        }

        public void clearBlkSelected()
        {
            clearBlkSelectedBase();

            dispBlkSelected();
        }

        // 選択ブロックの削除(結果の返却と、Undoの設定もここで実施)
        public bool delBlkSelected()
        {
            // An empty selection returns false and adds nothing to the undo list. Otherwise each
            // block is snapshotted into a del unit before it is removed, so undo can rebuild it,
            // and all units go into one undo entry.
            if (getBlkSelectedCount() == 0)
            {
                return false;
            }

            CLUndo undo = new CLUndo(main);
            foreach (BlkBase blk in getBlkSelected())
            {
                undo.addUnit(new CLUndoUnitBlkProc(main, 
                    ENUndoBlkProcType.del, new CLDtsvBlkBase(blk), null));

                listBlocksMain.delBlk(blk);
            }
            main.listUndo.addUndo(undo);

            // Also clears the selection, which still lists the removed blocks at this point.
            clearDispAll();
            return true;
        }

        // 選択ブロックの表示変更
        public void dispBlkSelected()
        {
            // selStatus is applied to every block, not only the selected ones, so blocks that
            // dropped out of the selection are redrawn too.
            foreach(BlkBase blk in listBlocksMain)
            {
                blk.setBlkStatus(ENBlkStatusSetting.selStatus);
            }
        }

        // 指定のメッシュのブロックを取得する
        public BlkBase getBlkByMesh(System.Drawing.Point mesh)
        {
            // Callers treat a null result as a free cell.
            return listBlocksMain.getBlkByMesh(mesh);
        }

        public ListBlkUserMng getListBlkUserMng()
        {
            return main.getListBlkUserMng();
        }

        public void setAfterBlkPosChange()
        {
        }

        #region delキー押下時の指示（選択ブロック削減指示）
        /// <summary>
        /// Returns true only when delBlkSelected removed at least one selected block.
        /// </summary>
        public bool delByDelKey(bool excludeAreaComment)
        {
            bool flgRes = false;
            bool flgDel = true;

            foreach(BlkBase blk in listBlocksMain)
            {
            }

            // 選択ブロック削除
            if (flgDel && delBlkSelected())
            {
                flgRes = true;
            }
            return flgRes;
        }
        #endregion

        #region アンドゥでのブロックの復元処理
        /// <summary>
        /// A header-only snapshot is reported as an internal error, but the method still goes on.
        /// The panel is emptied and blocks are recreated in the stored list order, which is the
        /// order their restore depends on.
        /// </summary>
        public void recoverBlksAndComments(CLDtsvBlkUserMng dtsv)
        {
            if (dtsv.flgHeaderOnly)
            {
                CommonBlk.debugInternalErr("UNDO", "recoverBlksAndComments");
            }

            // 一旦クリア
            listBlocksMain.clearAll();

            // 復元に必要な順番で生成
            for (int jx = 0; jx < dtsv.listDtsvBlkBase.Count; jx++)
            {
                CLDtsvBlkBase dtsvBlkBase = dtsv.listDtsvBlkBase[jx];
                listBlocksMain.newBlkFromDtsv(dtsvBlkBase);
            }
        }
        #endregion

        #region 空スペースタッチによるブロック作成

        /// <summary>
        /// Uses the first palette selection and creates a block of the same class at meshPos,
        /// sharing the palette block's user manager. This method does not check that the cell is
        /// free, so callers test getBlkByMesh and isMeshInside first. The undo unit records an add
        /// with no before state.
        /// </summary>
        public BlkBase addNewBlkFromPalet(Point meshPos)
        {
            // パレットで選択中のブロックを取得
            BlkBase blkPalSel = main.panelPalet.getBlkSelectedByIx(0);
            if (blkPalSel == null)
            {
                return null;
            }
            string name = blkPalSel.getClassName();

            //新規ブロックを、指定のメッシュ位置に配置する
            BlkBase blkNew = listBlocksMain.newBlkAndShow(name, meshPos, blkPalSel.getBlkUserMng());
            main.listUndo.addUndoUnit(new CLUndoUnitBlkProc(main,
                ENUndoBlkProcType.add, null, new CLDtsvBlkBase(blkNew)));

            return blkNew;
        }

        #endregion

        #region ブロックを保持する親BlockGroupのIDを取得する／ブロックIDに対応したブロックを取得する

        // IDの一括管理
        public long getIDPanelBlks()
        {
            // Post-increment returns the current value and then advances it: the first call gives
            // 1, the next gives 2.
            return cntForNextIDPanelBlks++;
        }

        // IDに該当するブロックの取得
        public BlkBase getBlkByID(long id)
        {
            return listBlocksMain.getBlkByID(id);
        }
        #endregion

        // 大フィールド編集モード用処理 ---- ここから↓↓↓

        // 大フィールド編集モードをすべてOFFにする
        public void setLargeEditModeAllOff()
        {
            // Turns off large-edit mode on every block.
            foreach(BlkBase blk in listBlocksMain)
            {
                blk.setLargeEditMode(ENOnOffToggle.off);
            }
        }
        // 大フィールド編集モード中のブロックを取得する
        public BlkBase getLargeEditModeBlk()
        {
            // Returns the first block found in large-edit mode, or null when none is.
            foreach(BlkBase blk in listBlocksMain)
            {
                if(blk.getLargeEditMode())
                {
                    return blk;
                }
            }
            return null;
        }


        // 大フィールド編集モード用処理 ---- ここまでここから↑↑↑

        #region タッチ・クリック処理

        const float CTouchInterval_RectSelect = 0.7f; // タッチしたら、範囲選択のドラッグモードに入る秒数
        /// <summary>
        /// Measured in the same screen-derived space as tPos; moving farther than this from the
        /// press point turns the touch into a scroll.
        /// </summary>
        const float CTouchDistance_Scroll = 10.0F; // タッチしたら、スクロールドラッグのドラッグモードに入る移動距離
        /// <summary>
        /// Mouse position from the previous frame, used to tell a held mouse button that moved
        /// (Moved) from one that stayed still (Stationary).
        /// </summary>
        Vector2 lastMousePos = new Vector2(0, 0); // PCでのドラッグ操作の状態判定用の場所

        /// <summary>
        /// Phases passed to eventTouchOperation_RectSelect.
        /// </summary>
        enum ENTouchRectSelectStatus
        {
            move,
            end,
            cancel,
        }

        /// <summary>
        /// none means no touch is being tracked. A touch accepted on Began enters touchOneStart and
        /// then becomes scroll or rectSelect. Ended or Canceled returns it to none.
        /// </summary>
        enum ENTouchingStatus
        {
            none,
            touchOneStart,
            rectSelect,
            scroll
        }
        ENTouchingStatus touchingStatus = ENTouchingStatus.none;
        /// <summary>
        /// Values captured on Began; scrolling and rectangle selection measure from these rather
        /// than from the previous frame.
        /// </summary>
        float touchOneStartTime = 0;
        float touchOneStart_HorizontalPos = 0;
        float touchOneStart_VerticalPos = 0;
        Vector2 touchOneStartPos = new Vector2(0, 0);
        Vector2 touchOneStartPosInCont = new Vector2(0, 0);

        /// <summary>
        /// True between a short release and the delayed single-click callback; a new press inside
        /// that window is taken as a double click and clears it, so the pending single click does
        /// nothing.
        /// </summary>
        bool touchOneClickJudging = false;
        /// <summary>
        /// Presses outside the viewport, or under menus, blocks or dialogs, are rejected on Began.
        /// After that, later phases are handled only while touchingStatus is not none.
        /// </summary>
        void checkTouchOperation()
        {
            Touch t1;

            if (Input.touchCount > 0)
            {
                t1 = Input.touches[0];
            }
            else
            {
                if (!checkMouseButton(out t1))
                {
                    return;
                }
            }
            // Converted once and used for distance checks, scrolling, selection and the
            // double-click cell.
            Vector2 tPos = CommonBlk.convWorldPosToMCPosFLB(t1.position);

            if (t1.phase == TouchPhase.Began)
            {
                // A rejected press returns before the state is touched, so an earlier gesture's
                // state is left unchanged.
                if (!checkPosInsideAndNotBlocked(t1.position, goViewport, true))
                {
                    return;
                }

                touchingStatus = ENTouchingStatus.touchOneStart;
                touchOneStartTime = Time.realtimeSinceStartup;
                touchOneStartPos = tPos;
                touchOneStartPosInCont = CommonBlk.convMCPosFLBToOwnPos(goContent.transform, tPos);

                ScrollRect sc = GetComponent<ScrollRect>();
                touchOneStart_HorizontalPos = sc.horizontalNormalizedPosition;
                touchOneStart_VerticalPos = sc.verticalNormalizedPosition;
            }

            if (touchingStatus == ENTouchingStatus.none)
            {
                return;
            }

            switch (t1.phase)
            {
                case TouchPhase.Began:
                    if (touchOneClickJudging)
                    {
                        // ダブルクリックと判断
                        eventTouchOperation_DoubleClick(tPos);
                        touchOneClickJudging = false;
                        return;
                    }
                    break;

                // 動いたとき
                case TouchPhase.Moved:
                // Distance is tested before time, so a touch that has moved more than 10 units
                // scrolls and can no longer become a rectangle selection. Example: holding still
                // for 0.8 s switches to rectSelect and vibrates once, because the state changes
                // right away.
                case TouchPhase.Stationary:
                    if (touchingStatus == ENTouchingStatus.touchOneStart)
                    {
                        if (Vector2.Distance(touchOneStartPos, tPos) > CTouchDistance_Scroll)
                        {
                            // スクロール開始
                            touchingStatus = ENTouchingStatus.scroll;
                        }
                        else if (Time.realtimeSinceStartup - touchOneStartTime > CTouchInterval_RectSelect)
                        {
                            // 範囲選択処理開始
                            touchingStatus = ENTouchingStatus.rectSelect;

                            CommonUnity.doVibrate();

                            // 範囲選択、範囲描画処理開始
                            panelBlksMesh.drawRectStart(
                                CommonBlk.convMCPosFLBToOwnPos(goContent.transform, tPos), t1.radius);
                        }
                    }

                    // スクロール処理
                    if (touchingStatus == ENTouchingStatus.scroll)
                    {
                        eventTouchOperation_Scroll(tPos);
                    }

                    // 範囲選択・表示処理
                    if (touchingStatus == ENTouchingStatus.rectSelect)
                    {
                        // Returns so that rectangle selection does not fall through to anything
                        // after the switch.
                        eventTouchOperation_RectSelect(ENTouchRectSelectStatus.move, tPos);
                        return;
                    }
                    break;

                case TouchPhase.Ended:
                    if (touchingStatus == ENTouchingStatus.touchOneStart)
                    {
                        // Only a quick release from touchOneStart schedules a single click,
                        // delayed by the double-click interval. A slower release with no movement
                        // does nothing.
                        if (Time.realtimeSinceStartup - touchOneStartTime < Settings.CInterval_DoubleClick)
                        {
                            touchOneClickJudging = true;
                            Invoke("eventTouchOperation_SingleClick", Settings.CInterval_DoubleClick);
                        }
                    }

                    if (touchingStatus == ENTouchingStatus.rectSelect)
                    {
                        eventTouchOperation_RectSelect(ENTouchRectSelectStatus.end, tPos);
                    }
                    // Leaves the state at none, so later frames are ignored until the next
                    // accepted press.
                    touchingStatus = ENTouchingStatus.none;
                    break;

                // A cancelled rectangle only erases the drawn outline; nothing is selected.
                case TouchPhase.Canceled:
                    if (touchingStatus == ENTouchingStatus.rectSelect)
                    {
                        eventTouchOperation_RectSelect(ENTouchRectSelectStatus.cancel, tPos);
                    }
                    touchingStatus = ENTouchingStatus.none;
                    break;
            }
        }

        /// <summary>
        /// Builds a Touch from mouse button 0 and returns false when the button is untouched. The
        /// later checks overwrite the earlier ones, so a press and release in the same frame gives
        /// Ended.
        /// </summary>
        bool checkMouseButton(out Touch t1)
        {
            t1 = new Touch();
            if (!Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))
            {
                return false;
            }

            Vector2 mousePos = Input.mousePosition;

            if (Input.GetMouseButton(0))
            {
                t1.phase = lastMousePos == mousePos ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            if (Input.GetMouseButtonDown(0))
            {
                t1.phase = TouchPhase.Began;
            }
            if (Input.GetMouseButtonUp(0))
            {
                t1.phase = TouchPhase.Ended;
            }

            t1.position = mousePos;
            lastMousePos = mousePos;

            return true;
        }

        // シングルクリック
        void eventTouchOperation_SingleClick()
        {
            if(!touchOneClickJudging)
            {
                return;
            }
            main.clearDisp(true, false, false, false, false);
            touchOneClickJudging = false;
        }

        // ダブルクリック
        void eventTouchOperation_DoubleClick(Vector2 mcPosFLB)
        {
            // ブロックを置けるか判定
            Vector2 scrollPosInCont = CommonBlk.convMCPosFLBToOwnPos(goContent.transform, mcPosFLB);

            // タッチした領域にブロックがあるかどうか判定
            System.Drawing.Point mesh = getMeshByPos(scrollPosInCont, true);
            // Off-grid touches give (-1,-1), and isMeshInside then rejects them before a block is
            // placed.
            BlkBase blk = getBlkByMesh(mesh);
            if (isMeshInside(mesh) && blk == null)
            {
                // 空いている場所がタッチされた場合、パレットで選択中のブロック追加
                // 新規ブロック置く
                addNewBlkFromPalet(mesh);
            }
        }

        /// <summary>
        /// The first corner is the touch-start position in content coordinates, so the anchor stays
        /// fixed while the content scrolls during the drag.
        /// </summary>
        void eventTouchOperation_RectSelect(ENTouchRectSelectStatus status, Vector2 mcPosFLB)
        {
            Vector2 cont1Pos = touchOneStartPosInCont;
            Vector2 cont2Pos = CommonBlk.convMCPosFLBToOwnPos(goContent.transform, mcPosFLB);

            switch (status)
            {
                case ENTouchRectSelectStatus.move:
                    panelBlksMesh.drawDraggingRectangle(cont1Pos, cont2Pos);
                    // Dragging near the viewport edge scrolls, which makes rectangles larger than
                    // the view possible.
                    scrollSlowByPos(mcPosFLB);
                    break;

                case ENTouchRectSelectStatus.end:
                    // 終了した場合、範囲内のブロックを追加選択 → 実際に選択
                    List<BlkBase> addBlks = listBlocksMain.getListBlkByPos(cont1Pos, cont2Pos);
                    // Replaces the selection with the blocks inside the rectangle.
                    setBlkSelected(addBlks);

                    panelBlksMesh.clearDraggingRectangle();
                    break;

                case ENTouchRectSelectStatus.cancel:
                    // キャンセルの場合、範囲消去のみ
                    panelBlksMesh.clearDraggingRectangle();
                    break;
            }
        }

        /// <summary>
        /// Viewport-local coordinates have y from 0 at the top down to -height at the bottom;
        /// touches outside that area do not scroll.
        /// </summary>
        void eventTouchOperation_Scroll(Vector2 tMoveToPosMCCur)
        {
            // タッチの移動量を元に、スクロールを実施する
            RectTransform rtfViewport = goViewport.GetComponent<RectTransform>();

            Vector2 mcPosViewport = CommonBlk.convMCPosFLBToOwnPos(goViewport.transform, tMoveToPosMCCur);
            if (mcPosViewport.x < 0 || mcPosViewport.x > rtfViewport.rect.width ||
                mcPosViewport.y < -rtfViewport.rect.height || mcPosViewport.y > 0)
            {
                // ワークエリア外ならスクロールしない
                return;
            }

            Vector2 offset = tMoveToPosMCCur - touchOneStartPos;
            RectTransform rtfContent = goContent.GetComponent<RectTransform>();
            // Scrolling along an axis happens only when the content is larger than the viewport,
            // which also avoids dividing by zero or a negative size.
            float overX = rtfContent.rect.width - rtfViewport.rect.width;
            float overY = rtfContent.rect.height - rtfViewport.rect.height;

            ScrollRect sc = GetComponent<ScrollRect>();
            if (overX > 0.0F)
            {
                // Example: overX 500, start position 0.4, finger moved 100 right gives 0.4-100/500
                // = 0.2, so the content follows the finger. The result is clamped to [0,1].
                float moveNorW = touchOneStart_HorizontalPos - offset.x / overX;
                sc.horizontalNormalizedPosition =
                    Mathf.Min(1.0F, Mathf.Max(0.0F, moveNorW));
            }
            if (overY > 0.0F)
            {
                float moveNorH = touchOneStart_VerticalPos - offset.y / overY;
                sc.verticalNormalizedPosition =
                    Mathf.Min(1.0F, Mathf.Max(0.0F, moveNorH));
            }
        }


        /// <summary>
        /// Requires the point to be inside go's rect, no menu, keyboard, help or draw-control panel
        /// on top, no "Blocker" object directly under main, and no open dialog. With
        /// flgCheckOverBlk set, it also rejects presses on a block belonging to a PanelBlks.
        /// </summary>
        private bool checkPosInsideAndNotBlocked(Vector2 worldPos, GameObject go, bool flgCheckOverBlk)
        {
            // 表示位置内にあるかどうか
            if (!RectTransformUtility.RectangleContainsScreenPoint(
                go.GetComponent<RectTransform>(), worldPos))
            {
                return false;
            }

            PointerEventData ed = new PointerEventData(EventSystem.current);
            ed.position = worldPos;
            List<RaycastResult> list = new List<RaycastResult>();
            // Collects every UI element under the point, not only the topmost one, so an overlay
            // anywhere in the stack blocks the press.
            EventSystem.current.RaycastAll(ed, list);

            foreach (RaycastResult ray in list)
            {
                // メニュー類が上にある場合は不可
                if(ray.gameObject == main.panelPaletBase.gameObject ||
                    ray.gameObject == main.menuMain.gameObject ||
                    ray.gameObject == main.menuHelp.gameObject ||
                    ray.gameObject == main.inpNumQuavedexKeyboard.gameObject ||
                    ray.gameObject == main.pnlArrowKeyboard.gameObject ||
                    ray.gameObject == main.pnlDrawAreaMain.pnlDrawAreaControl.gameObject ||
                    ray.gameObject == main.pnlShowHelp.gameObject)
                {
                    return false;
                }

                if (flgCheckOverBlk)
                {
                    // ブロックの上でないかどうかを確認
                    BlkBase blk = ray.gameObject.GetComponentInParent<BlkBase>();
                    if (blk != null)
                    {
                        if (blk.isPanelBlks())
                        {
                            return false;
                        }
                    }
                }

                if (ray.gameObject.name == "Blocker" && ray.gameObject.transform.parent == main.transform)
                {
                    // キーボードが開かれた状態or編集モードでブロック配置などが出来ない
                    return false;
                }
            }

            // ダイアログが一つでも開かれていたら、処理を行わない
            if (DlgCommon.getCurDlg() != null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region ドラッグ中の表示

        #region ブロックドラッグ処理
        /// <summary>
        /// Block the user grabbed; cleared by endBlkDragging.
        /// </summary>
        BlkBase blkDragging = null;
        /// <summary>
        /// Grab point in content coordinates; drag offsets are measured from it rather than from
        /// the previous frame.
        /// </summary>
        Vector2 blkDragStartPosInCont;
        Vector2 dragPosInBlk;

        /// <summary>
        /// Grabbing an unselected block makes it the only selection, while grabbing a selected
        /// block drags the whole selection. Moving the selected blocks to the end of their siblings
        /// draws them above the others.
        /// </summary>
        public void startBlkDragging(BlkBase blk, Vector2 pointerMCScale)
        {
            if (!chkBlkSelected(blk))
            {
                setBlkSelected(blk, false);
            }
            blkDragging = blk;
            blkDragStartPosInCont = CommonBlk.convMCPosFLBToOwnPos(goContent.transform, pointerMCScale);
            foreach(BlkBase blkSel in getBlkSelected())
            {
                // ブロックが操作しやすくなるよう、影響のないレベルで最前面表示にする
                blkSel.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// A cancel snaps each selected block back to its stored cell, because a drag only moves
        /// transforms and never changes the stored cell.
        /// </summary>
        public void endBlkDragging(bool flgCancel)
        {
            blkDragging = null;
            clearTargetMesh();

            if (flgCancel)
            {
                // キャンセルなのでドラッグ前の位置に戻す
                foreach (BlkBase blkSel in getBlkSelected())
                {
                    blkSel.transform.localPosition = getBlkPosByMeshPos(blkSel.getMeshPos());
                }
            }
        }

        /// <summary>
        /// Wraps a single block in a list; the target cells are discarded.
        /// </summary>
        public bool draggingTargetMeshDisp(BlkBase blk)
        {
            List<BlkBase> listDrag = new List<BlkBase>();
            listDrag.Add(blk);
            return draggingTargetMeshDisp(listDrag, out _);
        }

        /// <summary>
        /// Shows the target cells only when the whole drop is valid; otherwise it hides them.
        /// </summary>
        public bool draggingTargetMeshDisp(List<BlkBase> listBlks, out List<System.Drawing.Point> listMeshTo)
        {
            bool rc = chkDraggingBlkCanDrop(listBlks, out listMeshTo);
            if (rc)
            {
                // ターゲットメッシュを表示
                setTargetMesh(listMeshTo);
            }
            else
            {
                // ターゲットメッシュを非表示
                clearTargetMesh();
            }
            return rc;
        }

        /// <summary>
        /// listMeshTo follows the order of listBlks and stops at the first failing block, so it may
        /// be shorter than listBlks when the result is false.
        /// </summary>
        private bool chkDraggingBlkCanDrop(List<BlkBase> listBlks, out List<System.Drawing.Point> listMeshTo)
        {
            bool flgDropOk = true;

            listMeshTo = new List<System.Drawing.Point>();
            foreach (BlkBase blkDrag in listBlks)
            {
                // 親のブロックグループがPanelBlksかどうか
                if (blkDrag.transform.parent != goContent.transform)
                {
                    flgDropOk = false;
                    break;
                }

                Vector2 blkCenterPos = blkDrag.convBlkLTtoCenter(blkDrag.transform.localPosition);

                System.Drawing.Point mesh = getMeshByPos(blkCenterPos, true);
                listMeshTo.Add(mesh);
                if (isMeshInside(mesh))
                {
                    BlkBase blkOther = getBlkByMesh(mesh);
                    // nullまたは、ドラッグしている他のブロックであればOK
                    if(blkOther != null)
                    {
                        if(blkOther == blkDrag || listBlks.IndexOf(blkOther) == -1)
                        {
                            flgDropOk = false;
                            break;
                        }
                    }
                }
                else
                {
                    flgDropOk = false;
                    break;
                }
            }
            return flgDropOk;
        }


        /// <summary>
        /// The palette copy's centre decides the cell; occupied or off-grid cells add nothing.
        /// </summary>
        public void OnEndDrag_DropFromPalet(BlkBase draggingCopyFromPalet)
        {
            Vector2 blkCenterPos = draggingCopyFromPalet.convBlkLTtoCenter(draggingCopyFromPalet.transform.localPosition);

            Point mesh = getMeshByPos(blkCenterPos, true);
            if (getBlkByMesh(mesh) == null && isMeshInside(mesh))
            {
                // 新規ブロック置く
                addNewBlkFromPalet(mesh);
            }
        }

        /// <summary>
        /// Drops of non-blocks, of blocks that are not dragging, and of this panel's own blocks are
        /// ignored.
        /// </summary>
        public void OnDrop(PointerEventData data)
        {
            BlkBase blkDragging = data.pointerDrag.GetComponent<BlkBase>();
            if (blkDragging == null)
            {
                // ブロック以外がドラッグされたし、処理対象ではない
                return;
            }

            if(blkDragging.blkDragStatus == ENBlkDragStatus.none)
            {
                return;
            }

            if(blkDragging.isPanelPalet())
            {
                // 選択中ブロックをドラッグしてオーバーラップしても、削除しない
                // 未選択かつパレットのブロックをドラッグしてオーバーラップして離した場合、新規ブロック追加処理
                BlkBase blkCopyFromPal = blkDragging.draggingCopyFromPalet;
                Vector2 blkCenterPos = blkCopyFromPal.convBlkLTtoCenter(blkCopyFromPal.transform.localPosition);

                Point mesh = getMeshByPos(blkCenterPos, true);
                if (getBlkByMesh(mesh) == null && isMeshInside(mesh))
                {
                    // 新規ブロック置く
                    if(blkDragging.blkDragStatus == ENBlkDragStatus.dragging)
                    {
                        // ホールドして動かさないと、全画面に置いてしまうことがある
                        blkDragging.blkDragStatus = ENBlkDragStatus.drop;
                        addNewBlkFromPalet(mesh);
                    }
                }
            }
        }

        /// <summary>
        /// Preview only: it moves the transforms and updates the highlight without committing
        /// anything.
        /// </summary>
        public void showBlkDragging(Vector2 pointerMCScale)
        {
            // 指定位置を元に、移動中の表示をする
            scrollSlowByPos(pointerMCScale);

            Vector2 offsetInCont =
                CommonBlk.convMCPosFLBToOwnPos(goContent.transform, pointerMCScale) - blkDragStartPosInCont;
            moveBlkDraggingSub(offsetInCont, true);
        }

        /// <summary>
        /// Commits or rolls back the move, then clears the highlight either way.
        /// </summary>
        public void moveBlkDragging(Vector2 pointerMCScale)
        {
            // 指定位置を元に、実際に移動する
            Vector2 offsetInCont =
                CommonBlk.convMCPosFLBToOwnPos(goContent.transform, pointerMCScale) - blkDragStartPosInCont;
            moveBlkDraggingSub(offsetInCont, false);
            clearTargetMesh();
        }

        /// <summary>
        /// Positions come from each block's stored cell plus one shared offset, so the offset is
        /// absolute for the whole drag and does not add up from frame to frame.
        /// </summary>
        private void moveBlkDraggingSub(Vector2 offsetInCont, bool checkonly)
        {
            // 指定位置を元に移動し、場合によっては移動を確定した後の後処理も実行する checkonly
            offsetInCont = adjustMoveBlkOffset(offsetInCont, getBlkSelected());

            // 移動する
            foreach (BlkBase blkSel in getBlkSelected())
            {
                blkSel.transform.localPosition = getBlkPosByMeshPos(blkSel.getMeshPos()) + offsetInCont;
            }

            // 移動先表示＋移動判定
            bool rc = draggingTargetMeshDisp(getBlkSelected(), out List<Point> listMeshTo);

            // 移動に関わる部分
            if (!checkonly)
            {
                if (rc)
                {
                    CLUndo undo = new CLUndo(main);

                    // Depends on getBlkSelected and getBlkSelectedByIx listing blocks in the same
                    // order as listMeshTo.
                    for (int ix = 0; ix < getBlkSelected().Count; ix++)
                    {
                        // ドロップ完了
                        BlkBase blkDragged = getBlkSelectedByIx(ix);
                        // The snapshot is taken before setMeshPosSize, so the undo unit holds both
                        // the old and the new position.
                        CLDtsvBlkBase dtsv = new CLDtsvBlkBase(blkDragged);
                        blkDragged.setMeshPosSize(listMeshTo[ix], false, true);

                        undo.addUnit(new CLUndoUnitBlkProc(main,
                            ENUndoBlkProcType.move, dtsv, new CLDtsvBlkBase(blkDragged)));
                    }
                    if (undo.Count != 0)
                    {
                        main.listUndo.addUndo(undo);
                    }

                    setAfterBlkPosChange();

                    getBlkUserMng().setChanged();

                    endBlkDragging(false);
                }
                else
                {
                    // 前ブロックは元の位置に戻す
                    endBlkDragging(true);
                }
            }
        }

        /// <summary>
        /// Clamps the offset so the bounding box of the selected cells stays within the grid.
        /// Example: 10 columns of 100 with blocks in columns 2..4 gives a right edge of 500, so an
        /// offset of 700 becomes 500 and an offset of -300 becomes -200.
        /// </summary>
        private Vector2 adjustMoveBlkOffset(Vector2 offset, List<BlkBase> blks)
        {
            Point mesh1Min = new Point(-1, -1);
            Point mesh1Max = new Point(-1, -1);

            // An empty list has no bounds to clamp, so the offset is returned unchanged.
            if (blks.Count == 0)
            {
                return offset;
            }

            foreach (BlkBase blk in blks)
            {
                Point meshPos = blk.getMeshPos();
                // -1 marks the bounds as not yet set, so the first block initialises both corners.
                if (mesh1Min.X == -1)
                {
                    mesh1Min.X = meshPos.X;
                    mesh1Min.Y = meshPos.Y;
                    mesh1Max.X = meshPos.X;
                    mesh1Max.Y = meshPos.Y;
                }
                else
                {
                    // 最左上、最右下
                    if (meshPos.X < mesh1Min.X) { mesh1Min.X = meshPos.X; }
                    if (meshPos.Y < mesh1Min.Y) { mesh1Min.Y = meshPos.Y; }
                    if (mesh1Max.X < meshPos.X) { mesh1Max.X = meshPos.X; }
                    if (mesh1Max.Y < meshPos.Y) { mesh1Max.Y = meshPos.Y; }
                }
            }

            System.Drawing.Point meshNum = getMeshNum();

            Vector2 blkMin1Pos = new Vector2();
            Vector2 blkMax1Pos = new Vector2();
            blkMin1Pos.x = mesh1Min.X * Settings.meshSize.x;
            blkMin1Pos.y = -mesh1Min.Y * Settings.meshSize.y;
            blkMax1Pos.x = (mesh1Max.X + 1) * Settings.meshSize.x;
            blkMax1Pos.y = -(mesh1Max.Y + 1) * Settings.meshSize.y;

            if (blkMin1Pos.x + offset.x < 0)
            {
                offset.x = -blkMin1Pos.x;
            }
            if (blkMin1Pos.y + offset.y > 0)
            {
                offset.y = -blkMin1Pos.y;
            }
            if (blkMax1Pos.x + offset.x > meshNum.X * Settings.meshSize.x)
            {
                offset.x = (meshNum.X * Settings.meshSize.x) - blkMax1Pos.x;
            }
            if (blkMax1Pos.y + offset.y < -meshNum.Y * Settings.meshSize.y)
            {
                offset.y = -meshNum.Y * Settings.meshSize.y - blkMax1Pos.y;
            }
            return offset;
        }
        #endregion

        #endregion

        #region ドラッグ中のパレットからのドラッグによる新規ブロック追加処理（共通部分）
        /// <summary>
        /// Each call moves the view one fixed step for every edge the pointer is beyond, and the
        /// call repeats each frame while dragging. The 25-unit step is converted to a normalized
        /// fraction: with content 1000 wide, that is 0.025 per call. Results are clamped to [0,1].
        /// </summary>
        public void scrollSlowByPos(Vector2 posWorldMCScale)
        {
            RectTransform rtfViewport = goViewport.GetComponent<RectTransform>();
            Vector2 ADJDisp = new Vector2(25.0F, 25.0F);

            Vector2 contSize = CommonUnity.getRTFSize(goContent.GetComponent<RectTransform>());
            Vector2 adjDispOnContent = new Vector2(ADJDisp.x / contSize.x, ADJDisp.y / contSize.y);

            // Viewport corner in the same converted space as the pointer, so the edge tests
            // compare like with like.
            Vector2 posMCviewportLT = CommonBlk.convWorldPosToMCPosFLB(rtfViewport.position) + rtfViewport.rect.position;

            // ビューポートに近づいた場合、スクロールさせる
            ScrollRect sc = GetComponent<ScrollRect>();
            if (posWorldMCScale.x > posMCviewportLT.x + rtfViewport.rect.width)
            {
                // 右に移動
                sc.horizontalNormalizedPosition += adjDispOnContent.x;
                if (sc.horizontalNormalizedPosition > 1.0F)
                {
                    sc.horizontalNormalizedPosition = 1.0F;
                }
            }
            if (posWorldMCScale.x < posMCviewportLT.x)
            {
                // 左に移動
                sc.horizontalNormalizedPosition -= adjDispOnContent.x;
                if (sc.horizontalNormalizedPosition < 0.0F)
                {
                    sc.horizontalNormalizedPosition = 0.0F;
                }
            }

            if (posWorldMCScale.y < posMCviewportLT.y)
            {
                // 上に移動
                sc.verticalNormalizedPosition -= adjDispOnContent.y;
                if (sc.verticalNormalizedPosition < 0.0F)
                {
                    sc.verticalNormalizedPosition = 0.0F;
                }
            }
            if (posWorldMCScale.y > posMCviewportLT.y + rtfViewport.rect.height)
            {
                // 下に移動
                sc.verticalNormalizedPosition += adjDispOnContent.y;
                if (sc.verticalNormalizedPosition > 1.0F)
                {
                    sc.verticalNormalizedPosition = 1.0F;
                }
            }
        }
        #endregion

        #region Key_Esc_Pushed
        // Escがキー押下
        public void cancelByEscape()
        {
            // ドラッグ操作をキャンセル
            clearDispAll();
        }
        #endregion

        #region ブロックのペースト（PanelBlks内でのコピー＆ペースト処理）
        /// <summary>
        /// Returns false when there is nothing copied or no free space; the second case shows a
        /// message with the copied area's width and height.
        /// </summary>
        public bool pasteBlks()
        {
            BlksCopyPaste blksCopyPaste = main.blksCopyPaste;

            if (blksCopyPaste.Count == 0)
            {
                return false;
            }

            // ペーストのために生成＆配置
            System.Drawing.Rectangle rectCopied = blksCopyPaste.getRect();
            System.Drawing.Point pasteStart = new System.Drawing.Point(0, 0);
            if (!blksCopyPaste.chkCopyOK(out pasteStart))
            {
                CommonBlk.subMessage(CommonBlk.convMsgIDToString("E2003_PasteNoSpace",
                    rectCopied.Width, rectCopied.Height), null);
                return false;
            }

            // ブロックを追加する
            List<BlkBase> blksCopied = new List<BlkBase>();

            // Translation from the copied area's origin to the paste start. Example: origin (2,3)
            // and pasteStart (5,1) give (3,-2), so a block at (4,3) is pasted at (7,1).
            System.Drawing.Point adjPos = pasteStart - (Size)rectCopied.Location;
            CLUndo undo = new CLUndo(main);
            for (int ix = 0; ix < blksCopyPaste.Count; ix++)
            {
                BlkBase oldBlk = blksCopyPaste[ix];
                System.Drawing.Point meshTo = oldBlk.getMeshPos() + (Size)adjPos;
                BlkBase newBlk = listBlocksMain.addBlkCopy(oldBlk, meshTo);
                blksCopied.Add(newBlk);
                undo.addUnit(new CLUndoUnitBlkProc(main,
                    ENUndoBlkProcType.add, null, new CLDtsvBlkBase(newBlk)));
            }
            // All pasted blocks share one undo entry, so a single undo removes the whole paste.
            main.listUndo.addUndo(undo);
            if (blksCopied.Count > 0)
            {
                scrollToBlk(blksCopied[0]);
            }
            // The pasted blocks become the selection, so they can be moved straight away.
            setBlkSelected(blksCopied);

            return true;
        }
        #endregion
    }
}
