/*
 * Holds the fixed catalog of toio play mats and converts between the cube's raw mat coordinates
 * and a centred, Y-up view of the selected mat. Each ToioMatt stores its ID, display name,
 * inclusive bounds and the width and height derived from them. ToioMattList fills itself once in
 * its constructor and finds mats by ID, with getCurMatt following Settings.curToioMattID. The
 * list's coordinate conversions go through the currently selected mat, and the static angle
 * helpers shift headings by 90 degrees one way or the other.
 */
using System.Collections.Generic;
using System.Drawing;
using ObdeMex;

namespace ProgrammingBlock
{
    public class ToioMatt
    {
        /// <summary>
        /// -1 marks the unset choice; its entry has all-zero bounds and ToString shows only its
        /// name.
        /// </summary>
        public const int CToioMattID_NotSet = -1;
        public const int CToioMattID_Tantai = 100;
        public const int CToioMattID_Collection_Dohyo = 210;
        public const int CToioMattID_Collection_Tile = 220;
        public const int CToioMattID_Picotons_EnsoF = 310;
        public const int CToioMattID_Picotons_EnsoB = 320;
        public const int CToioMattID_Picotons_Sousa = 330;
        public const int CToioMattID_Picotons_Autoplay = 340;
        public const int CToioMattID_Gezenroid = 350;

        // マットのＩＤ
        public int mattID { get; private set; }

        // マットの名前
        public string mattName { get; private set; }

        // LeftTop座標のＸ
        public int left { get; private set; }

        // LeftTop座標のＹ
        public int top { get; private set; }

        // RightBottom座標のＸ
        public int right { get; private set; }

        // RightBottom座標のＹ
        public int bottom { get; private set; }

        // マットの横幅（計算してストア）
        public int width { get; private set; }

        // マットの縦幅（計算してストア）
        public int height { get; private set; }

        // マットのスプライト名　全て準備してあるわけではないので、キーを指定しないマットもあり
        public string sprite_id { get; private set; }

        /// <summary>
        /// width and height are computed once here from the bounds, so 98, 142, 402, 358 give 304
        /// by 216; the bounds have private setters, so these stay consistent.
        /// </summary>
        public ToioMatt(int mattID, string mattName, int left, int top, int right, int bottom, string sprite_id )
        {
            this.mattID = mattID;
            this.mattName = mattName;
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;

            this.width = right - left;
            this.height = bottom - top;

            this.sprite_id = sprite_id;
        }

        /// <summary>
        /// 実座標のrectで取得
        /// </summary>
        /// <returns></returns>
        public Rectangle getMattRealCoord()
        {
            // Rectangle takes left, top, width and height, so its Right and Bottom come back as
            // the stored right and bottom.
            return new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// マット原点を上下反転させる
        /// </summary>
        /// <param name="posVirtual"></param>
        /// <returns></returns>
        public Point convMattCoordVirtualToReal(Point posVirtual)
        {
            Point posReal = new Point();

            // The virtual origin is the mat centre with Y pointing up: for the 98..402 by 142..358
            // mat the centre is (250, 250), so virtual (10, 20) maps to real (260, 230).
            posReal.X = left + (width/2) + posVirtual.X;
            posReal.Y = top + (height / 2) - posVirtual.Y;
     
            return posReal;

        }

        /// <summary>
        /// マット原点を上下反転させる
        /// </summary>
        /// <param name="posReal"></param>
        /// <returns></returns>
        public Point convMattCoordRealToVirtual( Point posReal )
        {
            Point posVirtual = new Point();

            // Inverse of convMattCoordVirtualToReal: real (260, 230) on that mat gives virtual
            // (10, 20). Odd sizes round the half down, so a height of 197 uses 98.
            posVirtual.X = posReal.X - left - (width/2);
            posVirtual.Y = -(posReal.Y - top - (height/2));

            return posVirtual;
        }

        /// <summary>
        /// 指定のの実座標は選択中のマットの範囲内かどうかを判定
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool isPointInside(Point pos)
        {
            // Bounds are inclusive on all four sides; the unset mat with all-zero bounds contains
            // only (0, 0).
            if (left <= pos.X && pos.X <= right && top <= pos.Y && pos.Y <= bottom)
            {
                return true;
            }

            return false;
        }

        override public string ToString()
        {
            if (mattID == CToioMattID_NotSet)
            {
                return mattName;
            }
            else
            {
                // Named mats append their width and height to the name for display.
                return mattName + "（サイズ 横：" + this.width + "、縦：" + this.height + "）";
            }
        }


    }

    /// <summary>
    /// toioのプレイマットのリスト
    /// </summary>
    public class ToioMattList : List<ToioMatt>
    {
        ToioMain toioMain;

