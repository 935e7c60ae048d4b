/*
 * Renders the microphone recording into a texture as bars mirrored about the middle row. Awake
 * creates the texture and draws a flat waveform from all-zero samples. StartRecordingRendering
 * starts a coroutine that redraws from the AudioSource clip every 0.15 seconds while
 * MicrophoneController reports recording. Bars between the model's clip begin and end times get
 * the waveform color, and the rest get WaveformOutsideColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof(GUITexture) )]
[RequireComponent( typeof(AudioSource) )]
public class DrawWaveform : MonoBehaviour
{
 
    public Texture2D Texture;

    public AudioSource AudioSource;

    private const int barSpaceInPixels = 1;
    private const int barWidthInPixels = 2;
    public const int textureWidthInPixels = 350;
    public const int textureHeightInPixels = 154;
    private const float waveformUpdateInterval = 0.15f; // Update the waveform every interval [in seconds]
    private const int barMinimumHeightAroundMiddleInPixels = 1;
    private const int barVerticalSpaceFromTextureEdgeInPixels = 2;

    /// <summary>
    /// A background-filled pixel buffer, used once in Awake to clear the new texture.
    /// </summary>
    Color[] blank;

    void Awake()
    {
        // The texture has no mipmaps; with point filtering set below, bar edges stay hard when it
        // is scaled.
        Texture = new Texture2D(textureWidthInPixels, textureHeightInPixels, TextureFormat.RGBA32, false, true);

        blank = new Color[textureWidthInPixels * textureHeightInPixels];
        for (int i = 0; i < blank.Length; i++)
        {
            blank[i] = UI.Consts.WaveformBackgroundColor;
        }

        Texture.filterMode = FilterMode.Point;
        Texture.SetPixels(blank);
        Texture.Apply();
        // Every pixel is then repainted with Color.clear, so the texture shows just the
        // minimum-height bars along the middle.
        DrawToTexture(
new float[Mathf.RoundToInt(textureWidthInPixels * 1)], 
            Texture, 
            UI.MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime,
            UI.MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime,
            UI.MicrophoneController.Instance.MicrophoneModel.UserRecordingLength,
            Color.clear, UI.Consts.BlueColor
            );
    }

    public void StartRecordingRendering()
    {
        StartCoroutine(UpdateWaveForm());
    }

    IEnumerator UpdateWaveForm()
    {
        // Each pass waits first, so the first redraw comes 0.15 s after the call. IsRecording is
        // checked only between redraws.
        while(UI.MicrophoneController.Instance.IsRecording)
        {
            yield return new WaitForSeconds(waveformUpdateInterval);
            DrawWaveformToTexture();
        }
    }

    #region Public segmentation methods

    // Divide the clip into bars and build the waveform
    public void DrawWaveformToTexture()
    {
        if(AudioSource && AudioSource.clip)
        {
            // The buffer is sized as the clip's frequency times its length, so the whole clip is
            // redrawn every time.
            var samples = new float[Mathf.RoundToInt(GetComponent<AudioSource>().clip.frequency * GetComponent<AudioSource>().clip.length)];
            AudioSource.clip.GetData(samples, 0);
            DrawToTexture(samples, Texture, UI.MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime,
            UI.MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime, UI.MicrophoneController.Instance.MicrophoneModel.UserRecordingLength,
            Color.clear, UI.Consts.BlueColor);
        }
    }


    #endregion Public segmentation methods

    #region Private rendering methods


    // Build a waveform with the right amount of lines in the right positions with the chosen color and in the given texture
    public static void DrawToTexture(float[] recordedSamples, Texture2D texture, float clipBeginTime, float clipEndTime, float clipLength, Color background, Color waveFormColor)
    {
        int textureWidth = texture.width;
        int textureHeight = texture.height;
        
        // Each bar takes 2 pixels plus a 1-pixel gap, so the 350-pixel texture holds 116 bars
        // covering 348 columns.
        float[] barsAudioData = new float[textureWidth/3];
        
        // For 88200 samples this is 760. The bar index only advances once the count exceeds it, so
        // each bar actually takes 761 samples.
        int samplesPerBar = recordedSamples.Length / barsAudioData.Length;  // how many samples in each bar

        int currentBarIndex = 0;

        int currentSampleInBarCount = 0; // since bar formation in memory based on number of samples prior diving them to bar forms

        // Go over all the sapmles in the recording and for each sample take the highest amplitude and save it as a strip
        for (int i = 0; i < recordedSamples.Length; i++)
        {
            // A bar keeps the largest absolute sample it covers, so its height shows the peak, not
            // the average.
            barsAudioData[currentBarIndex] = Mathf.Max(barsAudioData[currentBarIndex], Mathf.Abs(recordedSamples[i]));

            currentSampleInBarCount++;

            if (currentSampleInBarCount > samplesPerBar)
            {
                currentSampleInBarCount = 0;
                currentBarIndex++;
            }
        }

        // Clip times become pixel columns across the full width. With length 5, begin 1 and end 4
        // on 350 pixels, the limits are 70 and 280, and only columns 71 to 279 get the waveform
        // color.
        int firstNonActiveBarInPixels = Mathf.RoundToInt(clipBeginTime/clipLength * textureWidth);
        int lastNonActiveBarInPixels = Mathf.RoundToInt(clipEndTime / clipLength * textureWidth);

        Color[] newTextureData = new Color[textureWidth * textureHeight];

        // initialize all pixels to be the background color
        for (int i = 0; i < newTextureData.Length; i++)
        {
            newTextureData[i] = background;
        }


        for (int barIndex = 0; barIndex < barsAudioData.Length; barIndex++)
        {
            for (int barWithinspace = 0; barWithinspace < barWidthInPixels; barWithinspace++)
            {
                int strip = barIndex * (barWidthInPixels + barSpaceInPixels) + barWithinspace;

                // DRAW BAR IN TEXTURE
                //
                // Mid-value in the strip - between the up and the down bar
                int midY = (int)(textureHeight / 2.0f);

                // UPPER PART

                // calculate the height of the upper stripe in pixles. each sample maps between the 
                // maximum in pixels (max - barVerticalSpaceFromTextureEdgeInPixels) and mid in pixels
                int uptopY = Mathf.Max( midY + barMinimumHeightAroundMiddleInPixels,  // Minimum value (mid + barMinimumHeightAroundMiddleInPixels)
                    (int)(( textureHeight - barVerticalSpaceFromTextureEdgeInPixels) * ( barsAudioData[barIndex] + 1.0f) / 2 )); // placed in the sample

                // With height 154, midY is 77 and the scale is 152. A peak of 0.5 makes uptopY
                // 114, a peak of 1 makes it 152, and a peak of 0 is lifted to the minimum of 78.
                // Rows are painted from 77 up to one below uptopY.
                if (uptopY > midY)
                {
                    for (int y = midY; y < uptopY; y++)
                    {
                        newTextureData[strip + (y * textureWidth)] = (strip > firstNonActiveBarInPixels) && (strip < lastNonActiveBarInPixels) ? waveFormColor : UI.Consts.WaveformOutsideColor;
                    }
                }

                // LOWER PART

                // calculate the height of the upper stripe in pixles. each sample maps between the 
                // mid in pixels and the minimum in pixels (barVerticalSpaceFromTextureEdgeInPixels)
                int downtopY = Mathf.Min(midY - barMinimumHeightAroundMiddleInPixels, // Maximum value (mid - barMinimumHeightAroundMiddleInPixels)
                    (int)((textureHeight - barVerticalSpaceFromTextureEdgeInPixels) * ( (-barsAudioData[barIndex]) + 1.0f) / 2)); // placed in the sample

                // The lower half mirrors the upper: a peak of 0.5 gives downtopY 38 and a silent
                // bar gives 76. Rows are painted from 77 down to one above downtopY, so both
                // halves paint the middle row.
                if (downtopY < midY)
                {
                    for (int y = midY; y > downtopY; y--)
                    {
                        newTextureData[strip + (y * textureWidth)] = (strip > firstNonActiveBarInPixels) && (strip < lastNonActiveBarInPixels) ? waveFormColor : UI.Consts.WaveformOutsideColor;
                    }
                }
            }
        }

        // Apply uploads the new pixels so the texture shows the redrawn waveform.
        texture.SetPixels(newTextureData);
        texture.Apply();
    }
    #endregion Private methods
}
