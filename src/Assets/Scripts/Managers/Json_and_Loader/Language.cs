/// <summary>
/// Lists twelve language values, numbered 0 for en to 11 for tr.
/// </summary>
public enum Language
{
    en,
    ru,
    de,
    fr,
    esEU,
    ptEU,
    ja,
    ko,
    zhS,
    zhT,
    th,
    tr
}
