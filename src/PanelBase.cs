/*
 * Base for panels that hold blocks inside a scroll view, keeping the main canvas, the Content and
 * Viewport objects, and the list of selected blocks. Awake finds the main canvas and those two
 * children; derived classes may override Awake and Start. Selection goes through two protected
 * setBlkSelectedBase overloads, one for a list and one for a single block, that either replace the
 * selection or add to it without duplicates. Passing null with replace clears it. The public
 * getters read the same list, and getBlkSelected hands out the list itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock {

    //-------------------------------------------------------------------------
    /// <summary>
    /// #pnlMain.pnlBlocks.pnlBlocksMain に置かれるゲームオブジェクトのベースクラス（ScrollRect）
    /// </summary>
    public class PanelBase : MonoBehaviour {
        //---------------------------------------------------------------------
        protected CanvMain main;                                //< メイン画面と関連
        /// <summary>
        /// Found by child name in Awake; public so other code can reach the scroll content.
        /// </summary>
        public GameObject goContent;                            //< メニューバー全体のコンテンツ
        public GameObject goViewport;                           //< 見えている領域。Viewportの中にContent
        //---------------------------------------------------------------------
        private List<BlkBase> listBlkSelected = new List<BlkBase>();//< 選択中のブロック

        //---------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected virtual void Awake() {
            // Derived Awake overrides must call this base to get main and the two scroll objects.
            this.main = CanvMain.getCanvMain();
            this.goContent = CommonUnity.getGODecendant( this.gameObject, "Content");
            this.goViewport = CommonUnity.getGODecendant( this.gameObject, "Viewport");
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// 開始時に呼び出される（派生クラスでoverride指定
        /// </summary>
        protected virtual void Start() {
            
        }

        //---------------------------------------------------------------------
        // Update is called once per frame
        void Update() {
            
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 選択中のブロック数
        /// </summary>
        public int getBlkSelectedCount() {
            return this.listBlkSelected.Count;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// 選択中のブロック
        /// </summary>
        public List<BlkBase> getBlkSelected() {
            // Returns the panel's own list, so changes by the caller alter the selection.
            return this.listBlkSelected;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 選択中のブロック
        /// </summary>
        /// <param name="ix">ブロックのインデックス</param>
        /// <returns></returns>
        public BlkBase getBlkSelectedByIx(int ix) {
            // Out-of-range indexes, including negatives, return null instead of throwing.
            if( ix < 0 || this.listBlkSelected.Count <= ix) {
                return null;
            }
            return this.listBlkSelected[ix];
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 選択中のブロックか判定
        /// </summary>
        /// <param name="blk">判定するブロック</param>
        public bool chkBlkSelected( BlkBase blk) {
            // Membership by IndexOf, so a linear search of the selection.
            if( this.listBlkSelected.IndexOf( blk) == -1) {
                return false;
            }
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックを選択状態にする
        /// </summary>
        /// <param name="blks">blk==nullのとき、すべてのブロックを選択解除</param>
        /// <param name="flgAdd">true=追加選択。false=置換え選択。blk==nullの時は無視</param>
        protected void setBlkSelectedBase( List<BlkBase> blks, bool flgAdd) {
            // Replace mode clears the selection first, even when blks is null; that is how a null
            // list clears it.
            if( !flgAdd) {
                this.listBlkSelected.Clear();
            }

            if( blks == null) {
                return;
            }

            // Replace mode copies the given list as is, duplicates included.
            if( !flgAdd) {
                this.listBlkSelected.AddRange( blks);
                return;
            }

            // Add mode appends only blocks not already selected. Example: selection [A] plus [A,B]
            // gives [A,B].
            foreach( var blk in blks) {
                if( this.listBlkSelected.IndexOf( blk) == -1) {
                    this.listBlkSelected.Add( blk);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックを選択状態にする
        /// </summary>
        /// <param name="blk">blk==nullのとき、すべてのブロックを選択解除</param>
        /// <param name="flgAdd">true=追加選択。false=置換え選択。blk==nullの時は無視</param>
        protected void setBlkSelectedBase( BlkBase blk, bool flgAdd) {
            // Replace mode makes this block the only selection; a null block clears the selection.
            if( !flgAdd || blk == null) {
                this.listBlkSelected.Clear();
                if( blk != null) {
                    this.listBlkSelected.Add( blk);
                }
                return;
            }

            // Add mode skips a block that is already selected, so it appears only once.
            if( this.listBlkSelected.IndexOf( blk) == -1) {
                this.listBlkSelected.Add( blk);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 選択解除
        /// </summary>
        protected void clearBlkSelectedBase() {
            // The cast selects the list overload; null with replace mode empties the selection.
            this.setBlkSelectedBase( (List<BlkBase>)null, false);
        }
    }
}
