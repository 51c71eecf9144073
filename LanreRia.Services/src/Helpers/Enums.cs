/*
 * Holds a single nested enum, Orientation, with three members.
 */
namespace LanreRia.Services.Helpers
{
    public static class Enums
    {
        public enum Orientation { None, Portrait, Landscape }
    }
}
