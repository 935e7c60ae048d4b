/*
 * Drives the sound editor dialog: it styles the record, playback and stop buttons and mirrors a
 * shared microphone controller's state in them. Two sliders mark the begin and end of the recorded
 * clip and write straight into the controller's microphone model. A blue overlay is stretched
 * between the two handles, and the waveform texture is redrawn. Each frame it shows the
 * controller's waveform texture and, during playback, the elapsed time. The record and playback
 * actions hand ResetButtonStates to the controller as a completion callback, and leaving the
 * dialog stops whatever is running.
 */
using UnityEngine;
using UI;
using Model.Project;
using UnityEngine.UI;

namespace UI
{
    public class AudioRecordingPanel : MonoBehaviour 
    {
        #region properties
        public Vector2 DialogPanelSize;
        public Button Record;
        public Button Playback;
        public Button Stop;

        public RawImage WaveformDisplay;
        public Image WaveformBackground;
        public Slider SliderRight;
        public Image SliderRightImage;
        /// <summary>
        /// Cached in Start and used by ResizeBlueOverlay to find the handle positions in the world.
        /// </summary>
        RectTransform sliderRightRectTransform;
        public Slider SliderLeft;
        public Image SliderLeftImage;
        RectTransform sliderLeftRectTransform;

        public Text PlaybackTime;

        public RectTransform BlueOverlay;
        /// <summary>
        /// Button tints: the pressed colour is a light grey, and the disabled colour is white at
        /// alpha 155, which reads as faded.
        /// </summary>
        UnityEngine.Color32 pressedColor = new UnityEngine.Color32(210, 210, 210, 255);
        UnityEngine.Color32 activeColor = new UnityEngine.Color32(255, 255, 255, 255);
        UnityEngine.Color32 disabledColor = new UnityEngine.Color32(255, 255, 255, 155);
        #endregion

        #region methods
        /// <summary>
        /// A fresh sprite is loaded from the sprite manager on every read.
        /// </summary>
        public Sprite DialogIcon{
            get {
                return ApplicationSpriteManager.Instance.Load ("audio_recording_icon");
            }
        }

        /// <summary>
        /// Each button gets one sprite for its disabled, highlighted and pressed states, and a
        /// separate sprite for its normal state.
        /// </summary>
        void Start () 
        {
            AnalyticsLogger.Instance.LogArrival("Sound Editor");

            SpriteState spriteState = new SpriteState();

            //configures Record Button sprites
            spriteState.disabledSprite = ApplicationSpriteManager.Instance.Load ("OnRecord");
            spriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load ("OnRecord");
            spriteState.pressedSprite = ApplicationSpriteManager.Instance.Load ("OnRecord");

            Record.spriteState = spriteState;
            Record.image.sprite = ApplicationSpriteManager.Instance.Load ("Record");

            //configures Playback Button sprites
            spriteState = new SpriteState();
            spriteState.disabledSprite = ApplicationSpriteManager.Instance.Load ("OnPlayback");
            spriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load ("OnPlayback");
            spriteState.pressedSprite = ApplicationSpriteManager.Instance.Load ("OnPlayback");

            Playback.spriteState = spriteState;
            Playback.image.sprite = ApplicationSpriteManager.Instance.Load ("Playback");

            //configures Stop Button sprites
            spriteState = new SpriteState();
            spriteState.disabledSprite = ApplicationSpriteManager.Instance.Load ("StopPushed");
            spriteState.highlightedSprite = ApplicationSpriteManager.Instance.Load ("StopPushed");
            spriteState.pressedSprite = ApplicationSpriteManager.Instance.Load ("StopPushed");

            Stop.spriteState = spriteState;
            Stop.image.sprite = ApplicationSpriteManager.Instance.Load ("StopNormal");

            //configures slider imagery
            sliderLeftRectTransform = SliderLeftImage.GetComponent<RectTransform> ();
            sliderRightRectTransform = SliderRightImage.GetComponent<RectTransform> ();

            // Set up the waveform display start and end markers
            SliderLeftImage.sprite = ApplicationSpriteManager.Instance.Load ("SliderHandleRight");
            SliderLeft.minValue = 0.0f;
            // The left slider runs from 0 to the recording length, and its value is the clip's
            // begin time.
            SliderLeft.maxValue = (float) MicrophoneController.Instance.MicrophoneModel.UserRecordingLength;
            SliderLeft.value = MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime;

            SliderRightImage.sprite = ApplicationSpriteManager.Instance.Load ("SliderHandleLeft");
            // The right slider works on negated values: it runs from minus the length up to 0, and
            // its value is minus the end time. For example, with a length of 10 and an end of 7,
            // the range is -10 to 0 and the value is -7.
            SliderRight.maxValue = 0.0f;
            SliderRight.minValue = -(float) MicrophoneController.Instance.MicrophoneModel.UserRecordingLength;
            SliderRight.value = -MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime;

            ResetButtonStates ();
        }

