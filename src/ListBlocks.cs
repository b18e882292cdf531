/*
 * Base list of blocks that keeps the CanvMain instance for its subclasses and reports whether it
 * is the main-panel list or the palette list and whether it holds any block.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ProgrammingBlock {
    public class ListBlocks : List<BlkBase> {
        
        protected CanvMain main;
        
        protected ListBlocks(CanvMain main) {
            this.main = main;
        }

        public bool isPanelBlks() {
            // This is an exact type check, so an instance of a class derived from ListBlocksMain
            // returns false.
            if (GetType() == typeof(ListBlocksMain)) {
                return true;
            }
            return false;
        }

        public bool isPanelPalet() {
            if (GetType() == typeof(ListBlocksPalet)) {
                return true;
            }
            return false;
        }

        public bool isBlockExist() {
            if (this.Count == 0) {
                return false;
            }
            return true;
        }
    }    
}
