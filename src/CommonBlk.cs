/*
 * Provides shared helpers for blocks: a double-precision point with addition, message dialogs,
 * internal-error reports, canvas-scale coordinate conversion, off-screen hiding of UI components
 * and a color-name table. Every dialog helper funnels into subMessageDlgShow, which turns a
 * message ID into text through convMsgIDToString before opening DlgMessage with the program's
 * local name as title. The coordinate helpers divide or multiply by the main canvas's localScale,
 * read anew on each call from CanvMain.getCanvMain(), so results follow the current scale. Color
 * names map to Unity colors through one array searched linearly in both directions.
 */
using ObdeMex;
using System;
using System.IO;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



namespace ProgrammingBlock
{
	/// <summary>
	/// double座標の点
	/// </summary>
	public struct STPointD
	{
		public double X, Y;
		public STPointD(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// 2点を足すだけ
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static STPointD operator +(STPointD a, STPointD b)
		{
			// Component-wise sum: (1, 2) + (3, 4) gives (4, 6).
			return new STPointD(a.X + b.X, a.Y + b.Y);
		}

	}



	/// <summary>
	/// ブロック共通処理
	/// </summary>
	public static class CommonBlk
	{
		public const float CToioCommand_Interval = 0.1f;              // toioへのCommand丸めるインターバル

		/// <summary>
		/// Extra distance beyond the edge used by hideCompOutside, so a hidden component ends up
		/// clear of the edge rather than touching it.
		/// </summary>
		public const int CHideCompOutside_Margin = 200;

		public const string C_GO_CanvMain = "CanvMain";


		public static void subMessage(string idOrMsg, Action<ENDialogResult> callback = null)
		{
			subMessageDlgShow(idOrMsg,"", ENMessageButton.OKOnly, callback);
		}
		public static void subMessage(string idOrMsg, string detail, Action<ENDialogResult> callback = null)
		{
			subMessageDlgShow(idOrMsg, detail, ENMessageButton.OKOnly, callback);
		}
		public static void subMessageOC(string idOrMsg, Action callback = null)
		{
			// The callback runs only when the result is ok; Cancel or any other result closes the
			// dialog without calling it.
			subMessageDlgShow(idOrMsg,"" , ENMessageButton.OKCancel, (result) => 
			{ 
				if (result == ENDialogResult.ok) callback?.Invoke(); 
			});
		}
		public static void subMessageYNC(string idOrMsg, Action<ENDialogResult> callback = null)
		{
			subMessageDlgShow(idOrMsg, "", ENMessageButton.YesNoCancel, callback);
		}

		/// <summary>
		/// 2段表示用
		/// </summary>
		/// <param name="idOrMsg1"></param>
		/// <param name="idOrMsg2"></param>
		/// <param name="callback"></param>
		public static void subMessageDual(string idOrMsg1, string idOrMsg2, Action<ENDialogResult> callback = null)
		{
			// Each part is resolved separately and joined with CRLF, so two IDs each get their own
			// bracketed prefix on separate lines.
			subMessageDlgShow(convMsgIDToString(idOrMsg1) + "\r\n" +convMsgIDToString(idOrMsg2), "", ENMessageButton.OKOnly, callback);
		}

		private static void subMessageDlgShow(string idOrMsg,string detail, ENMessageButton messageButton, Action<ENDialogResult> callback = null)
		{
			string msg = convMsgIDToString(idOrMsg);
			DlgMessage.dlgShow(CommonSub.getProgramLocalName(), msg,detail, messageButton, callback);
		}

		/// <summary>
		/// Msg.jsonの値置き換えメッセージ作成
		/// XXXXX_NanikaNanika → 　[XXXXX] NanikaNanikaになる
		/// </summary>
		/// <param name="idOrMsg"></param>
		/// <returns></returns>
		public static string convMsgIDToString(string idOrMsg)
		{
			string strRetMess;

			// For a resource ID, the first five characters become a bracketed prefix:
			// "T1001_InternalError" becomes "[T1001] " plus its resource text. The ID must be at
			// least five characters long, since Substring(0, 5) throws otherwise. Any other text
			// passes through unchanged.
			if (CommonSub.chkResourceString(idOrMsg))
			{
				// Msg.Jsonから引っ張ってくる
				strRetMess = "[" + idOrMsg.Substring(0, 5) + "] " + CommonSub.getResourceString(idOrMsg);
			}
			else
			{
				strRetMess = idOrMsg;
			}

			return strRetMess;
		}

