/*
 * Runs the Write output console: text is appended to a scrolling Text, and the view is kept
 * scrolled to the bottom. Both public writers add the length to a running character count before
 * writing. Once the count passes 16000, further output is dropped; the first write past the limit
 * throws a CLException instead. clearConsole resets the text, the count and that one-time flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ObdeMex;

namespace ProgrammingBlock 
{
	/****************************************************************************************/
	/* Writeパネル */
	/****************************************************************************************/
	public class PnlWriteAreaMain : MonoBehaviour {
		/* メインキャンバス */
		private CanvMain main;
		/* write文表示用 */
		private Text	txtWriteArea;
		/* ライトエリア用スクロールビューコンテント */
		private GameObject	goContent;
		/* ライトエリアのScrollRect */
		private ScrollRect scrWriteArea;
		/* 最新の文字を表示するためのリクエスト回数 */
		private int requestCntToBottom;
		/* コンソールに書き込んだ文字数 */
		private int	numConsoleChara;
		/* 最大文字数超えのメッセージを表示するか */
		private bool flgDisp_MaxOverMsg;

		/* ライトエリアの最大文字数 */
		int CConsoleWriteCharMax = 16000;


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Awake () 
		{
			main = CanvMain.getCanvMain();
			scrWriteArea = this.gameObject.getCompDecendant<ScrollRect>("scrWriteArea");
			goContent = scrWriteArea.getScrollContent();
			txtWriteArea = this.gameObject.getCompDecendant<Text>("txtWriteArea");
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Start () 
		{
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		void Update () 
		{
			/* 最新のメッセージまでスクロール */
			if(requestCntToBottom > 0){
				requestCntToBottom--;
				// A normalized position of 0 is the bottom of the ScrollRect. One request is used
				// up per frame.
				scrWriteArea.verticalNormalizedPosition = 0;
			}
		}


		/* Writeエリアのクリア */
		public void clearConsole()
		{
			txtWriteArea.text = "";
			numConsoleChara = 0;
			flgDisp_MaxOverMsg = false;
		}

		/* Writeエリアへの表示 */
		private void writeConsoleSub(string str)
		{
			/* 表示最大文字以上のメッセージになっている */
			if(numConsoleChara > CConsoleWriteCharMax)
			{
				/* と、同時に最大文字超えのメッセージを表示していない */
				if(!flgDisp_MaxOverMsg){
					/* 最大文字超えのフラグを立て、 */
					flgDisp_MaxOverMsg = true;
					/* 最大文字超えのメッセージを表示する */
					throw new CLException("R2001_ConsoleWriteOver", CConsoleWriteCharMax);
				}
				// After the one exception, later writes return quietly until clearConsole clears
				// the flag.
				return;
			}
			/* 表示 */
			txtWriteArea.text += str;

			/* 改行の次に、一番下の文字を表示するようにする歯抜けがある */
			requestCntToBottom += 2;
		}

		/* Writeエリアへの改行を含めた表示 */
		public void writeConsoleCR(string str)
		{
			// The line break counts as one character here, although "\r\n" appends two.
			numConsoleChara += str.Length + 1;
			this.writeConsoleSub(str+"\r\n");
		}
		
		/* writeエリアへの改行なし表示 */
		public void writeConsole(string str)
		{
			numConsoleChara += str.Length;
			this.writeConsoleSub(str);
		}

	}
}
