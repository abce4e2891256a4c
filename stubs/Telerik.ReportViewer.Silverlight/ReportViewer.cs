// Stand-in for Telerik Reporting's Silverlight ReportViewer control: a plain WPF viewer. Before each render it
// raises RenderBegin so the view fills the parameter values, asks the report service (through the client the
// IReportServiceClientFactory makes) to render the report, and shows the pages as text, with editors for the
// visible parameters and buttons to refresh, save the report as PDF and print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Telerik.Reporting.Service;
using Telerik.Reporting.Service.SilverlightClient;

namespace Telerik.ReportViewer.Silverlight
{
    public interface IReportServiceClientFactory
    {
        Telerik.Reporting.Service.SilverlightClient.ReportServiceClient Create(Uri remoteAddress);
    }

    public class RenderBeginEventArgs : EventArgs
    {
        public RenderBeginEventArgs(IDictionary<string, object> parameterValues)
        {
            ParameterValues = parameterValues;
        }

        /// <summary>The values sent with the render; they stay set for the viewer's later renders.</summary>
        public IDictionary<string, object> ParameterValues { get; }
    }

    public delegate void RenderBeginEventHandler(object sender, RenderBeginEventArgs args);

    public enum ZoomMode { FullPage }

    public enum ScaleMode { System }

