using System;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Threading;

public class DateTimeServer {
   [STAThread]
   public static void Main() {
      Encoding ASCII = Encoding.ASCII;
      // Use the invariant culture for formatting the date and time.
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      // Create a TcpListener to listen on port 13.
      TcpListener RemoteDateTime = new TcpListener(13);
      RemoteDateTime.Start();

      // Display Status text to user.
      Console.WriteLine("Waiting for clients to connect");
      Console.WriteLine("Press Ctrl+c to Quit...");

      // The loop never exits; Ctrl+C ending the process is the only stop.
      while (true) {
         // Blocking call accepts new requests for date/time.
         Socket s = RemoteDateTime.AcceptSocket();

         // Collect the current date and time.
         DateTime d = DateTime.Now;
         // With the invariant culture this yields month/day/year and 24-hour time, so the text is
         // the same on any machine regardless of its regional settings.
         String dateTime = d.ToShortDateString() + " " + d.ToLongTimeString();

         // Prepare the time to send to the client.
         Byte[] byteDateTime = ASCII.GetBytes(dateTime.ToCharArray());

         // Send the current date and time.
         s.Send(byteDateTime, byteDateTime.Length, SocketFlags.None);
         // Closing right after the send tells the client the reply is complete, since the protocol
         // has no terminator.
         s.Close();
         Console.WriteLine("Sent " + dateTime);
      }
   }
}
