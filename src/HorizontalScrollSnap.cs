/*
 * The store's snapping list. It sits on the ScrollRect; the items are the active children of the
 * ScrollRect's content, which RefreshItemList lays out left to right itemSpacing apart (in order of
 * the children). The current index is the item whose centre is nearest the viewport's centre.
 * SetToTargetPos moves the content so that item is centred, and OnValueChange is raised with the new
 * index whenever the current index changes, whether by SetToTargetPos or by the content being
 * scrolled (checked each LateUpdate).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class HorizontalScrollSnap : MonoBehaviour
{
    [Header("Layout")]
    [SerializeField]
    private float itemSpacing = 300.0f;

    public event Action<int> OnValueChange;

    private ScrollRect scrollRect;
    private readonly List<RectTransform> items = new List<RectTransform>();
    private int lastIndex = -1;

    private ScrollRect Scroll
    {
        get
        {
            if (scrollRect == null)
            {
                scrollRect = GetComponent<ScrollRect>();
            }

            return scrollRect;
        }
    }

    // The area the items are centred in: the viewport, or the scroll rect itself when it has none
    private RectTransform Viewport
    {
        get { return Scroll.viewport != null ? Scroll.viewport : (RectTransform)Scroll.transform; }
    }

    private void LateUpdate()
    {
        if (items.Count == 0)
        {
            return;
        }

        int index = GetCurrentIndex();

        if (index != lastIndex)
        {
            lastIndex = index;
            RaiseValueChange(index);
        }
    }

    public void RefreshItemList()
    {
        items.Clear();

        RectTransform content = Scroll.content;

        if (content == null)
        {
            return;
        }

        for (int i = 0; i < content.childCount; i++)
        {
            RectTransform item = content.GetChild(i) as RectTransform;

            if (item == null || !item.gameObject.activeSelf)
            {
                continue;
            }

            Vector2 pos = item.anchoredPosition;
            pos.x = items.Count * itemSpacing;
            item.anchoredPosition = pos;

            items.Add(item);
        }

        lastIndex = items.Count > 0 ? GetCurrentIndex() : -1;
    }

    public void SetToTargetPos(int _index)
    {
        RectTransform content = Scroll.content;

        if (items.Count == 0 || content == null)
        {
            return;
        }

        int index = Mathf.Clamp(_index, 0, items.Count - 1);

        Scroll.StopMovement();

        Vector2 pos = content.anchoredPosition;
        pos.x -= OffsetFromCentre(items[index]);
        content.anchoredPosition = pos;

        if (index != lastIndex)
        {
            lastIndex = index;
            RaiseValueChange(index);
        }
    }

    public int GetCurrentIndex()
    {
        int nearest = 0;
        float nearestDistance = float.MaxValue;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
            {
                continue;
            }

            float distance = Mathf.Abs(OffsetFromCentre(items[i]));

            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }

        return nearest;
    }

    // How far the item's centre is right of the viewport's centre, in the content's parent space
    // (the space the content's anchoredPosition moves in)
    private float OffsetFromCentre(RectTransform _item)
    {
        Transform space = Scroll.content.parent;
        RectTransform viewport = Viewport;

        Vector3 itemCentre = _item.TransformPoint(_item.rect.center);
        Vector3 viewportCentre = viewport.TransformPoint(viewport.rect.center);

        if (space != null)
        {
            itemCentre = space.InverseTransformPoint(itemCentre);
            viewportCentre = space.InverseTransformPoint(viewportCentre);
        }

        return itemCentre.x - viewportCentre.x;
    }

    private void RaiseValueChange(int _index)
    {
        if (OnValueChange != null)
        {
            OnValueChange(_index);
        }
    }
}
