/*
 * Keeps the blocks of one block-area panel in a list and ties them to that panel, and provides a
 * second list for the palette panel. Creation goes through BlkTypeUtil.newBlock and then the base
 * list's Add, and the main list also stamps each block with a panel-issued ID. Mesh-based
 * placement checks a cell is free before showing a block there. Edits that add or remove blocks
 * call setChanged on the panel's user-number manager, though newBlkFromDtsv and loadBlocks do not.
 * Lookups by mesh cell, ID, or rectangle are linear scans of the list. Whole-list copy clears the
 * list first so every target cell is free.
 */
using System.Collections.Generic;
using UnityEngine;
using ObdeMex;
using static ProgrammingBlock.RDWRMain;

namespace ProgrammingBlock {

    //-------------------------------------------------------------------------
    /// <summary>
    /// ブロックエリアのブロックリスト
    /// </summary>
    public class ListBlocksMain : ListBlocks {
        /// <summary>
        /// Owning panel; it supplies the user-number manager, the panel IDs, and the mesh grid size
        /// used here.
        /// </summary>
        private PanelBlks panelBlks;    //< これらのブロックが配置されているパネル

        //---------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListBlocksMain( CanvMain main, PanelBlks panel ) : base( main) {
            this.panelBlks = panel;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// このブロックリスに対応する、UserNumberの管理クラス
        /// </summary>
        public BlkUserMng getBlkUserMng() {
            // Delegates to the owning panel, so every block in this list shares one manager.
            return panelBlks.getBlkUserMng();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 新たにブロックを作成して追加
        /// </summary>
        /// <param name="name">新たに生成するブロック名</param>
        /// <param name="mng">ユーザ番号管理クラス</param>
        /// <returns>正常時、生成したブロック</returns>
        public BlkBase newBlk( string name, BlkUserMng mng ) {
            // Factory call that gives the new block its panel, its list, and the user-number
            // manager (null for non-user blocks in the paths shown).
            BlkBase ret = BlkTypeUtil.newBlock( name, this.panelBlks, this, mng);
            // Stamps a fresh ID from the panel; getBlkByID matches against this value later.
            ret.setIDPanelBlk( panelBlks.getIDPanelBlks());
            // Added to the list before it is shown, so callers may position it right away.
            base.Add( ret);
            return ret;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 新たにブロックを置きます。指定位置が埋まっていた場合はnull
        /// </summary>
        /// <param name="name">新たに生成するブロック名</param>
        /// <param name="mesh">指定メッシュ座標</param>
        /// <param name="mng">ユーザ番号管理クラス</param>
        public BlkBase newBlkAndShow( string name, System.Drawing.Point mesh, BlkUserMng mng) {
            // Refuses an occupied cell: the caller gets null and nothing is created.
            if( !this.isMeshEmpty( mesh)) {
                CommonBlk.debugInternalErr( "そこ開いてないけど");
                return null;
            }

            BlkBase ret = newBlk( name, mng);
            ret.showAt( mesh);
            // Placing a block can change user-block numbering, so the manager is flagged to adjust
            // it.
            this.getBlkUserMng().setChanged();
            return ret;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックのコピー
        /// </summary>
        /// <param name="blkFrom">コピー元のブロック</param>
        /// <param name="mesh">新たにブロック配置のメッシュ座標</param>
        public BlkBase addBlkCopy( BlkBase blkFrom, System.Drawing.Point mesh) {
            // ブロック生成
            BlkBase blkRet = this.newBlk( blkFrom.getClassName(), blkFrom.getBlkUserMng());

            // データをコピー
            blkRet.copyBlkBase( blkFrom);

            // 表示
            blkRet.showAt( mesh);
            // Same change flag as newBlkAndShow; this path does not check whether the target cell
            // is free.
            this.getBlkUserMng().setChanged();
            return blkRet;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 文字列リストから、新たなブロックを生成。Paste用
        /// </summary>
        /// <param name="dtsv">文字列リスト</param>
        /// <returns>正常時、生成したブロック。エラーはnull</returns>
        public BlkBase newBlkFromDtsv( CLDtsvBlkBase dtsv) {
            // ブロックユーザ番号管理クラス。ユーザブロックのときに使用
            BlkUserMng mng = null;
            // Only user blocks need a manager; it is found through the main canvas's manager list
            // by the ID saved with the copied data.
            if( dtsv.className == typeof( BlkUser).Name) {
                mng = this.main.getListBlkUserMng().getMngByBlkUserID( dtsv.blkUserMngID, false, "");
                if( mng == null) {
                    // UNDOで削除したブロックで、再展開しようとしている
                    CommonBlk.debugInternalErr( "UNDO");
                    // The manager for that ID is gone, as when an undo removed the user block, so
                    // the paste is abandoned.
                    return null;
                }
            }

            // ブロック生成
            BlkBase ret = this.newBlk( dtsv.className, mng);
            // Bail out if the factory produced no block for this class name.
            if( ret == null) {
                return null;
            }
            // Restores the ID saved in the pasted data, replacing the fresh one newBlk assigned.
            ret.setIDPanelBlk( dtsv.idPanelBlk);
            // Loads the saved display data before showAt places the block at its saved mesh
            // position.
            ret.setBlkDispDataAll( dtsv.dispData);
            ret.showAt( dtsv.meshPos);
            return ret;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックの削除
        /// </summary>
        /// <param name="blk">削除ブロック</param>
        public void delBlk( BlkBase blk) {
            // Null is ignored, so callers may pass a lookup result directly.
            if( blk == null) {
                return;
            }
            // A block not in the list only produces a message; its game object is still destroyed
            // and the change flag still set.
            if( !base.Remove( blk)) {
                CommonBlk.subMessage( "ブロック削除エラー");
            }
            // ブロックのゲームオブジェクト消して
            GameObject.Destroy( blk.gameObject);
            this.getBlkUserMng().setChanged();  // ユーザブロックが消された可能性があるので、ユーザ番号を調整
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// メッシュ位置でブロック探し
        /// </summary>
        /// <param name="mesh">メッシュ位置</param>
        /// <returns>メッシュ位置のブロック。ないときはnull</returns>
        public BlkBase getBlkByMesh( System.Drawing.Point mesh) {
            // Linear scan that returns the first block whose mesh position equals the cell.
            foreach( BlkBase blk in this) {
                if( mesh == blk.getMeshPos()) {
                    return blk;
                }
            }
            return null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロック内部IDでブロック探し
        /// </summary>
        /// <param name="id">ブロック内部ID</param>
        /// <returns>ブロック内部IDのブロック。ないときはnull</returns>
        public BlkBase getBlkByID( long id) {
            // Linear scan on idPanelBlk; the first match wins if IDs repeat.
            foreach( BlkBase blk in this) {
                if( blk.idPanelBlk == id) {
                    return blk;
                }
            }
            return null;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定メッシュ座標2点を対角とする四角の中のブロックを返す
        /// </summary>
        /// <param name="mesh1">メッシュ座標1</param>
        /// <param name="mesh2">メッシュ座標2</param>
        /// <returns>指定メッシュ座標2点を対角とする四角の中のブロックのリスト</returns>
        public List<BlkBase> getListBlkByMesh( System.Drawing.Point mesh1, System.Drawing.Point mesh2) {
            // The two corners are normalised to min/max, so any opposite pair works. Example:
            // (5,2) and (3,4) give x 3..5 and y 2..4, both ends inclusive.
            int x1 = (mesh1.X < mesh2.X) ? mesh1.X : mesh2.X;
            int x2 = (mesh1.X < mesh2.X) ? mesh2.X : mesh1.X;
            int y1 = (mesh1.Y < mesh2.Y) ? mesh1.Y : mesh2.Y;
            int y2 = (mesh1.Y < mesh2.Y) ? mesh2.Y : mesh1.Y;
            List<BlkBase> ret = new List<BlkBase>();
            foreach( BlkBase blk in this) {
                System.Drawing.Point blkMesh = blk.getMeshPos();
                if( x1 <= blkMesh.X && blkMesh.X <= x2 && y1 <= blkMesh.Y && blkMesh.Y <= y2) {
                    ret.Add( blk);
                }
            }
            return ret;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定VRTパネル座標2点を対角とする四角の中のブロックを返す
        /// </summary>
        /// <param name="point1">VRTパネル座標1</param>
        /// <param name="point2">VRTパネル座標2</param>
        /// <returns>指定メッシュ座標2点を対角とする四角の中のブロックのリスト</returns>
        public List<BlkBase> getListBlkByPos( Vector2 point1, Vector2 point2) {
            // Corners are normalised as in getListBlkByMesh, but here a block is picked when its
            // rectangle merely overlaps the selection, not when it is fully inside.
            float x1 = (point1.x < point2.x) ? point1.x : point2.x;
            float x2 = (point1.x < point2.x) ? point2.x : point1.x;
            float y1 = (point1.y < point2.y) ? point1.y : point2.y;
            float y2 = (point1.y < point2.y) ? point2.y : point1.y;

            List<BlkBase> ret = new List<BlkBase>();
            foreach( BlkBase blk in this) {
                RectTransform rtf = blk.GetComponent<RectTransform>();
                var pos = rtf.localPosition;

                // A block's rectangle runs from its localPosition (top-left) rightward by the
                // scaled width and downward by the scaled height.
                var blkBoundX1 = pos.x;
                var blkBoundX2 = pos.x + BlkBase.getBlkSizeScaled(false).x;
                var blkBoundY1 = pos.y - BlkBase.getBlkSizeScaled(false).y;
                var blkBoundY2 = pos.y;
                // Overlap test on both axes. Example: selection x 0..10 and block x 8..28 gives
                // 8<=10 and 0<=28, so the block is included.
                if( blkBoundX1 <= x2 && x1 <= blkBoundX2 && blkBoundY1 <= y2 && y1 <= blkBoundY2) {
                    ret.Add( blk);
                }
            }
            return ret;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定メッシュ座標にブロックがあるのか
        /// </summary>
        /// <param name="mesh">メッシュ座標</param>
        /// <returns>true=ブロックがない(空きスペース</returns>
        public bool isMeshEmpty(System.Drawing.Point mesh) {
            // A cell counts as empty when getBlkByMesh finds nothing there.
            if( this.getBlkByMesh( mesh) == null) {
                return true;
            }
            return false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 指定メッシュの次のメッシュを取得する
        /// </summary>
        /// <param name="mesh">指定メッシュ</param>
        /// <returns>次のメッシュ。ないときは、X=-1</returns>
        private System.Drawing.Point getMeshNext( System.Drawing.Point mesh) {
            // Walks cells row by row within the panel's mesh grid. Example: with a 4x3 grid, (3,0)
            // gives (0,1), and (3,2) gives X=-1 to mean there is no next cell.
            System.Drawing.Point meshNum = this.panelBlks.getMeshNum();

            // mesh is a copy of the struct, so the caller's point is not changed.
            mesh.X++;
            if( mesh.X == meshNum.X) {
                mesh.Y++;   // 次の段
                if( mesh.Y == meshNum.Y) {
                    mesh.X = -1;
                } else {
                    mesh.X = 0;
                }
            }
            return mesh;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックのロード
        /// </summary>
        /// <param name="reader">読込リーダ</param>
        /// <param name="blkName">ブロック名文字列</param>
        public void loadBlocks( CLXmlReader reader, string blkName, string blkUserProgID) {
            // User blocks look up their manager by the saved program ID on the panel's manager
            // list, passing true where the paste path passes false.
            BlkUserMng mng = null;
            if( blkName == typeof( BlkUser).Name) {
                // ユーザブロック
                mng = this.panelBlks.getListBlkUserMng().getMngByBlkUserID( blkUserProgID, true, "");
            }

            // The block is created empty and then fills itself from the reader.
            BlkBase blk = this.newBlk( blkName, mng);
            blk.load( reader);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// このリストのブロックを全て保存
        /// </summary>
        /// <param name="writer">書込ライタ</param>
        public void saveAll( CLXmlWriter writer) {
            // Each block writes itself in list order.
            foreach( BlkBase blk in this) {
                blk.save( writer);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// すべてのブロックを削除する
        /// </summary>
        public void clearAll() {
            // Runs backwards because delBlk removes entries; a forward index would skip every
            // other block.
            for( int ix = this.Count - 1; ix >= 0; ix--) {
                this.delBlk( this[ix]);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// リストブロックのコピー
        /// </summary>
        /// <param name="copyFrom">copyFromの中身をすべてコピー</param>
        public void copyListBlocksMain( ListBlocksMain copyFrom) {
            // Clearing first frees every cell, so the isMeshEmpty check inside newBlkAndShow
            // passes for the copied positions.
            this.clearAll();
            foreach( BlkBase blkFrom in copyFrom) {
                // Each new block is placed at the source block's cell and shares the source's
                // user-number manager.
                BlkBase newBlk = this.newBlkAndShow( blkFrom.getClassName(), blkFrom.getMeshPos(), blkFrom.getBlkUserMng());
                // Copies the data, then shows the block again at its own mesh position so the
                // display reflects the copied state.
                newBlk.copyBlkBase( blkFrom);
                newBlk.showAt( newBlk.getMeshPos());
            }
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// パレットブロックのブロックリスト
    /// </summary>
    public class ListBlocksPalet : ListBlocks {
        /// <summary>
        /// Palette panel that owns these blocks; passed to the factory as the block's panel.
        /// </summary>
        private PanelPalet panelPalet;  //< このブロックが配置されているパネル

        //---------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListBlocksPalet( CanvMain main, PanelPalet panel) : base( main) {
            this.panelPalet = panel;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 新たにブロックを作成して追加
        /// </summary>
        /// <param name="name">新たに生成するブロック名</param>
        /// <param name="mng">ユーザ番号管理クラス</param>
        public BlkBase newBlock( string name, BlkUserMng mng = null) {
            // Unlike ListBlocksMain.newBlk, no panel ID is assigned and no change flag is set.
            BlkBase ret = BlkTypeUtil.newBlock( name, this.panelPalet, this, mng);
            base.Add( ret);
            return ret;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// ブロックの削除
        /// </summary>
        /// <param name="blk">削除ブロック</param>
        public void delBlk( BlkBase blk) {
            // Whether Remove succeeds is ignored; the game object is destroyed either way.
            base.Remove( blk);
            // ブロックのゲームオブジェクト消して。newBlk( パレットブロックの生成は、サイズ設定など、ゲームオブジェクトに依存するので、他のリストと異なり、ここで、ゲームオブジェクトを消す
            GameObject.Destroy( blk.gameObject);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// すべてのブロックを削除する
        /// </summary>
        /// <param name="flgBlkUserOnly">true=ユーザブロックのみ</param>
        public void delAllBlks( bool flgBlkUserOnly) {
            // Runs backwards because delBlk removes entries while the loop indexes the list.
            for( int ix = this.Count - 1; ix >= 0; ix--) {
                BlkBase blk = this[ix];
                // With the flag set, only blocks whose exact runtime type is BlkUser are deleted;
                // other blocks stay.
                if( !flgBlkUserOnly || blk.GetType() == typeof( BlkUser)) {
                    this.delBlk( blk);
                }
            }
        }
    }
}
