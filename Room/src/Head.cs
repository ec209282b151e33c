using System;

namespace Room
{
    class Head : ConsoleHandle
    {
        public static bool echo = true; // Вывод подсказки у ввода
        public static string LastCommand = ""; // Ввод с клавиатуры

        static void Main(string[] args)
        {
            About.StartMain();
            Sessions.sSetNullTable();//Занести все сессии в Т/У.
            BlockLists.bSetNullTable(0);  // Занести все id в Т/У .
            BlockLists.bSetNullTable(1);

            BlockLists.bAutoUnBan(0);
            BlockLists.bAutoUnBan(1);

            while (echo)
            {
                LastCommand = ReadInput();
                if (LastCommand == null) break;
                Commands.RunCommand(LastCommand);
            }
            Console.ForegroundColor = ConsoleColor.DarkCyan;
            Console.WriteLine("Нажмите любую кнопку для выхода...");
            Console.ReadKey(true);
        }
    }
}
