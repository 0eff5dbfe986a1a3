// Stand-in for the browser's automation interfaces, the interop assembly Interop.SHDocVw. A browser is
// not rebuilt here: InternetExplorer opens no window, it only keeps Visible until Quit.
namespace SHDocVw;

public interface IWebBrowser2
{
    bool Visible { get; set; }
    void Quit();
}

public class InternetExplorer : IWebBrowser2
{
    public bool Visible { get; set; }

    public void Quit()
    {
        Visible = false;
    }
}
