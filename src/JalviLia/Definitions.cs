/*
 * Holds shared string constants: a desktop label and a helper executable filename.
 */
namespace JalviLia
{
    public class Definitions
    {
        public static string NoActiveWindowStr = "Desktop";

        public static string HelperExeFilename = "miviZo.exe";
    }

}
