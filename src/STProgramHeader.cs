/*
 * Value type grouping a program's name, its memo and the flgRegCmtUse flag, all set together by
 * its one constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ProgrammingBlock;
using ObdeMex;

namespace ProgrammingBlock
{
    public struct STProgramHeader
    {
        public string programName { get; set; }
        public string programMemo { get; set; }
        public bool flgRegCmtUse { get; set; }

        public STProgramHeader(string name, string memo, bool flg)
        {
            this.programName = name;
            this.programMemo = memo;
            this.flgRegCmtUse = flg;
        }
    }
}
