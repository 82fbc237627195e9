using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dordevel.UI
{
    public interface IScreen
    {
        bool IsShown { get; }
        void Show();
        void Hide(Action onHideCallback);
    }

    /// <summary>
    /// Shows one screen at a time and keeps the way back. Panels show beside the screens and popups over them.
    /// A screen that is not in the scene is made from its view, Resources/Views/&lt;type name&gt;.
    /// </summary>
    public static class ScreenController
    {
        private static readonly Dictionary<Type, AbstractScreen> screens = new Dictionary<Type, AbstractScreen>();
        private static readonly List<AbstractScreen> history = new List<AbstractScreen>();
        private static AbstractScreen current;
        private static AbstractPopup popup;

        public static Event<IScreen> CurrentScreenChanged = new Event<IScreen>();

        public static T Init<T>() where T : AbstractScreen
        {
            AbstractScreen screen;
            if (screens.TryGetValue(typeof(T), out screen) && screen != null) return (T)screen;
            T found = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
            if (found == null)
            {
                var view = Resources.Load<GameObject>("Views/" + typeof(T).Name);
                if (view == null) throw new InvalidOperationException("No view for the screen " + typeof(T).Name);
                found = UnityEngine.Object.Instantiate(view).GetComponent<T>();
            }
            screens[typeof(T)] = found;
            found.gameObject.SetActive(true);
            found.Init();
            found.InstantHide();
            return found;
        }

        public static void Show<T>() where T : AbstractScreen
        {
            Show<T>(null);
        }

        /// <summary>The screen that a scene opens with is its one active screen (not a panel or a popup): it becomes the current screen.</summary>
        private static void EnsureCurrent()
        {
            if (current != null) return;
            var open = UnityEngine.Object.FindObjectsOfType<AbstractScreen>().FirstOrDefault(x => !(x is AbstractPanel) && !(x is AbstractPopup));
            if (open == null) return;
            current = open;
            if (!screens.ContainsKey(open.GetType()))
            {
                screens[open.GetType()] = open;
                open.Init();
                open.InstantHide();
            }
            open.Show(null);
            CurrentScreenChanged.Invoke(open);
        }

        public static void Show<T>(object[] args) where T : AbstractScreen
        {
            EnsureCurrent();
            T screen = Init<T>();
            screen.gameObject.SetActive(true);
            if (screen is AbstractPanel)
            {
                screen.Show(args);
                return;
            }
            var asPopup = screen as AbstractPopup;
            if (asPopup != null)
            {
                popup = asPopup;
                asPopup.Show(args);
                return;
            }
            if (current == null || current != screen)
            {
                if (current != null)
                {
                    current.Hide(null);
                    history.Remove(screen);
                    history.Add(current);
                }
                current = screen;
                screen.Show(args);
                CurrentScreenChanged.Invoke(screen);
                return;
            }
            screen.Show(args);
        }

        public static IScreen GetCurrentScreen()
        {
            EnsureCurrent();
            return current;
        }

        /// <summary>The back step: closes the open popup, or returns to the screen before the current one.</summary>
        public static void GoBack()
        {
            history.RemoveAll(x => x == null);
            EnsureCurrent();
            if (popup != null)
            {
                var closing = popup;
                popup = null;
                closing.Hide(null);
                return;
            }
            if (history.Count == 0 || current == null) return;
            var previous = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            current.Hide(null);
            current = previous;
            previous.Return();
            CurrentScreenChanged.Invoke(previous);
        }

        /// <summary>Forgets the screens of a scene that is gone.</summary>
        public static void Clear()
        {
            screens.Clear();
            history.Clear();
            current = null;
            popup = null;
        }
    }
}
