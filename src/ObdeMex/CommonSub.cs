/*
 * Loads localized strings, videos, audio, sprites and fonts from Unity's Resources folder, and
 * bundles small UI, debug and math helpers. initResourceString must run before the
 * getResourceString overloads, convResString or getProgramLocalName: it fills the shared
 * dictionary from a tab-separated text asset, preferring a language-suffixed file.
 * replaceTextResource walks a UI hierarchy, sets one font on every Text and swaps "RES:"-prefixed
 * texts for dictionary entries through convResString. The debugPrint family prefixes a timestamp
 * and sends each message to both Debug.Log and PnlDebug. The remaining methods are independent
 * helpers for screen orientation, canvas scaling, version parsing, rectangles, toggles and
 * clamping.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using ObdeMex;

namespace ObdeMex
{
    public static class CommonSub
    {
        // ---------------------------------------------
        //		リソース読み込み
        // ---------------------------------------------
        static Dictionary<string, string> dictResourceString;

        const string C_STRINGRESOUCE = "Strings/StringResource";
        private const string CDefaultFontName = "NotoSansCJKjp-Regular";

        /// <summary>
        /// Calling again with another language code swaps every string, because the fill step
        /// clears the old entries first.
        /// </summary>
        public static void initResourceString(string languageTwoLetter)
        {
            if (dictResourceString == null)
            {
                dictResourceString = new Dictionary<string, string>();
            }
            initResourceStringGetDict(dictResourceString, languageTwoLetter);
        }

        // 文字列リソースから辞書作成
        private static void initResourceStringGetDict(Dictionary<string, string> dict, string languageTwoLetter)
        {
            // Without this, keys that only the previous language defined would linger after a
            // language switch.
            dict.Clear();
            // loadResourceString returns null when neither asset exists, so at least one of the
            // two files must be present for this read to succeed.
            StringReader sr = new StringReader(loadResourceString(C_STRINGRESOUCE, languageTwoLetter).text);
            string dataText = sr.ReadLine();

            while (dataText != null)
            {
                string[] keyAndValue = dataText.Split('\t');
                // Lines without a tab are skipped and columns after the second are ignored;
                // "Str_A\tHello\nWorld" gives key Str_A with a two-line value.
                if (keyAndValue.Length >= 2)
                {
                    if (!string.IsNullOrEmpty(keyAndValue[0]))
                    {
                        // On duplicate keys the first line wins and later ones are only logged.
                        if (dict.ContainsKey(keyAndValue[0]))
                        {
                            Debug.Log("キー重複:" + keyAndValue[0]);
                        }
                        else
                        {
                            // The literal two-character sequences are replaced with "\r\n" first,
                            // so that pair becomes one newline instead of a stray "\r" followed by
                            // a newline.
                            dict.Add(keyAndValue[0], keyAndValue[1].Replace(@"\r\n", "\n").Replace(@"\n", "\n"));
                        }
                    }
                }

                dataText = sr.ReadLine();
            }
            sr.Close();
        }

        // 文字列リソースをロード
        // * 言語指定ありの場合は、先にファイル名に言語指定を付加したリソースを探す。なければ元のファイル名で探す
        public static TextAsset loadResourceString(string name, string languageTwoLetter)
        {
            // With name "Strings/StringResource" and code "ja", "Strings/StringResource_ja" is
            // tried first, then the plain name.
            string fileName = name + "_" + languageTwoLetter;
            TextAsset textAsset = Resources.Load<TextAsset>(fileName);
            if (textAsset != null)
                return textAsset;

            textAsset = Resources.Load<TextAsset>(name);
            if (textAsset != null)
                return textAsset;

            Debug.Log("Can't find resource:" + fileName + " or " + name);
            return null;
        }

        /// <summary>
        /// Same suffix-then-plain fallback as loadResourceString, applied to video clips.
        /// </summary>
        public static VideoClip loadResourceVideo(string name, string languageTwoLetter)
        {
            string newName = name + "_" + languageTwoLetter;
            VideoClip video = Resources.Load<VideoClip>(newName);
            if (video != null)
                return video;

            video = Resources.Load<VideoClip>(name);
            if (video != null)
                return video;

            Debug.Log("Can't find resource Video:" + newName + " or " + name);
            return null;
        }

        public static AudioClip loadResourceAudio(string name)
        {
            AudioClip aud = Resources.Load<AudioClip>(name);
            if (aud != null)
                return aud;

            Debug.Log("Can't find resource Audio:" + name);
            return null;
        }

        // idに対応する文字列をリソースから取得
        public static string getResourceString(string id)
        {
            // An unknown id logs and returns null; the dictionary must already exist.
            if (dictResourceString.ContainsKey(id) == true)
                return dictResourceString[id];

            Debug.Log("resource not found : " + id);
            return null;
        }

        public static string getResourceString(string id, object para1)
        {
            // The stored text serves as a composite format string, e.g. "{0} items" with 3 gives
            // "3 items", so the id must be present.
            return string.Format(getResourceString(id), para1);
        }

        public static string getResourceString(string id, object para1, object para2)
        {
            return string.Format(getResourceString(id), para1, para2);
        }

        // idに対応する文字列のキーが存在するかチェック
        public static bool chkResourceString(string id)
        {
            // Unlike getResourceString this also checks for null, so it can run before
            // initResourceString.
            if (dictResourceString != null && dictResourceString.ContainsKey(id) == true)
                return true;
            return false;
        }

        // イメージリソースの取得
        public static Sprite getResourceImage(string name)
        {
            string path = "Images/" + name;
            Sprite spr = Resources.Load<Sprite>(path);
            if (spr == null)
                Debug.Log(string.Format("can't load Image \"{0}\" ", path));

            return spr;
        }

        // フォントリソースの取得
        public static Font getResourceFont(string name)
        {
            string path = "Font/" + name;
            Font font = Resources.Load<Font>(path);
            if (font == null)
                Debug.Log(string.Format("can't load Font \"{0}\" ", path));

            return font;
        }


        // GameObject以下にあるTextコンポーネントの文字列書き換え
        // "RES:"で始まる文字列は、リソースID名として扱い、文字列リソースを置き換える
        // フォントリソースも取得して設定する
        public static void replaceTextResource(GameObject parentGO)
        {
            // These match the name and default text of a placeholder; only a placeholder still
            // holding exactly this text is emptied.
            string placeholderOriginalText = "Enter text...";
            string placeholderOriginalName = "Placeholder";

            // Loaded once per call and assigned to every Text found, including those whose text is
            // not replaced.
            Font font = getResourceFont(CDefaultFontName);

            // Passing true includes inactive children, so hidden panels are translated as well.
            foreach (Text text in parentGO.GetComponentsInChildren<Text>(true))
            {
                text.font = font;

                // プレースホルダの場合は、テキストを空にする
                if (text.gameObject.name == placeholderOriginalName && text.text == placeholderOriginalText)
                {
                    text.text = "";
                }

                // A placeholder emptied just above has length 0 and fails this check.
                if (checkResString(text.text))
                {
                    text.text = convResString(text.text);
                }
            }
        }

        // str内にあるTextにあるリソースキーを該当する文字列に置き換えて返す
        // リソースキーの先頭に"res:"を付加
        public static string convResString(string str)
        {
            if (!checkResString(str))
                return str;

            // Drops the four-character prefix and trims, e.g. "RES: Str_OK " gives "Str_OK".
            string idString = str.Substring(4).Trim();
            string resString = getResourceString(idString);
            // When the id is missing or maps to an empty string, the original "RES:..." text is
            // returned unchanged.
            if (string.IsNullOrEmpty(resString))
            {
                Debug.Log(string.Format("Resouce not found \"{0}\" ", idString));
                return str;
            }
            return resString;
        }

        private static bool checkResString(string str)
        {
            // 文字数が4文字以下ならだめ
            if (str.Length <= 4)
                return false;

            // The prefix is compared after ToUpper, so "res:" and "Res:" also count; "RES:" alone
            // is rejected above because it leaves no id.
            if (str.Substring(0, 4).ToUpper() == "RES:")
                return true;
            return false;
        }

        // point表示
        public static void debugPrintPoint(string msg, System.Drawing.Point pt)
        {
            msg += string.Format(" {0},{1}", pt.X, pt.Y);
            debugPrint(msg);
        }

        // rect表示
        public static void debugPrintRect(string msg, System.Drawing.Rectangle rect)
        {
            msg += string.Format(" {0}, {1}  {2},{3}", rect.X, rect.Y, rect.Width, rect.Height);
            debugPrint(msg);
        }

        // debug表示
        public static void debugPrint(string msg)
        {
            // DateTime.ToString uses the current culture's format for the timestamp.
            string strDebugMsg = DateTime.Now.ToString() + " " + msg;
            Debug.Log(strDebugMsg);
            // デバッグバッファにコピー
            PnlDebug.showDebugMsg(strDebugMsg);
        }

        // 汎用debuPrint
        public static void debugPrint(string msg, params object[] listPara)
        {
            // A call with only a message binds to the single-argument overload; this one runs when
            // extra values are passed.
            debugPrintArray(msg, listPara);
        }

        public static void debugPrintArray(string msg, object[] listPara)
        {
            string dispMsg = msg;
            // Each value is appended after a comma, e.g. ("f", 1, null) gives "f,1,NULL".
            foreach (var para in listPara)
            {
                if (para == null)
                {
                    dispMsg += ",NULL";
                }
                else
                {
                    dispMsg = dispMsg + "," + para.ToString();
                }
            }
            debugPrint(dispMsg);
        }

        /// <summary>
        /// One shared start time, so a second debugDurationStart before debugDurationShow restarts
        /// the measurement.
        /// </summary>
        static float timeDebugDurationStart;

        public static void debugDurationStart()
        {
            timeDebugDurationStart = Time.realtimeSinceStartup;
        }

        public static void debugDurationShow(string msg = "")
        {
            string strMsg = "debugDuration";
            if (msg != "")
                strMsg += ":" + msg;
            // Started at 2.0 s and shown at 2.5 s with msg "load", this logs
            // "debugDuration:load,0.5".
            debugPrint(strMsg, Time.realtimeSinceStartup - timeDebugDurationStart);
        }

        // 簡易プリント用
        // FunctionName(引数)
        public static void debugPrint1(object para1, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // CallerMemberName fills memberName with the calling method's name, so calling
            // debugPrint1(42) inside Start logs "Start,42".
            debugPrint(memberName, para1);
        }

        public static void debugPrint2(object para1, object para2, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            debugPrint(memberName, para1, para2);
        }

        public static void debugPrint3(object para1, object para2, object para3, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            debugPrint(memberName, para1, para2, para3);
        }

        public static void debugPrint4(object para1, object para2, object para3, object para4, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            debugPrint(memberName, para1, para2, para3, para4);
        }

        // 画面の向き取得
        public static ENScreenOrientation getScreenOrientation()
        {
            int w;
            int h;
            w = Screen.width;
            h = Screen.height;
            // A square screen (w equal to h) counts as portrait.
            if (w > h)
                return ENScreenOrientation.landscape;
            else
                return ENScreenOrientation.portrait;
        }

        // ワールド座標位置をメインキャンバスの位置に換算する
        public static Vector2 convWorldPosToMainCanvasPosFLB(Transform tf, Vector2 worldPos)
        {
            // Divides by the root transform's scale; with root scale 2, (100,50) becomes (50,25).
            // convMainCanvasPosFLBToWorldPos undoes it.
            Transform tfRoot = tf.root;
            return new Vector2(worldPos.x / tfRoot.localScale.x, worldPos.y / tfRoot.localScale.y);
        }

        // メインキャンバスの位置に換算されたワールド座標位置を元に戻す
        public static Vector2 convMainCanvasPosFLBToWorldPos(Transform tf, Vector2 mainCanvasPos)
        {
            Transform tfRoot = tf.root;
            return new Vector2(mainCanvasPos.x * tfRoot.localScale.x, mainCanvasPos.y * tfRoot.localScale.y);
        }

        // プログラムバージョン値取得
        public static string getMyVersion()
        {
            return Application.version;
        }

        // プログラムバージョン値(Major)取得
        public static int getMyVersionMajor()
        {
            string ver = getMyVersion();
            // "1.2.3" gives index 1, substring "1" and result 1; the version string must contain a
            // dot.
            int i = ver.IndexOf(".");
            return Int32.Parse(ver.Substring(0, i));
        }

        // プログラム名称取得(Local Short)
        public static string getProgramShortName()
        {
            // Applicationで取得しているものはオリジナル名なので、そのまま返す
            return Application.productName;
        }

        // プログラム名称取得(Local Main)
        // 文字列リソースから取得
        public static string getProgramLocalName()
        {
            // Needs initResourceString to have run first.
            return getResourceString("Str_ProgramTitleLocal");
        }

        // パネルの対角の2頂点からRect形に変換（左下、右上の位置にあわせて）
        public static Rect getRectFromCorner(Vector2 point1, Vector2 point2)
        {
            Vector2 pLeftBottom = new Vector2();
            Vector2 pRightTop = new Vector2();
            if (point1.x < point2.x)
            {
                pLeftBottom.x = point1.x;
                pRightTop.x = point2.x;
            }
            else
            {
                pLeftBottom.x = point2.x;
                pRightTop.x = point1.x;
            }
            if (point1.y < point2.y)
            {
                pLeftBottom.y = point1.y;
                pRightTop.y = point2.y;
            }
            else
            {
                pLeftBottom.y = point2.y;
                pRightTop.y = point1.y;
            }
            // Corners (5,1) and (2,4) give x from 2 to 5 and y from 1 to 4, so Rect(2,1,3,3);
            // width and height are never negative.
            return new Rect(pLeftBottom.x, pLeftBottom.y, pRightTop.x - pLeftBottom.x, pRightTop.y - pLeftBottom.y);
        }

        // トグルを現在位置から反映
        public static bool convOnOffToggle(ENOnOffToggle oft, bool curState)
        {
            // An enum value not handled by the switch yields false.
            bool retValue = false;
            switch (oft)
            {
                case ENOnOffToggle.on:
                    retValue = true;
                    break;
                case ENOnOffToggle.off:
                    retValue = false;
                    break;
                case ENOnOffToggle.toggle:
                    retValue = !curState;
                    break;
            }
            return retValue;
        }
        // 値を制限
        public static int limitValue(long value, int min, int max)
        {
            if (value < min)
                value = min;
            if (value > max)
                value = max;
            return (int)value;
        }

        /// <summary>
        /// If min exceeds max the result is max; NaN fails both comparisons and is returned
        /// unchanged.
        /// </summary>
        public static float limitValueFloat(float value, float min, float max)
        {
            if (value < min)
                value = min;
            if (value > max)
                value = max;
            return value;
        }
    }

    // 線
    public struct STLine
    {
        /// <summary>
        /// Plain value type holding one segment's two endpoints, stroke width and color.
        /// </summary>
        public Vector2 pos1;
        public Vector2 pos2;
        public float width;
        public Color color;
        public STLine(Vector2 pos1, Vector2 pos2, float width, Color color)
        {
            this.pos1 = pos1;
            this.pos2 = pos2;
            this.width = width;
            this.color = color;
        }
    }
}
