/*
 * Writes application messages through one log4net logger configured from an XML file, with a
 * separate dated text file for exceptions. The public methods format a message once with
 * MyStrFormat and pass it to a fixed log4net level, and AllLog sends the same text to three
 * levels. ExceptionLog also appends the message and stack trace to a daily file under a Log folder
 * next to the executing assembly. If that append fails, the text goes to a dump file in the same
 * folder, and if that also fails, an error dialog is shown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace MaskInspectionTool
{
    namespace MyLogger
    {
        public class Logger
        {
            /// <summary>
            /// A relative path, so log4net reads the file from the process's current working
            /// directory, not from the executable's folder.
            /// </summary>
            private static string log4NetConfigFile = @".\log4netConfig.xml";

            #region for LogInstance

            /// <summary>
            /// Static field initializers run in textual order, so log4NetConfigFile is already set
            /// when this constructor runs; moving this line above it would pass a null path to
            /// FileInfo.
            /// </summary>
            private static Logger instance = new Logger();
            private static log4net.ILog loggerInstance;

            private Logger()
            {
                XmlConfigurator.Configure(new System.IO.FileInfo(log4NetConfigFile));

                // Every static method writes through this one named logger, so the XML
                // configuration must define appenders that apply to this name or to the root.
                loggerInstance = LogManager.GetLogger("MCChangerLoger");
            }

            #endregion for LogInstance

            #region Public-Method

            /// <summary>
            /// The message is formatted once here, and the result is then passed on as the one
            /// value of a "{0}" format, so its braces are not read as a format again.
            /// </summary>
            public static void AllLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                ComLog("{0}", strSrc);
                // The three calls write at Debug, Warn and Info, so one AllLog call can yield up
                // to three entries, depending on which levels the configuration passes.
                DebugLog("{0}", strSrc);
                ValLog("{0}", strSrc);
            }

            public static void ComLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                log.Debug(strSrc);
            }

            /// <summary>
            /// Despite its name, this writes at log4net's Warn level; ComLog is the one that writes
            /// at Debug.
            /// </summary>
            public static void DebugLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                log.Warn(strSrc);
            }

            public static void ErrorLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                log.Error(strSrc);
            }

            /// <summary>
            /// Writes at Fatal, the same level ExceptionLog uses for its first line.
            /// </summary>
            public static void SpoolLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                log.Fatal(strSrc);
            }

            public static void FuncLog(string str, params object[] args)
            {
            }

            public static void ValLog(string str, params object[] args)
            {
                string strSrc = MyStrFormat(str, args);

                log.Info(strSrc);
            }





            /// <summary>
            /// ex must not be null: ExceptionLogInner reads ex.Message before its try block, so a
            /// null ex throws out of this call after the Fatal entry is written.
            /// </summary>
            static public void ExceptionLog(string str, Exception ex)
            {
                log.Fatal("[Exception] " + str);
                ExceptionLogInner(str, ex);
            }
            #endregion

            #region Public-Properties

            public static log4net.ILog log
            {
                get
                {
                    return loggerInstance;
                }
            }

            #endregion


            #region Log-File-Private-Method


            static private void ExceptionLogInner(string strSrc, Exception ex)
            {
                if (strSrc == null)
                {
                    strSrc = "";
                }
                // A null strSrc was replaced by "" above, so the line becomes " : [message]"
                // followed by the stack trace on the next line.
                string strTmp = strSrc + " : [" + ex.Message + "]";
                strTmp = strTmp + "\n" + ex.StackTrace;

                string path;
                DateTime dateTimeTmp;
                string strDateTmp;

                try
                {
                    // Serializes concurrent exception writes so that lines from different threads
                    // do not collide in the same daily file.
                    lock (s_syncObjEx)
                    {
                        //getting Program Path
                        path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                        //using FileLog
                        dateTimeTmp = DateTime.Now;
                        // Zero-padded year, month and day give one file per calendar day; for
                        // example, month 3 and day 7 become "03" and "07".
                        strDateTmp = string.Format("{0:D4}{1:D2}{2:D2}",
                        dateTimeTmp.Year, dateTimeTmp.Month, dateTimeTmp.Day);
                        path = path + "\\Log\\ExceptionLog" + strDateTmp + ".log";
                        AddTxtToFile(path, strTmp);
                    }
                }
                catch (Exception)
                {
                }

            }

            static private void AddTxtToFile(string strFile, string strSrc)
            {

                // GetFullPath resolves a relative strFile against the current directory before the
                // folder is taken.
                string strDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(strFile));
                try
                {
                    Directory.CreateDirectory(strDir);
                    using (System.IO.TextWriter writer = System.IO.File.AppendText(strFile))
                    {
                        DateTime dateTimeTmp = DateTime.Now;
                        // Each entry starts with "yyyy/MM/dd,HH:mm:ss.fff", where Hour is 0 to 23,
                        // followed by a comma and the text.
                        string strDateTmp = string.Format("{0:D4}/{1:D2}/{2:D2},{3:D2}:{4:D2}:{5:D2}.{6:D3}",
                            dateTimeTmp.Year, dateTimeTmp.Month, dateTimeTmp.Day,
                            dateTimeTmp.Hour, dateTimeTmp.Minute, dateTimeTmp.Second, dateTimeTmp.Millisecond);
                        writer.Write(strDateTmp);
                        writer.WriteLine("," + strSrc);
                        writer.Flush();
                    }
                }
                catch (System.Exception e)
                {
                    // The fallback writes two entries: the target file name with the text, then
                    // the reason the append failed.
                    AddTxtToFileTmp(strFile, System.IO.Path.GetFileName(strFile) + " : " + strSrc);
                    AddTxtToFileTmp(strFile, e.Message);
                }


            }

            static private void AddTxtToFileTmp(string strFile, string strSrc)
            {

                string strDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(strFile));
                // The dump file sits in the same folder as the file that could not be written.
                string strNewFile = strDir + "\\TemoraryDump.log";
                try
                {
                    Directory.CreateDirectory(strDir);
                    using (System.IO.TextWriter writer = System.IO.File.AppendText(strNewFile))
                    {
                        DateTime dateTimeTmp = DateTime.Now;
                        string strDateTmp = string.Format("{0:D4}/{1:D2}/{2:D2},{3:D2}:{4:D2}:{5:D2}.{6:D3}",
                            dateTimeTmp.Year, dateTimeTmp.Month, dateTimeTmp.Day,
                            dateTimeTmp.Hour, dateTimeTmp.Minute, dateTimeTmp.Second, dateTimeTmp.Millisecond);
                        writer.Write(strDateTmp);
                        writer.WriteLine("," + strSrc);
                        writer.Flush();
                    }
                }
                catch (System.Exception e)
                {
                    // The dialog is modal, so the calling thread waits here, still inside the
                    // exception-log lock when reached from ExceptionLogInner.
                    MessageBox.Show("AddTxtToFileTmp()\r\n" + e.Message, "Error",
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Error);
                }
            }

            #endregion Log-File-Private-Method

            #region Private-Method

            /// <summary>
            /// Never throws. A format String.Format rejects, such as unmatched braces or an index
            /// past the arguments, yields the raw format followed by each argument in brackets
            /// instead.
            /// </summary>
            static private string MyStrFormat(string format, params object[] args)
            {
                string stEnd = String.Empty;
                try
                {
                    stEnd = String.Format(format, args);
                }
                catch (Exception)
                {
                    string sttmp = "";
                    // A lone null argument arrives as a null array; a null value is shown as "[]".
                    foreach (object obj in args ?? new object[] { null })
                    {
                        sttmp += "[" + obj + "]";
                    }
                    // For example, "a {1}" with the single argument 5 throws FormatException and
                    // gives "a {1} << [5]".
                    stEnd = format + " << " + sttmp;
                }

                return stEnd;
            }


            #region Lock-Object

            /// <summary>
            /// Used only by ExceptionLogInner. The static constructor does not use it, so its
            /// position after instance does no harm.
            /// </summary>
            static readonly object s_syncObjEx = new object();

            #endregion
            #endregion
        }
    }
}
