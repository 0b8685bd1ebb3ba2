/*
 * Works the app's real pages the way a user's fingers would: it starts App on the headless main
 * thread, tells pages when they appear and disappear, lists what the current page shows, types
 * into entries, taps buttons and tappable views, picks items, goes back, switches tabs and
 * answers alerts. After each step it runs the main thread until the app is idle again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;
using SydeVex.Headless;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydeVex.Host
{
    public class Driver
    {
        static readonly TimeSpan StepTimeout = TimeSpan.FromSeconds(30);
        readonly List<Page> appeared = new List<Page>();

        public void Start() => Run(() => new App());

        /// <summary>The open popup, else the page the navigation and tabs show.</summary>
        public Page CurrentPage => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? (Page)Shown().LastOrDefault();

        public string Alert => HeadlessPlatform.Alerts.FirstOrDefault()?.Message ?? HeadlessPlatform.ActionSheets.FirstOrDefault()?.Title;

        public void Run(Action action)
        {
            HeadlessPlatform.MainThread.Invoke(action);
            Settle();
        }

        void Settle()
        {
            do
                HeadlessPlatform.MainThread.RunUntilIdle(StepTimeout);
            while (UpdateAppearing());
        }

        IEnumerable<Page> Shown()
        {
            var page = Application.Current?.MainPage;
            while (page != null)
            {
                yield return page;
                if (page.Navigation.ModalStack.Count > 0 && page == Application.Current.MainPage)
                    page = page.Navigation.ModalStack.Last();
                else if (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                else if (page is TabbedPage tabs)
                    page = tabs.CurrentPage;
                else
                    page = null;
            }
        }

        bool UpdateAppearing()
        {
            var shown = Shown().ToList();
            foreach (var page in shown.Concat(PopupNavigation.Instance.PopupStack))
                page.IsPlatformEnabled = true;
            var gone = appeared.Where(page => !shown.Contains(page)).ToList();
            var added = shown.Where(page => !appeared.Contains(page)).ToList();
            foreach (var page in gone)
            {
                appeared.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in added)
            {
                appeared.Add(page);
                page.SendAppearing();
            }
            return gone.Count + added.Count > 0;
        }

        /// <summary>The current page's views that have an x:Name, shown or not.</summary>
        Dictionary<Element, string> Names()
        {
            var page = CurrentPage;
            var names = new Dictionary<Element, string>();
            for (var type = page.GetType(); type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (field.GetValue(page) is Element element && !names.ContainsKey(element))
                        names[element] = field.Name;
            return names;
        }

        /// <summary>Visible views of the current page, with their x:Name where they have one.</summary>
        public List<(Element Element, string Name)> Views()
        {
            var views = new List<(Element, string)>();
            Walk(CurrentPage, Names(), views);
            return views;
        }

        static void Walk(Element element, Dictionary<Element, string> names, List<(Element, string)> views)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            views.Add((element, names.TryGetValue(element, out var name) ? name : null));
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView list)
                children = Enumerable.Range(0, list.TemplatedItems.Count).Select(i => list.TemplatedItems[i]).OfType<ViewCell>().Select(cell => cell.View);
            else if (element is SfPicker picker)
                children = picker.ItemViews.Where(view => view != null);
            foreach (var child in children.ToList())
                Walk(child, names, views);
        }

        /// <summary>One line per label, entry, button and picker the user can see.</summary>
        public string Show()
        {
            var text = new StringBuilder();
            text.AppendLine("== " + CurrentPage.GetType().Name + (string.IsNullOrEmpty(CurrentPage.Title) ? "" : ": " + CurrentPage.Title));
            foreach (var (element, name) in Views())
            {
                var id = name == null ? "" : " " + name;
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString()):
                        text.AppendLine($"  label{id}: {label.Text ?? label.FormattedText.ToString()}"); break;
                    case Entry entry:
                        text.AppendLine($"  entry{id}: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "***" : entry.Text)}{(entry.IsEnabled ? "" : " (read-only)")}"); break;
                    case Button button:
                        text.AppendLine($"  button{id}: [{button.Text}]"); break;
                    case Image image when image.Source is FileImageSource file && Tappable(image) != null:
                        text.AppendLine($"  image{id}: {file.File}"); break;
                    case Picker picker:
                        text.AppendLine($"  picker{id}: {picker.SelectedItem}"); break;
                    case SfPicker sfPicker when sfPicker.IsOpen:
                        text.AppendLine($"  picker{id} (open): {string.Join(" | ", sfPicker.Items)}"); break;
                }
            }
            foreach (var alert in HeadlessPlatform.Alerts)
                text.AppendLine($"  alert: {alert.Title}{alert.Message} [{string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(button => button != null))}]");
            foreach (var sheet in HeadlessPlatform.ActionSheets)
                text.AppendLine($"  choices: {sheet.Title} [{string.Join("] [", sheet.Buttons)}] [{sheet.Cancel}]");
            return text.ToString();
        }

        /// <summary>
        /// A view by its x:Name (a hidden picker opens when its frame is tapped), else the n-th
        /// visible one ("Save#2") whose text is the one given.
        /// </summary>
        public Element Find(string target)
        {
            var names = Names();
            var named = names.FirstOrDefault(pair => pair.Value == target).Key;
            if (named != null)
                return named;
            var views = new List<(Element Element, string Name)>();
            Walk(CurrentPage, names, views);
            var parts = target.Split('#');
            var index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
            return views.Select(view => view.Element)
                .Where(element => (element as Label)?.Text == parts[0] || ((element as Image)?.Source as FileImageSource)?.File == parts[0] || (element as Button)?.Text == parts[0] || (element as Entry)?.Placeholder == parts[0])
                .Skip(index).FirstOrDefault() ?? throw new ArgumentException("nothing shown as " + target);
        }

        /// <summary>The nearest view at or above the element that has a tap recognizer.</summary>
        static View Tappable(Element element)
        {
            for (; element != null; element = element.Parent)
                if ((element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true)
                    return (View)element;
            return null;
        }

        /// <summary>Types the text into an entry one key at a time, after clearing it.</summary>
        public void Type(string target, string text) => Run(() =>
        {
            var entry = (InputView)Find(target);
            entry.Text = "";
            foreach (var key in text)
                entry.Text += key;
        });

        /// <summary>Taps a button, or the nearest view at or above the target that takes taps.</summary>
        public void Tap(string target) => Run(() =>
        {
            var element = Find(target);
            if (element is Button button)
            {
                if (!button.InputTransparent && button.IsEnabled)
                    ((IButtonController)button).SendClicked();
                return;
            }
            var view = Tappable(element) ?? throw new ArgumentException(target + " takes no taps");
            if (view.IsEnabled && !view.InputTransparent)
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        });

        /// <summary>Picks the item that starts with the given text.</summary>
        public void Pick(string target, string item) => Run(() =>
        {
            switch (Find(target))
            {
                case Picker picker:
                    picker.SelectedIndex = picker.Items.IndexOf(picker.Items.First(entry => entry.StartsWith(item)));
                    break;
                case SfPicker sfPicker:
                    sfPicker.Pick(sfPicker.Items.First(entry => entry.ToString().StartsWith(item)));
                    break;
                case var other:
                    throw new ArgumentException(target + " is no picker");
            }
        });

        public void Tab(string title) => Run(() =>
        {
            var tabs = Shown().OfType<TabbedPage>().Last();
            tabs.CurrentPage = tabs.Children.First(page => page.Title == title);
        });

        public void Back() => Run(() =>
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else
                Shown().OfType<NavigationPage>().Last().PopAsync();
        });

        /// <summary>Answers the oldest open alert or action sheet with the button of that text.</summary>
        public void Answer(string button) => Run(() =>
        {
            if (HeadlessPlatform.Alerts.Count > 0)
            {
                var alert = HeadlessPlatform.Alerts[0];
                HeadlessPlatform.Alerts.RemoveAt(0);
                alert.SetResult(button == alert.Accept);
            }
            else
            {
                var sheet = HeadlessPlatform.ActionSheets[0];
                HeadlessPlatform.ActionSheets.RemoveAt(0);
                sheet.SetResult(button);
            }
        });
    }
}
