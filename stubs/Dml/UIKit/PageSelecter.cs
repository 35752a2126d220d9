// Stand-in for the maker's Dml.UIKit PageSelecter: its children are pages, one shown at a time.
using UnityEngine;

namespace Dml.UIKit
{
    public class PageSelecter : MonoBehaviour
    {
        /// <summary>Shows child number page and hides the others (all hidden when page is out of range).</summary>
        public void SetSelectPage(int page)
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(i == page);
        }
    }
}
