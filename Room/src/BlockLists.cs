/*
 * Keeps two fixed ban tables, one for addresses and one for names, each 50 rows of 5 text columns:
 * value, banned by, ban time, unban time and reason. A row is free when its first column holds
 * "(none)", so bSetNullTable must fill a table before bIsRangeMas can find space and bAddBan can
 * write to it. bAddBan takes the first free row and refuses duplicates found by bBaned. RemoveBan
 * resets the row that bBaned finds. bAutoUnBan parses each stored unban time and calls RemoveBan
 * once that time has passed. Every method takes tp, 0 for addresses and 1 for names, and for any
 * other value changes nothing and prints nothing.
 */
using System;
namespace Room
{
    class BlockLists
    {
        //Константы класса
        private const int cbl = 50;  // Кол-во банов
        /// <summary>
        /// Columns per row, which bAddBan fills as value, banned by, ban time, unban time and
        /// reason at indices 0 to 4. RemoveBan clears indices 0 to 4 with a literal bound, so it
        /// covers the whole row only while this stays 5.
        /// </summary>
        public const int BlockFieldCount = 5; // Кол-во парметров
        /// <summary>
        /// These values match the tp argument that every method in the class switches on, 0 for the
        /// address table and 1 for the name table.
        /// </summary>
        public const int IPs = 0;   // Блок лист IP-адресов (tp = 0)
        public const int Names = 1; // Блок лист имён (tp = 1)

        // Таблица забаненных IP-адрессов
        public static string[,] blockIPs = new string[cbl, BlockFieldCount];

        // Таблица забаненных имён (никнеймов)
        public static string[,] blockNames = new string[cbl, BlockFieldCount];

        // Автоматическая разблокировка (таблица(флаг)):
        /*
         * tp = 0 -> IP-адреса:
         * tp = 1 -> Имена:
                    */
        public static void bAutoUnBan(int tp)
        {
            // Counts only removals that RemoveBan confirms; the per-entry message below prints
            // whether or not the removal succeeded.
            int unblocked = 0;
            switch (tp) //Отменить бан с данным флагом (tp):
            {
                case 0:
                    for(int k = 0; k<cbl; k++)
                    {
                        // Free rows hold "(none)" in both time columns, and a zero-hour ban stores
                        // equal start and end strings, so both are skipped. Rows that are still
                        // null before bSetNullTable also compare equal and are skipped.
                        if(blockIPs[k,2] != blockIPs[k, 3])
                        {
                            DateTime now = DateTime.Now;
                            // Parses the text that bAddBan wrote with DateTime.ToString under the
                            // current culture; a culture change between writing and parsing can
                            // make Parse throw a FormatException.
                            DateTime chek = DateTime.Parse(blockIPs[k, 3]);
                            int compare = DateTime.Compare(now,chek);
                            // Unless Compare returns -1 (now earlier than the end time), the ban
                            // is lifted, so an end time equal to now also counts. For example, a
                            // ban added with -1 hours ends an hour before it starts and is lifted
                            // on the next call.
                            if(compare != -1)
                            { 
                                string ip = blockIPs[k, 0];
                                // RemoveBan looks the value up again through bBaned, so it resets
                                // the first row holding this value and prints its own unblock
                                // message as well.
                                if (RemoveBan(0, ip)) { unblocked++; }
                                ConsoleHandle.write(3, "[bAutoUnBan] Auto unblock for \"" + ip + "\".");
                            }
                        }
                    }
                    ConsoleHandle.write(3, "[bAutoUnBan] Automatically unblocked " + unblocked + " addresses.");
                    break;
                // Same steps as case 0, applied to the name table.
                case 1: for (int k = 0; k < cbl; k++)
                    {
                        if (blockNames[k, 2] != blockNames[k, 3])
                        {
                            DateTime now = DateTime.Now;
                            DateTime chek = DateTime.Parse(blockNames[k, 3]);
                            int compare = DateTime.Compare(now, chek);
                            if(compare != -1)
                            {
                                string name = blockNames[k, 0];
                                if (RemoveBan(1, name)) { unblocked++; }
                                ConsoleHandle.write(3, "[bAutoUnBan] Auto unblock for \"" + name + "\".");
                            }
                        }
                    }
                    ConsoleHandle.write(3, "[bAutoUnBan] Automatically unblocked " + unblocked + " names.");
                    break;
            }
        }
        // Услуги по управлению массивом: 
        /*
         * tp = 0 -> IP-адреса:
         * tp = 1 -> Имена:
        */ 
        public static void bSetNullTable(int tp) // Занести все элементы таблицы в null:
        {
            // Overwrites every cell, including rows in use, so calling it on a filled table drops
            // all of its bans.
            switch (tp)
            {
                case 0:
                    for (int k = 0; k < cbl; k++)
                    {
                        for (int x = 0; x < BlockFieldCount; x++)
                        {
                            blockIPs[k, x] = "(none)";
                        }
                    }
                    ConsoleHandle.write(3, "[bSetNullTable] All elements in BlockIPs set Null."); break;
                case 1:
                    for (int k = 0; k < cbl; k++)
                    {
                        for (int x = 0; x < BlockFieldCount; x++)
                        {
                            blockNames[k, x] = "(none)";
                        }
                    }
                    ConsoleHandle.write(3, "[bSetNullTable] All elements in BlockNames set Null."); break;
            }
        }

