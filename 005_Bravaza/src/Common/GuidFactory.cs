namespace Bravaza.Common
{
    public static class GuidFactory
    {
        /// <summary>
        /// Returns a new random guid, the same as new BravazaGuid().
        /// </summary>
        public static BravazaGuid CreateNewGuid()
        {
            return new BravazaGuid();
        }
    }
}
