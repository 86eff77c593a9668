/*
 * Mutation choice: NoMutation or Mutation.
 */
namespace QuadaNia.IGE
{
    public enum MutationType { NoMutation, Mutation }
}
