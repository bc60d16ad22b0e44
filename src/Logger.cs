/*
 * Appends timestamped, level-tagged lines to one log file per day in a Log folder beside the
 * program, through one shared instance. A lock keeps lines from concurrent callers from
 * interleaving.
 */
using System;
using System.IO;

namespace System_Controller
{
    // 로그 파일 기록 (Log 폴더에 하루 한 파일, 여러 스레드에서 동시에 호출)
    class Logger
    {
        public static Logger Instance { get; } = new Logger();

        private readonly object write_lock = new object();
        private readonly string folder = Path.Combine(AppContext.BaseDirectory, "Log");

        private Logger()
        {
            Directory.CreateDirectory(folder);
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(object error)
        {
            // A null error still writes an ERROR line, with an empty message.
            Write("ERROR", error?.ToString());
        }

        private void Write(string level, string message)
        {
            lock (write_lock)
            {
                DateTime now = DateTime.Now;
                // The date in the file name and the timestamp come from the same now, so a line
                // written just after midnight goes into the new day's file.
                File.AppendAllText(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"),
                    now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
