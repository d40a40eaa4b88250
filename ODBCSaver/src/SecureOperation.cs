/*
 * Holds eight public static integer codes, numbered 1 through 8, for the write, read, modify,
 * execute, full-control, create, delete and access-rights operations.
 */
namespace ODBCSaver
{
    /// <summary>
    /// Defines the bitmask static for the security bitmask 
    /// </summary>
    public class SecureOperation
    {
        public static int OPERATION_WRITE = 1;
        public static int OPERATION_READ = 2;
        public static int OPERATION_MODIFY = 3;
        public static int OPERATION_EXECUTE = 4;
        public static int OPERATION_FULLCONTROL = 5;
        public static int OPERATION_CREATE = 6;
        public static int OPERATION_DELETE = 7;
        public static int OPERATION_ACCESSRIGHTS=8;

    }
}
