using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace Integration
{
    public enum IntegrationReturnCode
    {
        Ok,
        Error
    }

    /// <summary>
    /// Each name is the folder name GetServiceExecutionDirectory uses, so renaming a member moves
    /// its folder.
    /// </summary>
    public enum AbFilePath
    {
        Temp,
        AmazonReport
    }

    public enum ProjectMode
    {
        Calveria,
        FCA
    }

    /// <summary>
    /// Message holds error text or, as GetToken shows in the example, the token; JsonDataTable and
    /// ListDocumentFile stay null unless set.
    /// </summary>
    public class IntegrationRetObject
    {
        public IntegrationReturnCode ReturnCode { get; set; }
        public string Message { get; set; }
        public string JsonDataTable { get; set; }
        public List<byte[]> ListDocumentFile { get; set; }

        public IntegrationRetObject(IntegrationReturnCode return_code, string message)
        {
            ReturnCode = return_code;
            Message = message;
        }
    }

    public static class IntegrationConvert
    {
        const string m_DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// The "no date" value the ERP stores. Any year up to 2000 is taken as unset.
        /// </summary>
        public static readonly DateTime DBMinimumDate = new DateTime(1900, 1, 1);

        public static string ToString(object value)
        {
            // null and DBNull.Value from DataRow cells both give ""; the invariant culture keeps
            // 1.5 as "1.5" under any machine locale.
            if (value == null || value == DBNull.Value)
                return "";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(object value)
        {
            double ret;
            // NumberStyles.Any accepts thousands separators and parentheses, so "1,234.50" gives
            // 1234.5 and "(5)" gives -5; unparsable text, including "", gives 0.
            if (double.TryParse(ToString(value), NumberStyles.Any, CultureInfo.InvariantCulture, out ret))
                return ret;
            return 0;
        }

        public static int ToInt32(object value)
        {
            // Math.Round rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
            return (int)Math.Round(ToDouble(value));
        }

        public static long ToInt64(object value)
        {
            return (long)Math.Round(ToDouble(value));
        }

        public static string LeftString(string value, int length)
        {
            if (value == null)
                return "";
            // LeftString("Acme Traders", 4) gives "Acme"; shorter text is returned as is.
            return value.Length > length ? value.Substring(0, length) : value;
        }

        public static string ToDateTimeString(DateTime value)
        {
            return value.ToString(m_DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the format ToDateTimeString writes. Text that does not parse gives DBMinimumDate.
        /// </summary>
        public static DateTime ToDateTimeFromString(this string value)
        {
            DateTime ret;
            // Only the exact pattern parses, so a value without its time part also falls back.
            if (DateTime.TryParseExact(ToString(value).Trim(), m_DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out ret))
                return ret;
            return DBMinimumDate;
        }

        public static DateTime ToDateTime_DayStart(DateTime value)
        {
            return value.Date;
        }

        public static DateTime ToDateTime_DayEnd(DateTime value)
        {
            // Ends at 23:59:59 of the same day; times later within that last second fall after it.
            return value.Date.AddDays(1).AddSeconds(-1);
        }

        /// <summary>
        /// Json.NET honours [DataContract] and [DataMember], so only data members are written for
        /// such classes.
        /// </summary>
        public static string ClassToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static object JsonToClass(Type type, string json)
        {
            try
            {
                return JsonConvert.DeserializeObject(ToString(json), type);
            }
            catch (Exception)
            {
                // Any Json.NET exception becomes null, so bad JSON looks the same as a JSON null.
                return null;
            }
        }

        public static dynamic JsonToDynamicObject(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<dynamic>(ToString(json));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string DataTableToJSon(DataTable dt)
        {
            // Json.NET writes the table as an array of row objects keyed by column name, e.g.
            // [{"a":1}] for one row.
            return JsonConvert.SerializeObject(dt);
        }

        /// <summary>
        /// The folder for file_path under the program's own folder, created when missing. With
        /// clear_files, the files already in it are deleted.
        /// </summary>
        public static string GetServiceExecutionDirectory(AbFilePath file_path, bool clear_files)
        {
            // The path is built on the base directory and not the current directory, so Temp
            // resolves to the folder beside the program.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file_path.ToString());
            Directory.CreateDirectory(dir);
            // Only top-level files are deleted and subfolders stay; a file held open elsewhere
            // makes File.Delete throw out of this method.
            if (clear_files)
                foreach (var f in Directory.GetFiles(dir))
                    File.Delete(f);
            return dir;
        }

        public static string ToBase64String(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }

    public static class ABLogger
    {
        /// <summary>
        /// One lock for all prefixes serializes every append in the process.
        /// </summary>
        static readonly object m_Lock = new object();

        public static void LogInfo(MethodBase method, string message, string prefix)
        {
            Write(prefix, "INFO " + MethodName(method) + ": " + message);
        }

        public static void LogException(MethodBase method, Exception ex, string message, string prefix)
        {
            Write(prefix, "ERROR " + MethodName(method) + ": " + message + (ex == null ? "" : Environment.NewLine + ex));
        }

        static string MethodName(MethodBase method)
        {
            if (method == null)
                return "";
            return (method.DeclaringType == null ? "" : method.DeclaringType.FullName + ".") + method.Name;
        }

        static void Write(string prefix, string text)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(dir);
                // The file name is the prefix followed by the local yyyyMMdd, so each prefix
                // starts a new file every day.
                string file = Path.Combine(dir, prefix + DateTime.Now.ToString("yyyyMMdd") + ".log");
                lock (m_Lock)
                    File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
