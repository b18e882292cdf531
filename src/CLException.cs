/*
 * Exception whose message comes from CommonBlk.convMsgIDToString, given either a message or a
 * message ID, optionally filled with an int or string value.
 */
using System;
using UnityEngine;

namespace ProgrammingBlock
{
    /// <summary>
    /// 例外
    /// </summary>
    class CLException : Exception
    {
        //---------------------------------------------------
        public CLException(string msgOrID) : base(CommonBlk.convMsgIDToString(msgOrID))
        {
        }
        public CLException(string msgOrID, int value) : base(CommonBlk.convMsgIDToString(msgOrID, value))
        {
        }
        public CLException(string msgOrID, string value) : base(CommonBlk.convMsgIDToString(msgOrID, value))
        {
        }
    }
}
