/*
 * Moves a UI RectTransform with pointer drags. Each OnDrag event tweens the target's local
 * position by the drag delta over 0.02 seconds. When no target is set, it falls back to this
 * object's own RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace uTools
{
    [AddComponentMenu("uTools/Internal/Drag Object(uTools)")]
    public class uDragObject : MonoBehaviour, IDragHandler
    {
        //保存游戏对象的引用
        public RectTransform target;

        RectTransform cacheTarget
        {
            get {
                if (target == null)
                    target = GetComponent<RectTransform>();
                return target;
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }

        // 每次对象拖拽的时候都会去调用
        public void OnDrag(PointerEventData eventData)
        {
            Vector3 beginPos = cacheTarget.localPosition;
            // Only the x and y of the delta are applied, and z stays as it was.
            Vector3 endPos = beginPos + new Vector3(eventData.delta.x, eventData.delta.y, 0);

            uTweenPosition.Begin(cacheTarget.gameObject, beginPos, endPos, 0.02f);
        }
    }

}
