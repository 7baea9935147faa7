/*
 * Shows the user manual PDF in a help window, and once the grid has loaded switches to a facing
 * layout and jumps to one chapter bookmark. Closing the window resets a shared instance counter to
 * zero.
 */
using C1.WPF.PdfViewer;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ToolHelpView.xaml
    /// </summary>
    public partial class ToolHelpView : MetroWindow
    {
        List<Bookmark> bookmarks = new List<Bookmark>();
        public ToolHelpView()
        {
            InitializeComponent();
            // The path is built from the current working directory, not the executable's folder.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Modular IO User Manual.pdf");
            if(File.Exists(path))
            {
                c1PdfViewer.LoadDocument(path);            
            }
            c1PdfViewer.ViewMode = ViewMode.SinglePage;
            
        }
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure while reading bookmarks or changing pages is swallowed, and the viewer
            // is left as it is.
            try
            {
                bookmarks = c1PdfViewer.Bookmarks.ToList();
                c1PdfViewer.ViewMode = ViewMode.FacingContinuous;
                foreach (var bookmark in bookmarks)
                {
                    // The match is exact, double space included. If more than one bookmark
                    // matches, the last one decides the page.
                    if (bookmark.Title == "4 Modular IO  Configurator")
                    {
                        c1PdfViewer.GoToPage(bookmark.Page);
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            Infrastructure.Constants.NumberOfAllowedInstances = 0;
            
        }
    }
}
