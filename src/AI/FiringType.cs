/*
 * GreaterThanTreshold is the sole firing type, and so the enum default.
 */
namespace QuadaNia.AI
{
    public enum FiringType { GreaterThanTreshold }
}
