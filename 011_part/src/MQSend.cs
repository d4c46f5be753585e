using System;
using System.Windows.Forms;
using System.Messaging;

public class MQSend
{
	public MQSend()
	{
	}

    [STAThreadAttribute]
    public static void Main()
    {
        // Element 0 of GetCommandLineArgs is the program name, so the user's queue and message sit
        // at 1 and 2 and a correct call gives a length of exactly 3.
        string ThisExe = Environment.GetCommandLineArgs()[0];
        
        String queueName;
        if (Environment.GetCommandLineArgs().Length != 3)
            Console.WriteLine ("Usage: " + ThisExe +  " <queue> <message>");
        else
        {
            // Sent as a plain string, so the queue's default formatter serializes it as the
            // message body.
            string msg = Environment.GetCommandLineArgs()[2];
            queueName = Environment.GetCommandLineArgs()[1];
        
            MessageQueue msgQueue;

            // Set the path to the message queue on the local machine.
            string thePath = @".\" + queueName;

            // Ensure that the message queue exists.
            if (!(MessageQueue.Exists(thePath)))
                                {
                                    // If it doesn't exist, create it.
                MessageQueue.Create(thePath);
                                }

             // Create a new instance of the queue type.
            msgQueue = new MessageQueue(thePath);

            // Send a message to the message queue.
             msgQueue.Send(msg);
        }
        
        // Reached on both the usage and the send path, so the window stays open until Enter either
        // way.
        Console.WriteLine();
        Console.WriteLine("Press Enter to continue...");  
        Console.ReadLine();
    }
}
