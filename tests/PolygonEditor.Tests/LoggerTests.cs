/*
 * Tests the static Logger against real files in the user's Personal folder, named as a yyyyMMdd
 * date followed by "PELE.txt". Each test sets up files, calls Logger, then restores the folder in
 * a finally block. The write test assigns the shared static Logger.filename, and the cleanup test
 * checks that cleaning leaves that value unchanged.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PolygonEditor.Tests
{
    public class LoggerTests
    {
        private static readonly string personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        [Fact]
        public void CleanLogFilesDeletesOnlyDatedLogsOlderThanTheDefaultTerm()
        {
            // The assertions expect a log 5 days old to be past the default term and one 4 days
            // old to be within it.
            string expired = Path.Combine(personal, DateTime.Now.AddDays(-5).ToString("yyyyMMdd") + "PELE.txt");
            string recent = Path.Combine(personal, DateTime.Now.AddDays(-4).ToString("yyyyMMdd") + "PELE.txt");
            // The "x" before "PELE" breaks the dated name pattern, so this file must survive
            // despite being 30 days old.
            string notDate = Path.Combine(personal, DateTime.Now.AddDays(-30).ToString("yyyyMMdd") + "xPELE.txt");
            // Recorded so the cleanup keeps a real log that already had that date.
            bool recentExisted = File.Exists(recent);
            foreach (string path in new[] { expired, recent, notDate })
            {
                // Appending nothing creates a missing file without altering an existing one.
                File.AppendAllText(path, string.Empty);
            }

            string logName = Logger.filename;
            try
            {
                Logger.CleanLogFiles();

                Assert.False(File.Exists(expired));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(notDate));
                Assert.Equal(logName, Logger.filename);
            }
            finally
            {
                File.Delete(expired);
                File.Delete(notDate);
                if (!recentExisted)
                {
                    File.Delete(recent);
                }
            }
        }

        [Fact]
        public void WriteErrorLogAppendsHeaderMessageAndStackTraceInShiftJis()
        {
            Logger.filename = DateTime.Now.ToString("yyyyMMdd") + "PELE.txt";
            string path = Path.Combine(personal, Logger.filename);
            // -1 marks a new file; otherwise the prior length lets the test decode only the
            // appended bytes and truncate back to it.
            long before = File.Exists(path) ? new FileInfo(path).Length : -1;
            Exception thrown;
            try
            {
                // Thrown and caught so that StackTrace is filled in.
                throw new InvalidOperationException("例外のメッセージ");
            }
            catch (Exception ex)
            {
                thrown = ex;
            }

            try
            {
                Logger.WriteErrorLog("ビューアが異常終了しました：1");
                Logger.WriteErrorLog(thrown);

                byte[] bytes = File.ReadAllBytes(path);
                // With before = 200 and a 350-byte file, only the last 150 bytes are decoded.
                string appended = Encoding.GetEncoding("shift_jis").GetString(bytes, (int)Math.Max(0, before), bytes.Length - (int)Math.Max(0, before));
                string nl = Environment.NewLine;
                // Each entry is a "■ " timestamp line followed by the text, and an exception
                // writes its Message then its StackTrace.
                Assert.Equal("■ date" + nl + "ビューアが異常終了しました：1" + nl + "■ date" + nl + "例外のメッセージ" + nl + thrown.StackTrace + nl,
                    Regex.Replace(appended, @"■ \d{4}.\d{2}.\d{2} \d{2}:\d{2}:\d{2}", "■ date"));
            }
            finally
            {
                if (before < 0)
                {
                    File.Delete(path);
                }
                else
                {
                    using (FileStream fs = File.Open(path, FileMode.Open))
                    {
                        fs.SetLength(before);
                    }
                }
            }
        }
    }
}
