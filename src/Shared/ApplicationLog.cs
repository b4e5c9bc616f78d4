using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace norsaFen.Shared
{
    public static class ApplicationLog
    {
        public static void Report(System.Exception exception)
        {
#if TRACK
            Console.WriteLine("ApplicationLog.Report:");
            Console.WriteLine(exception);
            if (exception.InnerException != null)
            {
                Console.WriteLine("InnerException:");
                Console.WriteLine(exception.InnerException);
            }
#endif
        }

        public static void Report(System.Exception exception, string key, string value)
        {
#if TRACK
            Console.WriteLine("ApplicationLog.Report {0}, {1}", key, value);
            Console.WriteLine(exception);
            if (exception.InnerException != null)
            {
                Console.WriteLine("InnerException:");
                Console.WriteLine(exception.InnerException);
            }
#endif
        }

        public static void Report(System.Exception exception, Dictionary<string, string> value)
        {
#if TRACK
            Console.WriteLine("ApplicationLog.Report:");
            Console.WriteLine(exception);
            if (exception.InnerException != null)
            {
                Console.WriteLine("InnerException:");
                Console.WriteLine(exception.InnerException);
            }
#endif
        }

        public static void Track(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string filePathAttribute = "", [CallerLineNumber] int lineNumber = 0)
        {
#if TRACK
     Console.WriteLine("ApplicationLog.Track:");
     Console.WriteLine(message);
#endif
            if (message == null)
            {
                message = string.Empty;
            }
            int index = filePathAttribute.IndexOf("/norsaFen.", StringComparison.Ordinal) + 1;
            if (filePathAttribute.Length > index)
            {
                filePathAttribute = filePathAttribute.Substring(index);
            }
            try
            {
                Console.WriteLine($"{filePathAttribute}.{memberName}:{lineNumber} - {message}");
            }
            catch { }
        }
    }
}
