/*
 * Builds a horizontal strip of DrawingMenu items from strings and tracks which one is selected.
 * Add places each new key at its index times MenuLength and stores it in a hashtable by key. Mouse
 * clicks and Select share one handler, which resets the previous item, marks the new one and
 * raises MenuSelected with its text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tornenor.Quote.View
{
    /// <summary>
    /// HorizontalMenu.xaml 的交互逻辑
    /// </summary>
    public partial class HorizontalMenu 
    {
        private DrawingMenu CurrentMenu { get; set; }

        private readonly Hashtable _menuCollection = new Hashtable();
        public double MenuLength { get; set; }
        public HorizontalMenu()
        {
            InitializeComponent();
            MenuLength = 40;
        }

        public delegate void MenuSelectedEventHandler(string text);

        public event MenuSelectedEventHandler MenuSelected;
        
        public void Clear()
        {
            container.Children.Clear();
            _menuCollection.Clear();
            CurrentMenu = null;
        }

        private void Add(string key)
        {
            // Duplicate keys are skipped, so each key has exactly one item.
            if (_menuCollection.Contains(key)) return;

            var dm = new DrawingMenu(key,MenuLength);
            // Items sit side by side by index: with MenuLength 40, the third item gets a left
            // margin of 80.
            double left = container.Children.Count * MenuLength;
            dm.Margin = new Thickness(left, 0, 0, 0);
            dm.IsFirst = _menuCollection.Count == 0;
            container.Children.Add(dm);
            _menuCollection.Add(key, dm);

            dm.MouseLeftButtonDown += DoMouseLeftButtonDown;
        }

        public void Add(IEnumerable<string> array)
        {
            if (array == null) return;

            foreach (string item in array)
            {
                Add(item);
            }
        }

        public void Select(string key)
        {
            if (_menuCollection.Contains(key))
            {
                // The handler ignores its event args, so passing null is enough here.
                DoMouseLeftButtonDown(_menuCollection[key], null);
            }
        }

        private void DoMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dm = sender as DrawingMenu;

            if (dm != null)
            {
                // Choosing the already selected text does nothing and raises no event.
                if (CurrentMenu == null || CurrentMenu.Text != dm.Text)
                {
                    if (CurrentMenu != null) CurrentMenu.ReSet();

                    dm.SetClicked();
                    CurrentMenu = dm;

                    if (MenuSelected != null) MenuSelected(dm.Text);
                }
            }
        }

        /// <summary>
        /// Clears the selection without raising MenuSelected, so the next choice of any item fires
        /// again.
        /// </summary>
        public void ResetMenu()
        {
            if (CurrentMenu != null)
                CurrentMenu.ReSet();
            CurrentMenu = null;
        }
    }
}
