// Stand-in for the browser's automation library (ExplorerLib), a host that is not rebuilt here: one
// browser object that raises TitleChange, with the new title, each time it navigates. No page is
// fetched, so the title it reports is the address navigated to.
namespace ExplorerLib
{
    public delegate void TitleChangeEventHandler(string Text);

    public class Explorer
    {
        public event TitleChangeEventHandler TitleChange;

        public void Navigate(string url)
        {
            if (TitleChange != null)
                TitleChange(url);
        }
    }
}
