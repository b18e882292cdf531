/*
 * Process-wide settings kept in static fields: fixed constants plus mutable values that other code
 * reads directly. One such value is userLevel, which BlkTypeUtil.getAllName compares against each
 * block's level. The class also keeps the most-recently-opened file list and resolves the language
 * setting, mapping the system choice to Japanese or English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using ProgrammingBlock;
using ObdeMex;
using toio;

namespace ProgrammingBlock
{
    public static class Settings
    {
        public const string CCompanyName = "TeltaVio";

        public const string CProgramName = "ProgrammingBlock";
        public const string CProgramNameShort = "ProgrammingBlock";

        public const string CDefaultFolderName = "MyBlocks";

        public const int CRecentFilesMaxNum = 10;       //開くファイルリストの保持件数
        public const string CBlkUserIDMain = "Main";

        public static Vector2 CBlkSizeOriginal { get; } = new Vector2(200f, 200f);      // ブロック画像のもとのサイズ(ブロック画像大きくしてから変更しない）

        public const float CMeshSizeXS = 60f;
        public const float CMeshSizeS = 75f;
        public const float CMeshSizeM = 90f;
        public const float CMeshSizeL = 110f;
        public const float CMeshSizeXL = 130f;
        /// <summary>
        /// Program-area cells default to the M size and palette blocks to the S size.
        /// </summary>
        public static float meshSizeDefault = Settings.CMeshSizeM;
        public static float paletBlkSizeDefault = Settings.CMeshSizeS;
        public static System.Drawing.Point CMeshNumDefault = new System.Drawing.Point(15, 8);

        public static float CInterval_DoubleClick = 0.3f;       // ダブルクリックとするクリック間隔
        public static float CInterval_DragAndClick = 0.3f;       // ドラッグ後、ブロックを掴んだ状態を維持してクリックとする時間
        public static float CDistance_NotClick = 7f;            // クリックではなくドラッグとするピクセル

        public const int CNumRegDef = 10;
        public const int CNumRegMax = 20;

        public static int numRegRegu = CNumRegDef;
        /// <summary>
        /// Static initializers run in declaration order and copy the value, so numRegCur starts at
        /// 10 and later changes to numRegRegu do not carry over; meshNumCur copies meshNumRegu the
        /// same way.
        /// </summary>
        public static int numRegCur = numRegRegu;

        public static bool flgRegCmtUseDefault = false;

        public const float CMeshLineWidth = 4f;

        public const string CBlkFileExtension = ".blk";

        /// <summary>
        /// Built from meshSizeDefault declared above, so both sides start at 90.
        /// </summary>
        public static Vector2 meshSize = new Vector2(meshSizeDefault, meshSizeDefault);
        public static Vector2 paletBlkSize = new Vector2(paletBlkSizeDefault, paletBlkSizeDefault);
        public static float runWait = 5f;                     // プログラムを実行してみる際、全てのブロックを実行するWaitタイム

        public static System.Drawing.Point meshNumRegu = Settings.CMeshNumDefault;
        public static System.Drawing.Point meshNumCur = Settings.meshNumRegu;

        public static float CHeightRatio_CanvMainTitle = 0.05f;  // タイトル部表示の高さ比率（プログラムブロック領域高さと比較）

        public static Color CColor_LightGray = new Color32(240, 240, 240 , 255);    // ほとんど白に近いけど、白じゃない。QuavedexBlockで利用。

        public static System.Drawing.Size printPreviewSize = new System.Drawing.Size(600, 800);     //プリンタのA4サイズが単位
        public static int printScalePercent = 100;
        public static ENPrintScaleMode printScaleMode = ENPrintScaleMode.percent;
        public static string printerName = "";
        public static string printerPaperName = "";
        public static bool printLandscape = false;

        public static int maxBlkUserCall = 500;

        public static bool flgUseToioBlocks = false;
        public static int curToioMattID = -1;
        public static bool flgToioMattSafe = false;

        public static bool flgToioConnectByAdvWatcher = true;

        public const int CCanvDrawPart_VTNum = 4000;
        public const int CCanvDrawPart_EllipseNum = 30;

        public const int CUserLevel_Novice = 1;
        public const int CUserLevel_Advanced = 2;
        /// <summary>
        /// Blocks whose table level is higher than this are hidden; the default Novice level hides
        /// every Advanced block.
        /// </summary>
        public static int userLevel = CUserLevel_Novice;

        public static string CToolTip_Blk = "Str_ToolTip_";

        public static float timeToolTipDispBase = 10f;      // コマンドボタンなどのヒントのデフォルト表示時間

        public static bool flgPaletHide = false;

        public const string CLanguage_Setting_JA = "ja";
        public const string CLanguage_Setting_EN = "en";
        public const string CLanguage_Setting_System = "system";
        public static string languageSetting = CLanguage_Setting_System;

        private static List<string> recentFiles = new List<string>();
        /// <summary>
        /// The list holds at most CRecentFilesMaxNum entries, newest first, with no duplicates.
        /// A path already present moves to the front; otherwise a full list drops its last entry.
        /// </summary>
        public static void addRecentFiles(string path)
        {
            // IndexOf compares strings exactly, so two spellings of one path that differ in case
            // or separators are kept as separate entries. Example with a full list of 10: a new
            // path drops the tenth entry and goes first, while an existing one moves to the front
            // with nothing dropped.
            int ix = recentFiles.IndexOf(path);
            if (ix != -1)
            {
                recentFiles.RemoveAt(ix);
            }

            if (recentFiles.Count >= Settings.CRecentFilesMaxNum)
            {
                recentFiles.RemoveAt(recentFiles.Count - 1);
            }

            recentFiles.Insert(0, path);    // 最初に追加
        }
        /// <summary>
        /// Keeps, in the given order, only the paths that exist at the time of the call; neither
        /// the size limit nor duplicate removal is applied here.
        /// </summary>
        public static void setRecentFiles(List<string> list)
        {
            recentFiles.Clear();
            foreach(string path in list)
            {
                if (System.IO.File.Exists(path))
                {
                    recentFiles.Add(path);
                }
            }
        }
        public static List<string> getRecentFiles()
        {
            // Returns the stored list itself, so any change made by the caller changes the
            // settings.
            return recentFiles;
        }

        public static string getRecentFile(int ix)
        {
            // An index at or past the count yields an empty string.
            if (ix < recentFiles.Count)
            {
                return recentFiles[ix];
            }

            return "";
        }

        public static string getLanguage()
        {
            // Only the literal "system" value consults the operating system; any other stored
            // value is returned as it is.
            if (languageSetting == CLanguage_Setting_System)
            {
                return getLanguageSystem();
            }
            else
            {
                return languageSetting;
            }

        }

        public static string getLanguageSystem()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese:
                    return CLanguage_Setting_JA;
            }

            // Every system language other than Japanese resolves to English.
            return CLanguage_Setting_EN;
        }
    }
}
