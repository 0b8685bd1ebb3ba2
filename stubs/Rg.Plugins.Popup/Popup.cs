/*
 * Stand-in for the Rg.Plugins.Popup package, which no registry here serves: a PopupPage is a
 * plain ContentPage kept on PopupNavigation.Instance.PopupStack while it is shown. Only the
 * members the app calls are here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack.ToList();

        public Task PushAsync(PopupPage page)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        // The page on top when the pop is asked for leaves the stack once the caller has run on.
        public async Task PopAsync()
        {
            var page = stack.LastOrDefault();
            await Task.Yield();
            if (page != null && stack.Remove(page))
                page.SendDisappearing();
        }

        public Task PopAllAsync()
        {
            while (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                stack.Remove(page);
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) => PopupNavigation.Instance.PopAsync();

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true) => PopupNavigation.Instance.PopAllAsync();
    }
}
