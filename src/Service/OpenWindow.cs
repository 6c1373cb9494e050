using System;
using System.Linq;
using System.Windows;

namespace Fiber.Service
{
    /// <summary>
    /// Opens a window of type T, passing the given arguments to its constructor.
    /// </summary>
    public class OpenWindow<T> where T : Window
    {
        private T window;

        private T Create(object[] args)
        {
            window = (T)Activator.CreateInstance(typeof(T), args);
            return window;
        }

        public bool? ShowDialog(params object[] args)
        {
            return Create(args).ShowDialog();
        }

        public void Show(params object[] args)
        {
            Create(args).Show();
        }

        /// <summary>
        /// Closes every open window of type T, then shows a new one.
        /// </summary>
        public void Replace(params object[] args)
        {
            foreach (var old in Application.Current.Windows.OfType<T>().ToList())
                old.Close();
            Show(args);
        }

        /// <summary>The window that this opener showed</summary>
        public T Use()
        {
            return window;
        }

        public void Close()
        {
            window?.Close();
            window = null;
        }
    }
}