    public class ReportViewer : UserControl
    {
        /// <summary>The report's assembly-qualified type name.</summary>
        public static readonly DependencyProperty ReportProperty = DependencyProperty.Register(
            "Report", typeof(string), typeof(ReportViewer), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>The report service address (…/ReportService1.svc).</summary>
        public static readonly DependencyProperty ReportServerUriProperty = DependencyProperty.Register(
            "ReportServerUri", typeof(Uri), typeof(ReportViewer), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>The report service address, under the name some views bind.</summary>
        public static readonly DependencyProperty ServicePathProperty = DependencyProperty.Register(
            "ServicePath", typeof(Uri), typeof(ReportViewer), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty ReportServiceClientFactoryProperty = DependencyProperty.Register(
            "ReportServiceClientFactory", typeof(IReportServiceClientFactory), typeof(ReportViewer), new PropertyMetadata(null, OnSourceChanged));

        private readonly Dictionary<string, object> parameterValues = new Dictionary<string, object>();
        private readonly Dictionary<Parameter, FrameworkElement> editors = new Dictionary<Parameter, FrameworkElement>();
        private readonly WrapPanel parametersPanel = new WrapPanel { Margin = new Thickness(2) };
        private readonly Button refreshButton = new Button { Content = "Refresh", Margin = new Thickness(2), Padding = new Thickness(6, 1, 6, 1) };
        private readonly Button exportButton = new Button { Content = "Save as PDF", Margin = new Thickness(2), Padding = new Thickness(6, 1, 6, 1) };
        private readonly Button printButton = new Button { Content = "Print", Margin = new Thickness(2), Padding = new Thickness(6, 1, 6, 1) };
        private readonly TextBlock status = new TextBlock { Margin = new Thickness(6, 2, 2, 2), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBox document = new TextBox
                                            {
                                                IsReadOnly = true,
                                                FontFamily = new FontFamily("Courier New"),
                                                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                                                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                                            };
        private Telerik.Reporting.Service.SilverlightClient.ReportServiceClient client;
        private Uri clientAddress;
        private IReportServiceClientFactory clientFactory;
        private string[] pages = new string[0];
        private string exportPath;
        private bool renderPending;

        public ReportViewer()
        {
            var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
            toolbar.Children.Add(refreshButton);
            toolbar.Children.Add(exportButton);
            toolbar.Children.Add(printButton);
            toolbar.Children.Add(status);
            var layout = new DockPanel();
            DockPanel.SetDock(toolbar, Dock.Top);
            DockPanel.SetDock(parametersPanel, Dock.Top);
            layout.Children.Add(toolbar);
            layout.Children.Add(parametersPanel);
            layout.Children.Add(document);
            Content = layout;

            refreshButton.Click += (s, e) => Render();
            exportButton.Click += (s, e) => Export();
            printButton.Click += (s, e) => Print();
            Loaded += (s, e) => ScheduleRender();
        }

        public event RenderBeginEventHandler RenderBegin;

        public string Report
        {
            get { return (string)GetValue(ReportProperty); }
            set { SetValue(ReportProperty, value); }
        }

        public Uri ReportServerUri
        {
            get { return (Uri)GetValue(ReportServerUriProperty); }
            set { SetValue(ReportServerUriProperty, value); }
        }

        public Uri ServicePath
        {
            get { return (Uri)GetValue(ServicePathProperty); }
            set { SetValue(ServicePathProperty, value); }
        }

        public IReportServiceClientFactory ReportServiceClientFactory
        {
            get { return (IReportServiceClientFactory)GetValue(ReportServiceClientFactoryProperty); }
            set { SetValue(ReportServiceClientFactoryProperty, value); }
        }

        public bool ShowPrintButton
        {
            get { return printButton.Visibility == Visibility.Visible; }
            set { printButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowRefreshButton
        {
            get { return refreshButton.Visibility == Visibility.Visible; }
            set { refreshButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility ExportButtonVisibility
        {
            get { return exportButton.Visibility; }
            set { exportButton.Visibility = value; }
        }

        /// <summary>Kept for the views that set it; the stand-in has no document map, e-mail, zoom or scaling.</summary>
        public bool ShowDocumentMap { get; set; }

        public bool ShowSendEmailButton { get; set; }

        public ZoomMode ZoomMode { get; set; }

        public ScaleMode ScaleMode { get; set; }

        public double ZoomPercent { get; set; }

        public string OriginalReportPath { get; set; }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ReportViewer)d).ScheduleRender();
        }

        private void ScheduleRender()
        {
            if (renderPending || !IsLoaded)
            {
                return;
            }
            renderPending = true;
            Dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  renderPending = false;
                                                  Render();
                                              }),
                                   DispatcherPriority.Background);
        }

        private Telerik.Reporting.Service.SilverlightClient.ReportServiceClient Client()
        {
            var address = ReportServerUri ?? ServicePath;
            if (client == null || clientAddress != address || clientFactory != ReportServiceClientFactory)
            {
                clientAddress = address;
                clientFactory = ReportServiceClientFactory;
                client = clientFactory != null
                             ? clientFactory.Create(address)
                             : new Telerik.Reporting.Service.SilverlightClient.ReportServiceClient(new BasicHttpBinding(), new EndpointAddress(address));
                client.RenderAndCacheCompleted += OnRenderAndCacheCompleted;
                client.GetPageCompleted += OnGetPageCompleted;
                client.RenderCompleted += OnRenderCompleted;
            }
            return client;
        }

        private void Render()
        {
            if (string.IsNullOrEmpty(Report) || (ReportServerUri ?? ServicePath) == null)
            {
                return;
            }
            ReadEditors();
            RenderBegin?.Invoke(this, new RenderBeginEventArgs(parameterValues));
            status.Text = "Rendering…";
            Client().RenderAndCacheAsync(Report, parameterValues);
        }

        private void OnRenderAndCacheCompleted(object sender, RenderAndCacheEventArgs e)
        {
            if (e.RenderingResult != null)
            {
                ShowParameters(e.RenderingResult.Parameters);
            }
            if (e.Error != null || e.RenderingResult.HasError)
            {
                status.Text = "The report could not be rendered.";
                document.Text = e.Error != null ? e.Error.Message : e.RenderingResult.Error;
                return;
            }
            pages = new string[e.RenderingResult.PageCount];
            for (var i = 0; i < pages.Length; i++)
            {
                ((Telerik.Reporting.Service.SilverlightClient.ReportServiceClient)sender).GetPageAsync(i);
            }
        }

        private void OnGetPageCompleted(object sender, GetPageEventArgs e)
        {
            if (e.Error != null || e.PageInfo.HasError)
            {
                status.Text = e.Error != null ? e.Error.Message : e.PageInfo.Error;
                return;
            }
            pages[e.PageInfo.PageIndex] = e.PageInfo.Text;
            document.Text = string.Join("\n\n", pages.Where(p => p != null));
            status.Text = pages.Length + " page(s)";
        }

        private void ShowParameters(IEnumerable<Parameter> parameters)
        {
            parametersPanel.Children.Clear();
            editors.Clear();
            foreach (var parameter in parameters.Where(p => p.IsVisible))
            {
                parametersPanel.Children.Add(new TextBlock { Text = parameter.Text + ":", Margin = new Thickness(6, 2, 2, 2), VerticalAlignment = VerticalAlignment.Center });
                var text = parameter.Value is object[]
                               ? string.Join(", ", ((object[])parameter.Value).Select(Convert.ToString))
                               : Convert.ToString(parameter.Value);
                FrameworkElement editor;
                if (parameter.AvailableValues.Count > 0 && !parameter.MultiValue)
                {
                    var combo = new ComboBox { IsEditable = true, MinWidth = 120, ItemsSource = parameter.AvailableValues.Select(a => a.Value).ToList() };
                    var selected = parameter.AvailableValues.FindIndex(a => Equals(a.Key, parameter.Value));
                    combo.Text = selected >= 0 ? parameter.AvailableValues[selected].Value : text;
                    editor = combo;
                }
                else
                {
                    editor = new TextBox { Text = text, MinWidth = 120 };
                    if (parameter.AvailableValues.Count > 0)
                    {
                        editor.ToolTip = "Comma-separated; one or more of: " + string.Join(", ", parameter.AvailableValues.Select(a => a.Value));
                    }
                }
                editor.Margin = new Thickness(2);
                editors[parameter] = editor;
                parametersPanel.Children.Add(editor);
            }
            parametersPanel.Visibility = editors.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Puts the edited values of the visible parameters into the values sent with the next render.</summary>
        private void ReadEditors()
        {
            foreach (var pair in editors)
            {
                var parameter = pair.Key;
                var combo = pair.Value as ComboBox;
                var text = combo != null ? combo.Text : ((TextBox)pair.Value).Text;
                Func<string, object> value = t =>
                                             {
                                                 var index = parameter.AvailableValues.FindIndex(a => a.Value == t);
                                                 return index >= 0 ? parameter.AvailableValues[index].Key : t;
                                             };
                if (parameter.MultiValue)
                {
                    parameterValues[parameter.Name] = text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).Select(value).ToArray();
                }
                else
                {
                    parameterValues[parameter.Name] = value(text.Trim());
                }
            }
        }

        private void Export()
        {
            // Only PDF can be saved here, whereas Telerik's viewer also offers the report
            // service's other export formats.
            var dialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", DefaultExt = "pdf" };
            if (string.IsNullOrEmpty(Report) || dialog.ShowDialog() != true)
            {
                return;
            }
            exportPath = dialog.FileName;
            ReadEditors();
            status.Text = "Saving…";
            Client().RenderAsync("PDF", Report, parameterValues);
        }

        private void OnRenderCompleted(object sender, RenderEventArgs e)
        {
            if (exportPath == null)
            {
                return;
            }
            if (e.Error != null || e.RenderingResult.HasError)
            {
                status.Text = e.Error != null ? e.Error.Message : e.RenderingResult.Error;
            }
            else
            {
                File.WriteAllBytes(exportPath, e.RenderingResult.DocumentBytes);
                status.Text = "Saved " + exportPath;
            }
            exportPath = null;
        }

        private void Print()
        {
            var dialog = new PrintDialog();
            if (pages.Length == 0 || dialog.ShowDialog() != true)
            {
                return;
            }
            // The printout holds only each page's text in a monospace flow, with every page
            // starting on a new sheet. The report's layout, graphics and page size are not
            // printed, as they are in Telerik's viewer.
            var flow = new FlowDocument { FontFamily = document.FontFamily, FontSize = 11, ColumnWidth = double.MaxValue };
            foreach (var page in pages.Where(p => p != null))
            {
                flow.Blocks.Add(new Paragraph(new Run(page)) { BreakPageBefore = flow.Blocks.Count > 0 });
            }
            dialog.PrintDocument(((IDocumentPaginatorSource)flow).DocumentPaginator, Report);
        }
    }
}
