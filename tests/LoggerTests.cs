/*
 * Tests that call Logger's static methods and then read the text files it writes into a Log folder
 * next to the test binaries. Each assertion looks for a GUID made for that test, so lines left by
 * other tests or earlier runs cannot satisfy it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MaskInspectionTool.MyLogger;
using Xunit;

namespace MyLoggerTests
{
    /// <summary>
    /// Runs Logger with the shipped log4netConfig.xml and reads the files that it writes. The tests
    /// share those files, so they stay in one class, which xunit runs one test at a time.
    /// </summary>
    public class LoggerTests
    {
        private static readonly string logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
        /// <summary>
        /// The yyyyMMdd format gives eight digits, so the name is ExceptionLog, the date, then
        /// .log; it is computed once, when the type is first used.
        /// </summary>
        private static readonly string dailyFile = Path.Combine(logFolder, "ExceptionLog" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        /// <summary>
        /// xunit builds a new instance for each test, so every test gets its own id.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString("N");

        private static string ReadLog(string path)
        {
            // FileShare.ReadWrite lets the file be opened while the logger still holds it open for
            // writing; a plain read-only share would fail then.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private static string ReadMainLog()
        {
            return ReadLog(Path.Combine(logFolder, "MyLogger.log"));
        }

        [Fact]
        public void LevelMethods_FormatAndLogAtTheirLevels()
        {
            Logger.ComLog("com {0} {1}", id, 1);
            Logger.DebugLog("debug {0}", id);
            Logger.ValLog("val {0}", id);
            Logger.ErrorLog("error {0}", id);
            Logger.SpoolLog("spool {0}", id);

            string text = ReadMainLog();
            Assert.Contains("DEBUG com " + id + " 1", text);
            Assert.Contains("WARN debug " + id, text);
            Assert.Contains("INFO val " + id, text);
            Assert.Contains("ERROR error " + id, text);
            Assert.Contains("FATAL spool " + id, text);
        }

        [Fact]
        public void AllLog_LogsOneMessageAtDebugWarnAndInfo()
        {
            Logger.AllLog("all {0}", id);

            // The group captures the level word before each matching line, and the matches come
            // back in file order, so the test checks both the count and the order.
            MatchCollection lines = Regex.Matches(ReadMainLog(), @"(\w+) all " + id);
            Assert.Equal(3, lines.Count);
            Assert.Equal(new[] { "DEBUG", "WARN", "INFO" }, new[] { lines[0].Groups[1].Value, lines[1].Groups[1].Value, lines[2].Groups[1].Value });
        }

        [Fact]
        public void MismatchedFormat_IsLoggedWithItsValuesAppended()
        {
            // Each of these calls has more placeholders than values; the expected text is the
            // format left as it is, then " << " and each value in brackets, with null shown as
            // empty brackets.
            Logger.ErrorLog("x={0} y={1} " + id, 5);
            Logger.ErrorLog("x={0} y={1} z={2} " + id, 5, null);
            Logger.ErrorLog("n={0} " + id, null);

            string text = ReadMainLog();
            Assert.Contains("ERROR x={0} y={1} " + id + " << [5]", text);
            Assert.Contains("ERROR x={0} y={1} z={2} " + id + " << [5][]", text);
            Assert.Contains("ERROR n={0} " + id + " << []", text);
        }

        [Fact]
        public void Log_IsTheConfiguredLogger()
        {
            Logger.log.Info("prop " + id);

            Assert.Contains("INFO prop " + id, ReadMainLog());
        }

        [Fact]
        public void ExceptionLog_WritesFatalAndTheDailyExceptionFile()
        {
            try
            {
                throw new InvalidOperationException("boom");
            }
            catch (Exception ex)
            {
                Logger.ExceptionLog("text " + id, ex);
            }

            Assert.Contains("FATAL [Exception] text " + id, ReadMainLog());
            // Because . does not match a newline, the test's method name must appear on the line
            // right after the message, which is where the stack trace starts.
            Assert.Matches(@"\d{4}/\d{2}/\d{2},\d{2}:\d{2}:\d{2}\.\d{3},text " + id + @" : \[boom\]\n.*ExceptionLog_WritesFatalAndTheDailyExceptionFile", ReadLog(dailyFile));
        }

        [Fact]
        public void ExceptionLog_GoesToTemoraryDumpWhenTheDailyFileCannotBeWritten()
        {
            File.Delete(dailyFile);
            // A directory with the daily file's name makes writing that file fail, which forces
            // the fallback to TemoraryDump.log.
            Directory.CreateDirectory(dailyFile);
            try
            {
                Logger.ExceptionLog("dump " + id, new Exception("lost"));
            }
            finally
            {
                // Directory.Delete needs the directory to be empty; removing it lets later tests
                // write the daily file again.
                Directory.Delete(dailyFile);
            }

            string dump = ReadLog(Path.Combine(logFolder, "TemoraryDump.log"));
            Assert.Contains("," + Path.GetFileName(dailyFile) + " : dump " + id + " : [lost]", dump);
            // Searching only from the id onward ties the full daily-file path to this test's
            // entry.
            Assert.Contains(dailyFile, dump.Substring(dump.IndexOf(id)));
        }
    }
}
