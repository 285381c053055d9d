/*
 * Abstract base for game screens that wrap a DoozyUI element on the same object. Show and Hide
 * toggle that element by its name and category and maintain a static list of screens that are
 * showing. Depending on flags, they also disable game input and show lives or coins, all keyed by
 * the element's name plus category, so Hide releases the same keys that Show took. HideAllUI and
 * HideAllUIExcept hide the screens in that list.
 */
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;

namespace Lordarex
{
    public abstract class UIElement : MonoBehaviour
    {
        public bool showLives = false;
        public bool showCoins = false;
        [HideInInspector]
        public bool isShowing = false;
        public static List<UIElement> uiThatIsShowing = new List<UIElement>();

        DoozyUI.UIElement element;
        public bool disableGameInputWhenShowing = true;

        public static void HideAllUI()
        {
            // Iterates backward because Hide removes each screen from the list during the loop;
            // going forward would skip entries.
            for (int i = uiThatIsShowing.Count - 1; i >= 0; i--)
            {
                uiThatIsShowing[i].Hide();
            }
        }

        public static void HideAllUIExcept(UIElement value)
        {
            for (int i = uiThatIsShowing.Count - 1; i >= 0; i--)
            {
                if (uiThatIsShowing[i] != value)
                {
                    uiThatIsShowing[i].Hide();
                }
            }
        }

        /// <summary>
        /// Name and category are joined directly, so an element named Shop in category Global gets
        /// the key ShopGlobal.
        /// </summary>
        private string UniqueId => GetElement().elementName + GetElement().elementCategory;

        private DoozyUI.UIElement GetElement()
        {
            if (element != null)
            {
                return element;
            }
            // The DoozyUI element is looked up on first use and then reused.
            element = GetComponent<DoozyUI.UIElement>();
            return element;
        }

        public virtual void Show()
        {
            isShowing = true;
            if (disableGameInputWhenShowing)
            {
                PlayerController.DisableInput(UniqueId);
            }
            DoozyUI.UIManager.ShowUiElement(GetElement().elementName, GetElement().elementCategory);

            // The Contains check keeps a screen that is shown twice from being listed twice, so a
            // single Hide removes it.
            if (!uiThatIsShowing.Contains(this))
            {
                uiThatIsShowing.Add(this);
            }
            
            if (showLives)
            {
                LivesUI.lui.Show(UniqueId);
            }
            if (showCoins)
            {
                CoinsUI.cui.Show(UniqueId);
            }
        }

        public virtual void Hide()
        {
            isShowing = false;
            if (disableGameInputWhenShowing)
            {
                PlayerController.EnableInput(UniqueId);
            }
            DoozyUI.UIManager.HideUiElement(GetElement().elementName, GetElement().elementCategory);
            uiThatIsShowing.Remove(this);

            if (showLives)
            {
                LivesUI.lui.Hide(UniqueId);
            }
            if (showCoins)
            {
                CoinsUI.cui.Hide(UniqueId);
            }
        }
    }

}
