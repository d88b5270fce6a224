// Stand-in for the host's shared UI library Toolbox: the add-on base control, the host's dialog
// window and the visual tree helper, with only the members that the Mobile tab and its add-ons use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Toolbox
{
    /// <summary>
    /// Base of the tab and of every mobile add-on. An add-on raises SettingsUpdated when the user
    /// changes one of its settings.
    /// </summary>
    public class AddonUserControl : UserControl
    {
        public event EventHandler SettingsUpdated;

        protected void OnSettingsUpdated()
        {
            EventHandler handler = SettingsUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The host's dialog window, which holds the tab.
    /// </summary>
    public class Dialog : Window
    {
    }

    public static class VisualTreeWalker
    {
        /// <summary>
        /// Walks up the visual tree from child and returns the first parent of type T, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                {
                    return found;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
