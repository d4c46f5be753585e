using System;

internal class App
{
    [STAThread()]
    public static void Main()
    {
        // create a bit array of 14 bits
        BitArray p = new BitArray(14);

        // set the first seven bits to true using the 'set' index property
        int MyVal = 0;

        do
        {
            // Covers 0 to 13, all fourteen valid positions, writing true for 0–6 and false for
            // 7–13.
            p[MyVal] = MyVal < 7;

            MyVal = MyVal + 1;
        }
        while (MyVal <= 13);

        // now display the values of the array using the 'get' index property
        MyVal = 0;
        do
        {
            string MyStr;

            if (p[MyVal])
                MyStr = "On";
            else
            {
                MyStr = "Off";
            }

            Console.WriteLine("Bit {0} is {1}", MyVal, MyStr);

            MyVal = MyVal + 1;
        }
        while (MyVal <= 13);

        Console.Write("Press Enter to close window...");
        // Blocks so the window stays open until input arrives.
        Console.Read();
    }
}
