/*
 * A manager that builds comment blocks from a prefab. Each block is initialized, given the bubble
 * sprites and sized to its background.
 */
using Managers;
using UnityEngine;
using Views;

namespace Views
{
  public class CommentBlockViewFactory : Managers.Manager
  {
    public GameObject CommentBlockViewPrefab;

    public CommentBlockViewFactory()
    {
    }

    public override void Initialize()
    {
    }

    public CommentBlockView CreateCommentBlockView()
    {
      var blockObj = UnityEngine.Object.Instantiate(CommentBlockViewPrefab) as GameObject;
      blockObj.name = "CommentBV";
      var commentView = blockObj.GetComponent<CommentBlockView>();
      // Initialize must come first, because it sets the RectTransform that SetBackgroundSize
      // needs.
      commentView.Initialize();
      commentView.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load("BubbleComment");
      commentView.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load("BubbleCommentLiftup");
      // The plain sprite is shown first; SetLiftup swaps to the lift-up sprite later.
      commentView.CurrentBackgroundSprite = commentView.BackgroundImageSprite;
      commentView.SetBackgroundSize();
      return commentView;
    }
  }
}
