using Chromium.WebBrowser;
using Net.HtmlUI;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 页面所在的浏览器控件：承载页面的窗口和它的浏览器
    /// </summary>
    public class BrowserControl
    {
        public BrowserControl(Formium form)
        {
            Form = form;
        }

        public Formium Form { get; }

        public BrowserCore Chromium
        {
            get { return Form.Chromium; }
        }
    }
}
