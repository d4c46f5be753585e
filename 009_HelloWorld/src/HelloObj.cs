using System.Text;

namespace HelloWorld
{
    /// <summary>
    /// Greets "World" until FirstName is set; the message always ends with "!".
    /// </summary>
    public class HelloObj
	{
		private string _name;

		public HelloObj() => _name = null;

		public string FirstName
		{
			get => _name;
			set => _name = value;
		}

		public string SayHello()
		{
			var returnMessage = new StringBuilder("Hello ");

			// Only null falls back to "World"; an empty string yields "Hello !" since it is not
			// null.
			if (_name == null)
			{
				returnMessage.Append("World");
			}
			else
			{
				returnMessage.Append(_name);
			}

			returnMessage.Append("!");

			return returnMessage.ToString();
		}
	}
}