        public static void bWriteTable(int tp) // Визуализация таблицы в консоль:
        {
            switch (tp)
            {
                case 0:
                    // The header goes through ConsoleHandle.write, while the rows below are
                    // written directly with Console.Write.
                    ConsoleHandle.write(0, "Забаненные IP-адресса:" + "\n" + "[ip-adress] [banby] [baned] [unbaned] [reason]");
                    for (int k = 0; k < cbl; k++)
                    {
                        for (int j = 0; j < BlockFieldCount; j++)
                        {
                            // A free row prints nothing: the break skips its remaining columns and
                            // the check below skips its line break, so gaps left by removed bans
                            // do not show in the listing.
                            if (blockIPs[k, 0] != "(none)")
                            {
                                Console.Write("[" + blockIPs[k, j] + "] ");
                            }
                            else { break; }
                        }
                        if (blockIPs[k, 0] != "(none)")
                        {
                            Console.WriteLine();
                        }
                    }
                    break;
                case 1: ConsoleHandle.write(0, "Забаненные пользователи:" + "\n" + "[name] [banby] [baned] [unbaned] [reason]");
                    for (int k = 0; k < cbl; k++)
                    {
                        for (int j = 0; j < BlockFieldCount; j++)
                        {
                            if (blockNames[k, 0] != "(none)")
                            {
                                Console.Write("[" + blockNames[k, j] + "] ");
                            }
                            else { break; }
                        }
                        if (blockNames[k, 0] != "(none)")
                        {
                            Console.WriteLine();
                        }
                    }
                    break;
            }
        }


        // Услуги по редактрованию таблицы(b - block):
        /*
         * tp = 0 -> IP-адреса:
         * tp = 1 -> Имена:
        */
        public static int bIsRangeMas(int tp) // Выдает свободную строку в массиве, если таковая имеется:
        {
            // Returns the index of the first free row, or -1 when all 50 rows are taken or tp is
            // unknown. Before bSetNullTable runs, the rows hold null rather than "(none)", so the
            // result is also -1.
            int iz = -1;
            switch (tp)
            {
                case 0:for (int k = 0; k < cbl; k++)
                    {
                        if (blockIPs[k, 0] == "(none)") { iz = k; break; }
                    }
                    break;

                case 1:
                        for (int k = 0; k < cbl; k++)
                    {
                        if (blockNames[k, 0] == "(none)") { iz = k; break; }
                    }
                    break;
            }
            return iz;
        }

