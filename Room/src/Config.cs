/*
 * Reads and writes settings in an INI file through the kernel32 profile-string functions, always
 * using the one file named by path. GetConfig returns text and gives an empty string when the
 * section or key is absent.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Room
{
    class Config
    {
        //Путь к конфигурационному файлу.
        public static string path = ".\\server.ini";

        //Чтение/Запись параметров в файл:
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern long WritePrivateProfileString(string section,
                                                    string key,
                                                    string val,
                                                    string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(string section,
                                                     string key,
                                                     string def,
                                                     StringBuilder retVal,
                                                     int size,
                                                     string filePath);

        /// <summary>
        /// Writes value under section and key, and the API creates the section or key if it is not
        /// there yet; the return value of the call is ignored.
        /// </summary>
        public static void SetConfig(string section, string key, string value) // Write .ini file.
        {
            WritePrivateProfileString(section, key, value, path);
            //section - группа.
            //key - ключ значения.
            //value - данное значение.
        }
        public static string GetConfig(string section, string key) // Read .ini file.
        {
            StringBuilder value = new StringBuilder(255);
            // The empty default makes a missing section or key come back as an empty string, and
            // longer values are cut to fit the 255-character buffer, which includes the
            // terminating null.
            GetPrivateProfileString(section, key, "", value, 255, path);

            return value.ToString();
            //section - группа.
            //key - ключ значения.
        }
    }
}
