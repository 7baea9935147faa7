// Stand-in for the ComponentOne PDF viewer (in C1.WPF.4 here), which no package registry serves. A PDF renderer is not
// rebuilt: the control shows the loaded file's path as a link that opens the file in the system's PDF program, it has
// no bookmarks (so part 003's help window stays on its first page), ViewMode is kept as a setting and GoToPage
// has no page to move to.
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Documents;

namespace C1.WPF.PdfViewer
{
    public enum ViewMode
    {
        SinglePage,
        FacingContinuous
    }

    public class Bookmark
    {
        public string Title { get; set; }

        public int Page { get; set; }
    }

    public class C1PdfViewer : ContentControl
    {
        public IEnumerable<Bookmark> Bookmarks { get; } = new List<Bookmark>();

        public ViewMode ViewMode { get; set; }

        public void LoadDocument(string path)
        {
            var link = new Hyperlink(new Run(path));
            link.Click += (sender, e) => Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            Content = new TextBlock(link);
        }

        /// <summary>
        /// No pages are drawn here, so there is no page to move to.
        /// </summary>
        public void GoToPage(int page)
        {
        }
    }
}
