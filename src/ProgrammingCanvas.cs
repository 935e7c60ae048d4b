/*
 * Holds the programming canvas's Canvas, scaler, group, content and ghost containers behind a
 * static Instance that is set on Start. ColliderInfo tags a 2D collider with its type and its
 * owning instruction view, for use by trigger handlers.
 */
using UnityEngine;
using UnityEngine.UI;

using Managers;
using Views;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ColliderInfo : MonoBehaviour
{
	public ColliderType ColliderType;
	public Collider2D Collider2D;
	public InstructionBlockView InstructionBlockView;
}

public class ProgrammingCanvas : MonoBehaviour
{
	public static ProgrammingCanvas Instance;

	public Canvas Canvas;
	public CanvasScaler CanvasScaler;
	public CanvasGroup CanvasGroup;

	public GameObject Content;
	public GameObject GhostContainer;

	public RectTransform canvasRectTransform;
	
	public float CanvasScaleFactor
	{
		get { return canvasRectTransform.lossyScale.x; }
	}
	
	void Start()
	{
		Init();
	}

	public void Init()
	{
		Instance = this;
	}
}
