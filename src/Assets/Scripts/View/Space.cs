namespace DrariFen
{
    /// <summary>
    /// Named spaces (the power of ten of meters that sizes are counted in): Unit, one meter; Observer, a person on the ground (meters)
    /// </summary>
    public static class Space
    {
        public const int Unit = 0;
        public const int Observer = 0;
    }
}
