/*
 * Models page navigation as a list of named positions plus maximum and minimum page numbers for
 * additions. FaceNavigation creates its list on the first read of PageInfoList, so Add and every
 * reader see the same non-null list. Add appends with no duplicate or bounds check.
 */
using System;
using System.Collections.Generic;

namespace MonetData.Struct
{
    public class NavigationPageInfo
    {
        #region Constructor/Finalizer

        //构造/析构
        public NavigationPageInfo()
        {
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public string Name { get; set; }

        public Int32 Position { get; set; }
        #endregion Properties

        #region Overrides

        //重载函数
        public override string ToString()
        {
            // Returns Name alone, which is null if never set.
            return Name;
        }
        #endregion Overrides
    }

    public class FaceNavigation
    {
        #region Constructor/Finalizer

        //构造/析构
        public FaceNavigation()
        {
        }
        #endregion Constructor/Finalizer

        #region Operations

        //操作
        public void Add(NavigationPageInfo pageInfo)
        {
            PageInfoList.Add(pageInfo);
        }	
        #endregion Operations

        #region Properties

        //属性
        public Int32 MaxPageNumberToAdd { get; set; }
        
        public Int32 MinPageNumberToAdd { get; set; }

        private System.Collections.Generic.List<NavigationPageInfo> _pageList;

        /// <summary>
        /// Has no setter: callers cannot replace the list, only change its contents.
        /// </summary>
        public System.Collections.Generic.List<NavigationPageInfo> PageInfoList
        {
            get
            {
                if (_pageList == null)
                {
                    _pageList = new System.Collections.Generic.List<NavigationPageInfo>();
                }
                return _pageList;
            }
        }
        #endregion Properties
    }
}
