/*
 * Left, Right, Front, Back, their four diagonal combinations, and None.
 */
namespace QuadaNia.IGE
{
    public enum BindDirection { Left, Right, Front, Back, LeftFront, LeftBack, RightFront, RightBack, None }
}
