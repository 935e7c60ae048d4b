/*
 * Extends the picture palette into a sound picker: each tile has a select button and a play/stop
 * button, and one extra tile stands for the user's own recording. Opening the panel draws the
 * recording's waveform into that tile. Selecting, hiding or reopening stops playback and resets
 * the play icons. Playback goes through the app's audio manager, and the source is kept in the
 * static PlayingSource on DisplayBackgroundPictureView, so one source is tracked at a time across
 * all tiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace UI
{
	public class AudioPreviewAdornerPanel : PictureAdornerPanel
	{
		DisplayBackgroundPictureView userPreview;
		public override void Init(List<Sprite> sortedSprites, bool destroyPlaybackButton = true)
		{
			// Passes false so the base keeps the playback buttons this panel needs.
			base.Init(sortedSprites, false);
			foreach(DisplayBackgroundPictureView audioPictureView in views)
			{
				string spriteName = audioPictureView.name;
				DisplayBackgroundPictureView viewToSet = audioPictureView;
				// Replaces the base listeners so clicks go through this class's override. Each
				// tile's name and view are copied into locals, so every closure captures its own
				// tile.
				audioPictureView.InteractionButton.onClick.RemoveAllListeners();
				audioPictureView.InteractionButton.onClick.AddListener(() => 
					{
						OnButtonClicked(spriteName, viewToSet);
					});
				audioPictureView.PlaybackContentButton.onClick.AddListener(() => 
					{
						OnPlaybackButtonClicked(spriteName, viewToSet);
					});
			}
			
			//add the audio preview item to the list
			Vector2 originalContentDelta = Content.sizeDelta;

			// The extra tile is named after the recorded-sound constant. That name is also passed
			// to PlaySound and compared with the playing clip's name.
			string spriteNameSoundEmpty = Consts.UserRecordedSoundName;

			RectTransform picture = Instantiate(DisplayPicture);
			picture.SetParent(Content);
			picture.localPosition = Vector3.zero;
			picture.localScale = Vector3.one;

			// Widens the content area by one tile width so the scroll view fits the added tile.
			originalContentDelta.x += picture.sizeDelta.x;
			
			DisplayBackgroundPictureView backgroundView = picture.GetComponent<DisplayBackgroundPictureView>();

			backgroundView.name = spriteNameSoundEmpty;

			// set empty image here so that height is set correctly
			backgroundView.DisplayBackgroundImage.sprite = null;
			backgroundView.ImageText.text = spriteNameSoundEmpty;
			Button button = picture.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => 
			{
				OnButtonClicked(spriteNameSoundEmpty, backgroundView);
			});
			
			backgroundView.PlaybackContentButton.onClick.AddListener(() => 
			{
				OnPlaybackButtonClicked(spriteNameSoundEmpty, backgroundView);
			});

			this.userPreview = backgroundView;
			views.Add(backgroundView);
			Content.sizeDelta = originalContentDelta;
		}

		public override void ShowPanel(Views.ParameterBlockView parameterView)
		{
			base.ShowPanel(parameterView);
			// Reset runs after the base show, so every tile opens on the play icon with nothing
			// playing.
			Reset();			

			//make the waveform and put it in the sprite slot
			AudioClip cachedUserRecordedClip = MicrophoneController.Instance.GetUserRecordedClipCroppedForPlayback();
			// The waveform thumbnail is a fixed 160 by 100 texture.
			int textureWidth =  160;
			int textureHeight = 100;

			Texture2D outputTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false, true);
			outputTexture.filterMode = FilterMode.Point;

			// The buffer holds frequency times length samples, rounded; for example, 44100 Hz for
			// 2 s gives 88200.
			float[] dataSamples = new float[Mathf.RoundToInt(cachedUserRecordedClip.frequency * cachedUserRecordedClip.length)];
			cachedUserRecordedClip.GetData(dataSamples,0);
			DrawWaveform.DrawToTexture(dataSamples, outputTexture, 0, cachedUserRecordedClip.length, cachedUserRecordedClip.length, Color.white, Consts.BlueColor);

			// The sprite pivot is the bottom-left corner, and the mirror image shows the same
			// waveform.
			userPreview.DisplayBackgroundImage.sprite = Sprite.Create(outputTexture, new Rect(0f,0f, outputTexture.width, outputTexture.height), Vector2.zero);
			userPreview.Mirror.sprite = userPreview.DisplayBackgroundImage.sprite;
			
		}

		private void StopSoundPlayback()
		{
			if(DisplayBackgroundPictureView.PlayingSource)
			{
				DisplayBackgroundPictureView.PlayingSource.Stop();
				// Stops and clears the shared source without destroying its GameObject.
				DisplayBackgroundPictureView.PlayingSource = null;
			}
		}

		private void Reset()
		{
			//hide the stop buttons first because when going back into the play bar, the play button should show first
			foreach(DisplayBackgroundPictureView audioPictureView in views)
			{
				audioPictureView.PlaybackContentButtonImage.sprite = audioPictureView.PlaybackButton;
			}

			StopSoundPlayback();
		}

		public override void HidePanel()
		{
			Reset();
			base.HidePanel();
		}
		
		public override void OnButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView)
		{
			base.OnButtonClicked (spriteName, displayBackgroundPictureView);
			// Selecting a tile stops any playback.
			StopSoundPlayback();
			//hide all playback buttons
			foreach(DisplayBackgroundPictureView audioPictureView in views)
			{
				// Only the selected tile keeps its playback button visible.
				audioPictureView.PlaybackContentButton.gameObject.SetActive((audioPictureView == displayBackgroundPictureView));
			}
		}
		
		public void OnPlaybackButtonClicked(string spriteName, DisplayBackgroundPictureView displayBackgroundPictureView)
		{
			//the audio thats playing, is currently us, so we should stop it
			if (DisplayBackgroundPictureView.PlayingSource != null && DisplayBackgroundPictureView.PlayingSource.clip.name == spriteName)
			{
				// Tapping play on the tile whose clip is playing acts as stop, and also destroys
				// the source's GameObject.
				DisplayBackgroundPictureView.PlayingSource.Stop();
				Destroy(DisplayBackgroundPictureView.PlayingSource.gameObject);
				DisplayBackgroundPictureView.PlayingSource = null;
			}
			//start a new playback of this sound
			else
			{
				// PlaySound may return null; then no monitor runs and the icon stays on play.
				DisplayBackgroundPictureView.PlayingSource = Managers.AppManager.Instance.AudioManager.PlaySound(spriteName);
				if(DisplayBackgroundPictureView.PlayingSource != null)
				{
					StartCoroutine(MonitorPlaybackOfSource(DisplayBackgroundPictureView.PlayingSource, displayBackgroundPictureView));
				}
			}
		}

		private IEnumerator MonitorPlaybackOfSource(AudioSource AudioSource, DisplayBackgroundPictureView view)
		{
			// Shows the stop icon while the source plays. The icon goes back to play once the
			// source stops or is destroyed, since Unity's null check also catches a destroyed
			// source.
			view.PlaybackContentButtonImage.sprite = view.StopButton;
			while(AudioSource && AudioSource.isPlaying)
			{
				yield return null;
			}
			view.PlaybackContentButtonImage.sprite = view.PlaybackButton;
		}
	}
}
