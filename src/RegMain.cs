/*
 * Loads and stores user settings through CommonReg, copying values between named keys and the
 * static Settings fields. readSettings reads the main keys, then switches to the file section for
 * the recent-file list. writeSettings writes the same keys in the same two sections and ends with
 * save. A key that moves to the other section must move in both methods, since each read or write
 * follows the openSection call for its section.
 */
using UnityEngine;
using ObdeMex;

namespace ProgrammingBlock
{
    // 環境設定の永続（レジストリ代わり）
    // Windows はレジストリに保存することが多いが、セキュリティ的な制限でアップストアからのダウンロードのアプリではレジストリにアプリが書き込めない
    // そのためローカルの JSON ファイルへ保存する
    public class RegMain : CommonReg
    {
        public const string CSectionMain = "main";

        private const string CSectionFile = "file";


        // バージョン
        // バージョンを上げた場合は古いレジストリが使われないように、このバージョンも上げる
        // バージョンを上げると新たな場所を参照する、ということ
        private const string CVersionPrefix = "Version";


        // User level
        private const string CNameMeshNumRegu = "MeshNumRegular";

        private const string CNameMeshSize = "MeshSize";

        private const string CNamePaletBlkSize = "PaletBlkSize";

        private const string CNameUserLevel = "UserLevel";

        private const string CNameMaxBlkUserCall = "MaxBlkUserCall";

        private const string CNameNumRegRegu = "NumberOfRegistryRegular";

        private const string CNameRegCmtUse = "UseRegComment";

        private const string CNameFlgUseToioBlocks = "ToioFlgUseToioBlocks";

        private const string CNameCurToioMattID = "ToioCurToioMattID";

        private const string CNameFlgShowToioSimulator = "ShowToioSimulator";


        // Toio mat type safe or same as real world
        private const string CNameFlgToioMattSafe = "ToioFlgMattSaveMode";


        // Connect to Toio by advertisement watcher
        private const string CNameFlgToioConnectByAdvWatcher = "ToioConnectByAdvertisementWatcher";


        // パレット非表示
        private const string CNamePaletHide = "PaletHide";


        // 言語設定
        //  JP/EN/AUTO
        private const string CNameLanguageSetting = "LanguageSetting";


        // ファイル

        // 最近利用したファイル
        private const string CKeyRecentFiles = "RecentFiles";


        private CanvMain main;

        /// <summary>
        /// The prefix is joined with the major version, for example major version 3 gives
        /// "Version3", so stored settings are kept apart per major version.
        /// </summary>
        public RegMain(CanvMain main) : base(CVersionPrefix + CommonSub.getMyVersionMajor().ToString())
        {
            this.main = main;
        }

        // ユーザレベル関連パラメータを読む
        public bool flgFirstTime;


        public void readSettings()
        {
            // メイン区画
            openSection(CSectionMain);

            // 初回利用かチェックするため、ユーザレベルよりも優先的にキー存在をチェック
            if (!chkExistName(CNameMaxBlkUserCall))
            {
                flgFirstTime = true;
            }

            // Each read passes the value already held in Settings along with the key, so the
            // field's startup value is what is handed in for a key that was never stored.
            Settings.maxBlkUserCall = readValueInt(CNameMaxBlkUserCall, Settings.maxBlkUserCall);

            Settings.meshNumRegu = readValuePoint(CNameMeshNumRegu, Settings.meshNumRegu);
            // The current mesh count is reset to the stored regular count on every load;
            // meshNumCur itself is never written back.
            Settings.meshNumCur = Settings.meshNumRegu;

            Settings.meshSize = readValueVector2(CNameMeshSize, Settings.meshSize);
            Settings.paletBlkSize = readValueVector2(CNamePaletBlkSize, Settings.paletBlkSize);

            Settings.userLevel = readValueInt(CNameUserLevel, Settings.userLevel);

            Settings.numRegRegu = readValueInt(CNameNumRegRegu, Settings.numRegRegu);
            // Likewise numRegCur starts equal to numRegRegu, and only numRegRegu is persisted.
            Settings.numRegCur = Settings.numRegRegu;

            Settings.flgRegCmtUseDefault = readValueBool(CNameRegCmtUse, Settings.flgRegCmtUseDefault);

            Settings.flgUseToioBlocks = readValueBool(CNameFlgUseToioBlocks, Settings.flgUseToioBlocks);

            Settings.curToioMattID = readValueInt(CNameCurToioMattID, Settings.curToioMattID);

            Settings.flgToioMattSafe = readValueBool(CNameFlgToioMattSafe, Settings.flgToioMattSafe);

            Settings.flgToioConnectByAdvWatcher = readValueBool(CNameFlgToioConnectByAdvWatcher, Settings.flgToioConnectByAdvWatcher);

            Settings.flgPaletHide = readValueBool(CNamePaletHide, Settings.flgPaletHide);

            Settings.languageSetting = readValueString(CNameLanguageSetting, Settings.languageSetting);


            // ファイル区画
            openSection(CSectionFile);

            Settings.setRecentFiles(readValueList(CKeyRecentFiles));
        }


        public void writeSettings()
        {
            // メイン区画
            openSection(CSectionMain);
            // Writes mirror readSettings key for key; a new setting needs both a read and a write,
            // or it is never loaded or never kept.
            writeValue(CNameMaxBlkUserCall, Settings.maxBlkUserCall);
            writeValue(CNameMeshNumRegu, Settings.meshNumRegu);
            writeValue(CNameMeshSize, Settings.meshSize);
            writeValue(CNamePaletBlkSize, Settings.paletBlkSize);
            writeValue(CNameUserLevel, Settings.userLevel);
            writeValue(CNameNumRegRegu, Settings.numRegRegu);
            writeValue(CNameRegCmtUse, Settings.flgRegCmtUseDefault);

            writeValue(CNameFlgUseToioBlocks, Settings.flgUseToioBlocks);
            writeValue(CNameCurToioMattID, Settings.curToioMattID);
            writeValue(CNameFlgToioMattSafe, Settings.flgToioMattSafe);

            writeValue(CNameFlgToioConnectByAdvWatcher, Settings.flgToioConnectByAdvWatcher);

            writeValue(CNamePaletHide, Settings.flgPaletHide);

            writeValue(CNameLanguageSetting, Settings.languageSetting);


            // ファイル区画
            openSection(CSectionFile);
            writeValueList(CKeyRecentFiles, Settings.getRecentFiles());

            // save runs only after both sections are written, so main values and recent files are
            // committed in one call.
            save();
        }
    }
}
