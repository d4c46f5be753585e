using System;
using System.Net.Sockets;
using System.Globalization;
using System.Threading;
using System.Text;

internal class Server
{
    public static void Main() 
    {
        DateTime d;
        String s;    
        Encoding e = Encoding.ASCII;    //only deals with ascii
        
        // Set the current culture to invariant
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        //Listens to Port13
        TcpListener t = new TcpListener(13);  
        t.Start();
        Console.WriteLine("Waiting for clients to connect");
        Console.WriteLine("Press Ctrl+c to Quit...");
        while (true)
        {
            // Clients are served one at a time; the next waits here until this reply is sent.
            Socket c = t.AcceptSocket();	// waiting for connection

            // send back server time to client using Port13        
            d = DateTime.Now;  
            // With the invariant culture this is always "MM/dd/yyyy HH:mm:ss", 19 characters with
            // no line ending.
            s = d.ToShortDateString() + " " + d.ToLongTimeString();
            byte[] b = e.GetBytes(s.ToCharArray());   

            c.Send(b, b.Length, SocketFlags.None);
            // Closing is what tells the client the reply is complete.
            c.Close();
            Console.WriteLine ("Sent " + s);
        }  
    }
}
