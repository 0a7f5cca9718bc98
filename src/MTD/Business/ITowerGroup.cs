namespace MTD.Business
{
    /// <summary>
    /// Marks the user's side of a tower group (UserTowerGroup).
    /// </summary>
    public interface ITowerGroup
    {
    }
}
