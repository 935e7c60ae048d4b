/*
 * Base class for UI panels. Awake runs the subclass hook InitializeFromAwake and caches the
 * RectTransform, and helper methods hit-test screen points against it and instantiate prefabs as
 * children.
 */
using UnityEngine;

namespace UI
{
    public abstract class BaseUIElement : MonoBehaviour
    {
        protected RectTransform RectTransform;

        protected virtual void Awake()
        {
            // The hook runs before RectTransform is assigned, so overrides cannot use that field.
            InitializeFromAwake();
            RectTransform = transform as RectTransform;
        }

        public bool ContainsPoint(Vector2 screenPoint)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, screenPoint, Camera.main);
        }

        public bool AbovePoint(Vector2 screenPoint)
        {
            // Also returns true for any point below the bottom edge of the screen (negative y),
            // even outside the rectangle.
            return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, screenPoint, Camera.main) || screenPoint.y < 0;
        }

        public abstract void InitializeFromAwake();

        protected GameObject InitializeElement(GameObject panel)
        {
            var element = Instantiate(panel);
            // Passing false keeps the prefab's local position and scale instead of keeping its
            // world placement.
            element.transform.SetParent(transform, false);
            return element;
        }

        protected GameObject InitializeElement(GameObject panel, Transform parentTransform)
        {
            var element = Instantiate(panel);
            element.transform.SetParent(parentTransform, false);
            return element;
        }
    }
}
