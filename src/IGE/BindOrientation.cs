/*
 * Binding orientations: Horizontal, Vertical, Cross, or None.
 */
namespace QuadaNia.IGE
{
    public enum BindOrientation { Horizontal, Vertical, Cross, None }
}
