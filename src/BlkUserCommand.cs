namespace ProgrammingBlock {

    //-------------------------------------------------------------------------
    /// <summary>
    /// toIOブロックコマンド
    /// </summary>
    public class BlkUserCommand {
    }
}
