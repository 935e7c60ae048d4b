// Stand-in for the engine's textures, sprites and audio. Images decode and encode for real (StbImageSharp,
// StbImageWriteSharp); clips keep their samples. The microphone and the webcam are device stand-ins: one
// device each, giving silence and a grey picture (or, for the microphone, the samples of the WAV file named
// by the setting MICROPHONE_WAV).
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
	}

	/// <summary>Pixels kept bottom row first, as the engine keeps them.</summary>
	public class Texture2D : Texture
	{
		internal Color32[] pixels;

		public Texture2D (int width, int height) : this (width, height, TextureFormat.RGBA32, false) { }

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this (width, height, format, mipmap, false) { }

		/// <summary>
		/// The format, mipmap and linear arguments are ignored here, and pixels are always kept as
		/// Color32; Unity keeps the requested format and reports it through the texture's format.
		/// </summary>
		public Texture2D (int width, int height, TextureFormat format, bool mipmap, bool linear) { Resize (width, height); }

		void Resize (int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
		}

		public bool LoadImage (byte[] data)
		{
			try {
				ImageResult img = ImageResult.FromMemory (data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				Resize (img.Width, img.Height);
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++) {
						int i = ((height - 1 - y) * width + x) * 4;
						pixels[y * width + x] = new Color32 (img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
					}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public byte[] EncodeToJPG (int quality)
		{
			byte[] rgba = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) {
					Color32 c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = c.a;
				}
			using (var stream = new MemoryStream ()) {
				new ImageWriter ().WriteJpg (rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
				return stream.ToArray ();
			}
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
		/// or repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel (int x, int y) { return pixels[Mathf.Clamp (y, 0, height - 1) * width + Mathf.Clamp (x, 0, width - 1)]; }

		public Color[] GetPixels () { return GetPixels (0, 0, width, height); }

		public Color[] GetPixels (int x, int y, int blockWidth, int blockHeight) { return GetPixels (x, y, blockWidth, blockHeight, 0); }

		public Color[] GetPixels (int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			var result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = GetPixel ((x + i) << miplevel, (y + j) << miplevel);
			return result;
		}

		public void SetPixels (Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }

		public void SetPixels32 (Color32[] colors) { Array.Copy (colors, pixels, Math.Min (colors.Length, pixels.Length)); }

		public Color32[] GetPixels32 () { return (Color32[])pixels.Clone (); }

		public void SetPixel (int x, int y, Color c) { pixels[y * width + x] = c; }

		/// <summary>Reads the active render target; with no renderer here, that is the blank render texture.</summary>
		public void ReadPixels (Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
					pixels[(destY + y) * width + destX + x] = rt != null ? rt.background : new Color32 (0, 0, 0, 255);
		}

		/// <summary>
		/// Empty in this stub, since pixels are read straight from the array; Unity uploads the
		/// pixel changes to the graphics card here.
		/// </summary>
		public void Apply () { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		internal Color32 background = new Color32 (255, 255, 255, 255);

		public RenderTexture (int width, int height, int depth) { this.width = width; this.height = height; }

		public void DiscardContents () { }
		public void Release () { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}
	}

	public class AudioClip : Object
	{
		float[] data;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool GetData (float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length; i++) {
				int k = offsetSamples * channels + i;
				buffer[i] = data.Length == 0 ? 0 : data[k % data.Length];
			}
			return true;
		}

		public bool SetData (float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length && offsetSamples * channels + i < data.Length; i++) data[offsetSamples * channels + i] = buffer[i];
			return true;
		}

		/// <summary>Reads a 16-bit PCM WAV file.</summary>
		internal static AudioClip FromWav (byte[] wav)
		{
			int channels = BitConverter.ToInt16 (wav, 22), frequency = BitConverter.ToInt32 (wav, 24);
			int pos = 12;
			while (pos + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString (wav, pos, 4) != "data") pos += 8 + BitConverter.ToInt32 (wav, pos + 4);
			int bytes = Math.Min (BitConverter.ToInt32 (wav, pos + 4), wav.Length - pos - 8);
			float[] samples = new float[bytes / 2];
			for (int i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16 (wav, pos + 8 + i * 2) / 32768f;
			AudioClip clip = Create ("", samples.Length / channels, channels, frequency, false);
			clip.SetData (samples, 0);
			return clip;
		}
	}

	/// <summary>Plays nothing aloud: it keeps the clip and advances its time with the frames.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		float startedAt = -1;

		public bool isPlaying { get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); } }

		public float time { get { return isPlaying ? (Time.time - startedAt) % Math.Max (clip.length, 1e-6f) : 0; } }

		public void Play () { startedAt = Time.time; }

		public void Stop () { startedAt = -1; }

		/// <summary>Plays the clip on a new object's source, as the engine does.</summary>
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position)
		{
			var source = new GameObject ("One shot audio").AddComponent<AudioSource> ();
			source.transform.position = position;
			source.clip = clip;
			source.Play ();
		}
	}

	public static class Microphone
	{
		static float startedAt = -1;
		static AudioClip recording;
		static bool looping;

		public static string[] devices { get { return new[] { "Microphone" }; } }

		/// <summary>Starts the device named, or the default one for null; a name the machine doesn't have starts nothing.</summary>
		public static AudioClip Start (string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (deviceName != null && !devices.Contains (deviceName)) {
				Debug.LogError ("Microphone: no device named " + deviceName);
				return null;
			}
			recording = AudioClip.Create ("Microphone", lengthSec * frequency, 1, frequency, false);
			string wav = Environment.GetEnvironmentVariable ("MICROPHONE_WAV");
			if (!string.IsNullOrEmpty (wav) && File.Exists (wav)) {
				AudioClip source = AudioClip.FromWav (File.ReadAllBytes (wav));
				float[] s = new float[source.samples * source.channels];
				source.GetData (s, 0);
				recording.SetData (s.Take (recording.samples).ToArray (), 0);
			}
			startedAt = Time.time;
			looping = loop;
			return recording;
		}

		/// <summary>Stops the device: a recording keeps what was heard until now, and silence after it.</summary>
		public static void End (string deviceName)
		{
			int heard = GetPosition (deviceName);
			if (recording != null && !looping) recording.SetData (new float[(recording.samples - heard) * recording.channels], heard);
			startedAt = -1;
		}

		public static bool IsRecording (string deviceName) { return startedAt >= 0 && (looping || GetPosition (deviceName) < recording.samples); }

		public static int GetPosition (string deviceName)
		{
			if (startedAt < 0 || recording == null) return 0;
			int pos = (int)((Time.time - startedAt) * recording.frequency);
			return looping ? pos % recording.samples : Math.Min (pos, recording.samples);
		}
	}

	public struct WebCamDevice
	{
		public string name { get; set; }
		public bool isFrontFacing { get; set; }
	}

	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera" } }; } }

		public WebCamTexture (string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			width = requestedWidth;
			height = requestedHeight;
		}

		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }

		public void Stop () { isPlaying = false; }

		public Color32[] GetPixels32 () { return Enumerable.Repeat (new Color32 (128, 128, 128, 255), width * height).ToArray (); }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}
}
