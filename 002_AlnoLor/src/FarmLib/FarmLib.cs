namespace FarmLib
{
    /// <summary>The farm library's names for the game's inventory and proto helpers.</summary>
    public class InventoryHelper : global::InventoryHelper
    {
    }

    public class SVProtoDatabase : global::SVProtoDatabase
    {
    }
}
