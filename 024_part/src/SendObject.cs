/*
 * Builds a Customer with a first and last name and sends it as one message to the MQSendSample
 * queue on the local computer, creating that queue first if it does not exist.
 */
using System;
using System.Messaging;

public class Customer 
{
    protected String last;
    protected String first;

    /// <summary>
    /// The queue's default XML formatter needs a public parameterless constructor and writes only
    /// read/write properties, so FullName is not sent.
    /// </summary>
    public Customer() {}

    public String LastName
    {
        get 
        {
            return last;
        }
        set 
        {
            last = value;
        }
    }

    public String FirstName
    {
        get 
        {
            return first;
        }
        set 
        {
            first = value;
        }
    }

    public String FullName
    {
        get 
        {
            // The names are joined with no separator, so "Nicolaus" and "Copernicus" give
            // "NicolausCopernicus".
            return FirstName + LastName;
        }
    }
}

public class SendObject
{
    [STAThread]
    public static void Main()  
    {
        Customer customer;
        MessageQueue myQueue;

        // Connect to a queue on the local computer.
        if (!MessageQueue.Exists(".\\MQSendSample"))
        {
            MessageQueue.Create(".\\MQSendSample");
        }
        myQueue = new MessageQueue(".\\MQSendSample");
        
        // Create a new customer.
        customer = new Customer();
        customer.LastName = "Copernicus";
        customer.FirstName = "Nicolaus";

        // Send the Customer to the queue.
        myQueue.Send(customer);
    }
}