		/// <summary>
		/// 置換付きのconvMsgID
		/// </summary>
		/// <param name="idOrMsg"></param>
		/// <param name="para1"></param>
		/// <returns></returns>
		public static string convMsgIDToString(string idOrMsg, object para1 )
		{
			// The resolved text serves as the format string, so its {0} is replaced by para1, and
			// a stray brace in that text raises FormatException.
			return string.Format(convMsgIDToString(idOrMsg), para1);
		}

		public static string convMsgIDToString(string idOrMsg, object para1,object para2)
		{
			return string.Format(convMsgIDToString(idOrMsg), para1, para2);
		}


		/// <summary>
		/// 内部エラー 
		/// </summary>
		/// <param name="msg"></param>
		public static void showInternalErr(string msg, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			// When omitted, the compiler fills memberName, sourceFilePath and sourceLineNumber
			// with the caller's method, file and line, so the report points at where
			// showInternalErr was called.
			showInternaErrSub(msg, memberName, sourceFilePath, sourceLineNumber);
		}

		/// <summary>
		/// デバッグ用
		/// （リリースでは黙るぜ）
		/// </summary>
		/// <param name="msg"></param>
		public static void debugInternalErr(string msg, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{

		}

		private static void showInternaErrSub(string msg, string memberName, string sourceFilePath, int sourceLineNumber)
		{
			// Short text for the dialog body, giving the file name without its directory.
			string strViewMess = convMsgIDToString("T1001_InternalError") + " " + msg +
									" File:" + Path.GetFileName(sourceFilePath) +
									" Method:" + memberName +
									" Line:" + sourceLineNumber;

			// Longer detail with a timestamp, program name, version, full path and the current
			// stack trace, passed to the dialog as its detail text.
			string strWriteMess = DateTime.Now.ToString() +
				" " + CommonSub.getProgramShortName() + " Version " + CommonSub.getMyVersion() +
				" " + convMsgIDToString("T1001_InternalError") + " " + msg +
				" Path:" + sourceFilePath +
				" Method:" + memberName +
				" Line:" + sourceLineNumber +
				"\r\n" +
				" StackTrace:" + Environment.StackTrace;

			// Shows the short text as the message and the long text as its detail, with an OK
			// button.
			subMessage(strViewMess, strWriteMess);     //内部エラーは必ず使うから
		}

		public static void soundCommonBeep()
		{
			// Requires an AudioSource on the main canvas; each call reloads the clip and replaces
			// whatever clip was set.
			AudioSource audio = CanvMain.getCanvMain().GetComponent<AudioSource>();
			audio.clip = CommonSub.loadResourceAudio("ping");
			audio.Play();
		}

		public static void initControlsCommon(GameObject parentGO)
		{
			// Resource texts are replaced before the WebGL input check runs.
			CommonSub.replaceTextResource(parentGO);

			// WebGL日本語入力保証機構の、英語版は日本語をとらないようにする
			checkWebGLInput(parentGO);
		}


		/// <summary>
		/// WebGLInput対応　日本語以外ならWebGlInputコンポーネント消す
		/// </summary>
		/// <param name="parentGO"></param>
		public static void checkWebGLInput(GameObject parentGO)
		{
			// Applies only when the language is not "ja". Components on inactive children are not
			// found, because GetComponentsInChildren skips them by default.
			if (Settings.getLanguage() != "ja")
			{
				WebGLSupport.WebGLInput[] webGlInputs = parentGO.GetComponentsInChildren<WebGLSupport.WebGLInput>();
				foreach (WebGLSupport.WebGLInput gl in webGlInputs)
				{
					// Destroy takes effect at the end of the current frame, so the components
					// still exist until then.
					UnityEngine.Object.Destroy(gl);  // 指定したコンポーネントがその GameObject から消える
				}
			}
		}

		// 全角数字と全角ピリオド
		private static string[] arrayZenSuu =
			{
			"０",
			"１",
			"２",
			"３",
			"４",
			"５",
			"６",
			"７",
			"８",
			"９",
			"．",
			};

		/// <summary>
		/// Returns true as soon as any full-width digit or full-width period appears; a null str
		/// throws NullReferenceException.
		/// </summary>
		public static bool chkContainsZenSuu(string str)
		{
			foreach (string zen in arrayZenSuu)
			{
				if (str.Contains(zen))
				{
					return true;
				}
			}
			return false;
		}




		/// <summary>
		/// Width全体のなんちゃら割ったら何になるか 
		/// 例えば全体の640に対して　0.5fにしたらWidthは320になる
		/// </summary>
		/// <param name="ratio"></param>
		/// <returns></returns>
		public static float getWidthByRatio(float ratio)
		{
			return CanvMain.getCanvMain().GetComponent<RectTransform>().rect.width * ratio;
		}

		public static float getHeightByRatio(float ratio)
		{
			// Example: a canvas 480 high with ratio 0.25 gives 120.
			return CanvMain.getCanvMain().GetComponent<RectTransform>().rect.height * ratio;
		}




		//
		// Unity座標系 から mToioCore制御MC座標系へ (左のあたりが（0,0) になる 
		//

		public static Vector2 convWorldPosToMCPosFLB(Vector2 worldPos)
		{
			CanvMain canvMain = CanvMain.getCanvMain();
			// Example: with canvas localScale 0.5, world (100, 40) becomes (200, 80); a zero scale
			// gives infinite or NaN components.
			return new Vector2(worldPos.x / canvMain.transform.localScale.x, worldPos.y / canvMain.transform.localScale.y);
		}

		public static Vector2 convMCPosFLBToWorldPos(Vector2 mcPos)
		{
			CanvMain canvMain = CanvMain.getCanvMain();
			// Inverse of convWorldPosToMCPosFLB: (200, 80) at scale 0.5 returns (100, 40).
			return new Vector2(mcPos.x * canvMain.transform.localScale.x, mcPos.y * canvMain.transform.localScale.y);
		}

		/// <summary>
		/// 指定のownTFを（0,0)にしたときの座標系での、目標mcPosへのVector
		/// </summary>
		/// <param name="ownTF"></param>
		/// <param name="mcPos"></param>
		/// <returns></returns>
		public static Vector2 convMCPosFLBToOwnPos(Transform ownTF, Vector2 mcPos)
		{
			// Both points are in MC units, so subtracting the owner's converted position yields
			// the offset from the owner to mcPos.
			return mcPos - convWorldPosToMCPosFLB(ownTF.position);
		}

		/// <summary>
		/// PointerEventDataから、押した位置と離した位置が近ければクリックとしてTrue
		/// </summary>
		/// <returns></returns>
		public static bool checkEventClickDistance(PointerEventData pdata)
		{
			// A distance equal to Settings.CDistance_NotClick still counts as a click; only a
			// longer drag returns false.
			if (Vector2.Distance(pdata.pressPosition, pdata.position) > Settings.CDistance_NotClick)
			{
				// 瞬間操作してないやん
				return false;
			}

			return true;
		}

		/// <summary>
		/// 現在のワールドの高さをMC高さになおす
		/// </summary>
		/// <param name="worldHeight"></param>
		/// <returns></returns>
		public static float convWorldHeightToMCHeight(float worldHeight)
		{
			CanvMain canvMain = CanvMain.getCanvMain();
			return worldHeight / canvMain.transform.localScale.y;
		}


		public static float convWorldWidthToMCWidth(float worldWidth)
		{
			CanvMain canvMain = CanvMain.getCanvMain();
			return worldWidth / canvMain.transform.localScale.x;
		}

		/// <summary>
		/// v2.5.0 ワールドのサイズをMCサイズに変換する
		/// </summary>
		/// <param name="worldSize"></param>
		/// <returns></returns>
		public static Vector2 convWorldSizeToMCSize(Vector2 worldSize)
		{
			//convWorldPosToMCPosFLB()と動きは一緒でしょ
			return convWorldPosToMCPosFLB(worldSize);
		}


		/// <summary>
		/// 	コンポーネントを外に隠す
		/// </summary>
		public static void hideCompOutside(Component comp, ENHideRTFDirection dir = ENHideRTFDirection.left)
		{
			RectTransform rtf  = comp.GetComponent<RectTransform>();
			RectTransform rootf = CommonUnity.getRootRTF();

			// Only the axis chosen by dir is overwritten; the other coordinate keeps its current
			// value.
			Vector2 tmpPos = CommonUnity.getRTFLocalLTbyFLT(rtf);

			switch (dir)
			{
				case ENHideRTFDirection.left:
					// Example: a component 300 wide gets x = -500, so its right edge ends 200 left
					// of the origin.
					tmpPos.x = -rtf.rect.width - CHideCompOutside_Margin;
					break;
				case ENHideRTFDirection.right:
					// Places the left edge 200 past the root's width.
					tmpPos.x = rootf.rect.width + CHideCompOutside_Margin;
					break;
				case ENHideRTFDirection.top:
					// Uses the component's own height plus 200, so a component 300 high gets y =
					// 500.
					tmpPos.y = rtf.rect.height + CHideCompOutside_Margin;
					break;
				case ENHideRTFDirection.bottom:
					// Uses the root's height, not the component's, plus the margin.
					tmpPos.y = -rootf.rect.height - CHideCompOutside_Margin;
					break;
			}

			CommonUnity.setRTFLocalLTbyFLT(rtf, tmpPos);
		}


		//
		//-------------------------
		// ColorString処理　
		//-------------------------
		//

		public const string CColorString_Black = "Black";
		public const string CColorString_Red = "Red";
		public const string CColorString_Pink = "Pink";
		public const string CColorString_Purple = "Purple";
		public const string CColorString_Blue = "Blue";
		public const string CColorString_Green = "Green";
		public const string CColorString_GreenYellow = "GreenYellow";
		public const string CColorString_Yellow = "Yellow";
		public const string CColorString_Orange = "Orange";
		public const string CColorString_Brown = "Brown";
		public const string CColorString_Gray = "Gray";
		public const string CColorString_White = "White";
		public const string CColorString_LightGray = "LightGray";

		struct STColorStringDef
		{
			public string colorString;
			public Color unityColor;
			public STColorStringDef(string colorString, Color unityColor)
			{
				this.colorString = colorString;
				this.unityColor = unityColor;
			}
		}

		/// <summary>
		/// The first matching entry wins in both lookups, so order matters only if a name or color
		/// repeats; the Color32 values convert implicitly to Color.
		/// </summary>
		static private STColorStringDef[] colorStringDefArray = {
			new STColorStringDef(CColorString_Black, Color.black),
			new STColorStringDef(CColorString_Red, Color.red),
			new STColorStringDef(CColorString_Pink, new Color32(0xFF, 0xC0, 0xCB, 0xFF)),
			new STColorStringDef(CColorString_Purple, new Color32(0x80, 0x00, 0x80, 0xFF)),
			new STColorStringDef(CColorString_Blue, Color.blue),
			new STColorStringDef(CColorString_Green, Color.green),
			new STColorStringDef(CColorString_GreenYellow, new Color32(0xAD,0xFF,0x2F, 0xFF)),
			new STColorStringDef(CColorString_Yellow, Color.yellow),
			new STColorStringDef(CColorString_Orange, new Color32(0xFF,0xA5,0x00,0xFF)),
			new STColorStringDef(CColorString_Brown, new Color32(0xA5,0x2A,0x2A,0xFF)),
			new STColorStringDef(CColorString_Gray, Color.gray),
			new STColorStringDef(CColorString_White, Color.white),
			new STColorStringDef(CColorString_LightGray,  new Color32(0xD5,0xD3,0xD3,0xFF)),
		};
		static public Color convColorStringToUnityColor(string colorString)
		{
			foreach (STColorStringDef csDef in colorStringDefArray)
			{
				if (csDef.colorString == colorString)
				{
					return csDef.unityColor;
				}
			}
			// Unknown names fall back to black, which looks the same as a real "Black" result.
			return Color.black;
		}

		static public string convUnityColorToColorString(Color color)
		{
			foreach (STColorStringDef csDef in colorStringDefArray)
			{
				// Matched with Color's == operator; a color missing from the table yields "".
				if (csDef.unityColor == color)
				{
					return csDef.colorString;
				}
			}
			return "";
		}

		static public string convColorStringToColorStringLocal(string colorString)
		{
			// Example: "Red" looks up the resource key "Str_ColorStringLocal_Red".
			return CommonSub.getResourceString("Str_ColorStringLocal_" + colorString);
		}

    }
}
