/*
 * Returns the screen position of the first touch, otherwise the mouse position. If there is
 * neither touch nor mouse, it returns Vector3.zero.
 */
using UnityEngine;

namespace Utils
{
  public static class PositionHelper
  {
    public static Vector3 GetTouchPosition()
    {
      Vector3 position = Vector3.zero;
      if (Input.touchCount > 0)
      {
        position = Input.GetTouch(0).position;
      }
      else if(Input.mousePresent)
      {
        position = Input.mousePosition;
      }
      return position;
    }
  }
}
