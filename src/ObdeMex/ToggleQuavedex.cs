/*
 * A Toggle that places its "Background" check box and "Label" text side by side, centered in its
 * own rect. Awake picks those two direct children by exact name. Update compares the current rect
 * with the cached one and calls eventResize only when it changes. eventResize makes the box as
 * wide as the toggle is tall, caps the label at its preferred width, and centers box, gap and
 * label as one group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


namespace ObdeMex {
	/* function
	 *	背景のチェックボックスとラベルの文字長に応じたサイズにすると共に、配置を整える。
	 *  背景正方根とラベルを並べて配置し、背景方形とラベル部の幅は設定できるようにする。
	 *
	 * memo
	 *  EventTriggerスクリプトで属しているObjectとそれ以下のObjectのEventを発生させられるっぽいが、
	 *     Hierarchy上に現れていないっぽいObject(=消したはずのObject)が引っかかって、
	 *     正常動作しないケースがあったため、自前実装とした。
	 *
	 */

	public class ToggleQuavedex : Toggle {

		private const float CGap_CheckAndText = 4f;


		RectTransform rtf;
		GameObject goBackground;
		GameObject goLabel;

		/// <summary>
		/// Starts as the default all-zero Rect, so a toggle whose rect is still zero-sized gets no
		/// layout until it gains size.
		/// </summary>
		Rect rectLast;	// キャッシュレート


		// Use this for initialization
		protected override void Awake() {

			base.Awake();

			this.rtf = GetComponent<RectTransform>();

			// template内を検索。
			for (int i=0; i<transform.childCount; i++) {
				var goChild = transform.GetChild(i).gameObject;

				// A child that matches neither name is ignored; if one is missing, its field stays
				// null.
				if (goChild.name=="Background") {
					this.goBackground = goChild;
				} else if (goChild.name=="Label") {
					this.goLabel = goChild;
				}
			}
		}

		protected override void Start() {
			base.Start();
		}

		public void Update() {
			var rect = rtf.rect;
			if (this.rectLast!=rect) {
				this.rectLast = rect;
				this.eventResize();
			}
		}

		public void eventResize() {

			var wh = this.rtf.rect.size;	// this.RTFで新規varとなるので、whだけにしておく。

			// このサイズにして、
			var boxWidth = wh.y;
			CommonUnity.setRTFWidth(goBackground.GetComponent<RectTransform>(),boxWidth);

			// ラベルのサイズを適合させて、
			var labelWidth = wh.x - boxWidth - CGap_CheckAndText;
			// E.g. a 200×20 rect gives box 20 and room 176; a label preferring 60 gets 60.
			if (labelWidth>goLabel.GetComponent<Text>().preferredWidth) {
				labelWidth = goLabel.GetComponent<Text>().preferredWidth;	// これ入れないと、Toggle部の短い方を基準点に全体が移動する。
			}
			CommonUnity.setRTFWidth(goLabel.GetComponent<RectTransform>(),labelWidth);

			// キチッと並んだ上でcenterに寄せる。
			var posLTBg = CommonUnity.getRTFLocalLTbyFLT(goBackground.GetComponent<RectTransform>());
			var totalWidth = boxWidth + CGap_CheckAndText + labelWidth;
			// With that example the group is 84 wide, so the box starts at 58 and the label at 82.
			posLTBg.x = (wh.x - totalWidth)/2;
			CommonUnity.setRTFLocalLTbyFLT(goBackground.GetComponent<RectTransform>(),posLTBg);

			var posLTLb = CommonUnity.getRTFLocalLTbyFLT(goLabel.GetComponent<RectTransform>());
			posLTLb.x = (wh.x - totalWidth)/2 + boxWidth + CGap_CheckAndText;
			CommonUnity.setRTFLocalLTbyFLT(goLabel.GetComponent<RectTransform>(),posLTLb);

		}

	}
}
