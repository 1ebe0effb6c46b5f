/// <summary>
/// The part of a visited market that the camera and panels open on.
/// </summary>
public enum VisitFocusArea
{
    None,
    Parks,
}