        public static bool bAddBan(int tp, string ip, string bb, string ch, string rea) // Заполнить ячейку данными: 
                                                                                        //ip - банящийся, bb - кем забанен, rea - причина, ch - часы до разбана.
        {
            int iz;
            string f_ip, f_bb, f_ban, f_nBan, f_rea;
            DateTime date;
            switch (tp)
            {
                case 0:
                    // Free space is checked before duplicates, so a full table reports that it has
                    // no free rows even for a value that is already listed.
                    if (bIsRangeMas(0) == -1) { ConsoleHandle.write(3, "[bAddBan] In BlockList IP not null rows. Not Baned"); return false; }
                    try
                    {
                        // A value already present in column 0 is refused, so each value occupies
                        // at most one row, which RemoveBan relies on when it checks that the value
                        // is gone.
                        if (bBaned(0, ip) == -1)
                        {

                            //Подготовка:
                            iz = bIsRangeMas(0);
                            f_ip = ip;
                            f_bb = bb;
                            date = DateTime.Now;
                            f_ban = date.ToString();
                            // The hours text is converted before any column is written, so a
                            // failure leaves the row free. For example, "3" at 10:00 stores an end
                            // time of 13:00. "x" throws FormatException, and an hour count that
                            // moves the date past year 9999, such as 100000000, makes AddHours
                            // throw ArgumentOutOfRangeException.
                            date = date.AddHours(Convert.ToInt32(ch));
                            f_nBan = date.ToString();
                            f_rea = rea;

                            // This column order fixes what bWriteTable prints under its header and
                            // which column bAutoUnBan reads as the end time (index 3).
                            blockIPs[iz, 0] = f_ip;
                            blockIPs[iz, 1] = f_bb;
                            blockIPs[iz, 2] = f_ban;
                            blockIPs[iz, 3] = f_nBan;
                            blockIPs[iz, 4] = f_rea;

                            ConsoleHandle.write(3, "[bAddBan] IP \"" + f_ip + "\" baned.");
                            return true;
                        }
                        else { ConsoleHandle.write(3, "[bAddBan] The address is already blocked."); return false; }
                    }
                    catch (FormatException) { ConsoleHandle.write(1, "[bAddBan] FormatException. Not baned."); return false; }
                    catch (ArgumentOutOfRangeException) { ConsoleHandle.write(1, "[bAddBan] ArgumentOutOfRangeException. Not baned."); return false; }

                case 1:
                    if (bIsRangeMas(1) == -1) { ConsoleHandle.write(3, "[bAddBan] In BlockList Name not null rows. Not Baned"); return false; }
                    try
                    {
                        // The name arrives through the parameter named ip; the remaining steps
                        // match case 0, applied to the name table.
                        if (bBaned(1, ip) == -1)
                        {
                            //Подготовка:
                            iz = bIsRangeMas(1);
                            f_ip = ip;
                            f_bb = bb;
                            date = DateTime.Now;
                            f_ban = date.ToString();
                            date = date.AddHours(Convert.ToInt32(ch));
                            f_nBan = date.ToString();
                            f_rea = rea;

                            blockNames[iz, 0] = f_ip;
                            blockNames[iz, 1] = f_bb;
                            blockNames[iz, 2] = f_ban;
                            blockNames[iz, 3] = f_nBan;
                            blockNames[iz, 4] = f_rea;

                            ConsoleHandle.write(3, "[bAddBan] User \"" + f_ip + "\" baned.");
                            return true;
                        }
                        else { ConsoleHandle.write(3, "[bAddBan] The name is already blocked."); return false; }
                    }
                    catch (FormatException) { ConsoleHandle.write(1, "[bAddBan] FormatException. Not baned."); return false; }
                    catch (ArgumentOutOfRangeException) { ConsoleHandle.write(1, "[bAddBan] ArgumentOutOfRangeException. Not baned."); return false; }

                default: return false;
            }
        }

        /// <summary>
        /// Compares column 0 by exact, case-sensitive string equality and stops at the first match,
        /// returning its row index or -1. bAddBan and RemoveBan, and through RemoveBan also
        /// bAutoUnBan, all locate rows this way.
        /// </summary>
        public static int bBaned(int tp, string value) // Заблокирован ли пользователь (искать в таблице)?
            //value - ip или nickname(в зависимости от tp).
            //Если пользователь заблокирован, то фунция вернет номер строки, в которой он находится, в противном случаии -1.
        {
            int iz = -1;
            switch (tp)
            {
                case 0:
                    for (int k = 0; k < cbl; k++)
                    {
                        if (blockIPs[k, 0] == value) { iz = k; break; }
                    }
                    return iz;
                case 1:
                    for (int k = 0; k < cbl; k++)
                    {
                        if (blockNames[k, 0] == value) { iz = k; break; }
                    }
                    return iz;
                default: return iz;
            }
        }

        public static bool RemoveBan(int tp, string value) // unblock(разблокировать):
        {
            // The lookup runs before the switch, so an unknown tp gets -1 here and then falls to
            // default without printing a message.
            int iz = bBaned(tp, value);
            switch (tp)
            {
                case 0:
                    if (iz != -1)
                    {
                        // The bound 4 is the last column index, so the whole row returns to the
                        // free state that bIsRangeMas looks for.
                        for (int k = 0; k <= 4; k++)
                        {
                            blockIPs[iz, k] = "(none)";
                        }
                        // Reports success only when bBaned no longer finds the value in any row.
                        if (bBaned(0, value) == -1) { ConsoleHandle.write(3, "[bUnBan] The address \"" + value + "\" unblocked."); return true; }
                        return false;
                    }
                    else { ConsoleHandle.write(3, "[bUnBan] The address \"" + value + "\" is not blocked."); return false; }
                case 1:
                    if (iz != -1)
                    {
                        for (int k = 0; k <= 4; k++)
                        {
                            blockNames[iz, k] = "(none)";
                        }
                        if (bBaned(1, value) == -1) { ConsoleHandle.write(3, "[bUnBan] The name \"" + value + "\" unblocked."); return true; }
                        return false;
                    }
                    else { ConsoleHandle.write(3, "[bUnBan] The name \"" + value + "\" is not blocked."); return false; }
                default: return false;
            }
        }
    }
}
