/// <summary>
/// Seven game languages; ENGLISH is zero, an unset field's default.
/// </summary>
public enum EGameLanguage
{
    ENGLISH,
    FRENCH,
    GERMAN,
    SPANISH,
    CZECH,
    RUSSIAN,
    ITALIAN
}
