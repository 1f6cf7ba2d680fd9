/*
 * Makes sure the HASP license manager's hasplm.ini exists under Common Files, and if it already
 * exists, sets broadcastsearch in the REMOTE section to 0. A missing file is copied from the
 * executable's folder and is not edited afterwards. Progress and any copy exception are written to
 * a log file. The INI helpers wrap the Windows profile API and always act on HaspIniPath.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace LMIniManager {
    class Program {
        /// <summary>
        /// If the variable is unset this is null, and the concatenation in HaspIniPath then yields
        /// a path starting with "\Common Files".
        /// </summary>
        public static string ProgramFilesPath = Environment.GetEnvironmentVariable("ProgramFiles");
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public static string HaspIniPath {
            // INI 파일 경로
            get { return (ProgramFilesPath + @"\Common Files\Aladdin Shared\HASP\hasplm.ini"); }
        }
        public static string LogPath {
            get { return @"C:\HaspIniManagerLog.txt"; }
        }
        public static void IniWriteValue(string Section, string Key, string Value) {
            // The API's return value is discarded, so a failed write is not logged.
            WritePrivateProfileString(Section, Key, Value, HaspIniPath);
        }
        public static string IniReadValue(string Section, string Key) {
            StringBuilder temp = new StringBuilder(2000);
            // A missing key yields the empty default, and values longer than the 2000-character
            // buffer come back truncated.
            GetPrivateProfileString(Section, Key, "", temp, 2000, HaspIniPath);
            return temp.ToString();
        }

        static void Main(string[] args) {
            // The false argument truncates the log on every run, and if the file cannot be opened
            // Main throws before doing any work.
            StreamWriter sw = new StreamWriter(LogPath, false);
            sw.WriteLine("Hasp INI Manager Started...");
            // 파일이 없으면 작성
            if (!File.Exists(HaspIniPath)) {
                sw.WriteLine("Hasp INI File is Not Exist! Copy Hasp INI File...");
                try {
                    // The bundled hasplm.ini is looked up in the executable's folder. Copy does not
                    // overwrite, and any failure lands in the catch and is logged.
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hasplm.ini"), HaspIniPath);
                    sw.WriteLine("Hasp INI File Copy Complete...");
                } catch (Exception ex) {
                    sw.WriteLine("Hasp INI File Copy Excption!!!");
                    sw.WriteLine(ex.StackTrace);
                    sw.WriteLine(ex.Message);
                }
            }
            // 파일이 있으면 수정
            else {
                sw.WriteLine("Hasp INI File is Exist! Edit <broadcastsearch> value to 0.");
                IniWriteValue("REMOTE", "broadcastsearch", "0");
            }
            sw.WriteLine("Hasp INI Manager is Ended...");
            sw.Close();
            sw.Dispose();
        }
    }
}
