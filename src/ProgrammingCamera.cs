/*
 * Switches the programming canvas between direct rendering and rendering through an off-screen
 * texture that the capture tool's live preview also shows. Start records the static instance and
 * the camera. RenderProgrammingCanvasThroughRenderTexture then either points the camera, the raw
 * image and the preview at one shared texture, or releases that texture and returns the canvas to
 * the main camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class ProgrammingCamera : MonoBehaviour
{
	private static ProgrammingCamera instance;

	private RenderTexture programmingRenderTexture;
	public RenderTexture ProgrammingRenderTexture {
		get {
			// The texture is created on first read at the current screen size. Because disabling
			// clears it, the next enable allocates a fresh one.
			if (programmingRenderTexture == null) {
				programmingRenderTexture = new RenderTexture (Screen.width, Screen.height, 0);
			}
			
			return programmingRenderTexture;
		}

		private set {
			programmingRenderTexture = value;
		}

	}
	public RawImage ProgrammingRawImage;
	private Camera programmingCamera;

	public static ProgrammingCamera Instance
	{
		get { return instance; }
	}
		
	void Start() {
		instance = this;
		programmingCamera = GetComponent<Camera> ();
	}

	public void RenderProgrammingCanvasThroughRenderTexture(bool enabled) {
		// This is Unity's destroyed-object check, so a call that arrives after this component is
		// destroyed does nothing.
		if (this) {
			if (enabled) {
				programmingCamera.targetTexture = ProgrammingRenderTexture;
				ProgrammingRawImage.texture = ProgrammingRenderTexture;
				CaptureToolPane.Instance.LivePreviewRawImage.color = Color.white;
				// The preview shows only a band of the texture, from 0.15625 to 0.921875 of its
				// height.
				CaptureToolPane.Instance.LivePreviewRawImage.uvRect = new Rect (0, 0.15625f, 1, 0.765625f);
				CaptureToolPane.Instance.LivePreviewRawImage.texture = ProgrammingRenderTexture;
				// The aspect ratio uses the same 0.765625 height fraction as the uvRect, so the
				// cropped band keeps its proportions. For example, a 2048×1536 texture gives 2048
				// / 1176 ≈ 1.74. The int width is divided by a float, so this is float division.
				CaptureToolPane.Instance.LivePreviewRawImage.GetComponent<AspectRatioFitter> ().aspectRatio = ProgrammingRenderTexture.width / (ProgrammingRenderTexture.height * 0.765625f);
				ProgrammingCanvas.Instance.Canvas.worldCamera = GetComponent<Camera> ();
			} else {
				if (ProgrammingRenderTexture != null) {
					programmingCamera.targetTexture = null;
					ProgrammingRenderTexture.DiscardContents ();
					ProgrammingRenderTexture.Release ();
					Destroy (ProgrammingRenderTexture);
					// Clearing the backing field makes the getter allocate a new texture next
					// time.
					ProgrammingRenderTexture = null;
					ProgrammingRawImage.texture = null;
				}
			
				CaptureToolPane.Instance.LivePreviewRawImage.color = Consts.CaptureToolLivePreviewBackgroundColor;
				CaptureToolPane.Instance.LivePreviewRawImage.uvRect = new Rect (0, 0, 1, 1);
			
				if (ProgrammingCanvas.Instance.Canvas) {
					ProgrammingCanvas.Instance.Canvas.worldCamera = Camera.main;
				}
			}
		
			// The preview, the raw image and the camera are switched together, whichever branch
			// ran.
			CaptureToolPane.Instance.LivePreviewRawImage.enabled = enabled;
			ProgrammingRawImage.enabled = enabled;
			programmingCamera.enabled = enabled;
		}
	}
}