        public void OnSliderLeftChanged()
        {
            // The begin time is written to the model first, so the time label and the overlay show
            // the new start.
            MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime = SliderLeft.value;
            PlaybackTime.text = FormatPlaybackTime (MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime);
                ResizeBlueOverlay ();

            // The slider is also a left limit for the right slider
            if (SliderLeft.value > Mathf.Abs(SliderRight.value)) {
                // Keeps the end from falling before the start. For example, if the left slider
                // moves to 6 while the end is 4, the right slider is set to -6, making the end 6.
                SliderRight.value = -SliderLeft.value;
            }
        }

        public void OnSliderRightChanged()
        {
            // Mathf.Abs turns the negated slider value back into a positive end time.
            MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime = Mathf.Abs(SliderRight.value);
                ResizeBlueOverlay ();

            // The slider is also a right limit for the left slider
            if (Mathf.Abs(SliderRight.value) < SliderLeft.value) {
                // Mirrors the clamp above: if the end drops below the begin time, the left slider
                // is pulled back to the end time.
                SliderLeft.value = -SliderRight.value;
            }
        }

        void OnDestroy()
        {
            // Closing the dialog goes through the same path as pressing stop, so the controller
            // resumes listening.
            OnStop ();
        }

        void LateUpdate()
        {
            // The texture is only swapped in once the controller and its waveform drawer exist and
            // a texture has been produced.
            if (MicrophoneController.Instance && MicrophoneController.Instance.DrawWaveform && MicrophoneController.Instance.DrawWaveform.Texture) {
                WaveformDisplay.color = UnityEngine.Color.white;
                WaveformDisplay.texture = MicrophoneController.Instance.DrawWaveform.Texture;
            }

            if (MicrophoneController.Instance.playbackAudioSource.isPlaying) {
                // The audio source time counts from the start of the trimmed clip, so the begin
                // time is added to give the position in the full recording.
                PlaybackTime.text = FormatPlaybackTime (MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime + MicrophoneController.Instance.playbackAudioSource.time);
            }
        }

        string FormatPlaybackTime(float time) {
            int integerSeconds = Mathf.FloorToInt (time);
            // The fractional second is floored to hundredths, then scaled by 0.6 and floored
            // again, so the last field ranges from 0 to 59. For example, 3.5 seconds gives 50,
            // then 30, shown as "00 : 03 : 30".
            int centiseconds = Mathf.FloorToInt (Mathf.FloorToInt ((time % 1) * 100) * 0.6f);
            return "00 : " + integerSeconds.ToString ("00") + " : " + centiseconds.ToString ("00");
        }

        public void OnRecord()
        {  
            Record.image.color = pressedColor;
            Playback.image.color = disabledColor;
            Stop.image.color = activeColor;
            Stop.interactable = true;
            // ResetButtonStates is passed as the callback, so the buttons return to their idle
            // look when recording ends.
            MicrophoneController.Instance.RecordForSeconds (ResetButtonStates, false);   
        }

        public void OnPlayback()
        {
            Record.image.color = disabledColor;
            Playback.image.color = pressedColor;
            Stop.image.color = activeColor;
            Stop.interactable = true;
            // The same callback restores the buttons when playback finishes.
            MicrophoneController.Instance.PlaybackSound (ResetButtonStates);
        }

        public void OnStop()
        {
            Record.image.color = disabledColor;
            Playback.image.color = activeColor;
            Stop.image.color = activeColor;
            
            // The controller may be gone when this runs from OnDestroy, so it is checked before
            // resuming listening.
            if (MicrophoneController.Instance != null) {
                MicrophoneController.Instance.ResumeListening ();
            }

            ResetButtonStates ();
        }

        void ResizeBlueOverlay ()
        {
            // The overlay is centred halfway between the two handles in world space.
            BlueOverlay.position = (sliderRightRectTransform.position + sliderLeftRectTransform.position) * 0.5f;

            // Its width is the distance between the handles measured in the overlay's own local
            // space, so parent scaling does not distort it.
            BlueOverlay.sizeDelta = new Vector2 (this.BlueOverlay.InverseTransformPoint(sliderRightRectTransform.position).x - this.BlueOverlay.InverseTransformPoint(sliderLeftRectTransform.position).x, this.BlueOverlay.sizeDelta.y);

            // The waveform is redrawn after every slider move.
            MicrophoneController.Instance.DrawWaveform.DrawWaveformToTexture();
        }

        void ResetButtonStates()
        {
            if (Record != null) {
                Record.interactable = true;
                Record.image.color = activeColor; 
            }

            // Playback is enabled only when a recorded clip exists with more than one sample;
            // otherwise the button is disabled and faded.
            if (Playback != null && MicrophoneController.Instance.recordingAudioSource != null) {
                Playback.interactable = MicrophoneController.Instance.recordingAudioSource.clip != null && MicrophoneController.Instance.recordingAudioSource.clip.samples > 1;
                Playback.image.color = Playback.interactable ? activeColor : disabledColor;
            }
            
            if (Stop != null) {
                Stop.interactable = false;
                Stop.image.color = disabledColor;
            }
        }
        #endregion
    }
}
