/// <summary>
/// Three size choices for a placeholder: small, medium and large.
/// </summary>
public enum PlaceHolderSize
{
    SMALL,
    MEDIUM,
    LARGE
}
