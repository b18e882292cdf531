/*
 * Stores and reads named settings in Unity PlayerPrefs under keys made from the version, the
 * section and the name, joined by underscores, so values from another version or section use
 * different keys. A subclass calls openSection first, then the typed writeValue overloads and the
 * readValue methods, and calls save to write the changes out. Points and Vector2 values are split
 * into two keys with _X and _Y suffixes. String lists get one key per index and are read back up
 * to the first missing index.
 */
using System.Collections.Generic;
using System.Drawing;
using UnityEngine;

namespace ProgrammingBlock
{
	public class CommonReg
	{
		private const string CNameForPosX = "_X";
		private const string CNameForPosY = "_Y";
		private string strVersion;
		/// <summary>
		/// Prefix for every key; it stays empty until openSection runs, so any call made before
		/// that uses the bare name as the key.
		/// </summary>
		private string keyBase="";

		//-------------------------------------------
		// 初期化
		//-------------------------------------------
		public CommonReg( string ver){
			// コンストラクタ
			this.strVersion = ver;
		}
		protected void openSection( string section){
			// Example: version "2" and section "Main" give the prefix "2_Main_", so the name
			// "Size" is stored under "2_Main_Size".
			this.keyBase = this.strVersion +"_" + section +"_";
		}
		protected void save(){
			// The Set calls only change values in memory; without this call they are written only
			// when the application quits.
			PlayerPrefs.Save();
		}

		//-------------------------------------------
		// 値の取得
		//-------------------------------------------
		private void debugCheckName( string name){
		}
		protected void writeValue( string name, string value){
			debugCheckName( name);

			PlayerPrefs.SetString( getKey(name), value);
		}
		protected void writeValue( string name, int value){
			debugCheckName( name);

			PlayerPrefs.SetInt( getKey(name), value);
		}
		protected void writeValue( string name, float value){
			debugCheckName( name);

			PlayerPrefs.SetFloat( getKey(name), value);
		}
		protected void writeValue( string name, bool value){
			debugCheckName( name);

			// Stored as the text "True" or "False" rather than as an int, and readValueBool parses
			// it back.
			PlayerPrefs.SetString( getKey(name), value.ToString());
		}
		protected void writeValue( string name, Point pos){
			debugCheckName( name);

			// With the name "Pos" the coordinates go under "Pos_X" and "Pos_Y". No key named "Pos"
			// itself is written, so chkExistName("Pos") returns false.
			this.writeValue( name +CNameForPosX, pos.X);
			this.writeValue( name +CNameForPosY, pos.Y);
		}
		protected void writeValue( string name, Vector2 vec){
			debugCheckName( name);

			this.writeValue( name +CNameForPosX, vec.x);
			this.writeValue( name +CNameForPosY, vec.y);
		}
		protected void writeValueList( string name, List<string> listStr){
			debugCheckName( name);

			// Existing entries are deleted first, so a shorter list leaves no stale higher indices
			// for readValueList to pick up.
			this.delValueList(name);
			for( int ix =0; ix< listStr.Count; ix++){
				PlayerPrefs.SetString( this.getValueListKey( name, ix), listStr[ix]);
			}
		}
		protected string readValueString( string name, string valueDefault){
			debugCheckName( name);

			return PlayerPrefs.GetString( getKey(name), valueDefault);
		}
		protected int readValueInt( string name, int valueDefault){
			debugCheckName( name);

			return PlayerPrefs.GetInt( getKey(name), valueDefault);
		}
		protected float readValueFloat( string name, float valueDefault){
			debugCheckName( name);

			return PlayerPrefs.GetFloat( getKey(name), valueDefault);
		}
		protected Point readValuePoint( string name, Point valueDefault){
			debugCheckName( name);

			Point retPos =valueDefault;

			// Each coordinate falls back to its default on its own, so a stored _X is kept even
			// when _Y is missing.
			retPos.X = this.readValueInt( name+CNameForPosX, valueDefault.X);
			retPos.Y = this.readValueInt( name+CNameForPosY, valueDefault.Y);
			return retPos;
		}
		protected Vector2 readValueVector2( string name, Vector2 valueDefault){
			debugCheckName( name);

			Vector2 retVec2 =valueDefault;

			retVec2.x = this.readValueFloat( name+CNameForPosX, valueDefault.x);
			retVec2.y = this.readValueFloat( name+CNameForPosY, valueDefault.y);
			return retVec2;
		}
		protected bool readValueBool( string name, bool valueDefault){
			debugCheckName( name);

			string strLoad =PlayerPrefs.GetString( getKey(name), valueDefault.ToString());
			bool retValue =valueDefault;
			// When the stored text does not parse, TryParse leaves retValue false, so false is
			// returned rather than valueDefault.
			if( !bool.TryParse( strLoad, out retValue)){
				UnityEngine.Debug.Log( "readValueBool エラー:" +name);
			}
			return retValue;
		}
		protected List<string> readValueList( string name){
			debugCheckName( name);

			List<string> listStr =new List<string>();
			// Reads indices from 0 upward and stops at the first missing key; a list that was
			// never written gives an empty result.
			for( int ix =0;; ix++){
				string key = getValueListKey( name, ix);
				if( PlayerPrefs.HasKey( key) ==false)
					break;
				listStr.Add( PlayerPrefs.GetString( key, ""));
			}
			return listStr;
		}
		protected bool chkExistName( string name){
			// 現在のカテゴリで、指定の名前で登録されているかをチェックする
			if( PlayerPrefs.HasKey( this.getKey( name))){
				return true;
			}
			return false;
		}

		//-------------------------------------------
		// 内部処理
		//-------------------------------------------
		private string getValueListKey( string name, int ix){
			// The index is appended with no separator, so entry 2 of list "Files" is the prefix
			// followed by "Files2".
			return getKey( name + ix.ToString());
		}

		private string getKey( string name){
			return this.keyBase +name;
		}

		private void delValueList( string name){
			debugCheckName( name);

			for( int ix =0;; ix++){
				string key = getValueListKey( name, ix);
				if( PlayerPrefs.HasKey( key) ==false)
					break;
				PlayerPrefs.DeleteKey( key);
			}
		}
	}
}
