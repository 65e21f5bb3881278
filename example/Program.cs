using System;
using MaskInspectionTool.MyLogger;

namespace Example
{
    public class Program
    {
        /// <summary>
        /// Sends FORMAT with the VALUEs through the Logger jobs, then hands it an exception whose
        /// message is FORMAT.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Example.exe FORMAT [VALUE...]");
                return 1;
            }

            object[] values = new object[args.Length - 1];
            Array.Copy(args, 1, values, 0, values.Length);

            Logger.AllLog(args[0], values);
            Logger.ErrorLog(args[0], values);
            Logger.SpoolLog(args[0], values);

            try
            {
                throw new Exception(args[0]);
            }
            catch (Exception ex)
            {
                Logger.ExceptionLog("Example", ex);
            }

            return 0;
        }
    }
}
