/*
 * Holds the display values of one block: two source selectors, a comment, two target ints, a
 * string, and two variable/register pairs. The constructor gives both selectors the same value and
 * sets the rest to empty strings or zero. setData changes one field chosen by the enum. Being a
 * struct, changes land only on the copy setData is called on, so a copy taken from a collection
 * must be stored back.
 */
using ObdeMex;
using UnityEngine;


namespace ProgrammingBlock {

	public struct STBlkDispData {
		public ENSelVarReg fromSel1 {get; private set;}
		public ENSelVarReg fromSel2 {get; private set;}
		public string blkComment {get; private set;}
		public int tgt1 {get; private set;}
		public int tgt2 {get; private set;}
		public string selectUniv {get; private set;}
		public string fromVar1 {get; private set;}
		public int fromReg1 {get; private set;}
		public string fromVar2 {get; private set;}
		public int fromReg2 {get; private set;}

		public STBlkDispData(ENSelVarReg selVarReg) {
			this.fromSel1 = selVarReg;
			this.fromSel2 = selVarReg;
			this.blkComment = "";
			this.tgt1 = 0;
			this.tgt2 = 0;
			this.selectUniv = "";
			this.fromVar1 = "";
			this.fromReg1 = 0;
			this.fromVar2 = "";
			this.fromReg2 = 0;
		}

		/// <summary>
		/// The boxed value must match the field's type or the cast throws; enum values not listed
		/// change nothing.
		/// </summary>
		public void setData(ENBlkBaseDataType dataType, object data) {

			switch(dataType) {

			case ENBlkBaseDataType.fromSel1:
				this.fromSel1 = (ENSelVarReg)data;
				break;

			case ENBlkBaseDataType.fromSel2:
				this.fromSel2 = (ENSelVarReg)data;
				break;

			case ENBlkBaseDataType.blkComment:
				this.blkComment = (string)data;
				break;

			case ENBlkBaseDataType.tgt1:
				this.tgt1 = (int)data;
				break;

			case ENBlkBaseDataType.tgt2:
				this.tgt2 = (int)data;
				break;

			case ENBlkBaseDataType.selectUniv:
				this.selectUniv = (string)data;
				break;

			case ENBlkBaseDataType.fromVar1:
				this.fromVar1 = (string)data;
				break;

			case ENBlkBaseDataType.fromReg1:
				this.fromReg1 = (int)data;
				break;

			case ENBlkBaseDataType.fromVar2:
				this.fromVar2 = (string)data;
				break;

			case ENBlkBaseDataType.fromReg2:
				this.fromReg2 = (int)data;
				break;
			}
		}

	}

}
