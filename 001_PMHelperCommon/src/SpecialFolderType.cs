/*
 * Plain enums with explicit numbers; SpecialFolderType values match the shell's CSIDL folder
 * identifiers, and WinVersion's zero default is UNMATCH.
 */
namespace PMHelperCommon
{
    public enum SpecialFolderType
    {
        AdministrativeTools = 48,
        CommonAdministrativeTools = 47,
        ApplicationData = 26,
        CommonAppData = 35,
        CommonDocuments = 46,
        Cookies = 33,
        /// <summary>
        /// A flag that is combined with a folder value rather than a folder itself.
        /// </summary>
        CreateFlag = 0x8000,
        History = 34,
        InternetCache = 32,
        LocalApplicationData = 28,
        MyPictures = 39,
        Personal = 5,
        ProgramFiles = 38,
        CommonProgramFiles = 43,
        System = 37,
        Windows = 36,
    }
    public enum WinVersion
    {
        UNMATCH = 0,
        XP = 1,
        VISTA = 2,
        WINSEVEN = 3,
    }
}
