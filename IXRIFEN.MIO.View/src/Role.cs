namespace IXRIFEN.MIO.View
{
    /// <summary>
    /// The role of an adapter in a device description (Adapter.Role).
    /// </summary>
    public static class Role
    {
        public const int IOModule = 2;
    }
}
