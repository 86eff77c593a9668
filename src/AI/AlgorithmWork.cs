/*
 * Lists three work modes: WorkOnInstance, WorkOnSoftCopy and WorkOnFullCopy.
 */
namespace QuadaNia.AI
{
    public enum AlgorithmWork { WorkOnInstance, WorkOnSoftCopy, WorkOnFullCopy }
}
