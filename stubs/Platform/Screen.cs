// Stand-in for the phone's display: a plain text picture of the page on top (a popup, else the
// top modal page, else the main page down through its navigation stack and current tab) as a
// numbered list of what is visible in tree order, with what can be tapped, typed into or picked,
// and the actions that a finger would cause there (what the Android renderers call).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IxdeNor.Platform
{
    /// <summary>One numbered line of the screen.</summary>
    sealed class ScreenItem
    {
        public int Number;
        public string Kind;
        public Element Element;
        public readonly List<string> Texts = new List<string>();
        public readonly List<string> Images = new List<string>();
        public bool Enabled = true;
        public Action Tap;
        public Action<string> Type;
        public Action<int> Pick;
        public string Value;
        public IList<string> Choices;
        public int Selected = -1;
        public bool HasChildItems;

        /// <summary>What the line says: its texts, else its images, else the element's name or type.</summary>
        public string Caption
        {
            get
            {
                if (Texts.Count > 0)
                    return string.Join(" | ", Texts);
                if (Images.Count > 0)
                    return string.Join(" | ", Images);
                return Kind == "text" ? "" : Element.StyleId ?? Element.AutomationId ?? Element.GetType().Name;
            }
        }

        public override string ToString()
        {
            var line = new StringBuilder($"{Number,3}. ");
            switch (Kind)
            {
                case "text":
                    line.Append(Caption);
                    break;
                case "entry":
                case "editor":
                case "search":
                    line.Append($"[{Kind}] {Caption}: \"{Value}\"");
                    break;
                case "picker":
                    line.Append($"[picker] {Caption}: {(Selected >= 0 && Selected < Choices.Count ? Choices[Selected] : "-")}");
                    line.Append("\n       " + string.Join(" | ", Choices.Select((c, i) => i == Selected ? $"{i} *{c}*" : $"{i} {c}")));
                    break;
                case "switch":
                case "check":
                    line.Append($"[{Kind} {Value}] {Caption}");
                    break;
                default:
                    line.Append($"[{Kind}] {Caption}");
                    break;
            }
            // The images of a line that has texts too: a choice is often shown only by its icon.
            if (Texts.Count > 0 && Images.Count > 0)
                line.Append(" {" + string.Join(", ", Images) + "}");
            if (!Enabled)
                line.Append(" (disabled)");
            return line.ToString();
        }
    }

    /// <summary>The screen at one moment: built on the main thread, its actions run there too.</summary>
    sealed class ScreenModel
    {
        public Page Top;
        public Page Leaf;
        public TabbedPage Tabs;
        public readonly List<ScreenItem> Items = new List<ScreenItem>();
        public string Text;

        public static ScreenModel Build(Phone phone)
        {
            var model = new ScreenModel();
            var text = new StringBuilder();
            var app = Application.Current;
            var popups = PopupNavigation.Instance.PopupStack;
            var modals = app?.MainPage?.Navigation.ModalStack;
            string layer = "";
            if (popups.Count > 0)
            {
                model.Top = popups[popups.Count - 1];
                layer = " (popup)";
            }
            else if (modals != null && modals.Count > 0)
            {
                model.Top = modals[modals.Count - 1];
                layer = " (modal)";
            }
            else
            {
                model.Top = app?.MainPage;
            }
            foreach (var page in Chain(model.Top))
            {
                model.Leaf = page;
                if (page is TabbedPage tabs)
                    model.Tabs = tabs;
            }
            if (model.Leaf == null)
            {
                model.Text = "(no app on the screen)\n";
                return model;
            }
            var title = string.IsNullOrEmpty(model.Leaf.Title) ? model.Leaf.GetType().Name : model.Leaf.Title;
            text.Append($"== {title}{layer}{(model.Leaf.IsBusy ? " (busy)" : "")} ==\n");
            if (model.Tabs != null)
                text.Append("tabs: " + string.Join(" | ", model.Tabs.Children.Select((p, i) =>
                    p == model.Tabs.CurrentPage ? $"{i + 1} *{p.Title}*" : $"{i + 1} {p.Title}")) + "\n");
            new Walker(model.Items).Walk(model.Leaf, null, false);
            model.Items.RemoveAll(i => i.Kind == "row" && i.Texts.Count == 0 && i.Images.Count == 0 && i.HasChildItems);
            if (model.Top is PopupPage popup)
                model.Items.Add(new ScreenItem { Kind = "tap", Element = popup, Tap = () => popup.SendBackgroundClick(), Texts = { "outside the popup" } });
            for (var i = 0; i < model.Items.Count; i++)
            {
                model.Items[i].Number = i + 1;
                text.Append(model.Items[i]).Append('\n');
            }
            if (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogs dialogs && dialogs.IsLoading)
                text.Append($"(loading{(string.IsNullOrEmpty(dialogs.LoadingTitle) ? "" : ": " + dialogs.LoadingTitle)})\n");
            var dialog = phone.Dialog;
            if (dialog != null)
                text.Append(dialog);
            model.Text = text.ToString();
            return model;
        }

        /// <summary>The page and the pages shown inside it: a navigation page's top page, a tabbed page's current tab.</summary>
        public static IEnumerable<Page> Chain(Page page)
        {
            while (page != null)
            {
                yield return page;
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
        }

        /// <summary>
        /// The item that a text names, among those accepted: the first whose caption or value is the
        /// text, else the only one that contains it, else the first accepted one after a line that
        /// contains it (a field under its label).
        /// </summary>
        public ScreenItem Find(string name, Func<ScreenItem, bool> accept)
        {
            var wanted = Normalize(name);
            bool Is(ScreenItem i, string s) => s != null && Normalize(s) == wanted;
            bool Has(ScreenItem i, string s) => s != null && Normalize(s).Contains(wanted);
            var accepted = Items.Where(accept).ToList();
            var exact = accepted.FirstOrDefault(i => Is(i, i.Caption) || Is(i, i.Value) || i.Texts.Any(t => Is(i, t)));
            if (exact != null)
                return exact;
            var containing = accepted.Where(i => Has(i, i.Caption) || Has(i, i.Value)).ToList();
            if (containing.Count > 1)
                throw new InvalidOperationException($"\"{name}\" names more than one: {string.Join(", ", containing.Select(i => i.Number))}.");
            if (containing.Count == 1)
                return containing[0];
            var label = Items.FirstOrDefault(i => Has(i, i.Caption));
            return label == null ? null : Items.Skip(Items.IndexOf(label)).FirstOrDefault(accept);
        }

        static string Normalize(string s)
        {
            return Regex.Replace(s, @"\s+", " ").Trim().ToLowerInvariant();
        }
    }

    /// <summary>Walks the visual tree in order and makes the screen's items.</summary>
    sealed class Walker
    {
        readonly List<ScreenItem> items;

        public Walker(List<ScreenItem> items)
        {
            this.items = items;
        }

        /// <summary>
        /// fold: the item whose texts this element's texts join (a tappable container's labels);
        /// blocked: an InputTransparent ancestor keeps touches from this element.
        /// </summary>
        public void Walk(Element element, ScreenItem fold, bool blocked)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
                return;
            var selfBlocked = blocked || (visual != null && visual.InputTransparent);
            var childBlocked = blocked || (visual != null && visual.InputTransparent && (!(visual is Layout layout) || layout.CascadeInputTransparent));
            switch (element)
            {
                case Label label:
                    var labelText = LabelText(label);
                    var labelTap = selfBlocked ? null : TapOf(label);
                    if (labelTap != null)
                        Add("tap", label, fold, labelTap).Texts.Add(labelText ?? label.StyleId ?? nameof(Label));
                    else if (!string.IsNullOrWhiteSpace(labelText))
                    {
                        if (fold != null)
                            fold.Texts.Add(labelText);
                        else
                            Add("text", label, null, null).Texts.Add(labelText);
                    }
                    return;
                case Button button:
                    var buttonItem = Add("button", button, fold, selfBlocked ? null : () => Click(button));
                    AddText(buttonItem, button.Text);
                    AddImage(buttonItem, button.ImageSource);
                    return;
                case InputView input:
                    var inputItem = Add(input is Editor ? "editor" : input is SearchBar ? "search" : "entry", input, fold, null);
                    AddText(inputItem, input.Placeholder);
                    inputItem.Value = input.Text ?? "";
                    if (!selfBlocked && !input.IsReadOnly)
                        inputItem.Type = t => input.SetValueFromRenderer(InputView.TextProperty, t);
                    return;
                case Picker picker:
                    var pickerItem = Add("picker", picker, fold, null);
                    AddText(pickerItem, picker.Title);
                    pickerItem.Choices = picker.Items.ToList();
                    pickerItem.Selected = picker.SelectedIndex;
                    pickerItem.Value = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    if (!selfBlocked)
                        pickerItem.Pick = i => picker.SetValueFromRenderer(Picker.SelectedIndexProperty, i);
                    return;
                case Switch toggle:
                    Add("switch", toggle, fold, selfBlocked ? null : () => toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled))
                        .Value = toggle.IsToggled ? "on" : "off";
                    return;
                case CheckBox check:
                    Add("check", check, fold, selfBlocked ? null : () => check.SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked))
                        .Value = check.IsChecked ? "x" : " ";
                    return;
                case Image image:
                    var imageTap = selfBlocked ? null : TapOf(image);
                    if (imageTap != null)
                        AddImage(Add("tap", image, fold, imageTap), image.Source);
                    else if (fold != null)
                        AddImage(fold, image.Source);
                    return;
                case ListView list:
                    WalkList(list, fold, childBlocked);
                    return;
                case TableView table:
                    WalkTable(table, fold, childBlocked);
                    return;
                case ViewCell viewCell:
                    Walk(viewCell.View, fold, childBlocked);
                    return;
                case TextCell textCell:
                    if (fold != null)
                    {
                        AddText(fold, textCell.Text);
                        AddText(fold, textCell.Detail);
                    }
                    return;
            }
            var tap = selfBlocked ? null : TapOf(element);
            var own = tap != null ? Add("tap", element, fold, tap) : fold;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, own, childBlocked);
            if (tap != null && own.Texts.Count == 0 && own.Images.Count == 0 && element is View target && target.Parent is Grid grid)
            {
                // A bare tap target laid over other views (a row's or an icon's overlay) is named
                // by what lies under it in its grid.
                foreach (var under in grid.Children.Where(c => c != target && c.IsVisible && Within(c, target)))
                    Describe(under, own);
            }
        }

        static bool Within(View view, View area)
        {
            return Grid.GetRow(view) >= Grid.GetRow(area) && Grid.GetRow(view) + Grid.GetRowSpan(view) <= Grid.GetRow(area) + Grid.GetRowSpan(area)
                && Grid.GetColumn(view) >= Grid.GetColumn(area) && Grid.GetColumn(view) + Grid.GetColumnSpan(view) <= Grid.GetColumn(area) + Grid.GetColumnSpan(area);
        }

        static void Describe(Element element, ScreenItem item)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Label label)
                AddText(item, LabelText(label));
            else if (element is Image image)
                AddImage(item, image.Source);
            else
                foreach (var child in ((IElementController)element).LogicalChildren)
                    Describe(child, item);
        }

        void WalkList(ListView list, ScreenItem fold, bool blocked)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement, fold, blocked);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var index = i;
                var cell = cells[i];
                var row = Add("row", cell, fold, blocked ? null : () => controller.NotifyRowTapped(index, cell));
                row.Enabled = list.IsEnabled && cell.IsEnabled;
                Walk(cell, row, blocked);
            }
            if (controller.FooterElement != null)
                Walk(controller.FooterElement, fold, blocked);
        }

        void WalkTable(TableView table, ScreenItem fold, bool blocked)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                var title = model.GetSectionTitle(s);
                if (!string.IsNullOrEmpty(title))
                    Add("text", table, fold, null).Texts.Add(title);
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    int section = s, rowIndex = r;
                    var cell = model.GetCell(s, r);
                    var row = Add("row", cell, fold, blocked ? null : () => model.RowSelected(section, rowIndex));
                    row.Enabled = table.IsEnabled && cell.IsEnabled;
                    Walk(cell, row, blocked);
                }
            }
        }

        ScreenItem Add(string kind, Element element, ScreenItem parent, Action tap)
        {
            if (parent != null)
                parent.HasChildItems = true;
            var item = new ScreenItem { Kind = kind, Element = element, Tap = tap };
            if (element is VisualElement visual)
                item.Enabled = visual.IsEnabled;
            items.Add(item);
            return item;
        }

        static void AddText(ScreenItem item, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                item.Texts.Add(OneLine(text));
        }

        static void AddImage(ScreenItem item, ImageSource source)
        {
            var name = source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : null;
            if (!string.IsNullOrEmpty(name))
                item.Images.Add(name);
        }

        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return string.IsNullOrWhiteSpace(text) ? null : OneLine(text);
        }

        static string OneLine(string text)
        {
            return Regex.Replace(text, @"\s*\n\s*", " / ").Trim();
        }

        /// <summary>
        /// What a tap on the element does, or null: a button-like control is pressed, released and
        /// clicked (its renderer's touch and click); tap gestures are sent their tap.
        /// </summary>
        static Action TapOf(Element element)
        {
            if (element is IButtonController)
                return () => Click((IButtonController)element);
            var clicked = element.GetType().GetMethod("SendClicked", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
            if (clicked != null && element.GetType().GetEvent("Clicked") != null)
                return () => clicked.Invoke(element, null);
            if (element is View view)
            {
                // Gesture recognizers that need two or more taps get nothing from this tap,
                // whereas on Android a double tap sends them their Tapped.
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                if (taps.Count > 0)
                    return () => taps.ForEach(t => t.SendTapped(view));
            }
            return null;
        }

        static void Click(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }
    }
}
