/*
 * Drives the microphone in two ways: a timed recording into recordingAudioSource, and, at other
 * times, a looping one-second capture into volumeAudioSource that feeds the volume meter. A
 * recording or playback starts a coroutine that waits, runs the caller's callback and then calls
 * Stop(true). Stop(true) ends the microphone, cancels coroutines and restarts the volume capture.
 * Update copies the newest slice of whichever clip is active into MicrophoneModel and refreshes
 * the meter. The recorded clip can be trimmed by the model's begin and end times for playback,
 * serialized, or restored.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;
using Model.Project;
using System;
using System.Collections;
using System.Collections.Generic;
using Managers;

namespace UI
{
	public class MicrophoneController : MonoBehaviour
	{
		private const string BuiltInMicrophoneName = null; // null: the device's default microphone, whatever its name
        private static MicrophoneController instance;
        public bool IsRecording;
        public Text VolumeText;
        public Image Image;
        public AudioSource recordingAudioSource;
        /// <summary>
        /// Used for calculating microphone volume
        /// </summary>
        public AudioSource volumeAudioSource;
        /// <summary>
        /// Used for previewing recording
        /// </summary>
        public AudioSource playbackAudioSource;

        private float lastVolumeTime;

        public DrawWaveform DrawWaveform;

        public static MicrophoneController Instance
        {
            get
            {
                return instance;
            }
        }

        public void UpdateDisplayedVolume() 
        {
            // The fill divides by 10, so a volume of 10 or more fills the image completely.
            Image.fillAmount = MicrophoneModel.Volume/10f;
            VolumeText.text = MicrophoneModel.Volume.ToString("0");
        }

		public IMicrophoneModel MicrophoneModel { get; private set;}

        private bool RecordingDevicePresent()
		{
			return Microphone.devices.Length>0;
		}

        void Awake()
        {
            instance = this;
            MicrophoneModel = new MicrophoneModel();

            recordingAudioSource = this.gameObject.AddComponent<AudioSource>();
            volumeAudioSource = this.gameObject.AddComponent<AudioSource>();
            playbackAudioSource = this.gameObject.AddComponent<AudioSource>();
            DrawWaveform = this.gameObject.AddComponent<DrawWaveform>();

            DrawWaveform.AudioSource = recordingAudioSource;

            // Disabling the component when no microphone exists stops Update from running, so no
            // metering is attempted.
            enabled = RecordingDevicePresent();
            
        }
        public void Reset()
        {
            Stop(true);

            // A fresh model drops the trim times and the volume history.
            MicrophoneModel = new MicrophoneModel();

            // resetting raw audio clip
            recordingAudioSource.clip = CreateEmptyClip();
        }

        /// <summary>
        /// Record for the model's recording length with the given callback being executed at the end of the recording
        /// </summary>
        /// <param name="OnRecordingComplete">On callback complete.</param>
        public void RecordForSeconds(Action OnRecordingComplete, bool loop)
        {
            IsRecording = true;
            DrawWaveform.StartRecordingRendering();
            // The recorded clip stays on recordingAudioSource after the coroutine's Stop(true),
            // which only ends the microphone and restarts capture on the volume source.
            RecordForSeconds(Instance.MicrophoneModel.UserRecordingLength, OnRecordingComplete, loop, this.recordingAudioSource);
        }


        private void RecordForSeconds(int seconds, Action OnRecordingComplete, bool loop, AudioSource audioSource)
		{
			audioSource.loop = loop;
            // Without a device the clip is left as it was, but the callback is still scheduled
            // after the same delay.
            if (RecordingDevicePresent())
			    audioSource.clip = Microphone.Start (BuiltInMicrophoneName, loop, seconds, 28000);

			if (OnRecordingComplete != null) {
				StartCoroutine (WaitForSecondsAndCallbackAndStartVolume (seconds, OnRecordingComplete));
			}
        }
        public void PlaybackSound(Action OnPlaybackComplete)
        {
            playbackAudioSource.clip = GetUserRecordedClipCroppedForPlayback();
            playbackAudioSource.Play();
            // The wait rounds the clip length up to whole seconds, e.g. 2.3 s waits 3 s, before
            // the callback and Stop(true).
            StartCoroutine (WaitForSecondsAndCallbackAndStartVolume (Mathf.CeilToInt(playbackAudioSource.clip.length), OnPlaybackComplete));
        }

        private void Stop(bool resumeListening)
        {
            IsRecording = false;
            if (RecordingDevicePresent())
			    Microphone.End (BuiltInMicrophoneName);
            if (recordingAudioSource) recordingAudioSource.Stop ();
            if (playbackAudioSource) playbackAudioSource.Stop ();
            // Cancelling coroutines here means a pending recording or playback callback never
            // fires once Stop runs.
            StopAllCoroutines ();
            // Restarts a looping one-second capture with no callback, which feeds the volume meter
            // while nothing is being recorded.
            if (resumeListening)
                RecordForSeconds(1, null, true, volumeAudioSource);
        }

        /// <summary>
        /// Doesn't reset the clip
        /// </summary>
		public void ResumeListening()
		{
			Stop (true);
		}

		public void StopListening()
		{
			Stop (false);
		}

		public SerializedUserClip GetSerializedUserClip()
		{
			// Samples are interleaved, so the buffer holds samples times channels floats.
			float[] samples = new float[recordingAudioSource.clip.samples * recordingAudioSource.clip.channels];
			recordingAudioSource.clip.GetData (samples, 0);

			SerializedUserClip clip = new SerializedUserClip (
				samples,
				recordingAudioSource.clip.channels,
				recordingAudioSource.clip.frequency,
				MicrophoneModel.RecordedClipBeginTime,
				MicrophoneModel.RecordedClipEndTime
			);
			return clip;
		}

        public AudioClip GetUserRecordedClipCroppedForPlayback()
        {
            if (recordingAudioSource.clip != null)
            {
                float clipLengthTotal = recordingAudioSource.clip.length;
                int totalSamplesCount = recordingAudioSource.clip.samples;

                // This is the clip's frame rate, normally its frequency; e.g. 140000 frames over 5
                // s gives 28000.
                int samplesPerSecond = Mathf.RoundToInt(totalSamplesCount/clipLengthTotal);

                float userClipLength = MicrophoneModel.RecordedClipEndTime - MicrophoneModel.RecordedClipBeginTime;
                float userClipOffset = MicrophoneModel.RecordedClipBeginTime;
                Debug.Log("GetUserRecordedClipCroppedForPlayback: " + clipLengthTotal + " " + userClipLength);
                // Example: mono at 28000 Hz trimmed from 1 s to 3 s gives a 56000-sample buffer
                // read from frame 28000.
                float[] croppedSamples = new float[Mathf.RoundToInt(recordingAudioSource.clip.frequency 
                                                           * recordingAudioSource.clip.channels 
                                                           * userClipLength)];
                recordingAudioSource.clip.GetData(croppedSamples, Mathf.RoundToInt(samplesPerSecond * userClipOffset));



                // Dividing by channels turns the interleaved sample count back into frames per
                // channel.
                AudioClip clipCropped = AudioClip.Create (Consts.UserRecordedSoundName, 
                    croppedSamples.Length / recordingAudioSource.clip.channels, 
                    recordingAudioSource.clip.channels,
                    recordingAudioSource.clip.frequency, 
                    false);
                clipCropped.SetData(croppedSamples, 0);

                return clipCropped;
            }
            else
            {
                return null;
            }
        }
		public void SetUserRecordedClip(SerializedUserClip serializedUserClip)
		{
			// A null clip leaves the current recording and trim times unchanged.
			if (serializedUserClip != null) 
			{
				AudioClip clip = AudioClip.Create ("UserClip", serializedUserClip.Samples.Length, serializedUserClip.Channels, serializedUserClip.Frequency, false);
				clip.SetData (serializedUserClip.Samples, 0);

				MicrophoneModel.RecordedClipBeginTime = serializedUserClip.ClipBeginTime;
				MicrophoneModel.RecordedClipEndTime = serializedUserClip.ClipEndTime;

				recordingAudioSource.clip = clip;
			}
		}
		
        private AudioClip CreateEmptyClip() {
            // 3000 frames at 3000 Hz on one channel is one second of silent mono audio, so the
            // recording source still has a clip after Reset.
            AudioClip clip = AudioClip.Create(String.Empty, 3000, 1, 3000, false);
	        return clip;
        }

		/*
		 * A coroutine that waits specified time (in seconds), then executes the provided callback. 
		 * A new volume observation is started after on-timed callback execution finishes.
		 */ 
		private IEnumerator WaitForSecondsAndCallbackAndStartVolume(int seconds, Action onTimePassed) {
			yield return new WaitForSeconds (seconds);
            if (onTimePassed != null)
                onTimePassed();
            Stop(true);

        }

        private AudioClip ClipToUse() 
        {
            // While recording, the meter reads the recording clip; otherwise it reads the looping
            // volume-capture clip.
            return IsRecording ? recordingAudioSource.clip : volumeAudioSource.clip;
        }

		// Update is called once per frame
		void Update () 
		{
            // Metering runs only in Programming mode with no plugin movie playing, a clip present,
            // the microphone capturing, and at least VolumeIntervalInSeconds since the last
            // reading.
            if ((Managers.AppManager.Instance.ApplicationMode == ApplicationMode.Programming && !Managers.AppManager.Instance.PlayingMovieThroughPlugin())
                && ClipToUse () != null && Microphone.IsRecording (BuiltInMicrophoneName) && (lastVolumeTime + Consts.VolumeIntervalInSeconds) < Time.timeSinceLevelLoad) {
				lastVolumeTime = Time.timeSinceLevelLoad;
				//get the peak volume of last 100msec (1/10th of a second)
				float[] data = new float[Mathf.RoundToInt(ClipToUse().frequency * Consts.VolumeIntervalInSeconds)];
				// Reads the window ending at the microphone's current write position; e.g. 28000
				// Hz and a 0.1 s interval give 2800 samples, and a position of 1000 clamps the
				// start to 0.
				ClipToUse().GetData (data, Mathf.Max(0, Microphone.GetPosition (BuiltInMicrophoneName) - data.Length));
				MicrophoneModel.CalculateVolumeFromSamples (data);
                UpdateDisplayedVolume();
            }

           

        }
    }
}
