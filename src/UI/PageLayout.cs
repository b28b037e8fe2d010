/*
 * Positions every child of this object by anchors alone, as fractions of the parent rect,
 * recomputed each frame in play and edit mode. Horizontal and Vertical share one linear pass that
 * divides the span between the margins into equal slots with fixed gaps. Grid fills a fixed number
 * of rows left to right, then top to bottom. Each child's position and size are zeroed so that its
 * anchors fully decide its rectangle.
 */
using UnityEngine;

namespace UI
{
    [ExecuteInEditMode]
    public class PageLayout : MonoBehaviour
    {
        public enum Type
        {
            Horizontal,
            Vertical,
            Grid
        }

        /// 线性布局的首尾边距
        [Header("Linear Layout")]
        [Range(0f, 0.5f)] public float marginStart = 0.05f;
        [Range(0f, 0.5f)] public float marginEnd = 0.05f;
        /// 线性布局的间距
        [Range(0f, 0.2f)] public float spacing = 0.02f;

        /// 网格布局的行数
        [Header("Grid Layout")]
        [Min(1)] public int gridRows = 2;
        /// 网格布局的四边边距
        [Range(0f, 0.5f)] public float marginLeft = 0.05f;
        [Range(0f, 0.5f)] public float marginRight = 0.05f;
        [Range(0f, 0.5f)] public float marginTop = 0.05f;
        [Range(0f, 0.5f)] public float marginBottom = 0.05f;
        /// 网格布局的水平与垂直间距
        [Range(0f, 0.2f)] public float spacingX = 0.02f;
        [Range(0f, 0.2f)] public float spacingY = 0.02f;

        /// 当前布局类型
        public Type type;

        void Update()
        {
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            int count = transform.childCount;
            // With no children there is nothing to place, and the linear size would divide by
            // zero.
            if (count == 0) return;

            switch (type)
            {
                case Type.Horizontal:
                case Type.Vertical:
                    UpdateLinearLayout(count);
                    break;
                case Type.Grid:
                    UpdateGridLayout(count);
                    break;
                default:
                    // Only reachable if type holds a value outside the enum.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void UpdateLinearLayout(int count)
        {
            // 计算总可用空间
            float total = 1 - marginStart - marginEnd;
            // There are count - 1 gaps between count children.
            float spacingOffset = spacing * (count - 1);
            
            // 计算当前大小
            float size = (total - spacingOffset) / count;
            
            // 计算每个子元素的位置和大小
            float offset = marginStart;
            
            for (int i = 0; i < count; i++)
            {
                Transform child = transform.GetChild(i);
                RectTransform rectTransform = child.GetComponent<RectTransform>();

                // 将 RectTransform 的锚点位置和大小设置为零（覆盖设置，必须设置）
                rectTransform.anchoredPosition = Vector2.zero; 
                rectTransform.sizeDelta = Vector2.zero;
                
                // 设置水平布局
                if (type == Type.Horizontal)
                {
                    // The cross-axis extent equals size too, centred on 0.5, so slots are square
                    // in anchor fractions.
                    rectTransform.anchorMin = new Vector2(offset, 0.5f - 0.5f * size);
                    rectTransform.anchorMax = new Vector2(offset + size, 0.5f + 0.5f * size);
                }
                // 设置垂直布局
                else
                {
                    // 垂直布局时从顶部向下排列
                    rectTransform.anchorMin = new Vector2(0.5f - 0.5f * size, 1 - offset - size);
                    rectTransform.anchorMax = new Vector2(0.5f + 0.5f * size, 1 - offset);
                }
                
                // With the example above, the children start at 0.05, 0.3567 and 0.6633, and the
                // last ends at 0.95.
                offset += size + spacing;
            }
        }

        private void UpdateGridLayout(int count)
        {
            // 根据行数计算列数
            int columns = Mathf.CeilToInt((float)count / gridRows);
            
            // 计算可用水平和垂直空间
            float totalWidth = 1 - marginLeft - marginRight;
            float totalHeight = 1 - marginTop - marginBottom;
            
            // 计算间距总和
            float totalSpacingX = spacingX * (columns - 1);
            float totalSpacingY = spacingY * (gridRows - 1);
            
            // 计算每个网格单元的大小
            float cellWidth = (totalWidth - totalSpacingX) / columns;
            float cellHeight = (totalHeight - totalSpacingY) / gridRows;
            
            // 计算每个子元素的位置和大小
            for (int i = 0; i < count; i++)
            {
                // 从左往右依次排列网格
                int row = i / columns; 
                int col = i % columns;
                
                Transform child = transform.GetChild(i);
                RectTransform rectTransform = child.GetComponent<RectTransform>();
                
                // 将 RectTransform 的锚点位置和大小设置为零（覆盖设置，必须设置）
                rectTransform.anchoredPosition = Vector2.zero;
                rectTransform.sizeDelta = Vector2.zero;
                
                // 水平位置从左侧 marginLeft 开始
                float x = marginLeft + col * (cellWidth + spacingX);
                // 垂直位置从顶部 marginTop 开始
                float y = 1 - marginTop - row * (cellHeight + spacingY);
                
                rectTransform.anchorMin = new Vector2(x, y - cellHeight);
                rectTransform.anchorMax = new Vector2(x + cellWidth, y);
            }
        }
    }
}