        /// <summary>
        /// Entries are added in a fixed order, so getIxByID returns the same position for an ID on
        /// every run; the unset entry is at index 0 and CToioMattID_Tantai at 1.
        /// </summary>
        public ToioMattList(ToioMain toioMain)
        {
            this.toioMain = toioMain;

            // ＩＤが-1左値のみ特別扱い（設定なきをどうみなすかで内容をかえるため）
            Add(new ToioMatt(ToioMatt.CToioMattID_NotSet, CommonSub.getResourceString("Str_ToioPlayMatt_Name_NotSet"),          0, 0, 0, 0, ""));
            Add(new ToioMatt(ToioMatt.CToioMattID_Tantai,           CommonSub.getResourceString("Str_ToioPlayMatt_Name_Tantai_kousi"), 98, 142, 402, 358, "toioPlayMatt_Tantai_kousi"));
            Add(new ToioMatt(ToioMatt.CToioMattID_Collection_Dohyo, CommonSub.getResourceString("Str_ToioPlayMatt_Name_Colection_dohyo"), 45, 45, 455, 455, "toioPlayMatt_Colection_dohyo"));
            // The two collection mats sit side by side on X (45..455 and 545..955) with the same Y
            // range.
            Add(new ToioMatt(ToioMatt.CToioMattID_Collection_Tile,  CommonSub.getResourceString("Str_ToioPlayMatt_Name_Colection_tile"), 545, 45, 955, 455, "toioPlayMatt_Colection_tile"));

            // アーテックのマットは、jsonの座標位置で指定する（左上が原点のようだ）       
            Add(new ToioMatt(ToioMatt.CToioMattID_Picotons_EnsoF,   CommonSub.getResourceString("Str_ToioPlayMatt_Name_Pitcons_enso_front"), 59, 2088, 437, 2285, "toioPlayMatt_Pitcons_enso_front"));
            Add(new ToioMatt(ToioMatt.CToioMattID_Picotons_EnsoB,   CommonSub.getResourceString("Str_ToioPlayMatt_Name_Pitcons_enso_back"), 59, 2303, 437, 2499, "toioPlayMatt_Pitcons_enso_back"));
            Add(new ToioMatt(ToioMatt.CToioMattID_Picotons_Sousa,   CommonSub.getResourceString("Str_ToioPlayMatt_Name_Pitcons_sousa"),764, 2093, 953, 2290, "toioPlayMatt_Pitcons_sousa"));
            Add(new ToioMatt(ToioMatt.CToioMattID_Picotons_Autoplay, CommonSub.getResourceString("Str_ToioPlayMatt_Name_Pitcons_autoplay"), 554, 2093, 742, 2290, "toioPlayMatt_Pitcons_autoplay"));
            Add(new ToioMatt(ToioMatt.CToioMattID_Gezenroid,        CommonSub.getResourceString("Str_ToioPlayMatt_Name_Gezenroid"), 1050, 45, 1460, 455, "toioPlayMatt_Gezenroid"));
            
        }

        /// <summary>
        /// リストの中の位置番号を返す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int getIxByID(int id)
        {
            // Linear search returning the first matching index, or -1 when the ID is absent.
            for (int nCnt = 0; nCnt < Count; nCnt++)
            {
                if (this[nCnt].mattID == id)
                {
                    return nCnt;
                }
            }

            return -1;
        }

        public ToioMatt getMattByID(int id)
        {
            foreach (var matt in this)
            {
                if (matt.mattID == id)
                {
                    return matt;
                }
            }

            // An unknown ID yields null, so getCurMatt and the conversions built on it need
            // Settings.curToioMattID to name a listed mat.
            return null;
        }

        /// <summary>
        /// 現在選択中のマットを取得
        /// </summary>
        /// <returns></returns>
        public ToioMatt getCurMatt()
        {
            return getMattByID(Settings.curToioMattID);
        }


        /// <summary>
        /// マット原点を上下反転させる（コアアイコンに渡す前の計算）
        /// </summary>
        /// <param name="posVirtual"></param>
        /// <returns></returns>
        public Point convMattCoordVirtualToReal(Point posVirtual)
        {
            return getCurMatt().convMattCoordVirtualToReal(posVirtual);
        }

        /// <summary>
        /// マット原点を上下反転させる（コアアイコンから取得した値を変換）
        /// </summary>
        /// <param name="posReal"></param>
        /// <returns></returns>
        public Point convMattCoordRealToVirtual(Point posReal)
        {
            return getCurMatt().convMattCoordRealToVirtual(posReal);
        }

        /// <summary>
        /// マット角度（if文あり）を上下反転させる（コアアイコンに渡す前の計算）
        /// </summary>
        /// <param name="angleVirtual"></param>
        /// <returns></returns>
        public static int convMattAngleVirtualToReal(int angleVirtual)
        {
            // Undoes the +90 shift and folds into 0..360: virtual 30 gives 300, virtual 90 gives
            // 0, and virtual 0 gives 270.
            int angleReal = angleVirtual - 90;

            // マイナスの時は360を足しておこす（画面では常に正の数の角度になるので）
            while (angleReal > 360)
            {
                angleReal -= 360;
            }
            while (angleReal < 0)
            {
                angleReal += 360;
            }

            return angleReal;
        }

        /// <summary>
        /// マット角度（if文あり）を上下反転させる（コアアイコンから取得した値を変換）
        /// </summary>
        /// <param name="angleReal"></param>
        /// <returns></returns>
        public static int convMattAngleRealToVirtual(int angleReal)
        {
            // A single 360 subtraction maps raw 0..359 to 1..360, with raw 270 giving 360 rather
            // than 0; raw 300 gives 30.
            int angleVirtual = angleReal + 90;

            if (angleVirtual > 360)
            {
                angleVirtual -= 360;
            }

            return angleVirtual;
        }
    }

} // namespace ProgrammingBlock
