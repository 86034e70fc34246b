/*
 * Keeps dated error logs in the user's Personal folder. CleanLogFiles deletes files whose yyyyMMdd
 * name prefix is older than the configured retention term. The WriteErrorLog overloads append
 * Shift_JIS-encoded, timestamped entries to the file named by the shared static filename field,
 * which must be set before logging.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

namespace PolygonEditor
{
    class Logger
    {
        /// <summary>
        /// Name of the dated log file in the Personal folder, in the form yyyyMMdd followed by
        /// PELE.txt. WriteErrorLog appends to this file, so it must be set before logging.
        /// </summary>
        public static string filename; // yyyyMMdd + PELE.txt

        /// <summary>
        /// ログファイルを削除する
        /// </summary>
        public static void CleanLogFiles()
        {
            // ログファイルの保存期間を取得する
            string logFileSaveTerm = ConfigurationManager.AppSettings.Get(Constant.ConfigKey.LogFileSaveTerm);

            // If the configured term is missing or not a number, parsed is false and the default
            // of LogSaveTermDefault days applies instead.
            double dLogFileSaveTerm;
            bool parsed = double.TryParse(logFileSaveTerm, out dLogFileSaveTerm);

            foreach (string filepath in System.IO.Directory.GetFiles(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "*PELE.txt"))
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(filepath);
                DateTime date;
                // Drops the extension and the last four characters (the PELE tag), then parses the
                // rest as yyyyMMdd; files whose names do not parse are left in place.
                bool success = DateTime.TryParseExact(filename.Substring(0, Math.Max(0, filename.Length - 4)), Constant.FormatString.LogFileStyle, null, DateTimeStyles.AllowTrailingWhite, out date);
                if (success)
                {
                    // The parsed date is at midnight while the cutoff keeps the current time of
                    // day, so with a term of 5 a file dated exactly five days back is deleted any
                    // time after midnight.
                    if (date < DateTime.Now.AddDays(parsed ? -dLogFileSaveTerm : -Constant.Default.LogSaveTermDefault))
                    {
                        File.Delete(filepath);
                    }
                }
            }
        }

        /// <summary>
        /// ログファイルにエラーメッセージを出力する
        /// </summary>
        /// <param name="ex">例外</param>
        public static void WriteErrorLog(Exception ex)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + filename;

            // Append mode creates the file if it does not exist, and FileShare.ReadWrite lets
            // other handles keep the file open during the write.
            using (FileStream fs = File.Open(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                // 日付
                Byte[] info = Encoding.GetEncoding(Constant.Others.ShiftJIS).GetBytes(string.Format(Constant.FormatString.LogHeader, DateTime.Now.ToString(Constant.FormatString.LogHeaderDateStyle)) + Environment.NewLine);
                fs.Write(info, 0, info.Length);

                // エラーメッセージ
                info = Encoding.GetEncoding(Constant.Others.ShiftJIS).GetBytes(ex.Message + Environment.NewLine);
                fs.Write(info, 0, info.Length);

                // スタックトレース
                info = Encoding.GetEncoding(Constant.Others.ShiftJIS).GetBytes(ex.StackTrace + Environment.NewLine);
                fs.Write(info, 0, info.Length);

            }
        }
        /// <summary>
        /// Writes the same timestamp header as the exception overload, followed only by the given
        /// text, with no stack trace.
        /// </summary>
        public static void WriteErrorLog(string content)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + filename;

            using (FileStream fs = File.Open(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                // 日付
                Byte[] info = Encoding.GetEncoding(Constant.Others.ShiftJIS).GetBytes(string.Format(Constant.FormatString.LogHeader, DateTime.Now.ToString(Constant.FormatString.LogHeaderDateStyle)) + Environment.NewLine);
                fs.Write(info, 0, info.Length);

                // エラーメッセージ
                info = Encoding.GetEncoding(Constant.Others.ShiftJIS).GetBytes(content + Environment.NewLine);
                fs.Write(info, 0, info.Length);

            }
        }
    }
}
