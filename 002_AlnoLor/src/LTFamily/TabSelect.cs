using System;
using UnityEngine;

namespace LTFamily
{
    /// <summary>
    /// A tab among its siblings: selecting it shows its selected look and its page, hides those of
    /// the sibling tabs, and tells the listeners.
    /// </summary>
    public class TabSelect : MonoBehaviour
    {
        public GameObject selectedState;
        public GameObject content;

        public event Action<TabSelect> Selected;

        public void Select()
        {
            Transform parent = transform.parent;
            for (int i = 0; parent != null && i < parent.childCount; i++)
            {
                TabSelect tab = parent.GetChild(i).GetComponent<TabSelect>();
                if (tab != null && tab != this)
                {
                    tab.SetSelected(false);
                }
            }
            SetSelected(true);
            if (Selected != null)
            {
                Selected(this);
            }
        }

        void OnClick()
        {
            Select();
        }

        private void SetSelected(bool selected)
        {
            if (selectedState != null)
            {
                selectedState.SetActive(selected);
            }
            if (content != null)
            {
                content.SetActive(selected);
            }
        }
    }
}
