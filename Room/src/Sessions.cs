/*
 * Keeps an in-memory table of client sessions with a fixed number of rows, read from Net/cSes in
 * the settings file when the class is first used. Each row holds a session, an IP, a host name and
 * a client version, and the string (none) marks a free row. sSetNullTable must run before the
 * first add, because new rows are null and sIsRangeMas treats only (none) as free; Main calls it
 * at startup. Adding fills the first free row, deleting clears every row whose session matches,
 * and sWriteTable prints the rows in use.
 */
using System;
namespace Room
{
    class Sessions
    {
        //Константы класса
        public static int cses = Convert.ToInt32(Config.GetConfig("Net", "cSes")); // Кол-во сессий

        //Таблица (сессии)
        public static string[,] sess = new string[cses, 4];//0 - session; 1 - ip; 2 - hostname; 3 - client version;

        //Методы
        public static int sIsRangeMas() // Свободное значение в массиве.
        {
            // -1 means no free row, whether the table has zero rows or every row is taken.
            int iz = -1;
            if (cses == 0)
            {
                ConsoleHandle.write(3, "[sSetNullTable] In Table rows = 0. Not edit table."); return iz;
            }
            else 
                for (int k = 0; k < cses; k++)
            {
                // Only column 0 is checked, and the search stops at the first free row, so a row
                // freed by a delete is the next to be reused; for example, with rows 0 and 1 taken
                // and row 0 deleted, the next add goes to row 0.
                if (sess[k, 0] == "(none)") { iz = k; break; }   
            }
            return iz;
        }
        public static void sSetNullTable() // Занести все элементы таблицы в null.
        {
            if (cses == 0) { ConsoleHandle.write(1, "[sSetNullTable] In Table rows = 0. Not edit table."); return; }
            for (int k = 0; k < cses; k++)
            {
                for (int j = 0; j < 4; j++)
                {
                    sess[k, j] = "(none)";
                }
            }
            ConsoleHandle.write(3, "[sSetNullTable] All elements in Table Sessions set Null.");
        }
        public static bool sAddSes(string s, string ip, string hn, string cv) // Дабавить сессии.
        {
            // A full table returns false before anything is written; the search is run again on
            // the next line to get the row index.
            if (sIsRangeMas() == -1) { ConsoleHandle.write(1, "[sAddSes] In array not null elements."); return false; }
            int iz = sIsRangeMas();
            // Values are stored as given, so adding an existing session again gives it a second
            // row.
            sess[iz, 0] = s;
            sess[iz, 1] = ip;
            sess[iz, 2] = hn;
            sess[iz, 3] = cv;

            ConsoleHandle.write(3, "[sAddSes] Session added.");
            return true;
        }
        public static bool sDelSes(string s) // Удаление сессии.
        {
            if (cses == 0) { ConsoleHandle.write(3, "[sDelSes] In Table rows = 0. Not edit table."); return false; }
            int x = -1;
            // The loop does not stop at a match, so every row holding that session is cleared; x
            // keeps the last matching row and only marks that one was found.
            for (int k = 0; k < cses; k++)
            {
                if (sess[k, 0] == s)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        sess[k, j] = "(none)";
                    }
                    x = k;
                }
            }
            if (x == -1) { ConsoleHandle.write(3, "[sDelSes] Session not find in the Table. Not deleted."); return false; }
            ConsoleHandle.write(3, "[sDelSes] Session deleted.");
            return true;
        }

        public static void sWriteTable() //Вывести в консоль таблицу сессий
        {
            // This heading sets the info colour, and the rows below, written straight to Console,
            // appear in the same colour.
            ConsoleHandle.write(0, "Таблица сессий (Max count = " + cses + "):" + "\n" + "[session] [ip] [hostname] [clientversion]");
            for (int k = 0; k < cses; k++)
            {
                // Free rows are skipped, so only rows in use are printed, each as four bracketed
                // columns.
                if (sess[k,0] == "(none)") { continue; }
                for (int j = 0; j < 4; j++)
                {
                    Console.Write("[" + sess[k, j] + "] ");
                }
                Console.WriteLine();
            }
        }
    }
}
