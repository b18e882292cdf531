/*
 * A video player dialog with a progress bar and playback buttons. In WebGL, Start plays from a URL
 * built from two resource strings; on other platforms, it loads a clip chosen by the current
 * language. Update redraws the progress bar every frame from the player's current frame. The
 * buttons seek, play, pause and toggle sound, and clicking the bar jumps to that point. Closing
 * stops playback first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using ObdeMex;
using UnityEngine.EventSystems;

namespace ProgrammingBlock {
    /// <summary>
    /// ビデオ再生画面
    /// </summary>
    public class DlgVideo : DlgCommon {
        #region 変数
        Text txtTitle;
        VideoPlayer vdoPlayer;
        Image imgProgressBar;
        Image pnlProgress;
        Button btnMute;
        /// <summary>
        /// Starts false, so the first press of the mute button mutes.
        /// </summary>
        bool flgSoundMute;
        #endregion
        #region ダイアログ共通
        public new static GameObject dlgShow() {
            GameObject go = DlgCommon.createDlg("DlgVideo");
            DlgVideo dlg = go.GetComponent<DlgVideo>();
            return go;
        }
        protected override void Awake() {
            base.Awake();

            txtTitle = CommonUnity.getGODecendant(gameObject, "txtTitle").GetComponent<Text>();
            vdoPlayer = CommonUnity.getCompDecendant<VideoPlayer>(gameObject, "vdoPlayer");
            imgProgressBar = CommonUnity.getCompDecendant<Image>(gameObject, "imgProgressBar");
            pnlProgress = CommonUnity.getCompDecendant<Image>(gameObject, "pnlProgress");
            btnMute = CommonUnity.getCompDecendant<Button>(gameObject, "btnMute");

            noResizeByOrientation = true;
        }

        protected override void Start() {
            base.Start();

            txtTitle.text = CommonSub.getProgramLocalName();
  
            if (CommonUnity.isPlatformWebGL()) {
                vdoPlayer.url = CommonSub.getResourceString("Str_ProgramBaseURL") +
                    CommonSub.getResourceString("Str_DlgVideo_VideoWebFile");
                CommonSub.debugPrint1(vdoPlayer.url);
            } else {
                vdoPlayer.clip = CommonSub.loadResourceVideo("Video/Triangle", Settings.getLanguage());
            }
            vdoPlayer.Play();
        }

        protected override void Update() {
            base.Update();
            showProgress();
        }

        void showProgress() {
            float r = 0;
            // When the player is neither playing nor paused, for example after it ends, the bar is
            // drawn full; while the frame count is still unknown it stays empty.
            if (vdoPlayer.isPlaying||vdoPlayer.isPaused)
                r = vdoPlayer.frameCount > 0 ? (float)vdoPlayer.frame / vdoPlayer.frameCount : 0f;
            else
                r = 1f;

            // Bar width is the panel's width times the played fraction; e.g. a 300-wide panel at
            // frame 50 of 200 gives 75.
            float w = CommonUnity.getRTFWidth(pnlProgress.GetComponent<RectTransform>()) * r;
            CommonUnity.setRTFWidth(imgProgressBar.GetComponent<RectTransform>(), w);
        }

        public override void closeDlg() {
            // Playback is stopped before the base class closes the dialog.
            if (vdoPlayer.isPlaying)
                vdoPlayer.Stop();
            base.closeDlg();
        }
        protected override void btnOK_Click() {
            closeDlg();
        }

        protected override void btnCancel_Click() {
            closeDlg();
        }


        #endregion
        #region イベントハンドラ
        public void eventBtnExit_Click() {
            closeDlg();
        }
        public void eventBtnForward_Click() {
            // Skips ahead 100 frames without changing the play state.
            vdoPlayer.frame = vdoPlayer.frame + 100;
        }
        public void eventBtnRewind_Click() {
            // Rewind also restarts playback if it is paused or has stopped.
            vdoPlayer.frame = 0;
            if (!vdoPlayer.isPlaying)
                vdoPlayer.Play();
        }
        public void eventBtnBackward_Click() {
            vdoPlayer.frame = vdoPlayer.frame - 100;
            // A paused video stays paused after stepping back; only a fully stopped one is
            // restarted.
            if (!vdoPlayer.isPlaying&&!vdoPlayer.isPaused)
                vdoPlayer.Play();
        }
        public void eventBtnPlay_Click() {
            if (!vdoPlayer.isPlaying)
                vdoPlayer.Play();
        }
        public void eventBtnPause_Click() {
            vdoPlayer.Pause();
        }

        public void eventBtnMute() {
            // Sets audio track 0's volume to 1 when unmuting and 0 when muting, and swaps the
            // button sprite to match.
            if (flgSoundMute) {
                btnMute.image.sprite = CommonSub.getResourceImage("btnSoundMute");
                vdoPlayer.SetDirectAudioVolume(0, 1f);
                flgSoundMute = false;
            } else {
                btnMute.image.sprite = CommonSub.getResourceImage("btnSound");
                vdoPlayer.SetDirectAudioVolume(0, 0f);
                flgSoundMute = true;
            }
        }

        public void eventPnlProgress_PointerDown(BaseEventData data) {
            PointerEventData ped = data as PointerEventData;
            Rect r = CommonUnity.getRTFWorldRect(pnlProgress.GetComponent<RectTransform>());

            // Turns the click's x into a fraction of the panel width, clamped to 0–1; e.g. a panel
            // at x 100, width 200, clicked at 150 gives 0.25, so it seeks to a quarter of
            // frameCount.
            float p = (ped.position.x - r.x) / r.width;
            p = CommonSub.limitValueFloat(p, 0, 1f);
            vdoPlayer.frame = (int)(vdoPlayer.frameCount * p);
        }
        #endregion
    }
}
