/// <summary>
/// Empty internal class with no members, so it carries no data or behavior of its own.
/// </summary>
internal class NavigationMarker {
}
