/*
 * Computes how many pages a fixed item total fills and builds a window of page numbers around a
 * current page. Both constructors store their arguments and then derive PageCount and IsComplete,
 * so those two values reflect the page size given at construction. The setters clamp sizes to at
 * least 1 but do not recompute PageCount. GetPageWindow reads WindowSize and PageCount to widen
 * the window outward from the current page.
 */
using System.Collections.Generic;
using System.Linq;

namespace Paging
{
    public class Paginator
    {
        //每一页分页条数
        private int PageSize = 20;
        //显示的页码个数
        private int WindowSize = 10;
        //总数据量条数
        private int ItemCount;
        //页面总数
        private int PageCount;
        //最后一页是否已满
        private bool IsComplete;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="itemCount">总数据数量</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="windowSize">显示的页码个数</param>
        public Paginator(int itemCount, int pageSize, int windowSize)
        {
            ItemCount = itemCount;
            PageSize = pageSize;
            WindowSize = windowSize;
            //页面数量
            CalculatePageCount();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="itemCount">总数据数量</param>
        /// <param name="pageSize">每页条数</param>
        public Paginator(int itemCount, int pageSize)
        {
            ItemCount = itemCount;
            PageSize = pageSize;
            //页面数量
            CalculatePageCount();
        }

        public int GetPageSize() => PageSize;

        public void SetPageSize(int value)
        {
            if (value <= 0)
                PageSize = 1;
            else
                PageSize = value;
        }

        public int GetWindowSize() => WindowSize;

        public void SetWindowSize(int value)
        {
            if (value <= 0)
                WindowSize = 1;
            else
                WindowSize = value;
        }

        public int GetItemCount() => ItemCount;

        /// <summary>
        /// 总页码
        /// </summary>
        public int GetPageCount() => PageCount;

        /// <summary>
        /// 最后一页是否已满
        /// </summary>
        public bool GetIsComplete() => IsComplete;

        #region 私有方法
        /// <summary>
        /// 计算页码总数
        /// </summary>
        private void CalculatePageCount()
        {
            // A remainder makes the double quotient exceed the truncated one: 45 items at 20 per
            // page gives 2.25 against 2, so there are 3 pages and IsComplete is false. 40 items
            // gives 2 and 2, so there are 2 full pages. A page size of 0 makes the integer
            // division throw.
            double sumNum = (double)ItemCount / (double)PageSize;
            int pageNum = ItemCount / PageSize;
            if (sumNum <= pageNum)
            {
                PageCount = pageNum;
                IsComplete = true;
            }
            else
            {
                PageCount = pageNum + 1;
                IsComplete = false;
            }
        }
        #endregion

        /// <summary>
        /// Each step appends the next page and then inserts the previous page at the front, so the
        /// list stays ascending. For example, with PageCount 12, WindowSize 5 and current page 11,
        /// it adds 12, 10, 9 and 8, giving 8 to 12.
        /// </summary>
        public List<int> GetPageWindow(int pageCurrent)
        {
            List<int> indexList = new List<int>();
            indexList.Add(pageCurrent);
            var hasPrev = false;
            var hasNext = false;
            for (var i = 1; i < WindowSize; i++)
            {
                var nextPage = pageCurrent + i;
                if (nextPage <= PageCount)
                {
                    indexList.Add(nextPage);
                    hasNext = true;
                }
                else
                {
                    hasNext = false;
                }

                // This check sits between the two additions, so an even window leans forward: with
                // WindowSize 2 and current page 5 it returns 5 and 6.
                if (indexList.Count() >= WindowSize) break;

                var prevPage = pageCurrent - i;
                if (prevPage >= 1)
                {
                    indexList.Insert(0, prevPage);
                    hasPrev = true;
                }
                else
                {
                    hasPrev = false;
                }

                // The loop stops early once both directions fail in the same step, which means
                // every page is already listed.
                if (indexList.Count() >= WindowSize || !hasNext && !hasPrev) break;
            }
            return indexList;
        }
    }
}
