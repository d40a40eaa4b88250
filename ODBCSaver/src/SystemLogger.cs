/*
 * Persisted log entry with a single Message property, whose column is given the dialect's long
 * Unicode text type so long messages fit, while every other string member keeps the base length
 * rule.
 */
using System;

namespace ODBCSaver
{
	/// <summary>
	/// Summary description for SystemLogger.
	/// </summary>
	public class SystemLogger:DataSaver
    {
        public SystemLogger(Connection conn, Type myType)
            : base(conn, myType)
        {
        }
        public SystemLogger(Connection conn, Type myType, string id)
            : base(conn, myType,id)
        {
        }
        public SystemLogger(Connection conn)
            : base(conn, typeof(SystemLogger))
        {
        }
        public SystemLogger(Connection conn, string id)
            : base(conn, typeof(SystemLogger),id)
        {
        }

        #region properties

        public string Message
        {
            get { return (string)GetProperty("Message"); }
            set { SetProperty("Message", value); }
        }

        #endregion

        /// <summary>
        /// Only "Message" is widened; any other member name is passed to the base class.
        /// </summary>
        public override string GetLengthOfString(string memberName)
        {
            if (memberName == "Message")
                return Dialect.UnicodeLongText;
            else
                return base.GetLengthOfString(memberName);
        }
    }
}
