namespace VelneTro
{
    /// <summary>
    /// Messages App shows for errors; {0} is replaced by the exception message, the file name.
    /// </summary>
    public class ErrorCode
    {
        public static readonly string WinVersionNotMatch = Properties.Resources.Alert_OSNotSupported;

        public const string FileAccessDenied = "无法访问文件 {0}，请检查该文件的访问权限。";

        public const string FileDestroyed = "文件 {0} 已损坏，程序将退出。请重新安装电源管理。";
    }
}
