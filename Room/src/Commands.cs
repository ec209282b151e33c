/*
 * Reads a console line, splits it into words and passes the whole word array to a handler picked
 * from the coms table. Column 0 of that table holds the command name and column 8 holds the
 * dispatch code. Each handler checks its own word count and parameters and reports problems
 * through write. Some handlers prompt on the console in a loop until each field passes a check
 * from Core. Core.started holds the server run state; the server, len and exit handlers read it,
 * and len and exit change it by calling HandleServerCommand with an argument array they build
 * themselves. Session and block-list changes are passed on to Sessions and BlockLists.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
namespace Room
{
    /// <summary>
    /// Inherits write from ConsoleHandle; Core in turn inherits from this class, so the handlers
    /// and the helpers share one set of statics.
    /// </summary>
    class Commands : ConsoleHandle
    {
        #region Constants and Variables
        
        /// <summary>
        /// Must match the number of rows in coms. The array is declared with this dimension, so an
        /// initializer with a different row count does not compile, and both name lookups loop up
        /// to this value.
        /// </summary>
        public const int CommandCount = 9; //Command Count. Количество команд в обработчике команд.

        /// <summary>
        /// Columns are: name, six parameter slots, description, then the dispatch code. Help prints
        /// only the first eight, so the code never appears in its output.
        /// </summary>
        public const int ColumnCount = 9; //Parameters Count. Количество параметров у команд.
        
        /// <summary>
        /// A row is found by exact, case-sensitive match on column 0. Column 8 is parsed as an
        /// integer for the switch in RunCommand, so it must stay numeric. "(none)" marks an empty
        /// slot that help skips. Adding a command needs a new row, a larger CommandCount and a
        /// matching case in RunCommand.
        /// </summary>
        public static string[,] coms = new string[CommandCount, ColumnCount]
        {
            {"help","<command name>","(none)","(none)","(none)","(none)","(none)","- Справочная система.","0"},
            {"server","start/stop","<host name>","<port>","(none)","(none)","(none)","- Работа с сервером.","1"},
            {"лень","(none)","(none)","(none)","(none)","(none)","(none)","- Автостарт сервера.","2"},
            {"sess","a/d/c/s","(none)","(none)","(none)","(none)","(none)","- Таблица сессий. Параметры: a - добавить, d - удалить, c - очистить.","3"},
            {"net","g","(none)","(none)","(none)","(none)","(none)","- Работа в сети Интернет. Параметры: g - сбор данных о машине.","4"},
            {"ping","<host>","(none)","(none)","(none)","(none)","(none)","- Отправка пакетов на указанный хост.","5"},
            {"exit","(none)","(none)","(none)","(none)","(none)","(none)","- Закрывает комнату и выходит из программы. Рекомендуется как безопасный выход из программы.","6"},
            {"ban","ip/name","a/d/s","<value>","(none)","(none)","(none)","- Работа с блок листами. Параметры: ip - работа с блок листом ip-адресов, name - работа с блок листом имен, a - добавить новое значение в блок лист, d - удалить значение из блок листа, s - выводит конкретное значение, <value> - используется в параметрах d и s.","7"},
            {"lvs","(none)","(none)","(none)","(none)","(none)","(none)","- Поиск ЛВСок.","8"},
        };

        #endregion //CAV
        #region Command handle Methods

        /// <summary>
        /// Turns CRLF into a space and splits on single spaces, so doubled spaces produce empty
        /// words. For example, "server  start" gives {"server", "", "start"}, which moves every
        /// later parameter one place along. Handlers receive the command name at index 0.
        /// </summary>
        public static void RunCommand(string com)
        {
            // Handled first because indexing com[0] on an empty string would throw.
            if (com.Length == 0)
            {
                write(0, "Введите команду для работы с сервером. Для справки введите \"help\".");
                return;
            }
            // Without this check the first split word would be empty and the lookup would report
            // an unknown command with an empty name.
            if (com[0] == ' ')
            {
                write(1, "Команда не должна начинаться с пробела.");
                return;
            }

            string coms1 = com.Replace("\r\n", " ");
            string[] c = coms1.Split(' ');

            // Scans every row without breaking, so if two rows shared a name the later row would
            // win.
            int cnum = -1;
            for (int i = 0; i < CommandCount; i++)
                if (coms[i, 0] == c[0])
                    cnum = i;

            if (cnum != -1)
            {
                try
                {
                    // Convert.ToInt32 throws FormatException for a non-numeric column 8, and the
                    // catch below reports it. Because the handlers run inside the same try, a
                    // FormatException escaping a handler also ends there with the same message. A
                    // number that has no case goes to HandleDefaultCommand.
                    switch (Convert.ToInt32(coms[cnum, 8]))
                    {
                        case 0:
                            HandleHelpCommand(c);
                            break;
                        case 1:
                            HandleServerCommand(c);
                            break;
                        case 2:
                            HandleLenCommand(c);
                            break;
                        case 3:
                            HandleSessCommand(c);
                            break;
                        case 4:
                            HandleNetCommand(c);
                            break;
                        case 5:
                            HandlePingCommand(c);
                            break;
                        case 6:
                            HandleExitCommand(c);
                            break;
                        case 7:
                            HandleBanCommand(c);
                            break;
                        case 8:
                            HandleLvsCommand(c);
                            break;
                        default: HandleDefaultCommand(); break;
                    }
                }
                catch (FormatException)
                {
                    write(1, "При конвертации из coms[,] в Handle INT (блок Switch) возникла ошибка.");
                }
            }
            else
                write(1, "Команда \"" + c[0] + "\" не объявлена в процессоре команд.");
        }
        
        #endregion CMs
        /// <summary>
        /// Ignores its arguments. It lists every address DNS returns for the local host name and
        /// then prints how many were found.
        /// </summary>
        public static void HandleLvsCommand(string[] com)
        {
            write(0, "\nПоиск ЛВС...");

            int find = 0;

            IPAddress[] AddressList = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            foreach (IPAddress localAddr in AddressList)
            {
                Console.WriteLine("Найден: " + localAddr.ToString());
                find++;
            }
            Console.WriteLine("Всего: " + find.ToString());
        }
        /// <summary>
        /// com[1] picks the list, "ip" or "name". With no third word the chosen table is printed.
        /// "a" starts a four-field prompt, while "d" and "s" need a value in com[3]. Any other
        /// third word is rejected at the end.
        /// </summary>
        public static void HandleBanCommand(string[] com)
        {
            if (com.Length == 1)
            {
                write(1, "У этой команды есть параметры. Введите \"help ban\" для вызова справки.");
                return;
            }

            // Stays -1 only on the branch that returns, so the later code always has a valid list
            // id.
            int tp = -1;

            if (com[1] == "ip") tp = BlockLists.IPs;
            else
                if (com[1] == "name") tp = BlockLists.Names;
            else
            {
                write(1, "Указан не существующий блок лист.");
                return;
            }

            if (com.Length == 2)
            {
                if(tp != -1)
                    BlockLists.bWriteTable(tp);
            }
            else
            {
                // Adding collects all four fields from the console before calling BlockLists. The
                // words after "a" are ignored.
                if (com[2] == "a")
                {
                    // Field order is the value (IP or nickname), banned-by, hours and reason,
                    // which matches the argument order of bAddBan.
                    string[] fields = new string[4];
                    int step = 0; string ok = "";
                    // The steps are sequential ifs rather than else-ifs, so a single pass of the
                    // loop can move through several steps. Input that fails a check repeats the
                    // same prompt without any message.
                    while (step != 4)
                    {
                        if (step == 0)
                        {
                            // An IP must parse through Core.isHost, which also overwrites
                            // Core.HostAddress as a side effect.
                            if (tp == BlockLists.IPs)
                            {
                                write(2, "IP-adress:");
                                ok = Console.ReadLine();

                                if (Core.isHost(ok))
                                {
                                    fields[0] = ok;
                                    step++;
                                }
                            }
                            else
                                if (tp == BlockLists.Names)
                                {
                                    write(2, "NickName:");
                                    ok = Console.ReadLine();
                                    if (ok.Length != 0)
                                    {
                                        fields[0] = ok;
                                        step++;
                                    }
                                }
                        }
                        // Banned-by must be non-empty and must differ from the banned value;
                        // entering the banned nickname itself as the banner asks again.
                        if (step == 1)
                        {
                            write(2, "Baned by:");
                            ok = Console.ReadLine();
                            if (ok.Length != 0)
                                if (ok != fields[0])
                                {
                                    fields[1] = ok;
                                    step++;
                                }
                        }
                        // Hours must be text that Convert.ToInt32 accepts, such as "24". It is
                        // stored as a string and is not converted here.
                        if (step == 2)
                        {
                            write(2, "Ban time(in hour):");
                            ok = Console.ReadLine();
                            if (Core.isInt(ok))
                            {
                                fields[2] = ok;
                                step++;
                            }
                        }
                        if (step == 3)
                        {
                            write(2, "Reason:");
                            ok = Console.ReadLine();
                            if (ok.Length != 0)
                            {
                                fields[3] = ok;
                                step++;
                            }
                        }
                    }

                    // Reached only after step reaches 4, so all four fields are non-null.
                    BlockLists.bAddBan(tp, fields[0], fields[1], fields[2], fields[3]);
                }
                else
                    if (com[2] == "d")
                    {
                        // With exactly three words no value was given; any words after com[3] are
                        // ignored.
                        if (com.Length == 3)
                            write(1, "Не указан параметр <value>.");
                        else
                            BlockLists.RemoveBan(tp, com[3]);
                    }
                    else
                    if (com[2] == "s")
                    {
                        if (com.Length == 3)
                            write(1, "Не указан параметр <value>.");
                        else
                        {
                            // bBaned returns the matching row index, or -1 when the value is
                            // absent. The row index is then used to read the shared array
                            // directly.
                            int row;
                            switch(tp)
                            {
                                case BlockLists.IPs:
                                    row = BlockLists.bBaned(BlockLists.IPs, com[3]);

                                    if (row != -1)
                                    {
                                        write(0, "\n[ip-adress] [banby] [baned] [unbaned] [reason]");

                                        // Prints BlockFieldCount cells of the found row, each in
                                        // brackets, under the header line.
                                        for (int i = 0; i < BlockLists.BlockFieldCount; i++)
                                            Console.Write("[" + BlockLists.blockIPs[row, i] + "] ");
                                            
                                        Console.WriteLine();
                                    }
                                    else
                                        write(1, "Значение \"" + com[3] + "\" не найдено в блок листе (ip).");

                                    break;
                                case BlockLists.Names:
                                    row = BlockLists.bBaned(BlockLists.Names, com[3]);

                                    if (row != -1)
                                    {
                                        write(0, "\n[NickName] [banby] [baned] [unbaned] [reason]");

                                        for (int i = 0; i < BlockLists.BlockFieldCount; i++)
                                            Console.Write("[" + BlockLists.blockNames[row, i] + "] ");
                                        
                                        Console.WriteLine();
                                    }
                                    else
                                        write(1, "Значение \"" + com[3] + "\" не найдено в блок листе (Names).");

                                    break;
                            }
                        }
                    }
                    else write(1, "Введена не верная команда для работы с блок листом.");
            }
        }
        /// <summary>
        /// Asks for confirmation and stops a running server before anything else is changed.
        /// </summary>
        public static void HandleExitCommand(string[] com)
        {
            bool sendExit = false;

            string ok = "";
            // Only exactly "y" or "n" leaves the loop; any other input, including "Y", repeats the
            // question.
            while (true)
            {
                write(2, "Завершить работу программы?(y,n)");
                ok = Console.ReadLine();
                if (ok == "y")
                {
                    sendExit = true;
                    break;
                }
                if (ok == "n")
                    break;
            }

            if (sendExit)
            {
                write(0, "Спасибо, что выбрали безопасный выход из программы!");

                // Passes "NQ" as the third word so that the stop skips its own confirmation
                // prompt.
                if (Room.Core.started)
                {
                    string[] com2 = new string[3] { "server", "stop", "NQ" };
                    HandleServerCommand(com2);
                }

                // Set only after the optional server stop, so the stop always runs first.
                Head.echo = false;
            }
            else
                write(0, "Команда отменена.");
        }
        /// <summary>
        /// Needs exactly two words; "ping a b" is rejected as too many parameters.
        /// </summary>
        public static void HandlePingCommand(string[] com)
        {
            if (com.Length == 2)
            {
                string ok = com[1];
                // Since the line was split on spaces, com[1] is empty when the line ends in a
                // space, as in "ping ", and that case is rejected here.
                if (ok != "" && ok[0] != ' ')
                {
                    // The bool result is ignored here because ping reports its own outcome through
                    // write.
                    Core.ping(com[1]);
                }
                else
                    write(1, "[HandlePingCommand] Для этой команды введен не верный параметр.");
            }
            else
                write(1, "[HandlePingCommand] У этой команды может быть только один параметр.");
        }
        /// <summary>
        /// With no parameter it only runs the connectivity check, whose result is discarded. "g"
        /// fetches and prints the scraped machine data; words after com[1] are ignored.
        /// </summary>
        public static void HandleNetCommand(string[] com)
        {
            if (com.Length == 1)
                Core.Internet();
            else
            {
                if (com[1] == "g")
                {
                    string[] s = Room.Core.getDataFromNet();
                    // "(none)" in slot 0 is the marker getDataFromNet sets after a WebException.
                    // Slots whose page rows were not found are null and print as empty text.
                    if (s[0] == "(none)")
                        write(1, "Данные не получены. Возможно нет подключения к Интернету.");
                    else
                        write(3, "Машина:\n Адрес: " + s[0] + "\n Прокси: " + s[1] + "\n Провайдер: " + s[2] + "\n Страна: " + s[3]);
                }
                else
                    write(1, "[HandleNetCommand] Не верный параметр для этой команды.");
            }
        }
        /// <summary>
        /// One word prints the session table, two words choose a, d or c, and more words are
        /// rejected.
        /// </summary>
        public static void HandleSessCommand(string[] com)
        {
            if (com.Length == 1)
                Sessions.sWriteTable();
            else
                if (com.Length == 2)
                {
                    if (com[1] == "a")
                    {
                        // x counts the fields accepted so far; the following ifs advance in the
                        // same way as the ban prompt.
                        int x = 0; string s_account = ""; string s_hostip = ""; string s_hostname = ""; string s_version = "";
                        while (x != 4)
                        {
                            if (x == 0)
                            {
                                write(2, "SESSION:");
                                s_account = Console.ReadLine();
                                // The session id must be exactly 16 characters; any other length
                                // asks again.
                                if (s_account.Length == 16)
                                    x = 1;
                            }
                            if (x == 1)
                            {
                                write(2, "IP-Adress:");
                                s_hostip = Console.ReadLine();
                                // Core.isHost also stores the parsed address in Core.HostAddress.
                                if (Core.isHost(s_hostip))
                                    x = 2;
                            }
                            if (x == 2)
                            {
                                write(2, "HostName:");
                                s_hostname = Console.ReadLine();
                                if (s_hostname.Length != 0)
                                    x = 3;
                            }
                            if (x == 3)
                            {
                                write(2, "ClientVersion:");
                                s_version = Console.ReadLine();

                                if (s_version.Length != 0)
                                    x = 4;
                            }
                        }

                        Sessions.sAddSes(s_account, s_hostip, s_hostname, s_version);
                    }
                    else
                    if (com[1] == "d")
                    {
                        bool ok = true;
                        string z = "";
                       // Repeats until the id is non-empty; no length or format check is applied
                       // before sDelSes.
                       while (ok)
                       {
                            write(2, "SESSION:");
                            z = Console.ReadLine();
                            if (z.Length != 0)
                                ok = false;
                       }

                       Sessions.sDelSes(z);
                    }
                    else
                    if (com[1] == "c")
                    {
                        // Clears the whole table without asking for confirmation.
                        Sessions.sSetNullTable();
                    }
                    else write(1, "[HandleSessCommand] Не верный параметр для этой команды.");
                }
                else
                    write(1, "[HandleSessCommand] У этой команды может быть только один параметр. Для справки введите \"help sess\".");
        }
        /// <summary>
        /// With no parameter it lists every row; otherwise it shows the row named by com[1], and
        /// further words are ignored.
        /// </summary>
        public static void HandleHelpCommand(string[] com)
        {
            int i, j;
            if (com.Length == 1)
            {
                write(0, "Список доступных команд (Их всего " + Commands.CommandCount + "):");
                // The color set here is not reset inside this method.
                Console.ForegroundColor = ConsoleColor.Cyan;
                for (i = 0; i < CommandCount; i++)
                {
                    // Stops at ColumnCount - 1 to leave out the dispatch code and skips "(none)"
                    // cells. For example, the ping row prints " [ping] <host> " followed by its
                    // description.
                    for (j = 0; j < ColumnCount - 1; j++)
                    {
                        if (coms[i, j] != "(none)")
                        {
                            if (j == 0)
                                Console.Write(" [" + coms[i, j] + "] ");
                            else
                                Console.Write(coms[i, j] + " ");
                        }
                    }
                    Console.Write("\n");
                }
            }
            else
            {
                int cnum = -1;
                // Uses the same non-breaking lookup as RunCommand.
                for (i = 0; i < CommandCount; i++)
                    if (coms[i, 0] == com[1])
                        cnum = i;
                if (cnum == -1)
                    write(1, "[HandleHelpCommand] Команда '" + com[1] + "' не существует.");
                else
                {
                    // Copies the row first, then prints it the same way as the list but without
                    // brackets around the name.
                    string[] cs = new string[ColumnCount];
                    for (i = 0; i < ColumnCount; i++)
                        cs[i] = coms[cnum, i];

                    Console.ForegroundColor = ConsoleColor.Cyan;
                    for (j = 0; j < ColumnCount - 1; j++)
                        if (cs[j] != "(none)")
                            Console.Write(cs[j] + " ");
                    Console.Write("\n");
                }
            }
        }
        /// <summary>
        /// Checks run in a fixed order: a parameter present, start or stop, not already running,
        /// host given, host a valid IP, port given, port allowed. The first failure reports and
        /// returns.
        /// </summary>
        public static void HandleServerCommand(string[] com)
        {
            if (com.Length == 1)
            {
                write(1, "Команда имеет параметры. Для справки введите \"help server\".");
                return;
            }
            if ((com[1] != "start") && (com[1] != "stop"))
            {
                write(1, "Введен не верный параметр. Для справки введите \"help server\".");
                return;
            }
            if(com[1] == "start")
            {
                if (Core.started)
                {
                    write(1, "Сервер уже запущен.");
                    return;
                }
                if (com.Length == 2)
                {
                    write(1, "Задан параметр start, но не указан параметр <host name>.");
                    return;
                }
                // isHost also leaves the parsed address in Core.HostAddress, so a successful start
                // keeps that host there.
                if (!Core.isHost(com[2]))
                {
                    write(1, "Параметр <host name> имеет не верный формат. Попробуйте снова.");
                    return;
                }
                if (com.Length == 3)
                {
                    write(1, "Задан параметр start, но не указан дополнительный параметр <port>.");
                    return;
                }
                // isPort rejects non-numbers, values above 65535, and the ports listed in
                // Core.notPort.
                if (!Core.isPort(com[3]))
                {
                    write(1, "Порт \"" + com[3] + "\" запрещен.");
                    return;
                }

                // Starting only clears the session table, prints a message and sets the flag; no
                // listener is created in this method. The table is cleared before the flag is set,
                // so each start begins with an empty table.
                Sessions.sSetNullTable();
                write(4, "Сервер как бы запущен!");
                Core.started = true;
            }
            // This is a separate if rather than an else, but com[1] cannot be both words, so a
            // start never also runs the stop branch.
            if (com[1] == "stop")
            {
                if (!Core.started)
                    write(0, "Сервер не запущен.");
                else
                {
                    bool qa = true;
                    // "NQ" as the third word skips the prompt; exit and len use this path.
                    if (com.Length == 3 && com[2] == "NQ")
                    {
                        qa = false;
                        write(4, "Сервер как бы отпущен.");
                        Core.started = false;
                    }
                    if (qa)
                    {
                        string ok = "";
                        // Only exactly "y" or "n" ends the prompt through break; other input
                        // repeats it.
                        while (ok != "y" || ok != "n")
                        {
                            write(2, "Остановить сервер?(y/n)");
                            ok = Console.ReadLine();
                            if (ok == "n")
                            {
                                write(0, "Команда отменена.");
                                break;
                            }
                            if (ok == "y")
                            {
                                write(4, "Сервер как бы отпущен.");
                                Room.Core.started = false;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts as a toggle. A running server is stopped without a prompt. Otherwise a host is
        /// chosen automatically and the start request goes through HandleServerCommand with its
        /// normal validation.
        /// </summary>
        public static void HandleLenCommand(string[] com)
        {
            if (Room.Core.started)
            {
                write(3, "Понял! Закрываю комнату...");
                string[] com2 = new string[3] { "server", "stop", "NQ"};
                HandleServerCommand(com2);
            }
            else
            {
                write(3, "Понял! Начинаю запуск сервера на своё усмотрение...");
                write(3, "Проверка доступа к Интернету...");

                if(Room.Core.Internet())
                {
                    // s[0] is the external address scraped from the web page. If the fetch failed
                    // it is "(none)", which isHost rejects, so the start stops with a format
                    // message.
                    string[] s = Room.Core.getDataFromNet();
                    write(3, "Данные:\n Дом компа: " + s[0] + "\n Прокси: " + s[1] + "\n Провайдер: " + s[2] + "\n Страна: " + s[3]);
                    string ip = s[0];
                    write(3, "Зафиксирован HostName: " + ip);

                    // The default port comes from the Net/dPort config entry and is validated by
                    // isPort during the start.
                    string port = Config.GetConfig("Net", "dPort");
                    write(3, "Порт по умолчанию: " + port + ". Зафиксирован.");

                    write(3, "Передаю параметры для запуска сервера...");

                    string[] com2 = new string[4] { "server", "start", ip, port};
                    HandleServerCommand(com2);
                }
                else
                {
                    write(3, "Нету доступа к Интернету! :( Ладно, не киснем! Шарим по ЛВC. :)");
                    write(3, "Поиск ЛВС...");

                    int find = 0;

                    // Addresses are joined one per line and then split on spaces. AppendLine
                    // leaves a trailing newline, so a single address "A" becomes "A " and splits
                    // to {"A", ""}. This is why an empty ns[1] means exactly one address was
                    // found.
                    StringBuilder b = new StringBuilder();
                    IPAddress[] AddressList = Dns.GetHostByName(Dns.GetHostName()).AddressList;
                    foreach (IPAddress localAddr in AddressList)
                    {
                        b.AppendLine(localAddr.ToString());
                        write(3, "Найден: " + localAddr.ToString());
                        find++;
                    }

                    String resModul = b.ToString();
                    string cResModul = resModul.Replace(Environment.NewLine, " ");
                    string[] ns = cResModul.Split(' ');

                    // Loopback as the only address starts on it. A single other address starts on
                    // that address. Two or more addresses make ns[1] non-empty and the method
                    // refuses, reporting the count in find.
                    if (ns[0] == "127.0.0.1" && ns[1] == "")
                    {
                        write(3, "И ЛВСки у нас нет! :( Ну и тут не теряемся, ставим сервер на LocalHost! :)");
                        write(3, "[System.Net.IPAddress] Этот компьютер не подключен ни к одной сети.");
                        write(3, ns[0] + " - назначен как HostName для сервера.");
                        string port = Config.GetConfig("Net", "dPort");
                        write(3, "Порт: " + port + ". Зафиксирован.");

                        string[] com2 = new string[4] { "server", "start", ns[0], port };
                        HandleServerCommand(com2);
                    }
                    else
                        if (ns[1] == "")
                        {
                            // Reached when exactly one address was found and it is not 127.0.0.1.
                            write(3, "Ура! Мы не одни в этой вселенной! :) Ставим сервер на единственный хост из ЛВС.");
                            string ip = ns[0];
                            write(3, "HostName: " + ip + " - Зафиксирован!");
                            ip = ip.Replace("\n", " ");
                            ip = ip.Trim();
                            string port = Config.GetConfig("Net", "dPort");
                            write(3, "Port: " + port + " - Зафиксирован!");

                            string[] com2 = new string[4] { "server", "start", ip, port };
                            HandleServerCommand(com2);
                        }
                        else
                            write(1, "Хостов в ЛВС несколько (" + find + "), не знаю, какой выбрать. Запустите сервер сами: server start <host name> <port>.");
                }
            }
        }
        /// <summary>
        /// Reached only when a coms row holds a numeric code that has no case in RunCommand.
        /// </summary>
        private static void HandleDefaultCommand()
        {
            write(1, "[Handle] Switch case: default.");
        }
    }
}
