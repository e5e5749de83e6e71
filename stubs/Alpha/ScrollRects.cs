// Stand-in for the maker's scroll views: a paged horizontal snap view and a recycling cell list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    /// <summary>Told by an <see cref="APHorizontalScrollRectSnap"/> below it when its page changes.</summary>
    public interface IScrollRectSnap
    {
        void OnChangeItem(int itemIndex, RectTransform item);
    }

    /// <summary>A paged view whose pages are its transform's direct children; only the current one is active.</summary>
    public class APHorizontalScrollRectSnap : MonoBehaviour
    {
        /// <summary>The current page's index.</summary>
        public int CurrentIndex { get; private set; }

        public int ItemCount => transform.childCount;

        private void Awake() => ShowPage();

        /// <summary>Goes to that page (clamped) and tells the IScrollRectSnap on the parents.</summary>
        public void Move(int index)
        {
            CurrentIndex = Mathf.Clamp(index, 0, Mathf.Max(0, ItemCount - 1));
            ShowPage();
            RectTransform page = ItemCount > 0 ? transform.GetChild(CurrentIndex) as RectTransform : null;
            GetComponentInParent<IScrollRectSnap>()?.OnChangeItem(CurrentIndex, page);
        }

        public void Prev(bool immediately) => Move(CurrentIndex - 1);

        public void Next(bool immediately) => Move(CurrentIndex + 1);

        private void ShowPage()
        {
            for (int i = 0; i < ItemCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == CurrentIndex);
            }
        }
    }

    /// <summary>A list that shows up to <see cref="ViewCells"/> cells, made and released through its events.</summary>
    public class OptimizedScrollRect : MonoBehaviour
    {
        /// <summary>How many cells its view holds.</summary>
        public const int ViewCells = 20;

        public int totalCount;

        private List<Transform> cells = new List<Transform>();

        public event Action<Transform> OnRelease;

        public event Func<RectTransform> OnInstantiate;

        public event Action<Transform, int> OnUpdateItemInfo;

        /// <summary>Releases the cells, then makes one per index from start while they fit and index &lt; totalCount.</summary>
        public void RefillCells(int start = 0)
        {
            ClearCells();
            for (int i = Mathf.Max(0, start); i < totalCount && cells.Count < ViewCells; i++)
            {
                RectTransform cell = OnInstantiate?.Invoke();
                if (cell == null)
                {
                    break;
                }
                cell.SetParent(transform, false);
                cells.Add(cell);
                OnUpdateItemInfo?.Invoke(cell, i);
            }
        }

        /// <summary>Hands every cell to OnRelease.</summary>
        public void ClearCells()
        {
            List<Transform> old = cells;
            cells = new List<Transform>();
            foreach (Transform cell in old)
            {
                OnRelease?.Invoke(cell);
            }
        }
    }
}
