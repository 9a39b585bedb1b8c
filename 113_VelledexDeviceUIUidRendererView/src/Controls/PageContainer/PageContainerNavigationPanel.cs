/*
 * Hides the children of a stack panel that no longer fit its arrange width, and hands the hidden
 * ones to a view model as overflow. Each arrange pass first sets child visibility from the running
 * total of desired widths. It then maps the hidden children's DataContexts to page view models and
 * passes them to PageContainerNavigationViewModel.UpdateList when that is the panel's DataContext.
 * The separate MoreItemsUIElement is shown only while some child is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Controls.PageContainer
{
    public class PageContainerNavigationPanel : StackPanel
    {
        /// <summary>
        /// Registered in the static constructor. It must be set before the first arrange, because
        /// SelectedPage sets its Visibility without a null check.
        /// </summary>
        public static DependencyProperty MoreItemsUIElementProperty;

        public UIElement MoreItemsUIElement
        {
            get => (UIElement) GetValue(MoreItemsUIElementProperty);
            set => SetValue(MoreItemsUIElementProperty, value);
        }

        #region Construct

        static PageContainerNavigationPanel()
        {
            MoreItemsUIElementProperty = DependencyProperty.Register(nameof(MoreItemsUIElement),
                typeof(UIElement), typeof(PageContainerNavigationPanel), new PropertyMetadata(null));
        }

        #endregion

        #region override methods

        /// <summary>
        ///     Arranges out the Element arrangment
        /// </summary>
        /// <param name="arrangeSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
#pragma warning disable 219
            UIElement uiElement = null;
#pragma warning restore 219
            var width = 0d;
            // Widths add up in child order, so once the total passes the width, that child and
            // every later one is hidden. For example, widths 100, 120 and 90 in 250 keep the
            // first two and hide the third (total 310).
            foreach (var child in Children)
            {
                uiElement = (UIElement) child;
                width += uiElement.DesiredSize.Width;
                if (width > arrangeSize.Width)
                {
                    uiElement.Visibility = Visibility.Hidden;
                }
                else
                {
                    uiElement.Visibility = Visibility.Visible;
                }
            }

            SelectedPage();
            // Hidden, unlike Collapsed, keeps each child's layout slot, so the base StackPanel
            // still arranges every child in place and only the drawing of overflowing ones is
            // suppressed.
            return base.ArrangeOverride(arrangeSize);
        }

        /// <summary>
        ///     Determines which elemnt are ok to display
        /// </summary>
        private void SelectedPage()
        {
            // Only FrameworkElement children count. Where is deferred, so the visibility filter
            // runs again each time the sequence is enumerated below.
            var overFlowItems =
                Children.OfType<FrameworkElement>().ToList().Where(x => x.Visibility == Visibility.Hidden);
            if (overFlowItems == null || !overFlowItems.Any())
            {
                // With no overflow the view model is not updated, so its overflow list keeps
                // whatever it last held.
                MoreItemsUIElement.Visibility = Visibility.Collapsed;
                return;
            }

            var items = ConvertToNavigationList(overFlowItems);
            // If the DataContext is of another type, no list is sent, yet the overflow element is
            // still shown.
            if (items != null && DataContext is PageContainerNavigationViewModel)
            {
                ((PageContainerNavigationViewModel) DataContext).UpdateList(items);
            }

            MoreItemsUIElement.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     Convert to the list
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        private List<IPageContainerViewModel> ConvertToNavigationList(IEnumerable<FrameworkElement> elements)
        {
            FrameworkElement[] _frameworkElements;
            // An array is used as is; any other sequence, such as the deferred filter passed from
            // SelectedPage, is materialized once.
            if (elements is FrameworkElement[] frameworkElements)
            {
                _frameworkElements = frameworkElements;
            }
            else
            {
                _frameworkElements = elements.ToArray();
            }

            if (elements != null && _frameworkElements.Any()) 
            {
                // A child whose DataContext is not an IPageContainerViewModel yields a null entry,
                // so the list has one entry per hidden child.
                return _frameworkElements.Select(x => x.DataContext as IPageContainerViewModel).ToList();
            }

            return null;
        }

        #endregion
    }
}
