// Stand-in for the ModernUI WPF control library: the windows and controls the project uses, as
// plain WPF controls whose templates are built in code (no theme resources).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Dialogs;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>The application's window type; a plain Window.</summary>
    public class ModernWindow : Window
    {
    }

    /// <summary>
    /// A window that shows its Content above a row made of its Grids followed by its Buttons.
    /// Without other buttons it shows CloseButton.
    /// </summary>
    public class ModernDialog : ModernWindow
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(
            nameof(Buttons), typeof(IEnumerable<Button>), typeof(ModernDialog));

        public static readonly DependencyProperty GridsProperty = DependencyProperty.Register(
            nameof(Grids), typeof(IEnumerable<Grid>), typeof(ModernDialog));

        public ModernDialog()
        {
            OkButton = CreateButton(DialogButtonCaptions.Ok, () => EndDialog(true));
            OkButton.IsDefault = true;
            CancelButton = CreateButton(DialogButtonCaptions.Cancel, () => EndDialog(false));
            CancelButton.IsCancel = true;
            CloseButton = CreateButton(DialogButtonCaptions.Close, Close);

            Buttons = new[] { CloseButton };
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            Template = CreateTemplate();
        }

        /// <summary>Sets DialogResult to true (closing the dialog).</summary>
        public Button OkButton { get; }

        /// <summary>Sets DialogResult to false (closing the dialog).</summary>
        public Button CancelButton { get; }

        /// <summary>Closes the dialog.</summary>
        public Button CloseButton { get; }

        /// <summary>The buttons at the bottom right, in order.</summary>
        public IEnumerable<Button> Buttons
        {
            get => (IEnumerable<Button>)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }

        /// <summary>Extra elements (e.g. a check box) shown left of the buttons.</summary>
        public IEnumerable<Grid> Grids
        {
            get => (IEnumerable<Grid>)GetValue(GridsProperty);
            set => SetValue(GridsProperty, value);
        }

        private static Button CreateButton(string caption, Action onClick)
        {
            var button = new Button { Content = caption, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (sender, e) => onClick();
            return button;
        }

        /// <summary>A dialog shown with Show (not ShowDialog) has no DialogResult; it is closed.</summary>
        private void EndDialog(bool result)
        {
            try
            {
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(DockPanel.DockProperty, Dock.Bottom);
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            row.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            row.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 16, 0, 0));
            row.AppendChild(CreateItemsRow(GridsProperty));
            row.AppendChild(CreateItemsRow(ButtonsProperty));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(row);
            dock.AppendChild(content);

            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(dock);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new Thickness(24, 16, 24, 16));
            border.AppendChild(adorner);

            return new ControlTemplate(typeof(ModernDialog)) { VisualTree = border };
        }

        private static FrameworkElementFactory CreateItemsRow(DependencyProperty source)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(source));
            items.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            items.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            return items;
        }
    }

    /// <summary>A button drawn as an icon (IconData) inside a circle, followed by its Content.</summary>
    public class ModernButton : Button
    {
        public static readonly DependencyProperty IconDataProperty = DependencyProperty.Register(
            nameof(IconData), typeof(Geometry), typeof(ModernButton));

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
            nameof(IconWidth), typeof(double), typeof(ModernButton), new PropertyMetadata(12.0));

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
            nameof(IconHeight), typeof(double), typeof(ModernButton), new PropertyMetadata(12.0));

        public static readonly DependencyProperty EllipseDiameterProperty = DependencyProperty.Register(
            nameof(EllipseDiameter), typeof(double), typeof(ModernButton), new PropertyMetadata(22.0));

        public static readonly DependencyProperty EllipseStrokeThicknessProperty = DependencyProperty.Register(
            nameof(EllipseStrokeThickness), typeof(double), typeof(ModernButton), new PropertyMetadata(1.0));

        public ModernButton()
        {
            Template = CreateTemplate();
        }

        public Geometry IconData
        {
            get => (Geometry)GetValue(IconDataProperty);
            set => SetValue(IconDataProperty, value);
        }

        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        public double EllipseDiameter
        {
            get => (double)GetValue(EllipseDiameterProperty);
            set => SetValue(EllipseDiameterProperty, value);
        }

        public double EllipseStrokeThickness
        {
            get => (double)GetValue(EllipseStrokeThicknessProperty);
            set => SetValue(EllipseStrokeThicknessProperty, value);
        }

        private static ControlTemplate CreateTemplate()
        {
            var ellipse = new FrameworkElementFactory(typeof(Ellipse));
            ellipse.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(ForegroundProperty));
            ellipse.SetValue(Shape.StrokeThicknessProperty, new TemplateBindingExtension(EllipseStrokeThicknessProperty));

            var icon = new FrameworkElementFactory(typeof(Path));
            icon.SetValue(Path.DataProperty, new TemplateBindingExtension(IconDataProperty));
            icon.SetValue(Shape.FillProperty, new TemplateBindingExtension(ForegroundProperty));
            icon.SetValue(Shape.StretchProperty, Stretch.Uniform);
            icon.SetValue(WidthProperty, new TemplateBindingExtension(IconWidthProperty));
            icon.SetValue(HeightProperty, new TemplateBindingExtension(IconHeightProperty));

            var circle = new FrameworkElementFactory(typeof(Grid));
            circle.SetValue(WidthProperty, new TemplateBindingExtension(EllipseDiameterProperty));
            circle.SetValue(HeightProperty, new TemplateBindingExtension(EllipseDiameterProperty));
            circle.AppendChild(ellipse);
            circle.AppendChild(icon);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var root = new FrameworkElementFactory(typeof(StackPanel));
            root.Name = "Root";
            root.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            root.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            root.AppendChild(circle);
            root.AppendChild(content);

            // Only the disabled state is drawn, as the whole row at 0.4 opacity. The ModernUI
            // button also changes its colours on mouse-over and press through its theme styles,
            // but this stub shows no hover or pressed feedback.
            var template = new ControlTemplate(typeof(ModernButton)) { VisualTree = root };
            var disabled = new Trigger { Property = IsEnabledProperty, Value = false };
            disabled.Setters.Add(new Setter(OpacityProperty, 0.4, "Root"));
            template.Triggers.Add(disabled);
            return template;
        }
    }

    /// <summary>A busy indicator: an indeterminate bar shown while IsActive is true.</summary>
    public class ModernProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ModernProgressRing), new PropertyMetadata(false));

        public ModernProgressRing()
        {
            // The ModernUI control draws an animated ring from theme styles. This stub shows an
            // indeterminate ProgressBar instead. The converter turns IsActive false into
            // Collapsed, so an inactive indicator takes no space in the layout.
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            bar.SetValue(HeightProperty, 6.0);
            bar.SetBinding(VisibilityProperty, new Binding(nameof(IsActive))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter(),
            });
            Template = new ControlTemplate(typeof(ModernProgressRing)) { VisualTree = bar };
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }

    /// <summary>
    /// A content control that shows the page its Source names (or any Content set directly). The
    /// page is loaded after the setter, on the dispatcher, and kept for its Uri.
    /// </summary>
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(Uri), typeof(ModernFrame),
            new PropertyMetadata(null, (d, e) => ((ModernFrame)d).OnSourceChanged()));

        private readonly PageCache pages = new PageCache();

        /// <summary>
        /// Setting Source only swaps the page shown. Unlike ModernUI's frame, this stub keeps no
        /// back history and raises no Navigating or Navigated events, so anything waiting on those
        /// events never runs.
        /// </summary>
        private void OnSourceChanged()
        {
            pages.ShowLater(this, () => Source, page => Content = page);
        }

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }

    public enum TabLayout
    {
        Tab,
        List,
    }

    public class SourceEventArgs : EventArgs
    {
        public SourceEventArgs(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; }
    }

    /// <summary>
    /// Its Links as a row (Layout Tab) or a column (Layout List) beside the page of SelectedSource.
    /// Choosing a link sets SelectedSource; each change raises SelectedSourceChanged and shows that
    /// page, loaded after the setter on the dispatcher and kept for its Uri.
    /// </summary>
    public class ModernTab : Control
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            nameof(Layout), typeof(TabLayout), typeof(ModernTab),
            new PropertyMetadata(TabLayout.Tab, (d, e) => ((ModernTab)d).ApplyLayout()));

        public static readonly DependencyProperty LinksProperty = DependencyProperty.Register(
            nameof(Links), typeof(LinkCollection), typeof(ModernTab));

        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register(
            nameof(SelectedSource), typeof(Uri), typeof(ModernTab),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ModernTab)d).OnSelectedSourceChanged((Uri)e.NewValue)));

        private static readonly DependencyProperty PageProperty = DependencyProperty.Register(
            "Page", typeof(object), typeof(ModernTab));

        private const string LinksPart = "PART_Links";

        private readonly PageCache pages = new PageCache();

        public ModernTab()
        {
            SetValue(LinksProperty, new LinkCollection());
            Template = CreateTemplate();
        }

        public event EventHandler<SourceEventArgs> SelectedSourceChanged;

        public TabLayout Layout
        {
            get => (TabLayout)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        public LinkCollection Links
        {
            get => (LinkCollection)GetValue(LinksProperty);
            set => SetValue(LinksProperty, value);
        }

        public Uri SelectedSource
        {
            get => (Uri)GetValue(SelectedSourceProperty);
            set => SetValue(SelectedSourceProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyLayout();
        }

        /// <summary>No source (e.g. the selected link was removed) shows no page and raises no event.</summary>
        private void OnSelectedSourceChanged(Uri source)
        {
            pages.ShowLater(this, () => SelectedSource, page => SetValue(PageProperty, page));
            if (source != null)
            {
                SelectedSourceChanged?.Invoke(this, new SourceEventArgs(source));
            }
        }

        private void ApplyLayout()
        {
            if (!(GetTemplateChild(LinksPart) is ListBox list))
            {
                return;
            }
            bool row = Layout == TabLayout.Tab;
            DockPanel.SetDock(list, row ? Dock.Top : Dock.Left);
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, row ? Orientation.Horizontal : Orientation.Vertical);
            list.ItemsPanel = new ItemsPanelTemplate(panel);
        }

        private static ControlTemplate CreateTemplate()
        {
            // One link: its name in DisplayNameColor on TabSelectColor; the colour strings are
            // converted to brushes by the bindings (an empty string leaves the default).
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding(nameof(Link.DisplayName)));
            name.SetBinding(TextBlock.ForegroundProperty, new Binding(nameof(Link.DisplayNameColor)));
            name.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 6, 10, 6));

            var entry = new FrameworkElementFactory(typeof(Border));
            entry.SetBinding(Border.BackgroundProperty, new Binding(nameof(Link.TabSelectColor)));
            entry.SetBinding(Border.BorderBrushProperty, new Binding(nameof(Link.TabBorderBrush)));
            entry.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1));
            entry.AppendChild(name);

            var container = new Style(typeof(ListBoxItem));
            container.Setters.Add(new Setter(IsEnabledProperty, new Binding(nameof(Link.IsEnabled))));
            container.Setters.Add(new Setter(BackgroundProperty, new Binding(nameof(Link.TabBackGround))));
            container.Setters.Add(new Setter(CursorProperty, new Binding(nameof(Link.TabCursor))));

            var list = new FrameworkElementFactory(typeof(ListBox));
            list.Name = LinksPart;
            list.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(LinksProperty));
            list.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate(typeof(Link)) { VisualTree = entry });
            list.SetValue(ItemsControl.ItemContainerStyleProperty, container);
            list.SetValue(Selector.SelectedValuePathProperty, nameof(Link.Source));
            list.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            list.SetBinding(Selector.SelectedValueProperty, new Binding(nameof(SelectedSource))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
            });

            // The ModernUI tab hosts its pages in a ModernFrame. This stub uses a ContentPresenter
            // bound to the private Page property, so a page shown here gets no frame navigation
            // events.
            var page = new FrameworkElementFactory(typeof(ContentPresenter));
            page.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(PageProperty));
            page.SetValue(FrameworkElement.MarginProperty, new Thickness(16, 8, 0, 0));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(list);
            dock.AppendChild(page);
            return new ControlTemplate(typeof(ModernTab)) { VisualTree = dock };
        }
    }
}
