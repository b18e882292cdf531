/*
 * Saves and loads the whole program set as XML to a file, the clipboard, or a URL (load only).
 * saveMain writes a Programs root with a version element and passes the writer to the program
 * manager. loadMain passes the reader to the manager at each Programs element. On error it reports
 * the problem for that device and clears all programs. Either way it then refreshes titles, sizes,
 * scrolling and the palette. The nested writer keeps a four-space indent and CRLF lines; the
 * nested reader rejects any name or value longer than 10000 chars.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using System.IO;
using System.Xml;
using ObdeMex;

namespace ProgrammingBlock {
	public class RDWRMain
	{
		private CanvMain	main;

		/* セーブファイル用文字定義 */
		public const string CXMLVersion		= "Version"		;

		public const string CXMLPrograms		="Programs";
		public const string CXMLProgramsName	="ProgramsName";
		public const string CXMLProgramsMemo	="ProgramsMemo";
		public const string CXMLProgramsRegCmtUse ="ProgramsRegCmtUse";
		public const string CXMLProgramsRegCmtStr ="ProgramsRegCmtStr";

		public const string CXMLBlkUser		="Program";
		public const string CXMLBlkUserID		="ID";
		public const string CXMLBlkUserTitle	="ProgramTitle";
		public const string CXMLBlkUserMemo	="ProgramMemo";
		public const string CXMLBlkUserFastest="ProgramRunFastest";

		public const string CXMLBlk			="Block";
		public const string CXMLBlkType		="BlockType";
		public const string CXMLBlkMeshX		="MeshX";
		public const string CXMLBlkMeshY		="MeshY";
		public const string CXMLBlkTgt			="Target";
		public const string CXMLBlkTgt1		="Target1";
		public const string CXMLBlkTgt2		= "Target2";
		public const string CXMLBlkFromSel1 = "FromSel1";
		public const string CXMLBlkFromVar1 = "FromVar1";
		public const string CXMLBlkFromReg1 = "FromReg1";
		public const string CXMLBlkFromSel2 = "FromSel2";
		public const string CXMLBlkFromVar2 = "FromVar2";
		public const string CXMLBlkFromReg2 = "FromReg2";
		public const string CXMLBlkSelect1	= "Select1";
		public const string CXMLBlkComment	= "BlkComment";
		public const string CXMLAreaComment	= "AreaComment";

		public const string CXMLAreaCommentPosX	= "LCPosX";
		public const string CXMLAreaCommentPosY	= "LCPosY";
		public const string CXMLAreaCommentPosW	= "LCPosW";
		public const string CXMLAreaCommentPosH	= "LCPosH";
		public const string CXMLAreaCommentText	= "LCText";



		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public RDWRMain(CanvMain main)
		{
			this.main = main;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void saveMain(string file, ENRDWRDevice dev)
		{
			CLXmlWriter	xw=null;
			bool flgSaved = false;

			try {
				// If saveOpen or the write throws, the error is shown and nothing is copied to the
				// clipboard.
				xw = saveOpen(file, dev);

				// The start document comes before any element, and the Version element is written
				// before the programs.
				xw.WriteStartDocument();
				xw.WriteWhitespace("\r\n");
				xw.startElement(CXMLPrograms);
				xw.writeElement(CXMLVersion, CommonSub.getMyVersionMajor());
				main.getListBlkUserMng().saveAll(xw);
				xw.endElement();
				xw.WriteComment("end of document\r\n");
				xw.WriteEndDocument();
				flgSaved = true;
			} catch(System.Exception e){
				CommonBlk.subMessage(CommonBlk.convMsgIDToString("E1008_FileSaveError", file), e.ToString());
			}
			// The clipboard is set only after the whole document was written. Flush pushes
			// buffered output into the MemoryStream before ToArray reads it.
			if(flgSaved && dev == ENRDWRDevice.devClipboard){
				xw.Flush();
				CommonUnity.setClipboard(System.Text.Encoding.UTF8.GetString(((MemoryStream)xw.BaseStream).ToArray()));
			}
			// Close runs whether or not the save failed, and comes after the clipboard copy
			// because closing also closes the stream.
			if(xw != null){
				xw.Close();
			}
		}

		private CLXmlWriter saveOpen(string file, ENRDWRDevice dev)
		{
			CLXmlWriter xw = null;
			switch(dev){
			case ENRDWRDevice.devFile:
				xw = new CLXmlWriter(new FileStream(@file, FileMode.Create, FileAccess.Write));
				break;

			case ENRDWRDevice.devClipboard:
				xw = new CLXmlWriter(new MemoryStream());
				break;

			case ENRDWRDevice.devUrl:
				CommonBlk.debugInternalErr("something wrong");
				break;
			}
			return xw;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public bool loadMain(string file, ENRDWRDevice dev)
		{
			bool res = true;
			string name;
			CLXmlReader xr=null;

			try {
				xr = loadOpen(file, dev);

				// Reading continues to the end; each Programs element found is passed to loadAll,
				// which reads the programs under it.
				while (xr.Read()) {
					if (xr.NodeType == XmlNodeType.Element) {
						name = xr.Name;
						switch (name) {
						case CXMLPrograms:
							main.getListBlkUserMng().loadAll(xr);
							break;
						}
					}
				}
			} catch (System.Exception e) {
				switch(dev){
				case ENRDWRDevice.devFile:
					CommonBlk.subMessage(CommonBlk.convMsgIDToString("E1004_FileLoadError", file), e.ToString());
					break;

				case ENRDWRDevice.devUrl:
					CommonBlk.subMessage(CommonBlk.convMsgIDToString("E1011_UrlLoadError", file), e.ToString());
					break;

				case ENRDWRDevice.devClipboard:
					CommonBlk.subMessage(CommonBlk.convMsgIDToString("E1012_ClipLoadError"), e.ToString()+"\r\n"+CommonUnity.getClipboard());
					break;
				}
				// Any failure, including the reader's length limit, clears every program, so a
				// partial load is never kept.
				main.getListBlkUserMng().clearAll();
				res = false;
			}

			if (xr != null) {
				xr.Close();
			}

			// These refresh steps run after both success and failure, so the view also reflects
			// the cleared state.
			main.getListBlkUserMng().refreshBlksTitleAll();
			main.getListBlkUserMng().setPanelSizeAll();
			main.getListBlkUserMng().resetScrollPanelAll();
			main.getListBlkUserMng().showInFormMain(true);
			main.panelPalet.showBlkUser();

			return res;
		}

		private CLXmlReader loadOpen(string file, ENRDWRDevice dev)
		{
			CLXmlReader xr = null;
			switch(dev){
			case ENRDWRDevice.devFile:
				xr = new CLXmlReader(new FileStream(@file, FileMode.Open, FileAccess.Read));
				break;

			case ENRDWRDevice.devUrl:
				xr = new CLXmlReader(file);
				break;

			case ENRDWRDevice.devClipboard:
				// The clipboard text is read as UTF-8 bytes, matching the encoding saveMain uses
				// when it copies to the clipboard.
				xr = new CLXmlReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(CommonUnity.getClipboard())));
				break;
			}
			return xr;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/* クリップボードにプログラムがあるかチェック */
		public bool checkClipboard()
		{
			bool res = false;
			string name;
			CLXmlReader xr=null;

			try {
				// The file argument is not used for the clipboard. Any exception, including bad
				// XML, counts as no program.
				xr = loadOpen("", ENRDWRDevice.devClipboard);

				while (xr.Read()) {
					if (xr.NodeType == XmlNodeType.Element) {
						name = xr.Name;
						switch (name) {
						case CXMLPrograms:
							// res stays true even if a later parse error is caught, so a Programs
							// element before broken XML still counts.
							res = true;
							break;
						}
					}
				}
			} catch{
				/* なんもしない */
			}

			if (xr != null) {
				xr.Close();
			}
			return res;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/* XMLWriter */
		public class CLXmlWriter : XmlTextWriter
		{
			/// <summary>
			/// Indent depth: startElement adds one and endElement removes one, so calls must pair
			/// up for the output to line up.
			/// </summary>
			int indent;

			public CLXmlWriter(Stream stream) :
				base(stream, new System.Text.UTF8Encoding()) {}

			/// <summary>
			/// An empty attribute name skips that attribute, so the second pair is written only
			/// when atr2 is given.
			/// </summary>
			public void startElement(string elm, string atr="", string val="", string atr2="", string val2="")
			{
				writeIndent();
				base.WriteStartElement(@elm);
				if (atr != "") {
					base.WriteAttributeString(atr,val);
				}
				if(atr2 != ""){
					base.WriteAttributeString(atr2,val2);
				}
				base.WriteWhitespace("\r\n");
				indent++;
			}

			public void endElement()
			{
				// The depth drops before the indent is written, so the end tag lines up with its
				// start tag.
				indent--;
				writeIndent();
				base.WriteEndElement();
				base.WriteWhitespace("\r\n");
			}

			public void writeElement(string elm, string val)
			{
				writeIndent();
				base.WriteElementString (@elm, val);
				base.WriteWhitespace("\r\n");
			}

			public void writeElement(string elm, int val)
			{
				writeIndent();
				base.WriteElementString (@elm, ""+val);
				base.WriteWhitespace("\r\n");
			}

			public void writeElement(string elm, bool val)
			{
				writeIndent();
				// The bool is written through string concatenation as "True" or "False".
				base.WriteElementString (@elm, ""+val);
				base.WriteWhitespace ("\r\n");
			}

			public void writeIndent()
			{
				for (int i=0; i<indent; i++) {
					/* スペース4つでインデントする */
					base.WriteWhitespace ("    ");
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/* XMLReader */
		public class CLXmlReader : XmlTextReader
		{
			/* 文字列を記録できる最大長（制限をかけないとチェックできない） */
			private	const	int CStringLength_Max = 10000;

			/// <summary>
			/// DTDs are ignored for both stream and URL input, so a DOCTYPE in the data is not
			/// processed.
			/// </summary>
			public CLXmlReader(Stream stream) : base (stream) { this.DtdProcessing = DtdProcessing.Ignore; }
			public CLXmlReader(string url) : base (url) { this.DtdProcessing = DtdProcessing.Ignore; }

			/* エレメントの値を返す */
			public string getElementValue()
			{
				/* 空の場合は空を返す */
				if(this.IsEmptyElement) {
					return "";
				}
				/* 空ではない場合は値を読み込んで、その値を返す */
				this.Read();
				return this.Value;
			}

			/* 名前か値の文字数が最大長を超えた場合に例外を発生させる */
			public override bool Read()
			{
				var res = base.Read();
				if(res){
					bool lenChk = true;
					// Every node that is read is checked. A name or value longer than 10000 chars
					// throws, and loadMain turns that into a load error.
					if(this.Name.Length > CStringLength_Max){
						lenChk = false;
					}
					if(this.Value.Length > CStringLength_Max){
						lenChk = false;
					}
					if(!lenChk){
						throw new CLException("E1010_FileLoadOverMaxLen");
					}
				}
				return res;
			}

		}
	}
}
