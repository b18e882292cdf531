/*
 * Declares the enumerations of the ProgrammingBlock namespace: block drag, panel, status and
 * category kinds, run speed, mode and step states, undo actions, dialog, drawing and layout
 * options, variable types and comparisons, and toio cube states. ToioMain uses the toio
 * connection, button and mat-move enums to report cube state and to pick move options.
 */
namespace ProgrammingBlock
{
    public enum ENArrowKeyboardKey
    {
        up,
        down,
        left,
        right,
        center,
    }

    public enum ENBlkBaseDataType
    {
        fromSel1,
        fromSel2,
        blkComment,
        tgt1,
        tgt2,
        selectUniv,
        fromVar1,
        fromReg1,
        fromVar2,
        fromReg2,
    }

    public enum ENBlkDragStatus
    {
        none,
        beginDrag,
        dragging,
        drop,
    }

    /// <summary>
    /// ブロックの形態
    /// </summary>
    public enum ENBlkPanelType
    {
        blks,
        palet,
        other,
    }

    /// <summary>
    /// ブロックの実行状態
    /// </summary>
    public enum ENBlkStatus
    {
        normal,
        running,
        selected,
    }

    /// <summary>
    /// ブロックの実行状態設定ステータス
    /// </summary>
    public enum ENBlkStatusSetting
    {
        running,
        notRunning,
        selStatus,
    }

    public enum ENBlkUserMngType
    {
        main,
        program,
    }

    public enum ENBlockCategory
    {
        none,
        ctrl,
        reg,
        ttl,
        txt,
        sound,
        toio,
        user,
    }

    public enum ENBlockRunSpeed
    {
        fast,
        normal,
        slow,
    }

    public enum ENDlgFileListMode
    {
        save,
        open,
    }

    public enum ENDrawShapeType
    {
        line,
        rectangle,
        rectangleFill,
        ellipse,
        ellipseFill,
    }

    public enum ENFlickDirection
    {
        up,
        down,
        left,
        right,
        none,
    }

    public enum ENGridLayItemPattern
    {
        ratio,
        ratioExpand,
        heightRatio,
    }

    public enum ENGridLayPattern
    {
        ratio,
        ratioExpand,
        pixels,
    }

    public enum ENHideRTFDirection
    {
        left,
        right,
        top,
        bottom,
    }

    public enum ENPrintScaleMode
    {
        percent,
        onePage,
        oneWidth,
        oneHeight,
    }

    public enum ENRDWRDevice
    {
        devFile,
        devUrl,
        devClipboard,
    }

    public enum ENRequestedStatus
    {
        none,
        pause,
        stop,
    }

    public enum ENRunningMode
    {
        normal,
        stepin,
        stepover,
    }

    public enum ENRunningStatus
    {
        none,
        running,
        pause,
    }

    public enum ENRunningStepInBlk
    {
        started,
        ended,
        blkUserStarted,
        init,
    }

    public enum ENSelVarReg
    {
        Var,
        Reg,
    }

    // toioボタンの状態
    public enum ENToioButtonStatus
    {
        /// <summary>
        /// getToioButton returns only down or up; error is not produced there.
        /// </summary>
        down,
        up,
        error,
    }

    // toioへの接続状態
    public enum ENToioConnectStatus
    {
        /// <summary>
        /// Starting value, and the value cancelToioConnect resets to.
        /// </summary>
        none,
        /// <summary>
        /// Set at the start of each connectToioSub attempt; its scan and connect steps drop their
        /// result once the status has left this value.
        /// </summary>
        connecting,
        connected,
        /// <summary>
        /// Reached from connecting when no cube has arrived within 30 seconds of the attempt's
        /// start.
        /// </summary>
        timeout,
        /// <summary>
        /// Reached from connected when the cube is null or reports isConnected false;
        /// connectToioStart accepts this state and starts a new attempt.
        /// </summary>
        disconnected,
    }

    // マット移動時の角度指定方法
    public enum ENToioMattMoveAngleType
    {
        /// <summary>
        /// Mapped to AbsoluteLeastAngle, with the angle wrapped into 0..360.
        /// </summary>
        absolute,
        /// <summary>
        /// The angle is wrapped into -360..360 and its sign picks clockwise or counter-clockwise.
        /// </summary>
        relative,
        /// <summary>
        /// none maps to NotRotate and same maps to Original.
        /// </summary>
        none,
        same,
    }

    // マット移動時の回転方法
    public enum ENToioMattMoveRotateType
    {
        /// <summary>
        /// Mapped to RotatingMove; roundBeforeMove maps to RoundBeforeMove, which is also the
        /// default when no case matches.
        /// </summary>
        rotatingMove,
        roundBeforeMove,
    }

    public enum ENUndoBlkProcType
    {
        add,
        del,
        move,
    }

    public enum ENUndoBlkUserMngType
    {
        newmng,
        delmng,
        headerchange,
        switchmng,
    }

    public enum ENVarCompare
    {
        large,
        equal,
        small,
        error,
    }

    public enum ENVarType
    {
        Int,
        Dbl,
        Str,
    }
}
