/*
 * Holds the shared server state and the network and input-checking helpers that the command
 * handlers call. started is the run flag that the handlers set and read. HostAddress is written by
 * both Internet and isHost, so it holds whichever address was last resolved or parsed. ping and
 * Internet each send one ICMP echo and report through write, while getDataFromNet downloads a web
 * page and picks four values from lines matched by exact text. isPort and isInt check console
 * input before it is stored or used.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;

namespace Room
{
    /// <summary>
    /// Inherits from Commands, so write and the handlers are reachable here; the handlers refer to
    /// these statics as Core.member.
    /// </summary>
    class Core : Commands
    {
        public static bool started = false; //Флаг обозначения запуска сервера.

        const int notP = 2;

        /// <summary>
        /// Read once when the type is first initialized, from the Net/cClients config entry; a
        /// non-numeric value makes that initialization throw.
        /// </summary>
        public static int cClients = Convert.ToInt32(Config.GetConfig("Net", "cClients"));

        public static IPAddress HostAddress;

        /// <summary>
        /// Ports that isPort refuses even when they are within range.
        /// </summary>
        private static int[] notPort = new int[] { 80, 8080 };

        //Создание пинга
        public static bool ping(string host)
        {
            // Sends one echo with the default timeout. Reply bytes are joined as decimal numbers
            // with no separator, so bytes 1, 2 and 3 print as "123". An empty buffer prints the
            // no-reply message. The method returns true only on IPStatus.Success.
            Ping pingSender = new Ping();
            try
            {
                PingReply reply = pingSender.Send(host);

                string res = "";
                for (int i = 0; i < reply.Buffer.Length; i++)
                    res += reply.Buffer[i].ToString();

                if (res == "")
                    write(3, "[Нету ответа от ICMP]");
                else
                    write(3, "[Ответ от ICMP] " + res);

                if (reply.Status == IPStatus.Success)
                {
                    write(3, "[ping] Пакеты успешно отправлены на хост \"" + host + "\".");
                    return true;
                }

                write(3, "[ping] Хост \"" + host + "\" не отвечает.");
                return false;
            }
            catch (SocketException)
            {
                // Only SocketException and PingException are turned into false; any other
                // exception from Send reaches the caller.
                write(1, "[ping] Обработан SocketException.");
                return false;
            }
            catch (PingException)
            {
                write(1, "[ping] Обработан PingException.");
                return false;
            }
        }

        //Проверка подключения к сети
        public static bool Internet()
        {
            // Connectivity is taken as a successful echo from the first address that DNS returns
            // for a fixed external host name. HostAddress is overwritten with that address.
            Ping pingSender = new Ping();
            bool result;
            try
            {
                HostAddress = Dns.GetHostAddresses("moi-ip.ru")[0];

                PingReply reply = pingSender.Send(HostAddress.ToString());

                string res = "";
                for (int i = 0; i < reply.Buffer.Length; i++)
                    res += reply.Buffer[i].ToString();

                write(3, "[ResvData ICMP] " + res);

                result = reply.Status == IPStatus.Success;
            }
            catch (SocketException)
            {
                // A DNS lookup failure arrives as SocketException and counts as not connected.
                write(3, "[Internet] SocketException. Return False.");
                result = false;
            }

             if (result)
                    write(3, "[Internet] Connected.");
             else
                 write(3, "[Internet] Not Connected.");

            return result;
        }

        //Получение меты о системе из сети Интернет
        public static string[] getDataFromNet()
        {
            // Slots are the IP, proxy, provider and country, in that order. Any slot whose label
            // line is not found stays null.
            write(3, "Начинаю сбор данных из Интернета об этой машине...");
            string[] res = new string[4];
            try
            {
                // The response is decoded with code page 1251, the Windows Cyrillic encoding,
                // which matches the Cyrillic labels compared below.
                WebRequest request = WebRequest.Create("http://moi-ip.ru/");
                Stream stream = request.GetResponse().GetResponseStream();
                StreamReader sr = new StreamReader(stream, System.Text.Encoding.GetEncoding(1251));

                string line = "";
                string take = "";
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    // A label line must match exactly, including its leading spaces and tabs, and
                    // the value is on the following line.
                    if (line == "                        \t\t<td class=\"f-left\">Ваш IP</td>")
                    {
                        take = sr.ReadLine();
                        // The wrapper tags are replaced with spaces and the result is trimmed, so
                        // a cell wrapping value X becomes just "X".
                        take = take.Replace("<td class=\"f-right\"><span>", " ");
                        take = take.Replace("</span></td>", " ");
                        take = take.Trim();
                        res[0] = take;
                    }
                    if (line == "                        \t\t<td class=\"f-left-noop\">Proxy</td>")
                    {
                        take = sr.ReadLine();
                        take = take.Replace("<td class=\"f-right\"><span class=\"black\">", " ");
                        take = take.Replace("</span></td>", " ");
                        take = take.Trim();
                        // The em dash entity marks that there is no proxy and is stored as
                        // "(none)".
                        if (take == "&mdash;")
                            res[1] = "(none)";
                        else
                            res[1] = take;
                    }
                    if (line == "                        \t\t<td class=\"f-left-noop\">Провайдер</td>")
                    {
                        take = sr.ReadLine();
                        take = take.Replace("<td class=\"f-right\"><span class=\"black\">", " ");
                        take = take.Replace("</span></td>", " ");
                        take = take.Trim();
                        res[2] = take;
                    }
                    if (line == "                        \t\t<td class=\"f-left-noop\">Страна</td>")
                    {
                        // For the country one extra line is skipped, so the value is read from the
                        // second line after the label.
                        line = sr.ReadLine();
                        take = sr.ReadLine();
                        take = take.Replace("<td class=\"f-right\"><span class=\"black\">", " ");
                        take = take.Replace("</span></td>", " ");
                        take = take.Trim();
                        res[3] = take;
                    }
                }
                sr.Close();
            }
            catch (WebException)
            {
                write(1, "[getDataFromNet] Ошибка обработана. Catch: WebException.");
                // Only slot 0 is marked, because callers check just that slot to detect a failed
                // fetch.
                res[0] = "(none)";
            }
            return res;
        }

        /// <summary>
        /// Writes to HostAddress on every call through the out parameter; TryParse sets it to null
        /// when parsing fails.
        /// </summary>
        public static bool isHost(string host)
        {
            if (!IPAddress.TryParse(host, out HostAddress))
                return false;
            return true;
        }
        
        public static bool isPort(string p)
        {
            try
            {
                // Parses as Int32 and casts to uint. "8080" is refused by the list, "25565"
                // passes, and "-1" becomes 4294967295, which fails the range check. "abc" or a
                // value too large for Int32 ends in the catches below and returns false.
                uint port = (uint)Convert.ToInt32(p);
                int notIndex = -1;
                
                for (int i = 0; i < notPort.Length; ++i)
                if (notPort[i] == port)
                    notIndex = i;

                if (port > 0xFFFF)
                return false;

                if (notIndex != -1)
                return false;

                return true;
            }
            catch (FormatException)
            {
                write(1, "Во время проверки порта возникла ошибка (FormatException).");
                return false;
            }
            catch (OverflowException)
            {
                write(1, "Во время проверки порта возникла ошибка (OverflowException).");
                return false;
            }
            }
        
        /// <summary>
        /// Returns true for any text that Convert.ToInt32 accepts and false on format or overflow
        /// errors.
        /// </summary>
        public static bool isInt(string kint)
        {
            try
            {
                Convert.ToInt32(kint);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            }
        
            }
}
