/*
 * Declares the enumerations for units, board sides, ownership, placement, hole types, plating,
 * file types and commands; most begin with NULL, so an unset field of those types reads as NULL.
 */
namespace BRDExporter
{
    public enum UnitsDefenition
    {
        NULL,
        Millimeters,
        Mills,
        Unknown
    }

    public enum AssociatedPart
    {
        NULL,
        Board,
        NonElectrical,
        Panel,
        Reference
    }

    public enum BoardSide
    {
        NULL,
        Top,
        Bottom,
        Unknown
    }

    public enum ReferenceDesignator
    {
        NULL,
        Board,
        Mechanical,
        Reference
    }

    public enum ElementOwner
    {
        NULL,
        Mechanical,
        Electrical,
        Unowned,
        Wrong_Owner
    }

    /// <summary>
    /// With no NULL member, an unset field of this type defaults to TOP.
    /// </summary>
    public enum BoardPlacement
    {
        TOP,
        MIDDLE,
        BOTTOM
    }

    /// <summary>
    /// Values are distinct powers of two, so bitwise OR can combine them; Pin | Via gives 3, which
    /// matches no named member.
    /// </summary>
    public enum HoleType
    {
        NULL = 0,
        Pin = 1,
        Via = 2,
        Mounting = 4,
        Tooling = 8,
        UserDefined = 16
    }

    public enum PlatingStyle
    {
        NULL,
        PlatedThroughHole,
        NonPlatedThroughHole,
        Unknown
    }

    /// <summary>
    /// ALL is the zero value, so an unset field defaults to it.
    /// </summary>
    public enum Placement
    {
        ALL,
        TOP,
        BOTTOM,
        BOTH,
        INNER
    }

    public enum PlacementStatus
    {
        NULL,
        Placed,
        Unplaced,
        Mechanical,
        Electrical,
        Unknown
    }

    public enum FileTypes
    {
        NULL,
        BOARD_FILE,
        PANEL_FILE,
        LIBRARY_FILE,
        WRONG_FORMAT
    }

    /// <summary>
    /// Has no access modifier, so it is internal; Count equals 3, the number of members before it.
    /// </summary>
    enum Commands
    {
        NULL,
        ExportIDF,
        LibraryEditor,
        Count
    }
}
