/*
 * Builds the fixed option lists that drop-down boxes offer. Each option pairs a
 * language-independent key (Univ) with a display text resolved through CommonSub.convResString.
 * CmbSelectItem holds one pair and shows its display text through ToString. CmbSelectList extends
 * a List of those items with a default key, an owner-draw flag and a text alignment, plus linear
 * lookups between key, display text and index. The shared lists are static fields built once at
 * type initialization, from literal arrays or from the sound builder methods, so each array field
 * has to be declared above the list that copies it.
 */
using ObdeMex;
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace ProgrammingBlock
{
	/// <summary>
	/// Combobox選択用データ1項目
	/// </summary>
	public class CmbSelectItem
	{
		/// <summary>
		/// Key stored and compared by the lookup methods; it is returned exactly as set, unlike the
		/// display text.
		/// </summary>
		private string _strUniv;        // universal語 外部公開不要
		private string _strDisp;        // 表示語
		public string strUniv { get { return _strUniv; } set { _strUniv = value; } }
		/// <summary>
		/// The getter resolves the stored text on every read, so both the text shown and the text
		/// compared in getUnivFromDisp are the converted text, not the raw value passed to the
		/// setter.
		/// </summary>
		public string strDisp { get { return CommonSub.convResString(_strDisp); } set { _strDisp = value; } }

		public CmbSelectItem(string univ,string disp)
		{
			this.strUniv = univ;
			this.strDisp = disp;
		}

		public CmbSelectItem()
		{
			this.strUniv = "";
			this.strDisp = "";
		}

		/// <summary>
		/// Combo表示用
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Combo boxes that list items by ToString show the converted display text.
			return this.strDisp;
		}

	}

	/// <summary>
	/// コンボ用リスト (CmbSelectItemのList)
	/// </summary>
	public class CmbSelectList : List<CmbSelectItem>
	{
		public const string CSelectRotateR = "right";      //時計回り
		public const string CSelectRotateL = "left";       //反時計回り

		public const string CSelectCompareE = "EQ";        // 比較->等しい ==
		public const string CSelectCompareN = "NE";        // 比較->等しくない !=
		public const string CSelectCompareL = "LT";        // 比較->小さい    <
		public const string CSelectCompareS = "ST";        // 比較->大きい    >
		public const string CSelectCompareLE = "LE";        // 比較->小さい又は等しい    <=
		public const string CSelectCompareSE = "SE";        // 比較->大きい又は等しい    >=

		public const string CSelectTTLDrawY = "Yes";
		public const string CSelectTTLDrawN = "No";

		/// <summary>
		/// Key a box should preselect; every shared list below passes a key that exists among its
		/// own items.
		/// </summary>
		public string defaultUniv { get; private set; }      // defaultのUniv
		/// <summary>
		/// Set to true only for the two color lists in this class.
		/// </summary>
		public bool flgOwnerDraw { get; private set; }       // Owner描画要求（drawItem方式)
		public TextAnchor textAlign { get; private set; }    // そのList使うときのデフォルトTextAlign

		/// <summary>
		/// base(items) copies the array's item references into the list, so replacing an array slot
		/// later does not change the list, while edits to a shared item show in both.
		/// </summary>
		public CmbSelectList(CmbSelectItem[] items,string defaultUniv,bool flgOwnerDraw,TextAnchor textAlign):base(items)
		{
			this.defaultUniv = defaultUniv;
			this.flgOwnerDraw = flgOwnerDraw;
			this.textAlign = textAlign;
		}


		/// <summary>
		/// Dispを渡してUnivを返す
		/// </summary>
		/// <param name="disp"></param>
		/// <returns></returns>
		public string getUnivFromDisp(string disp)
		{
			// Linear search over the converted display texts. The first match wins when two items
			// show the same text, and "" comes back when none match, which a caller cannot tell
			// apart from an item whose key is empty.
			foreach (CmbSelectItem item in this)
			{
				if (item.strDisp == disp )
				{
					return item.strUniv;
				}
			}
			return "";
		}

		/// <summary>
		/// Univを渡してdispを返す
		/// </summary>
		/// <param name="univ"></param>
		/// <returns></returns>
		public string getDispFromUniv(string univ)
		{
			// The first item with an equal key wins; no match yields "".
			foreach (CmbSelectItem item in this)
			{
				if (item.strUniv == univ)
				{
					return item.strDisp;
				}
			}
			return "";
		}


		/// <summary>
		/// Univを渡してIxを返す、なければ(-1)
		/// </summary>
		/// <param name="univ"></param>
		/// <returns></returns>
		public int getIxFromUniv(string univ)
		{
			// Example: in cmbSelectListCompare, "NE" gives 1 and an unknown key gives -1.
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].strUniv == univ)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Ixを渡してUnivを返す
		/// </summary>
		/// <param name="ix"></param>
		/// <returns></returns>
		public string getUnivFromIx(int ix)
		{
			// Valid indexes are 0 through Count-1. Anything else, including the -1 from
			// getIxFromUniv, shows a message naming this class and method and returns "".
			if( ix >= 0 && ix < this.Count)
			{
				return this[ix].strUniv;
			}

			CommonBlk.subMessage("Somthing Wrong ?  " + MethodBase.GetCurrentMethod().ReflectedType.Name + " "  + MethodBase.GetCurrentMethod().Name);

			return "";
		}


		/// <summary>
		/// 効果音作成用
		/// </summary>
		/// <returns></returns>
		private static CmbSelectItem[] createSelectToioSoundArray()
		{
			// Buffer of 200 slots; this method fills 1 + 11 + 108 = 120 of them, so adding more
			// than 80 entries would overrun it with IndexOutOfRangeException.
			CmbSelectItem[] tmpItems = new CmbSelectItem[200];  // 多めに取っておく

			int cmbIx = 0;
			// Key 128 lies outside the 12 to 119 note range and the 1000 to 1010 effect range, so
			// the silent entry cannot collide with any other key.
			tmpItems[cmbIx++] = new CmbSelectItem("128", "Res:CmbSelectItem_SoundSilent");

			// Effect keys therefore run from "1000" for Enter to "1010" for Effect2.
			int offsetIx = 1000;        //toioの系として MIDIの番号+1000する

			//toioファーム参照するだけ　ここただし書き。ファーム次第では効果音番号は128以降もMIDIコード扱い 
			// デバッグして鳴る音調べて書いても良いが、toio学校には128以降は使う予定ないから、無視でOK
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 0).ToString(), "Enter");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 1).ToString(), "Selected");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 2).ToString(), "Cancel");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 3).ToString(), "Cursor");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 4).ToString(), "Mat in");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 5).ToString(), "Mat out");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 6).ToString(), "Get 1");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 7).ToString(), "Get 2");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 8).ToString(), "Get 3");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 9).ToString(), "Effect1");
			tmpItems[cmbIx++] = new CmbSelectItem((offsetIx + 10).ToString(), "Effect2");

			// Appends the 108 note entries after the effects and advances cmbIx past them.
			createSelectSoundOctave(tmpItems, ref cmbIx);

			// Trims the unused slots; with 120 entries filled, the result has length 120 and holds
			// no null items.
			Array.Resize(ref tmpItems, cmbIx);           // 作成した分で切ってしまう

			return tmpItems;
		}

		/// <summary>
		/// オクターブ作成、効果音も、ふつうの音も同じだから
		/// </summary>
		/// <param name="items"></param>
		/// <param name="cmbIx"></param>
		private static void createSelectSoundOctave(CmbSelectItem[] items, ref int cmbIx)
		{
			// Twelve semitone names indexed by midiNo % 12, starting at C.
			string[] CToioSoundDisp =
			{
				"Res:CmbSelectItem_SoundC",
				"Res:CmbSelectItem_SoundCS",
				"Res:CmbSelectItem_SoundD",
				"Res:CmbSelectItem_SoundDS",
				"Res:CmbSelectItem_SoundE",
				"Res:CmbSelectItem_SoundF",
				"Res:CmbSelectItem_SoundFS",
				"Res:CmbSelectItem_SoundG",
				"Res:CmbSelectItem_SoundGS",
				"Res:CmbSelectItem_SoundA",
				"Res:CmbSelectItem_SoundAS",
				"Res:CmbSelectItem_SoundB",
			};

			// Covers MIDI numbers 12 to 119: nine octaves of twelve notes, 108 entries. The
			// caller's array must have that many free slots starting at cmbIx.
			for (int midiNo = 12; midiNo < 120; midiNo++)
			{
				string univ = midiNo.ToString();
				// Example: midiNo 48 gives octave 4 and index 0, so key "48" with text "4 : "
				// followed by the resolved C name; 61 gives octave 5 and index 1, the C sharp
				// entry.
				int octave = midiNo / 12;
				int ix = midiNo % 12;
				// The note name is resolved here, once, during construction, not on each read.
				items[cmbIx++] = new CmbSelectItem(univ, octave.ToString() + " : " + CommonSub.convResString(CToioSoundDisp[ix]));
			}
		}

		/// <summary>
		/// 音選択リスト作る 譜面用
		/// </summary>
		/// <returns></returns>
		private static CmbSelectItem[] createSelectSoundArray()
		{
			// Score lists fill 1 + 108 = 109 slots: silence and the notes, without the device
			// effects.
			CmbSelectItem[] tmpItems = new CmbSelectItem[200];  // 多めに取っておく

			int cmbIx = 0;
			tmpItems[cmbIx++] = new CmbSelectItem("128", "Res:CmbSelectItem_SoundSilent");

			createSelectSoundOctave(tmpItems, ref cmbIx);

			Array.Resize(ref tmpItems, cmbIx);           // 作成した分で切ってしまう

			return tmpItems;
		}



		//
		//---------------------------------- ここから使用Listデータの実体 --------------------------------------
		//


		/// <summary>
		/// cmbSelectArray 右左回転選択肢の定義
		/// </summary>
		private static CmbSelectItem[] cmbSelectRotateArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem(CSelectRotateR, "Res: CmbSelectItem_RotateR"),
			new CmbSelectItem(CSelectRotateL, "Res: CmbSelectItem_RotateL"),
		};
		/// <summary>
		/// Static initializers run in textual order, so the array must stay above this line. If it
		/// were moved below, it would still be null here and the List constructor would throw
		/// ArgumentNullException.
		/// </summary>
		public static CmbSelectList cmbSelectListRotate = new CmbSelectList(cmbSelectRotateArray, CSelectRotateR, false, TextAnchor.MiddleCenter);


		/// <summary>
		/// 真偽値比較演算子
		/// </summary>
		private static CmbSelectItem[] cmbSelectCompareArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem(CSelectCompareE, "Res:CmbSelectItem_CompareE"),
			new CmbSelectItem(CSelectCompareN, "Res:CmbSelectItem_CompareN"),
			new CmbSelectItem(CSelectCompareL, "Res:CmbSelectItem_CompareL"),
			new CmbSelectItem(CSelectCompareS, "Res:CmbSelectItem_CompareS"),
			new CmbSelectItem(CSelectCompareLE, "Res:CmbSelectItem_CompareLE"),
			new CmbSelectItem(CSelectCompareSE, "Res:CmbSelectItem_CompareSE"),
		};
		/// <summary>
		/// Preselects CSelectCompareS, the fourth entry.
		/// </summary>
		public static CmbSelectList cmbSelectListCompare = new CmbSelectList(cmbSelectCompareArray, CSelectCompareS, false, TextAnchor.MiddleCenter);

		/// <summary>
		/// TTL入力するかしないか
		/// </summary>
		private static CmbSelectItem[] cmbSelectTTLDrawArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem(CSelectTTLDrawY, "Res: CmbSelectItem_TTLDrawY"),
			new CmbSelectItem(CSelectTTLDrawN, "Res: CmbSelectItem_TTLDrawN"),
			};
		/// <summary>
		/// Preselects the first entry, "Yes".
		/// </summary>
		public static CmbSelectList cmbSelectListTTLDraw = new CmbSelectList(cmbSelectTTLDrawArray, CSelectTTLDrawY, false, TextAnchor.MiddleCenter);


		/// <summary>
		/// toioの発光色選択肢の定義
		/// </summary>
		private static CmbSelectItem[] cmbSelectColorArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem("Black", CommonBlk.convColorStringToColorStringLocal("Black")),
			new CmbSelectItem("Red", CommonBlk.convColorStringToColorStringLocal("Red")),
			new CmbSelectItem("Pink", CommonBlk.convColorStringToColorStringLocal("Pink")),
			new CmbSelectItem("Purple", CommonBlk.convColorStringToColorStringLocal("Purple")),
			new CmbSelectItem("Blue", CommonBlk.convColorStringToColorStringLocal("Blue")),
			new CmbSelectItem("Green", CommonBlk.convColorStringToColorStringLocal("Green")),
			new CmbSelectItem("GreenYellow", CommonBlk.convColorStringToColorStringLocal("GreenYellow")),
			new CmbSelectItem("Yellow", CommonBlk.convColorStringToColorStringLocal("Yellow")),
			new CmbSelectItem("Orange", CommonBlk.convColorStringToColorStringLocal("Orange")),
			new CmbSelectItem("Brown", CommonBlk.convColorStringToColorStringLocal("Brown")),
			new CmbSelectItem("Gray", CommonBlk.convColorStringToColorStringLocal("Gray")),
			new CmbSelectItem("White", CommonBlk.convColorStringToColorStringLocal("White")),
		};
		/// <summary>
		/// Display texts were resolved by convColorStringToColorStringLocal when the class
		/// initialized, so they reflect the language in effect at that moment. Owner-draw is
		/// requested and text is left aligned.
		/// </summary>
		public static CmbSelectList cmbSelectListColor = new CmbSelectList(cmbSelectColorArray, "Black", true, TextAnchor.MiddleLeft);

		/// <summary>
		/// toioの発光色選択肢の定義使うときに漢字とか指定でOKらしいけど
		/// </summary>
		private static CmbSelectItem[] cmbSelectToioLightColorArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem("Black", "Res:Str_ColorStringToio_Black"),

			new CmbSelectItem("Red", CommonBlk.convColorStringToColorStringLocal("Red")),
			new CmbSelectItem("Pink", CommonBlk.convColorStringToColorStringLocal("Pink")),
			new CmbSelectItem("Purple", CommonBlk.convColorStringToColorStringLocal("Purple")),
			new CmbSelectItem("Blue", CommonBlk.convColorStringToColorStringLocal("Blue")),
			new CmbSelectItem("Green", CommonBlk.convColorStringToColorStringLocal("Green")),
			new CmbSelectItem("GreenYellow", CommonBlk.convColorStringToColorStringLocal("GreenYellow")),
			new CmbSelectItem("Yellow", CommonBlk.convColorStringToColorStringLocal("Yellow")),
			new CmbSelectItem("Orange", CommonBlk.convColorStringToColorStringLocal("Orange")),
			new CmbSelectItem("White", CommonBlk.convColorStringToColorStringLocal("White")),
		};
		/// <summary>
		/// Same keys as the color list minus Brown and Gray, ten entries. Black's text goes through
		/// its own resource key while the rest reuse the local color names.
		/// </summary>
		public static CmbSelectList cmbSelectToioLightColor = new CmbSelectList(cmbSelectToioLightColorArray, "Black", true, TextAnchor.MiddleLeft);


		/// <summary>
		/// toioのサウンドリストのアレイ
		/// </summary>
		private static CmbSelectItem[] cmbSelectToioSoundArray = createSelectToioSoundArray();
		/// <summary>
		/// The builder ran during static initialization just before this line. Default "48" is the
		/// octave 4 C note, at index 48 here because silence and the eleven effects come first.
		/// </summary>
		public static CmbSelectList cmbSelectListToioSound = new CmbSelectList(cmbSelectToioSoundArray, "48", false, TextAnchor.MiddleLeft);

		/// <summary>
		/// 音選択リストの定義
		/// </summary>
		private static CmbSelectItem[] cmbSelectSoundArray = createSelectSoundArray();
		/// <summary>
		/// Same default key as the device sound list, but without effect entries "48" sits at index
		/// 37: silence at 0, MIDI 12 at 1, so 1 + 36.
		/// </summary>
		public static CmbSelectList cmbSelectListSound = new CmbSelectList(cmbSelectSoundArray, "48", false, TextAnchor.MiddleLeft);

		/// <summary>
		/// フリーサインのキーボード入力選択肢の定義
		/// </summary>
		private static CmbSelectItem[] cmbSelectKeysArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem(KeyCode.A.ToString(), "A"),
			new CmbSelectItem(KeyCode.B.ToString(), "B"),
			new CmbSelectItem(KeyCode.C.ToString(), "C"),
			new CmbSelectItem(KeyCode.D.ToString(), "D"),
			new CmbSelectItem(KeyCode.E.ToString(), "E"),
			new CmbSelectItem(KeyCode.F.ToString(), "F"),
			new CmbSelectItem(KeyCode.G.ToString(), "G"),
			new CmbSelectItem(KeyCode.H.ToString(), "H"),
			new CmbSelectItem(KeyCode.I.ToString(), "I"),
			new CmbSelectItem(KeyCode.J.ToString(), "J"),
			new CmbSelectItem(KeyCode.K.ToString(), "K"),
			new CmbSelectItem(KeyCode.L.ToString(), "L"),
			new CmbSelectItem(KeyCode.M.ToString(), "M"),
			new CmbSelectItem(KeyCode.N.ToString(), "N"),
			new CmbSelectItem(KeyCode.O.ToString(), "O"),
			new CmbSelectItem(KeyCode.P.ToString(), "P"),
			new CmbSelectItem(KeyCode.Q.ToString(), "Q"),
			new CmbSelectItem(KeyCode.R.ToString(), "R"),
			new CmbSelectItem(KeyCode.S.ToString(), "S"),
			new CmbSelectItem(KeyCode.T.ToString(), "T"),
			new CmbSelectItem(KeyCode.U.ToString(), "U"),
			new CmbSelectItem(KeyCode.V.ToString(), "V"),
			new CmbSelectItem(KeyCode.W.ToString(), "W"),
			new CmbSelectItem(KeyCode.X.ToString(), "X"),
			new CmbSelectItem(KeyCode.Y.ToString(), "Y"),
			new CmbSelectItem(KeyCode.Z.ToString(), "Z"),
			new CmbSelectItem(KeyCode.Alpha0.ToString(), "0"),
			new CmbSelectItem(KeyCode.Alpha1.ToString(), "1"),
			new CmbSelectItem(KeyCode.Alpha2.ToString(), "2"),
			new CmbSelectItem(KeyCode.Alpha3.ToString(), "3"),
			new CmbSelectItem(KeyCode.Alpha4.ToString(), "4"),
			new CmbSelectItem(KeyCode.Alpha5.ToString(), "5"),
			new CmbSelectItem(KeyCode.Alpha6.ToString(), "6"),
			new CmbSelectItem(KeyCode.Alpha7.ToString(), "7"),
			new CmbSelectItem(KeyCode.Alpha8.ToString(), "8"),
			new CmbSelectItem(KeyCode.Alpha9.ToString(), "9"),
			new CmbSelectItem(KeyCode.Keypad0.ToString(), "0(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad1.ToString(), "1(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad2.ToString(), "2(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad3.ToString(), "3(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad4.ToString(), "4(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad5.ToString(), "5(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad6.ToString(), "6(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad7.ToString(), "7(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad8.ToString(), "8(TenKey)"),
			new CmbSelectItem(KeyCode.Keypad9.ToString(), "9(TenKey)"),
			new CmbSelectItem(KeyCode.Space.ToString(), "Space"),
			new CmbSelectItem(KeyCode.UpArrow.ToString(), "↑" ),
			new CmbSelectItem(KeyCode.DownArrow.ToString(), "↓"),
			new CmbSelectItem(KeyCode.LeftArrow .ToString(), "←"),
			new CmbSelectItem(KeyCode.RightArrow.ToString(), "→"),
			new CmbSelectItem(KeyCode.Escape .ToString(), "Esc"),
			new CmbSelectItem(KeyCode.Tab .ToString(), "Tab"),
			new CmbSelectItem(KeyCode.PageUp.ToString(), "PgUp"),
			new CmbSelectItem(KeyCode.PageDown.ToString(), "PgDown"),
			new CmbSelectItem(KeyCode.LeftShift.ToString(), "LeftShift"),
			new CmbSelectItem(KeyCode.RightShift.ToString(), "RightShift"),
			new CmbSelectItem(KeyCode.LeftControl.ToString(), "LeftCtrl"),
			new CmbSelectItem(KeyCode.RightControl.ToString(), "RightCtrl"),
			new CmbSelectItem(KeyCode.LeftAlt.ToString(), "LeftAlt"),
			new CmbSelectItem(KeyCode.RightAlt.ToString(), "RightAlt"),
			new CmbSelectItem(KeyCode.F1.ToString(), "F1"),
			new CmbSelectItem(KeyCode.F2.ToString(), "F2"),
			new CmbSelectItem(KeyCode.F3.ToString(), "F3"),
			new CmbSelectItem(KeyCode.F4.ToString(), "F4"),
			new CmbSelectItem(KeyCode.F5.ToString(), "F5"),
			new CmbSelectItem(KeyCode.F6.ToString(), "F6"),
			new CmbSelectItem(KeyCode.F7.ToString(), "F7"),
			new CmbSelectItem(KeyCode.F8.ToString(), "F8"),
			new CmbSelectItem(KeyCode.F9.ToString(), "F9"),
			new CmbSelectItem(KeyCode.F10.ToString(), "F10"),
			new CmbSelectItem(KeyCode.F11.ToString(), "F11"),
			new CmbSelectItem(KeyCode.F12.ToString(), "F12"),

		};
		/// <summary>
		/// Keys are KeyCode enum names such as "Alpha0" or "Keypad0", while texts are short labels,
		/// so the number row and the keypad show distinct texts for the same digit.
		/// </summary>
		public static CmbSelectList cmbSelectListKeys = new CmbSelectList(cmbSelectKeysArray, KeyCode.A.ToString(), false, TextAnchor.MiddleLeft);

		// 矢印キー（数で8方向出したい場合に利用）
		private static CmbSelectItem[] cmbSelectArrowArray =
		{
			// Univ-名称, 表示名
			new CmbSelectItem(ENArrowKeyboardKey.up.ToString(),    "↑"),
			new CmbSelectItem(ENArrowKeyboardKey.down.ToString(),  "↓"),
			new CmbSelectItem(ENArrowKeyboardKey.left.ToString(),  "←"),
			new CmbSelectItem(ENArrowKeyboardKey.right.ToString(), "→"),
			new CmbSelectItem(ENArrowKeyboardKey.center.ToString(),"■"),
		};
		/// <summary>
		/// Keys are the ENArrowKeyboardKey member names; the fifth entry uses center with a filled
		/// square as its text.
		/// </summary>
		public static CmbSelectList cmbSelectListArrow = new CmbSelectList(cmbSelectArrowArray, ENArrowKeyboardKey.up.ToString(), false, TextAnchor.MiddleCenter);

	}
}
