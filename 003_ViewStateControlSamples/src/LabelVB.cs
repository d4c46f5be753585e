/*
 * Keeps a text and a font size in view state so both survive postbacks, then renders the text
 * HTML-encoded inside a font tag.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ViewStateControlSamples
{
    public class LabelVB : System.Web.UI.Control
    {

        public LabelVB()
        {
        }

        public string Text
        {
            get
            {
                return Conversions.ToString(ViewState["Text"]);
            }

            set
            {
                ViewState["Text"] = value;
            }
        }

        public int FontSize
        {
            get
            {
                // An unset entry is null, which ToInteger turns into 0.
                return Conversions.ToInteger(ViewState["FontSize"]);
            }

            set
            {
                ViewState["FontSize"] = value;
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter Output)
        {
            // Text is encoded so any markup characters in it show as literal text; FontSize is
            // written as a plain number.
            Output.Write("<font size=" + FontSize + ">" + System.Web.HttpUtility.HtmlEncode(Text) + "</font>");
        }
    }
}
