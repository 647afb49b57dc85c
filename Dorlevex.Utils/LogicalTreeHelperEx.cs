/*
 * Walks up the WPF logical tree from an element to find the nearest element of a requested type,
 * optionally also matching its Name. The search checks the starting element itself first, then
 * each LogicalTreeHelper.GetParent in turn. It returns null when it reaches the top without a
 * match, or when the start is null.
 */
using System.Windows;

namespace Dorlevex.Utils
{
    public class LogicalTreeHelperEx
    {
        /// <summary>
        /// A Window passed in is returned itself.
        /// </summary>
        public static Window GetParentWindow(FrameworkElement element)
        {
            return GetParentElement<Window>(element);
        }

        /// <summary>
        /// Поиск родиетелького (в логическом дереве) элемента нужного типа
        /// </summary>
        /// <param name="element">открытый элемент</param>
        public static T GetParentElement<T>(DependencyObject element)
            where T : FrameworkElement
        {
            var parentElement = default(T);
            DependencyObject currentElement = element;
            while (currentElement != null)
            {
                // IsAssignableFrom also matches subclasses, so asking for a base type stops at the
                // first element deriving from it, possibly the start element itself.
                if (typeof(T).IsAssignableFrom(currentElement.GetType()))
                {
                    parentElement = (T)currentElement;
                    break;
                }
                currentElement = LogicalTreeHelper.GetParent(currentElement);
            }
            return parentElement;
        }

        /// <summary>
        /// Поиск родиетелького (в логическом дереве) элемента по типу и имени
        /// </summary>
        /// <param name="element">открытый элемент</param>
        /// <param name="parentName">имя родительского элемента: (element as FrameworkElement).FindName</param>
        public static T GetParentElement<T>(DependencyObject element, string parentName)
            where T : FrameworkElement
        {
            var parentElement = default(T);
            DependencyObject currentElement = element;
            while (currentElement != null)
            {
                var fe = currentElement as FrameworkElement;
                // Name must match exactly, including case. An ancestor of type T with a different
                // name is skipped and the walk continues.
                if (typeof(T).IsAssignableFrom(currentElement.GetType()) && fe != null
                        && fe.Name == parentName)
                {
                    parentElement = (T)currentElement;
                    break;
                }
                currentElement = LogicalTreeHelper.GetParent(currentElement);
            }
            return parentElement;
        }
    }
}
