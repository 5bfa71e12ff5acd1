using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CircularScrollView
{
    /// <summary>
    /// List view behind every UI list. Cells are clones of m_CellGameObject under the ScrollRect's
    /// content, named "cell1", "cell2"...; indices given to the callbacks and SelectIndex are 1-based
    /// (below 1: nothing selected). Every item has its own cell (no culling), and a cell is kept for
    /// its index across ShowList calls.
    /// </summary>
    public class UICircularScrollView : MonoBehaviour
    {
        public e_Direction m_Direction = e_Direction.Vertical;
        /// <summary>
        /// Cells per line across the scroll direction.
        /// </summary>
        public int m_Row = 1;
        public float m_Spacing = 0f;
        public GameObject m_CellGameObject;

        public int SelectIndex { get; set; }

        private Action<GameObject, int> m_RefreshFunc;
        private Action<GameObject, int> m_ClickFunc;
        private bool m_ClickRefresh = true;
        private bool m_Inited = false;
        private int m_Count = 0;
        private ScrollRect m_ScrollRect;
        private Transform m_Content;
        private List<GameObject> m_CellList = new List<GameObject>();

        public void Init(Action<GameObject, int> refresh, Action<GameObject, int> click = null)
        {
            m_RefreshFunc = refresh;
            m_ClickFunc = click;
            InitView();
        }

        /// <summary>
        /// Finds the scroll rect, its content and the cell template, once. Lists are set up from the
        /// owner's Awake, which may run before this component's own.
        /// </summary>
        private void InitView()
        {
            if (m_Inited)
            {
                return;
            }
            m_Inited = true;
            m_ScrollRect = GetComponent<ScrollRect>();
            if (m_ScrollRect != null && m_ScrollRect.content != null)
            {
                m_Content = m_ScrollRect.content;
            }
            else
            {
                GameObject content = new GameObject("content", typeof(RectTransform));
                content.transform.SetParent(transform, false);
                m_Content = content.transform;
                if (m_ScrollRect != null)
                {
                    m_ScrollRect.content = content.GetComponent<RectTransform>();
                }
            }
            // Without a template the cells are blank objects.
            if (m_CellGameObject == null)
            {
                m_CellGameObject = new GameObject("cell", typeof(RectTransform));
                m_CellGameObject.transform.SetParent(transform, false);
            }
            m_CellGameObject.SetActive(false);
        }

        /// <summary>
        /// Shows count cells (making the missing ones), hides the rest and refreshes every shown cell.
        /// </summary>
        public void ShowList(int count)
        {
            InitView();
            m_Count = count;
            Vector2 cellSize = GetCellSize();
            int row = Mathf.Max(1, m_Row);
            for (int i = 0; i < count; i++)
            {
                GameObject cell = GetCell(i);
                cell.SetActive(true);
                // Lines go down (vertical) or right (horizontal) from the content's corner.
                int line = i / row;
                int col = i % row;
                if (m_Direction == e_Direction.Vertical)
                {
                    cell.transform.localPosition = new Vector3(col * (cellSize.x + m_Spacing), -line * (cellSize.y + m_Spacing), 0);
                }
                else
                {
                    cell.transform.localPosition = new Vector3(line * (cellSize.x + m_Spacing), -col * (cellSize.y + m_Spacing), 0);
                }
            }
            for (int i = count; i < m_CellList.Count; i++)
            {
                m_CellList[i].SetActive(false);
            }
            SetContentSize(cellSize, row);
            UpdateList();
        }

        /// <summary>
        /// Runs the refresh callback again on every shown cell.
        /// </summary>
        public void UpdateList()
        {
            if (m_RefreshFunc == null)
            {
                return;
            }
            for (int i = 1; i <= m_Count && i <= m_CellList.Count; i++)
            {
                m_RefreshFunc(m_CellList[i - 1], i);
            }
        }

        public void dragEnable(bool enable)
        {
            InitView();
            if (m_ScrollRect != null)
            {
                m_ScrollRect.enabled = enable;
            }
        }

        /// <summary>
        /// Whether a click re-runs the refresh on the cells (on by default).
        /// </summary>
        public void SetClickRefresh(bool refresh)
        {
            m_ClickRefresh = refresh;
        }

        /// <summary>
        /// Scrolls so that the line holding the cell of this index is in view, and refreshes the cells.
        /// </summary>
        public void SetToPageIndex(int index)
        {
            InitView();
            int row = Mathf.Max(1, m_Row);
            int lines = (m_Count + row - 1) / row;
            float pos = 0f;
            if (lines > 1)
            {
                pos = Mathf.Clamp01((float)((Mathf.Max(index, 1) - 1) / row) / (lines - 1));
            }
            SetScrollPos(pos);
            UpdateList();
        }

        public void ScrollToTop()
        {
            InitView();
            SetScrollPos(0f);
        }

        /// <summary>
        /// pos runs from 0 at the first line to 1 at the last.
        /// </summary>
        private void SetScrollPos(float pos)
        {
            if (m_ScrollRect == null)
            {
                return;
            }
            if (m_Direction == e_Direction.Vertical)
            {
                m_ScrollRect.verticalNormalizedPosition = 1f - pos;
            }
            else
            {
                m_ScrollRect.horizontalNormalizedPosition = pos;
            }
        }

        /// <summary>
        /// Called by a cell's click handler: selects the cell, runs the click callback, then refreshes.
        /// </summary>
        public void OnClickCell(GameObject cell)
        {
            int index = m_CellList.IndexOf(cell) + 1;
            if (index < 1 || index > m_Count)
            {
                return;
            }
            SelectIndex = index;
            m_ClickFunc?.Invoke(cell, index);
            if (m_ClickRefresh)
            {
                UpdateList();
            }
        }

        private GameObject GetCell(int i)
        {
            while (m_CellList.Count <= i)
            {
                GameObject cell = Instantiate(m_CellGameObject, m_Content);
                cell.name = "cell" + (m_CellList.Count + 1);
                cell.AddComponent<UICircularScrollViewCell>().scrollView = this;
                m_CellList.Add(cell);
            }
            return m_CellList[i];
        }

        private Vector2 GetCellSize()
        {
            RectTransform rect = m_CellGameObject.GetComponent<RectTransform>();
            return rect != null ? rect.sizeDelta : Vector2.zero;
        }

        /// <summary>
        /// Sizes the content along the scroll direction to hold every line.
        /// </summary>
        private void SetContentSize(Vector2 cellSize, int row)
        {
            RectTransform rect = m_Content.GetComponent<RectTransform>();
            if (rect == null)
            {
                return;
            }
            int lines = (m_Count + row - 1) / row;
            Vector2 size = rect.sizeDelta;
            if (m_Direction == e_Direction.Vertical)
            {
                size.y = Mathf.Max(0f, lines * (cellSize.y + m_Spacing) - m_Spacing);
            }
            else
            {
                size.x = Mathf.Max(0f, lines * (cellSize.x + m_Spacing) - m_Spacing);
            }
            rect.sizeDelta = size;
        }
    }

    /// <summary>
    /// Put on each cell by the list: a pointer click on the cell goes to its list.
    /// </summary>
    public class UICircularScrollViewCell : MonoBehaviour, IPointerClickHandler
    {
        public UICircularScrollView scrollView;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (scrollView != null)
            {
                scrollView.OnClickCell(gameObject);
            }
        }
    }
}
