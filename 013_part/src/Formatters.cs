using System;
using System.Messaging;

public class Formatters  {

	public Formatters()  {
	}
	
	
	/// <summary>
	/// MSMQ exposes COM components, so the main thread uses a single-threaded apartment.
	/// </summary>
	[STAThread]  
	public static void Main() {
		// One queue object sends all three messages; each Send uses whichever Formatter is
		// assigned at that moment.
		MessageQueue myQueue;

		// Connect to a queue on the local computer.
		string queuePath=".\\FormattersSample";

		// Check first because MessageQueue.Create throws if the queue already exists; the path
		// form ".\\name" means a public queue on this computer.
		if (!MessageQueue.Exists(queuePath))
			MessageQueue.Create(queuePath);

		// Create the instance with its path into the constructor or
		// create the instance first and then assign its path.
		myQueue = new MessageQueue(queuePath);

		// Create an order and assign the object to a message body.
		Order myOrder = new Order();					
		myOrder.OrderId = 102;
		myOrder.ItemDescription = "MS Visual Studio 7";

		// Create a message with a body of the Order.
		// Set its XML MessageFormatter.
		myQueue.Formatter = new XmlMessageFormatter();

		// Send the message.
		myQueue.Send(myOrder);
		
		// Create a message with a body of the Order.
		// Set its binary MessageFormatter.
		myQueue.Formatter = new BinaryMessageFormatter();

		// Send the message.
		myQueue.Send(myOrder);

		// Create a message with a body of a number.
		// Set its ActiveX MessageFormatter.
		myQueue.Formatter = new ActiveXMessageFormatter();

		// Send the message.
		myQueue.Send(10);
	}
}
