/*
 * Sets the console title and text color, then prints a logo resource, a credit line and a startup
 * message.
 */
using System;
namespace Room
{
    class About
    {
        public static void StartMain()
        {
            Console.Title = "Room v.1.0 [Server]";
            Console.ForegroundColor = ConsoleColor.DarkCyan;
            Console.WriteLine(Room.Properties.Resources.logo);
            Console.WriteLine("     Room [Server] by Lanvevia Corporation 2008-2011\n");
            Console.WriteLine("Запускаю...");
        }
    }
}
