/*
 * Runs the Room program through Run.Room, one console line per string, and checks its Russian
 * console replies; most runs end with exit and y to confirm. Results depend on the host: net
 * lookups, ping and the LAN search run for real, and one test uses unshare to change /etc/hosts
 * and the network for a single process.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class RoomTests
    {
        [Fact]
        public void StartsAndAnswersBadInput()
        {
            // Feeds an empty line, a command with a leading space and an unknown command. The
            // startup assertion fixes the order: the sessions table is cleared, then both block
            // tables, then both auto-unban passes run, all before the first prompt.
            string o = Run.Room("", " help", "nosuch", "exit", "y");
            Assert.Contains("ROOM", o);
            Assert.Contains("Запускаю...\n[sSetNullTable] All elements in Table Sessions set Null.\n[bSetNullTable] All elements in BlockIPs set Null.\n"
                + "[bSetNullTable] All elements in BlockNames set Null.\n[bAutoUnBan] Automatically unblocked 0 addresses.\n"
                + "[bAutoUnBan] Automatically unblocked 0 names.\n[server]<<", o);
            Assert.Contains("[server]>>Введите команду для работы с сервером. Для справки введите \"help\".", o);
            Assert.Contains("[server]>>Команда не должна начинаться с пробела.", o);
            Assert.Contains("[server]>>Команда \"nosuch\" не объявлена в процессоре команд.", o);
        }

        [Fact]
        public void HelpListsCommandsAndOneUsage()
        {
            // The usage text for help ban follows the prompt directly, so it is printed on the
            // same line as the prompt.
            string o = Run.Room("help", "help ban", "help nosuch", "exit", "y");
            Assert.Contains("Список доступных команд (Их всего 9):", o);
            Assert.Contains(" [lvs] - Поиск ЛВСок.", o);
            Assert.Contains("[server]<<ban ip/name a/d/s <value> - Работа с блок листами.", o);
            Assert.Contains("[HandleHelpCommand] Команда 'nosuch' не существует.", o);
        }

        [Fact]
        public void ServerStartChecksAddressAndPortThenStops()
        {
            // Ports 80 and 8080 and the out-of-range values 70000 and 99999999999 are refused, and
            // nohost fails the host format check. The second start on 7777 finds the server
            // already running. The three stops then give a cancel on n, a stop on y, and a
            // not-running reply.
            string o = Run.Room("server start 127.0.0.1 80", "server start 127.0.0.1 8080", "server start 127.0.0.1 70000", "server start 127.0.0.1 99999999999",
                "server start nohost 7777", "server start 127.0.0.1 7777", "server start 127.0.0.1 7777", "server stop", "n", "server stop", "y", "server stop", "exit", "y");
            Assert.Contains("Порт \"80\" запрещен.", o);
            Assert.Contains("Порт \"8080\" запрещен.", o);
            Assert.Contains("Порт \"70000\" запрещен.", o);
            Assert.Contains("Порт \"99999999999\" запрещен.", o);
            Assert.Contains("Параметр <host name> имеет не верный формат.", o);
            Assert.Contains("[server]>>Сервер как бы запущен!", o);
            Assert.Contains("Сервер уже запущен.", o);
            Assert.Contains("[Остановить сервер?(y/n)]<<[server]>>Команда отменена.", o);
            Assert.Contains("[Остановить сервер?(y/n)]<<[server]>>Сервер как бы отпущен.", o);
            Assert.Contains("[server]>>Сервер не запущен.", o);
        }

        [Fact]
        public void LenStartsOnThisMachineFromTheNetPageThenStops()
        {
            string o = Run.Room("лень", "лень", "exit", "y");
            Assert.Contains("[Internet] Connected.", o);
            Assert.Contains("Зафиксирован HostName: 127.0.0.1", o);
            Assert.Contains("Порт по умолчанию: 7777. Зафиксирован.", o);
            Assert.Contains("[server]>>Сервер как бы запущен!", o);
            Assert.Contains("[server]>>Сервер как бы отпущен.", o);
        }

        [Fact]
        public void LenWithoutInternetStartsOnTheLanAddress()
        {
            // moi-ip.ru не находится: свой /etc/hosts без этой строки, только для этого запуска.
            string hosts = Path.GetTempFileName();
            // Copies /etc/hosts without any line containing moi-ip.ru, so that name no longer
            // resolves.
            File.WriteAllLines(hosts, File.ReadAllLines("/etc/hosts").Where(l => !l.Contains("moi-ip.ru")));
            // unshare -m gives the process its own mount namespace, so the bind mount hides the
            // real /etc/hosts only from this mono run of Room.exe in Run.Bin.
            string o = Run.Program("unshare", "-m sh -c 'mount --bind " + hosts + " /etc/hosts && exec mono Room.exe'", Run.Bin, "лень", "лень", "exit", "y");
            Assert.Contains("[Internet] Not Connected.", o);
            Assert.Contains("Поиск ЛВС...\nНайден: ", o);
            Assert.Contains("[server]>>Сервер как бы запущен!", o);
            Assert.Contains("[server]>>Сервер как бы отпущен.", o);

            // Несколько адресов в ЛВС: сервер не запускается, сказано почему.
            o = Run.Program("unshare", "-mn sh -c 'mount --bind " + hosts + " /etc/hosts && ip link set lo up && ip addr add 10.9.9.9/24 dev lo"
                + " && ip addr add 10.9.9.10/24 dev lo && exec mono Room.exe'", Run.Bin, "лень", "exit", "y");
            Assert.Contains("Найден: 10.9.9.10\n[server]>>Хостов в ЛВС несколько (", o);
            Assert.DoesNotContain("Сервер как бы запущен!", o);
        }

        [Fact]
        public void SessionsAreAddedDeletedAndCleared()
        {
            // The session id "short" is entered first and a 16-character id follows; each add then
            // asks for an address, a host name and a version. The second sess d names an id that
            // is not in the table.
            string o = Run.Room("sess a", "short", "0123456789abcdef", "10.0.0.5", "host5", "1.0", "sess a", "fedcba9876543210", "10.0.0.6", "host6", "1.1",
                "sess", "sess d", "0123456789abcdef", "sess d", "nosuch", "sess", "sess c", "sess", "exit", "y");
            Assert.Contains("Таблица сессий (Max count = 16):", o);
            Assert.Contains("[0123456789abcdef] [10.0.0.5] [host5] [1.0] \n[fedcba9876543210] [10.0.0.6] [host6] [1.1] \n", o);
            Assert.Contains("[sDelSes] Session deleted.", o);
            Assert.Contains("[sDelSes] Session not find in the Table. Not deleted.", o);
            // After the first session is deleted, only the second row remains under the header.
            Assert.Contains("[clientversion]\n[fedcba9876543210] [10.0.0.6] [host6] [1.1] \n[server]<<", o);
            // After sess c the table prints its header and no rows before the next prompt.
            Assert.Contains("[clientversion]\n[server]<<        [Завершить", o);
        }

        [Fact]
        public void NetChecksAndReadsThisMachine()
        {
            string o = Run.Room("net", "net g", "net x", "exit", "y");
            Assert.Contains("[Internet] Connected.", o);
            // These values depend on what the lookup service reports for the machine running the
            // test.
            Assert.Contains("Машина:\n Адрес: 127.0.0.1\n Прокси: (none)\n Провайдер: localhost\n Страна: loopback (this machine)", o);
            Assert.Contains("[HandleNetCommand] Не верный параметр для этой команды.", o);
        }

        [Fact]
        public void PingSaysTheHostAnswered()
        {
            string o = Run.Room("ping 127.0.0.1", "ping", "exit", "y");
            Assert.Contains("[ping] Пакеты успешно отправлены на хост \"127.0.0.1\".", o);
            Assert.Contains("[HandlePingCommand] У этой команды может быть только один параметр.", o);
        }

        [Fact]
        public void LvsListsThisMachinesAddresses()
        {
            string o = Run.Room("lvs", "exit", "y");
            // Only the labels are checked, since the addresses found depend on the machine.
            Assert.Contains("Поиск ЛВС...\nНайден: ", o);
            Assert.Contains("Всего: ", o);
        }

        [Fact]
        public void BanListsAreFilledShownAndCleared()
        {
            // For the prompted ban, not-an-ip comes before the address, and x and 99999999999 come
            // before the hours that are finally used. The al ban with 100000000 hours reaches
            // bAddBan's range error. The show, delete, show sequence then proves that d removes
            // the row.
            string o = Run.Room("ban ip a", "not-an-ip", "10.1.2.3", "admin", "x", "99999999999", "2", "spam", "ban name a", "bob", "admin", "2", "rude",
                "ban name a", "al", "admin", "100000000", "rude", "ban ip", "ban ip s 10.1.2.3", "ban ip d 10.1.2.3", "ban ip s 10.1.2.3", "ban name s bob", "exit", "y");
            Assert.Contains("[bAddBan] IP \"10.1.2.3\" baned.", o);
            Assert.Contains("[bAddBan] User \"bob\" baned.", o);
            Assert.Contains("[bAddBan] ArgumentOutOfRangeException. Not baned.", o);
            Assert.Contains("[unbaned] [reason]\n[10.1.2.3] [admin] [", o);
            Assert.Contains("[bUnBan] The address \"10.1.2.3\" unblocked.", o);
            Assert.Contains("Значение \"10.1.2.3\" не найдено в блок листе (ip).", o);
            Assert.Contains("[NickName] [banby] [baned] [unbaned] [reason]\n[bob] [admin] [", o);
        }

        [Fact]
        public void BanCommandErrors()
        {
            // Covers a ban with no arguments, an unknown list, a missing value, an unknown
            // operation and deleting a name that was never banned.
            string o = Run.Room("ban", "ban x", "ban ip d", "ban name q", "ban name d nobody", "exit", "y");
            Assert.Contains("У этой команды есть параметры.", o);
            Assert.Contains("Указан не существующий блок лист.", o);
            Assert.Contains("Не указан параметр <value>.", o);
            Assert.Contains("Введена не верная команда для работы с блок листом.", o);
            Assert.Contains("[bUnBan] The name \"nobody\" is not blocked.", o);
        }

        [Fact]
        public void ExitAsksAndStopsTheServer()
        {
            // Answering n to exit cancels it. After a start, answering y releases the server
            // before the closing prompt, and the help line after that is never handled.
            string o = Run.Room("exit", "n", "server start 127.0.0.1 7777", "exit", "y", "help");
            Assert.Contains("[Завершить работу программы?(y,n)]<<[server]>>Команда отменена.", o);
            Assert.Contains("Спасибо, что выбрали безопасный выход из программы!\n[server]>>Сервер как бы отпущен.\nНажмите любую кнопку для выхода...", o);
            Assert.DoesNotContain("Список доступных команд", o);
        }
    }
}
