/*
 * Lists thirteen languages with values 0 to 12, in alphabetical order of their names.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum CurrenLanguageInCAD
    {
        CHINESE = 0,
        CHINESE_SIMPLIFIED = 1,
        CZECH = 2,
        ENGLISH = 3,
        FRENCH = 4,
        GERMAN = 5,
        ITALIAN = 6,
        JAPANESE = 7,
        KOREAN = 8,
        POLISH = 9,
        PORTUGESE_BRAZILIAN = 10,
        RUSSIAN = 11,
        SPANISH = 12
    }
}
