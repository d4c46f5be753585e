/*
 * Renders a button whose text is a key into this assembly's LocalizedStringsCS resources, through
 * one lazily created ResourceManager.
 */
using System.Resources;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace LocalizedControlsCS
{
	internal class ResourceFactory
	{
		private static ResourceManager _rm;

		public static ResourceManager RManager
		{
			get
			{
				if(_rm == null)
					_rm = new ResourceManager("LocalizedStringsCS",Assembly.GetExecutingAssembly(),null);
				return _rm;
			}
		}

	}
	public class LocalizedButton : Button
	{
		protected override void Render(HtmlTextWriter writer)
		{
			// This overwrites Text itself, so any later render uses the translated string as the
			// lookup key.
			base.Text = ResourceFactory.RManager.GetString(base.Text);
			base.Render(writer);
		}
	}
}
