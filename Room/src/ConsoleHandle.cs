/*
 * Writes colour-coded server messages to the console and reads operator input. Colour names are
 * read from the Colors section of the settings file into static fields when the class is first
 * used, and getColor turns each name into a ConsoleColor. write chooses the colour and layout from
 * a numeric message type, while ReadInput prints a prompt in the read colour and then waits for a
 * line. The Params/showTime setting is read from the file again on every ordinary message, so a
 * change to it applies to the next message.
 */
using System;

namespace Room
{
    class ConsoleHandle : Config
    {
        //Константы класса
        public static string cRead = Config.GetConfig("Colors", "read");
        /// <summary>
        /// Each field holds the raw name from the file, and an absent key leaves an empty string,
        /// which getColor maps to Gray.
        /// </summary>
        public static string InfoColor = Config.GetConfig("Colors", "wInfo");
        public static string ErrorColor = Config.GetConfig("Colors", "wError");
        public static string QuestionColor = Config.GetConfig("Colors", "wQuest");
        public static string DebugColor = Config.GetConfig("Colors", "wDebug");
        public static string GoodColor = Config.GetConfig("Colors", "wGood");

        //Возвращает ConsoleColor по его строковому имени.
        public static ConsoleColor getColor(string col)
        {
            // Names must match exactly, including case, so text such as "red" or an empty string
            // falls through to Gray.
            switch (col)
            {
                case "Black": return ConsoleColor.Black;
                case "Blue": return ConsoleColor.Blue;
                case "Cyan": return ConsoleColor.Cyan;
                case "DarkBlue": return ConsoleColor.DarkBlue;
                case "DarkCyan": return ConsoleColor.DarkCyan;
                case "DarkGray": return ConsoleColor.DarkGray;
                case "DarkGreen": return ConsoleColor.DarkGreen;
                case "DarkMagenta": return ConsoleColor.DarkMagenta;
                case "DarkRed": return ConsoleColor.DarkRed;
                case "DarkYellow": return ConsoleColor.DarkYellow;
                case "Gray": return ConsoleColor.Gray;
                case "Green": return ConsoleColor.Green;
                case "Magenta": return ConsoleColor.Magenta;
                case "Red": return ConsoleColor.Red;
                case "White": return ConsoleColor.White;
                case "Yellow": return ConsoleColor.Yellow;
                default: return ConsoleColor.Gray;
            }
        }
        //Возвращает время и дату в различных форматах
        private static string getDateAndTime(int level)
        {
            // Each part is converted without zero padding, so 9:05:03 prints as [9:5:3].
            string day = DateTime.Now.Day.ToString();
            string month = DateTime.Now.Month.ToString();
            string year = DateTime.Now.Year.ToString();
            string hour = DateTime.Now.Hour.ToString();
            string min = DateTime.Now.Minute.ToString();
            string sec = DateTime.Now.Second.ToString();
            //[00:00:00]
            switch (level) { case 0: { return ("[" + hour + ":" + min + ":" + sec + "]"); } }
            //[00.00.0000 - 00:00:00]
            switch (level) { case 1: { return ("[" + day + "." + month + "." + year + " - " + hour + ":" + min + ":" + sec + "]"); } }
            // Any level other than 0 or 1 gets this text instead of a time.
            return "none";
        }
        //Имитация cin
        public static string ReadInput()
        {
            // The colour is left set after the prompt, so the echoed input appears in it too.
            Console.ForegroundColor = getColor(cRead);
            Console.Write("[server]<<");
            // ReadLine returns null at end of input, and Main uses that to leave its loop.
            return Console.ReadLine();
        }

        //Вывод в консоль.
        //type: 0 - инфо; 1 - ошибка.
        public static void write(int type, string shto)
        {
            //Цвет по типу.
            switch (type) { case 0: { Console.ForegroundColor = getColor(InfoColor); break; } }
            // At most one of these switches matches; a type outside 0 to 4 keeps the colour last
            // set and is then printed as an ordinary message.
            switch (type) { case 1: { Console.ForegroundColor = getColor(ErrorColor); break; } }
            switch (type) { case 2: { Console.ForegroundColor = getColor(QuestionColor); break; } }
            switch (type) { case 3: { Console.ForegroundColor = getColor(DebugColor); break; } }
            switch (type) { case 4: { Console.ForegroundColor = getColor(GoodColor); break; } }
            //Вывод. 
            if (type == 3)
            {
                //Вывод дополнительной информации.
                Console.WriteLine(shto);
                // Returning here means type 3 gets no prefix or timestamp.
                return;
            }
            // Type 2 is an indented prompt written without a newline, so the answer is typed on
            // the same line.
            if (type == 2)
            {
                Console.Write("        [" + shto + "]<<"); return;
            }
            // Only the exact value "1" turns on the time prefix, giving for example
            // [14:3:7][server]>>text.
            if (Config.GetConfig("Params","showTime")=="1")
            { Console.Write(getDateAndTime(0) + "[server]>>" + shto + "\n"); }
            else Console.Write("[server]>>" + shto + "\n");
        }
    }
}
